/// <summary>
/// Two contracts using Language.SystemLanguage: one looks up strings by id, the other tracks
/// current and supported languages.
/// </summary>
public interface ILanguageDAO{
	string GetString(string id);
	string GetString(string id, Language.SystemLanguage language);
	void SetCurrentLanguage(Language.SystemLanguage language);

}


public interface ILanguageManager{
	Language.SystemLanguage GetCurrentLanguage();
	void SetCurrentLanguage(Language.SystemLanguage language);
	Language.SystemLanguage[] GetLanguagesSupported();
}
