/*
 * The static part creates a shared language manager and language DAO once through InitLanguage. It
 * forwards string lookups and language changes to them and can refresh every LanguageSettings in
 * the scene. Each instance gathers its child IObjectLanguageSettings, inactive ones included, in
 * Awake. It then applies the current language to them, waiting frame by frame in a coroutine until
 * the manager exists. GetString and SetLanguage need InitLanguage to have run first, since the DAO
 * is only created there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Language
{
	public class LanguageSettings : MonoBehaviour
	{
		private static ILanguageManager languageManager = null;
		private static ILanguageDAO languageDAO;
		private static bool isInitialized;
		public static bool initialized { get { return isInitialized;  } }
		public static SystemLanguage currentLanguage { get { return LanguageSettings.languageManager.GetCurrentLanguage(); } }
		public static void InitLanguage()
		{
			if(languageManager == null) languageManager = new LanguageManager();
			if (languageDAO == null)
			{
				languageDAO = new LocalLanguageDAO();
				// The DAO starts with the manager's current language, so the two begin in sync.
				languageDAO.SetCurrentLanguage(LanguageSettings.currentLanguage);
			}
			isInitialized = true;
		}
		public static void UpdateComponents()
		{
			// FindObjectsOfType skips inactive objects, so their text is refreshed only when they
			// next wake or are updated.
			LanguageSettings[] components = FindObjectsOfType<LanguageSettings>();
			for (int i = 0; i < components.Length; i++)
			{
				components[i].UpdateComponent();
			}
		}
		public static void SetLanguage(SystemLanguage language)
		{
			LanguageSettings.SetLanguage(language, true);
		}
		/// <summary>
		/// The DAO is updated before the manager. Passing false leaves scene text unchanged until
		/// UpdateComponents is called.
		/// </summary>
		public static void SetLanguage(SystemLanguage language, bool updateComponentScene)
		{
			LanguageSettings.languageDAO.SetCurrentLanguage(language);
			languageManager.SetCurrentLanguage(language);
			if (updateComponentScene) UpdateComponents();
		}
		public static string GetString(string id)
        {
			return languageDAO.GetString(id);
        }
		public static string GetString(string id, SystemLanguage language)
		{
			return languageDAO.GetString(id, language);
		}
		public static SystemLanguage[] GetLanguagesSupported()
		{
			return LanguageSettings.languageManager.GetLanguagesSupported();
		}

		private Components.IObjectLanguageSettings[] m_listComponents;
		private void Awake()
		{
			m_listComponents = GetComponentsInChildren<Components.IObjectLanguageSettings>(true);
			if (LanguageSettings.languageManager != null)
			{
				UpdateComponent();
			}
			else
			{
				StartCoroutine(WaitInitLanguageSettings());
			}
		}
		private IEnumerator WaitInitLanguageSettings()
		{
			// Polls once per frame and keeps waiting for as long as InitLanguage has not been
			// called.
			while (LanguageSettings.languageManager == null)
			{
				yield return null;
			}

			UpdateComponent();
		}
		public void UpdateComponent()
		{
			for (int i = 0; i < m_listComponents.Length; i++)
			{
				m_listComponents[i].SetObject(LanguageSettings.currentLanguage);
			}
		}
	}

}
