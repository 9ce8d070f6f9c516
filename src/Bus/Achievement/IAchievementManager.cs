/*
 * Achievement contract: set progress as a float, add integer steps, or fetch one achievement, each
 * answering through a callback.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Bus.Achievement
{
    public interface IAchievementManager
	{
		void ReportProgress (string achievementId, float progress, Action<bool> callback);
		void IncrementAchievement(string achievementId, int steps, Action<bool> callback);
		void GetAchievement(string achievementId, Action<IAchievement> callback);
    	
    }
}
