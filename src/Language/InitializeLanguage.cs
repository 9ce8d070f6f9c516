/*
 * Calls LanguageSettings.InitLanguage from Awake so the language services exist early.
 */
using UnityEngine;

namespace Language
{
	public class InitializeLanguage : MonoBehaviour
	{
		private void Awake()
		{
			LanguageSettings.InitLanguage(); 
		}
	}
}
