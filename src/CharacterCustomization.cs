/*
 * Builds a character's look from a customization string of four four-character part ids, such as
 * H000C000L000B000, each a part letter followed by three characters. Each id names a
 * ClothCharacterAttachment prefab under the Resources path Customization/<part folder>, which is
 * instantiated and attached to the armature. The shown string is kept in
 * currentPlayerCustomizationSettings. The saved string lives in FilePlayerPrefs under a key built
 * from the character type. Awake seeds it from the template, Start builds from it or from a forced
 * string, and SetPart and SaveCurrentCustomization write it back.
 */
using System;
using UnityEngine;
using BR;
using BR.Attachment;
using BR.Store;

[RequireComponent(typeof(CharacterArmature))]
public class CharacterCustomization : MonoBehaviour
{
    private CharacterType characterType;
    private CharacterArmature m_characterArmature;
    private BusRushCharacter m_character;

    private string m_customizationId;

    /// <summary>
    /// Serves both as the initial shown string and as the saved default; its letters H, C, L and B
    /// locate each part.
    /// </summary>
    [SerializeField]
    private string m_customizationTemplate = "H000C000L000B000";
    private string m_resourcesPath = "Customization";
    private string m_headFolder = "Head";
    private string m_chestFolder = "Chest";
    private string m_legsFolder = "Legs";
    private string m_bootsFolder = "Boots";

    /// <summary>
    /// Assigning through the property also rebuilds the look; writing this public field directly
    /// does not.
    /// </summary>
    public string m_currentPlayerCustomizationSettings;

    public string currentPlayerCustomizationSettings
    {
        get => m_currentPlayerCustomizationSettings;
        set
        {
            m_currentPlayerCustomizationSettings = value;
            ChangeByCustomizationString(m_currentPlayerCustomizationSettings);
        }
    }

    /// <summary>
    /// Falls back to the template when nothing is saved under the key.
    /// </summary>
    public string savedPlayerCustomizationSettings => FilePlayerPrefs.GetString(m_customizationId, m_customizationTemplate);
    
    public string customizationTemplate => m_customizationTemplate;

    /// <summary>
    /// A non-empty value replaces the saved string when BuildCharacter runs.
    /// </summary>
    [SerializeField]
    private string m_customizationForce;

    public string customizationForce
    {
        get => m_customizationForce;
        set => m_customizationForce = value;
    }

    public string headDefault => GetCustomizationString(m_customizationTemplate, CustomizationPart.H.ToString());
    public string chestDefault => GetCustomizationString(m_customizationTemplate, CustomizationPart.C.ToString());
    public string legsDefault => GetCustomizationString(m_customizationTemplate, CustomizationPart.L.ToString());
    public string bootsDefault => GetCustomizationString(m_customizationTemplate, CustomizationPart.B.ToString());

    private bool m_characterInitialized = false;
    public bool characterInitialized
    {
        get => m_characterInitialized;
        set => m_characterInitialized = value;
    }

    private Action<string> m_onPartChanged;

    public Action<string> onPartChanged
    {
        get => m_onPartChanged;
        set => m_onPartChanged = value;
    }

    private void Awake()
    {
        Debug.Log("Awake");
        // Starts from the template so ChangePart can find each part letter in the string it edits.
        m_currentPlayerCustomizationSettings = m_customizationTemplate;
        m_character = GetComponentInParent<BusRushCharacter>();
        characterType = m_character.characterType;
        m_characterArmature = m_character.armature;
        // The key is the enum name followed by Customization, so each character type has one saved
        // string.
        m_customizationId = characterType + "Customization";

        SetCharacterCustomization();

        // Reset after setup, so Start builds the look unless something built it between Awake and
        // Start.
        characterInitialized = false;
    }
    
    private void Start()
    {
        Debug.Log("Start");

        if (!characterInitialized) 
            BuildCharacter();
    }

    public void BuildCharacter()
    {
        Debug.Log("BuildCharacter");

        string currentCustomization;
        if (m_customizationForce.Equals(string.Empty))
        {
            currentCustomization = FilePlayerPrefs.GetString(m_customizationId, m_customizationTemplate);
        }
        else
        {
            currentCustomization = m_customizationForce;
        }

        // Only shows the look; nothing is saved here.
        ChangeByCustomizationString(currentCustomization);

        characterInitialized = true;
    }

    public void ChangeByCustomizationString(string customization)
    {
        Debug.Log("ChangeByCustomizationString");
        string headId = GetCustomizationString(customization, CustomizationPart.H.ToString());
        string chestId = GetCustomizationString(customization, CustomizationPart.C.ToString());
        string legsId = GetCustomizationString(customization, CustomizationPart.L.ToString());
        string bootId = GetCustomizationString(customization, CustomizationPart.B.ToString());

        // Parts are attached head, chest, legs, boots; an id without a prefab is skipped and the
        // current piece stays.
        ChangePart(headId);
        ChangePart(chestId);
        ChangePart(legsId);
        ChangePart(bootId);
        
        Debug.Log("CurrentCustomization: " + m_currentPlayerCustomizationSettings);

        characterInitialized = true;

        // Called once after all four parts are attached.
        m_characterArmature.RebindAnimatorBonesPreservingState();
    }

