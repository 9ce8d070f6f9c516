/*
 * Tutorial-complete screen: both the home button and cancel load the Home scene, but only while
 * inputActive is true.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BR.UI
{
	public class GUITutorialCompleteEndless : global::UI.GUIBase
	{
		public void ButtonHomeOnClick()
		{
			if(inputActive)
			{
				SceneManager.LoadScene("Home");
			}
		}
		
		public override void OnCancel()
		{
			ButtonHomeOnClick();
		}
	}
}
