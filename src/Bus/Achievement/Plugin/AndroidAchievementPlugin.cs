/*
 * Android backend that forwards reports and increments to Unity Social and Google Play Games,
 * wrapping each callback so that a null callback is skipped.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Bus.Achievement.Plugin
{
    public class AndroidAchievementPlugin : AchievementPlugin
    {
        public override bool authenticated
        {
            get
            {
                // Reads Unity's Social local user rather than the Play Games instance directly.
                return Social.localUser.authenticated;
            }
        }

        public override void ReportProgress(string achievementId, float progress, Action<bool> callback)
        {
            Social.ReportProgress(achievementId, progress, (bool success) =>
            {
                if (callback != null)
                {
                    callback(success);
                }
            });
        }

        public override void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(achievementId, steps, (bool success) => 
                {
                    if (callback != null)
                    {
                        callback(success);
                    }
                });
        }

        public override void GetAchievement(string achievementId, Action<UnityEngine.SocialPlatforms.IAchievement> callback)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.LoadAchievements((achievements) => {
                // Loads every achievement and picks the one with a matching id; if none matches,
                // the callback receives null.
                var achievement = achievements.Where(x => x.id == achievementId).FirstOrDefault();
                if (callback != null)
                {
                    callback(achievement);
                }
            });
        }
    }
}
