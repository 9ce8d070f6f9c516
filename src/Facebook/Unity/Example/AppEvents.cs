/*
 * Example menu where a button press logs an achievement-unlocked app event with a description
 * parameter, sets the status text and writes the app id to the log view.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
	internal class AppEvents : MenuBase
	{
		protected override void GetGui()
		{
			if (this.Button("Log FB App Event"))
			{
				this.Status = "Logged FB.AppEvent";
				FB.LogAppEvent("fb_mobile_achievement_unlocked",
					parameters: new Dictionary<string, object>() { { "fb_description", "Clicked 'Log AppEvent' button" } });
				LogView.AddLog("You may see results showing up at https://www.facebook.com/analytics/" + FB.AppId);
			}
		}
	}
}
