namespace Language.Components
{
	/// <summary>
	/// A language component under a LanguageSettings root: shows its content in the given language.
	/// </summary>
	public interface IObjectLanguageSettings
	{
		void SetObject(SystemLanguage language);
	}
}