    public void ChangePart(string attachmentId)
    {
        Debug.Log("ChangePart");
        ClothCharacterAttachment attachmentPrefab = LoadPart(attachmentId);
        
        if(attachmentPrefab != null)
        {
            // Created under this object, then moved by Attach onto the armature bone, where pieces
            // with an overlapping replace bitmask are detached.
            ClothCharacterAttachment attachmentInstance = Instantiate(attachmentPrefab, transform);
            attachmentInstance.Attach(m_characterArmature);
            attachmentInstance.gameObject.SetLayerRecursive(this.gameObject.layer);

            // The position passed is the first occurrence of the id's letter, for example index 4
            // for C in H000C000L000B000.
            m_currentPlayerCustomizationSettings = m_currentPlayerCustomizationSettings
                     .ReplaceAtIndex(m_currentPlayerCustomizationSettings.IndexOf(attachmentId[0]), attachmentId);
            // Listeners get the whole shown string, not just the changed id.
            m_onPartChanged?.Invoke(m_currentPlayerCustomizationSettings);
            
            Messenger.Broadcast(BusEvent.CustomizationEvents.ChangePart, m_character, attachmentId);
        }
    }

    

    public void SaveCurrentCustomization()
    {
        // Writes and broadcasts only when the shown string differs from the saved one.
        if (savedPlayerCustomizationSettings != currentPlayerCustomizationSettings)
        {
            FilePlayerPrefs.SetString(m_customizationId, currentPlayerCustomizationSettings);
            Messenger.Broadcast(BusEvent.CustomizationEvents.SavedCustomizationChanged, savedPlayerCustomizationSettings);
        }
    }
    
    private void SavePartCustomization(string value)
    {
        Debug.Log("SaveCustomization");

        // Uses an empty default here, unlike elsewhere; Awake has already seeded the key with the
        // template.
        string currentCustomization = FilePlayerPrefs.GetString(m_customizationId, string.Empty);

        if (ReplaceCustomizationString(ref currentCustomization, value))
        {
            FilePlayerPrefs.SetString(m_customizationId, currentCustomization);
            Messenger.Broadcast(BusEvent.CustomizationEvents.SavedCustomizationChanged, savedPlayerCustomizationSettings);
        }
    }

    /// <summary>
    /// Saves one part id without changing what is shown, and only when a prefab for it loads.
    /// </summary>
    public void SetPart(string attachmentId)
    {
        Debug.Log("SetPart");

        ClothCharacterAttachment attachmentPrefab = LoadPart(attachmentId);

        if (attachmentPrefab != null)
        {
            SavePartCustomization(attachmentId);
        }
    }

    private ClothCharacterAttachment LoadPart(string attachmentId)
    {
        Debug.Log("LoadPart");

        string attachmentFolder = GetFolderByAttachmentId(attachmentId);
        // For example, H012 loads Customization/Head/H012 as a ClothCharacterAttachment; a missing
        // or differently typed asset gives null.
        ClothCharacterAttachment item = (ClothCharacterAttachment)Resources.Load(String.Join("/", m_resourcesPath, attachmentFolder, attachmentId), typeof(ClothCharacterAttachment));

        return item;
    }

    private string GetFolderByAttachmentId(string attachmentId)
    {
        Debug.LogFormat("GetFolderByAttachmentId {0}", attachmentId);
        // The first character picks the folder; any other letter gives null.
        string folder = attachmentId[0] == 'H' ? m_headFolder :
                        attachmentId[0] == 'C' ? m_chestFolder :
                        attachmentId[0] == 'L' ? m_legsFolder :
                        attachmentId[0] == 'B' ? m_bootsFolder : null;
        return folder;
    }

    private void SetCharacterCustomization()
    {
        Debug.Log("SetCharacterCustomization");
        if (!FilePlayerPrefs.HasKey(m_customizationId))
        {
            FilePlayerPrefs.SetString(m_customizationId, m_customizationTemplate);
        }
    }

    public string GetCustomization(CustomizationPart partID)
    {
        Debug.Log("GetCustomization");
        string customization = FilePlayerPrefs.GetString(m_customizationId, m_customizationTemplate);
        string value = GetCustomizationString(customization, partID.ToString());

        return value;
    }

    /// <summary>
    /// Same four-character extraction as GetCustomizationString, but static and keyed by the enum
    /// name.
    /// </summary>
    public static string GetPartID(string customization, CustomizationPart partID)
    {
        string value = null;
        int index = customization.IndexOf(partID.ToString());
        
        if (index > -1)
        {
            value = customization.Substring(index, 4);
        }

        return value;
    }
    
    /// <summary>
    /// Takes four characters from the first occurrence of flag: for H012C003L000B007 and C, index 4
    /// gives C003; a missing flag gives null.
    /// </summary>
    private string GetCustomizationString(string customization, string flag)
    {
        Debug.Log("GetCustomizationString");
        string value = null;
        int index = customization.IndexOf(flag);
        
        if (index > -1)
        {
            value = customization.Substring(index, 4);
        }

        return value;
    }

    /// <summary>
    /// For H000C000L000B000 and L005, L is at index 8, so the result is H000C000L005B000. Any
    /// four-character value returns true, even when its letter is absent and the string stays
    /// unchanged; other lengths return false.
    /// </summary>
    private bool ReplaceCustomizationString(ref string customization, string value)
    {
        Debug.Log("ReplaceCustomizationString");
        if (value.Length == 4)
        {
            int index = customization.IndexOf(value[0]);
            
            if (index > -1)
            {
                customization = customization.Remove(index, 4);
                customization = customization.Insert(index, value);
            }

            return true;
        }

        return false;
    }
}
