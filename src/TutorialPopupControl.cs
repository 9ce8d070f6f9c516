/*
 * Closes a tutorial popup by showing the in-game loading screen with extras that name the next
 * screen, the Home scene and a replace flag. m_loadLevels chooses between the levels path and the
 * multiplayer path, and each path's callback destroys its own popup.
 */
using UnityEngine;
using System.Collections.Generic;


	public class TutorialPopupControl : UI.GUIBase
	{
		
		[SerializeField]
		private bool m_loadLevels;
		
		public void AcceptButtonOnClick()
		{
			BR.SoundManager.Instance.PlayButtonGeneric();
			if(m_loadLevels)
			{
				loadMissions();
			}
			else
			{
				loadMP();
			}
		}

		/// <summary>
		/// Cancel behaves the same as accepting the popup.
		/// </summary>
		public override void OnCancel ()
		{
			base.OnCancel ();
			AcceptButtonOnClick();
		}

		public void loadMissions()
		{
			UI.GUIManager.instance.ShowGUIIndependent(ConstGUI.loadingIngame,()=>{
				UI.GUIManager.instance.DestroyGUI(ConstGUI.tutorialPopUpLvls);
			},new Dictionary<object, object>{
				{"gui" , ConstGUI.levelsMenu},
				{"sceneName" , "Home"},
				{"isReplaceBeforeChangeScene" , true},
			});
		}

		public void loadMP()
		{
			UI.GUIManager.instance.ShowGUIIndependent(ConstGUI.loadingIngame,()=>{
				UI.GUIManager.instance.DestroyGUI(ConstGUI.tutorialPopUpMP);
			},new Dictionary<object, object>{
				{"gui" , ConstGUI.multiplayerHome},
				{"sceneName" , "Home"},
				{"isReplaceBeforeChangeScene" , true},
			});
		}
	}
