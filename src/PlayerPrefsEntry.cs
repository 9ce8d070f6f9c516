using UnityEngine;

/// <summary>
/// An entry within the player prefs editor. 
/// Used during GUI rendering to update existing 
/// values and set new ones. 
/// </summary>
public class PlayerPrefsEntry
{
    /// <summary>
    /// Values outside these three members are handled as String by the switches below.
    /// </summary>
    public enum ValueType { String, Float, Int };

	public ValueType Type;
    public bool IsSelected;
    public bool HasChanged;

    string key;
    object value;
    object defaultValue;

    private const string UNIQUE_STRING  = "STRING_VALUE_NOT_SET";
    private const int UNIQUE_INT        = -985548995;
    private const float UNIQUE_FLOAT    = -9.956547e+08F;

    #region Constructors
    /// <summary>
    /// The constructors only set the key field, so value stays null until Key is set or
    /// RetrieveValue runs, and SaveChanges refuses a null value.
    /// </summary>
    public PlayerPrefsEntry(string key, string value)
    {
        this.key = key;
        defaultValue = value;            
        Type = ValueType.String;
    }
    public PlayerPrefsEntry(string key, float value)
    {
        this.key = key;
        defaultValue = value;
        Type = ValueType.Float;
    }
    public PlayerPrefsEntry(string key, int value)
    {
        this.key = key;
        defaultValue = value;
        Type = ValueType.Int;
    }
    #endregion

    #region Sorting Methods
	/// <summary>
	/// Used to sort the prefs according to key in ascending order (A to Z)
	/// </summary>
	/// <returns>An integer that is equal to, less or greater than 0.</returns>
	public static int SortByNameAscending (PlayerPrefsEntry a, PlayerPrefsEntry b){ return string.Compare (a.Key, b.Key); }
	/// <summary>
	/// Used to sort the prefs according to key in descending order (Z to A)
	/// </summary>
	/// <returns>An integer that is equal to, less or greater than 0.</returns>
	public static int SortByNameDescending (PlayerPrefsEntry a, PlayerPrefsEntry b){ return string.Compare (b.Key, a.Key); }
    #endregion

    #region Instance Methods

    /// <summary>
    /// Saves this instance.
    /// </summary>
    public bool SaveChanges()
	{
        bool success = false;

        if (value != null) 
		{
			if (HasChanged) 
			{
				// Each cast must match the boxed type that RetrieveValue stores for this Type; a
				// mismatch throws InvalidCastException.
				switch (Type) 
				{
                    case ValueType.String:
                    default:
                        FilePlayerPrefs.SetString(Key, (string)value); 
						Debug.LogFormat("PlayerPrefsEntry.SaveChanges: {0} Value set as string!", key);
                    break;

                    case ValueType.Float:
                        FilePlayerPrefs.SetFloat(Key, (float)value); 
						Debug.LogFormat("PlayerPrefsEntry.SaveChanges: {0} Value set as float!", key);
                    break;

                    case ValueType.Int:
                        FilePlayerPrefs.SetInt(Key, (int)value); 
						Debug.LogFormat("PlayerPrefsEntry.SaveChanges: {0} Value set as int!", key);
                    break;
				}
				success = true;
			} 
			else 
			{
				Debug.LogFormat("PlayerPrefsEntry.SaveChanges: {0} Value not changed!", key);
				success = false;
			}
		} 
		else 
		{
			Debug.LogFormat("PlayerPrefsEntry.SaveChanges: {0} Value is null!", key);
			success = false;
		}
		// Cleared on every path, including null and unchanged values.
		HasChanged = false;
        return success;
	}
    public void RevertChanges()
    {
        RetrieveValue(); 
    }

	public void RetrieveValue()
	{
        bool newPref = false;

		switch (Type) 
		{
            case ValueType.String:
            default:
                // Probing with a sentinel default tells whether the key is stored at all. A stored
                // value equal to the sentinel also counts as new.
                newPref = FilePlayerPrefs.GetString(Key, UNIQUE_STRING) == UNIQUE_STRING;
                Value = FilePlayerPrefs.GetString(Key, (string)defaultValue); 
            break;

            case ValueType.Float:
                newPref = FilePlayerPrefs.GetFloat(Key, UNIQUE_FLOAT) == UNIQUE_FLOAT;

                Value = FilePlayerPrefs.GetFloat(Key, (float)defaultValue); 
                break;

            case ValueType.Int:
                newPref = FilePlayerPrefs.GetInt(Key, UNIQUE_INT) == UNIQUE_INT;

                Value = FilePlayerPrefs.GetInt(Key, (int)defaultValue); 
                break;
		}  

        // Overrides the flag set by the Value setter: only a key missing from the store is marked
        // changed, so the next SaveChanges writes it.
        HasChanged = newPref;
	}
    #endregion

    #region Properties
	public string Key 
	{
		get { return key; }
        set 
        {
            key = value;
            RetrieveValue();
        }
	}

    public object Value
    {
		get { return value; }
		set 
		{
            // An equal value leaves HasChanged as it was. A boxed int never equals a boxed float,
            // even 3 and 3.0.
            if (!value.Equals(this.value))
            {
                this.value = value; 
                this.HasChanged = true;
            }
		}
    }
    #endregion
}
