/*
 * Singleton that tracks which customization set the selected character has fully equipped and
 * drives the game flow around sets. It listens for saved customization changes, purchases and
 * character switches. InitializeSet recomputes the set, swaps music to the set prefab's database
 * or back to the default, and broadcasts ChangeEquippedSet, which SetCustomization handles. Buying
 * a part that completes a set opens or updates a popup. It also decides when to offer a try-set
 * popup, and stores a one-shot "next try" set and character in FilePlayerPrefs that
 * GetCurrentCharacter consumes.
 */
using BR;
using BR.Attachment;
using BR.Store;
using AlbeTix;
using AlbeTix.Store;
using System;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using BR2.Sound;

public class SetManager : Singleton<SetManager>
{
    [Header("Current Set")]
	public CharacterCustomizationSet equippedSetType;

    /// <summary>
    /// Resources folder for set prefabs; the set enum name is appended to it.
    /// </summary>
    private string      root = "Customization/Sets/";

    /// <summary>
    /// FilePlayerPrefs keys for the one-shot try set and try character.
    /// </summary>
    private string      m_nextTrySet = "NextTrySet";
    private string      m_nextTryCharacter = "NextTryCharacter";

	/// <summary>
	/// FilePlayerPrefs keys for semicolon-separated progress values at which a try popup has
	/// already been shown.
	/// </summary>
	private string		m_setsTryEndlessString = "TrySetPopupEndless";
	private string		m_setsTryLevelsString = "TrySetPopupLevels";

    /// <summary>
    /// Semicolon-separated progress values that trigger the levels popup, plus the random chance
    /// compared in IsTrySetAvailable. Start can replace both from remote config, with these as
    /// defaults.
    /// </summary>
    private string		m_setsTryPopupLevels = "6;12";
    private int			m_setsTryPopupLevelsProbability = 5;

    private string		m_setsTryPopupEndless = "3;7";
    private int			m_setsTryPopupEndlessProbability = 5;

    void Awake()
    {
        Messenger.AddListener<string>(BusEvent.CustomizationEvents.SavedCustomizationChanged, OnPartChanged);
        Messenger.AddListener<Product>(BusEvent.InventoryEvents.ProductPurchased, OnProductPurchased);
        Messenger.AddListener<CharacterType>(BusEvent.InventoryEvents.SelectedCharacterChanged, OnSelectedCharacterChanged);
    }

    void Start()
    {
		m_setsTryPopupLevels = BxRemoteConfig.instance.GetStringProperty("sets_try_popup_levels", m_setsTryPopupLevels);
		m_setsTryPopupLevelsProbability = BxRemoteConfig.instance.GetIntProperty("sets_try_popup_levels_probability", m_setsTryPopupLevelsProbability);
		m_setsTryPopupEndless = BxRemoteConfig.instance.GetStringProperty("sets_try_popup_endless", m_setsTryPopupEndless);
		m_setsTryPopupEndlessProbability = BxRemoteConfig.instance.GetIntProperty("sets_try_popup_endless_probability", m_setsTryPopupEndlessProbability);

		// The saved string is keyed by the selected character's name plus "Customization". When
		// nothing is saved it is empty, which yields None.
		InitializeSet(FilePlayerPrefs.GetString(BusInventory.Instance.selectedCharacter.ToString() + "Customization", string.Empty));
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        Messenger.RemoveListener<string>(BusEvent.CustomizationEvents.SavedCustomizationChanged, OnPartChanged);
        Messenger.RemoveListener<Product>(BusEvent.InventoryEvents.ProductPurchased, OnProductPurchased);
        Messenger.RemoveListener<CharacterType>(BusEvent.InventoryEvents.SelectedCharacterChanged, OnSelectedCharacterChanged);
    }

    /// <summary>
    /// Applies the same all-four-parts rule as GetCurrentSet, but against a given inventory. It
    /// requires each of H, C, L and B to appear with three characters after it; otherwise IndexOf
    /// gives -1 and Substring throws.
    /// </summary>
    public static CharacterCustomizationSet CheckSet(BusInventory inventory, string characterCustomization)
    {
        CharacterCustomizationSet set = CharacterCustomizationSet.None;

        if (!string.IsNullOrEmpty(characterCustomization)) {
            string hatCustomization = characterCustomization.Substring(characterCustomization.IndexOf('H'), 4);
            string glovesCustomization = characterCustomization.Substring(characterCustomization.IndexOf('C'), 4);
            string bootsCustomization = characterCustomization.Substring(characterCustomization.IndexOf('L'), 4);
            string bodyCustomization = characterCustomization.Substring(characterCustomization.IndexOf('B'), 4);

            CharacterCustomizationSet hatSet = inventory.GetCharacterCustomizationPartById(hatCustomization).set;

            string[] customizations = { glovesCustomization, bootsCustomization, bodyCustomization };
            bool equalSetParts = true;
            for (int i = 0; equalSetParts && i < customizations.Length; i++) {
                BusCharacterCustomizationPartProduct part = inventory.GetCharacterCustomizationPartById(customizations[i]);
                equalSetParts = part.set == hatSet;
            }

            if (equalSetParts) {
                set = hatSet;
            }
        }
        return set;
    }

    void OnSelectedCharacterChanged(CharacterType type)
    {
        InitializeSet(FilePlayerPrefs.GetString(type.ToString() + "Customization", string.Empty)); 
    }

    void OnProductPurchased(Product product)
    {
        if (product is BusCharacterCustomizationPartProduct) {
            BusCharacterCustomizationPartProduct customProduct = (BusCharacterCustomizationPartProduct)product;
            // A part that belongs to no set never counts as completing one.
            bool setComplete = customProduct.set == CharacterCustomizationSet.None ? false : IsSetComplete(customProduct.set);
            if (setComplete) {
                List<BusCharacterCustomizationPartProduct> parts = BusInventory.Instance.GetSetParts(customProduct.set);
                int lastGUI = GUIManager.instance.currentGUIId;
                // If popup 38 is not already open, it is shown and given the set, its parts and
                // the GUI id that was current before it. Otherwise the open popup only switches to
                // sub-GUI 1 with the set and parts.
                if (!GUIManager.instance.Contains(38)) {
                    GUIManager.instance.ShowPopup(38, "index", 1);
                    GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "setType", customProduct.set, "products", parts, "currentGUI", lastGUI);
                } else {
                    GUISubGUIBase currentSetGUI = GUIManager.instance.currentGUI as GUISubGUIBase;
                    Dictionary<object, object> extras = new Dictionary<object, object>{ { "setType", customProduct.set }, { "products", parts } };
                    currentSetGUI.ShowSubGui(1, extras);
                }
            }
        }
    }

    void OnPartChanged(string characterCustomization)
    {
        InitializeSet(characterCustomization);
    }

    public void InitializeSet(string characterCustomization)
    {
        Debug.LogFormat("SetManager.InitializeSet {0}", characterCustomization);

        CharacterCustomizationSet currentSet = GetCurrentSet(characterCustomization);

		// Only a change of set swaps music and broadcasts. If the prefab fails to load, the music
		// is left as it is, but the broadcast still fires.
		if(equippedSetType != currentSet)
		{
            equippedSetType = currentSet;

			if(equippedSetType != CharacterCustomizationSet.None)
			{
                SetController set = Resources.Load(root + equippedSetType, typeof(SetController)) as SetController;
                if (set != null) {
                    SoundManager.Instance.ReplaceMusicDataBase(set.musicDatabase);
                }
			}
			else
			{
                SoundManager.Instance.ReplaceDefaultMusicDataBase(null);
			}

            Messenger.Broadcast(BusEvent.CustomizationEvents.ChangeEquippedSet);
		}
    }

    void SetMusic()
    {        
    }

    void ResetMusic()
    {
        SoundManager.Instance.ReplaceDefaultMusicDataBase(null);
    }

    /// <summary>
    /// Returns the hat's set only when the gloves, boots and body parts share it; null or empty
    /// input gives None.
    /// </summary>
    private CharacterCustomizationSet GetCurrentSet(string characterCustomization = null)
    {
        CharacterCustomizationSet set = CharacterCustomizationSet.None;

        if (!string.IsNullOrEmpty(characterCustomization)) {
            string hatCustomization = GetCustomizationString(characterCustomization, "H");
            string glovesCustomization = GetCustomizationString(characterCustomization, "C");
            string bootsCustomization = GetCustomizationString(characterCustomization, "L");
            string bodyCustomization = GetCustomizationString(characterCustomization, "B");

            CharacterCustomizationSet hatSet = BusInventory.Instance.GetCharacterCustomizationPartById(hatCustomization).set;
            List<string> customizations = new List<string>() { glovesCustomization, bootsCustomization, bodyCustomization };

            bool equalSetParts = true;
            for (int i = 0; equalSetParts && i < customizations.Count; i++) {
                BusCharacterCustomizationPartProduct part = BusInventory.Instance.GetCharacterCustomizationPartById(customizations[i]);
                equalSetParts = part.set == hatSet;
            }

            if (equalSetParts) {
                set = hatSet;
            }
        }
        return set;
    }

    /// <summary>
    /// Returns the flag letter and the three characters after its first occurrence, or null when
    /// the letter is absent.
    /// </summary>
    private string GetCustomizationString(string customization, string flag)
    {
        string str = null;
        int index = customization.IndexOf(flag);
        if (index > -1) {
            str = customization.Substring(index, 4);
        }
        return str;
    }

    /// <summary>
    /// Joins the ids of all parts in the set, with no separator, in the order GetSetParts returns
    /// them.
    /// </summary>
    public string GetCharacterCustomizationString(CharacterCustomizationSet set)
    {
        string characterCustomizationString = string.Empty;
        List<BusCharacterCustomizationPartProduct> setParts = BusInventory.Instance.GetSetParts(set);
        foreach (BusCharacterCustomizationPartProduct part in setParts) {
            characterCustomizationString += part.id;
        }
        return characterCustomizationString;
    }

	/// <summary>
	/// Returns false at once when every set is bought. For GUI 1 (endless) or 29 (levels), the
	/// popup shows when progress is a configured value not yet recorded, or on a random roll. Each
	/// time it shows, progress is appended to the stored list, even on a roll. Example: config
	/// "3;7", stored "3", progress 7 gives true, and stored becomes "3;7". Other GUI ids always
	/// give false.
	/// </summary>
	public bool IsTrySetAvailable(int guiID, int progress)
    {
        CharacterCustomizationSet notPurchased = GetRandomNotPurchasedSet();
        if (notPurchased == CharacterCustomizationSet.None)
        {
            return false;
        }

        // Integer Range excludes 100, so the roll is 0 to 99. With a probability of 5, rolls 0
        // through 5 pass: six in a hundred.
        int	randomFactor = UnityEngine.Random.Range(0, 100);
        bool showSet = false;

		switch (guiID)
		{
			case 1:
				string endlessProgress = FilePlayerPrefs.GetString(m_setsTryEndlessString, string.Empty);
				string[] popupEndlessProgress = m_setsTryPopupEndless.Split(';');
				string[] progresses = endlessProgress.Split(';');
				if ((Array.IndexOf(popupEndlessProgress, progress.ToString()) > -1 && Array.IndexOf(progresses, progress.ToString()) == -1) || randomFactor <= m_setsTryPopupEndlessProbability)
				{
					// An empty stored list becomes just the progress value; otherwise ";progress"
					// is appended.
					endlessProgress = (endlessProgress != string.Empty) ? string.Format("{0};{1}", endlessProgress, progress) : progress.ToString();
					FilePlayerPrefs.SetString(m_setsTryEndlessString, endlessProgress);
					showSet = true;
				}
				break;

			case 29:
				string levelsProgress = FilePlayerPrefs.GetString(m_setsTryLevelsString, string.Empty);
				string[] popupLevelsProgress = m_setsTryPopupLevels.Split(';');
				string[] levelsProgresses = levelsProgress.Split(';');
				if ((Array.IndexOf(popupLevelsProgress, progress.ToString()) > -1 && Array.IndexOf(levelsProgresses, progress.ToString()) == -1) || randomFactor <= m_setsTryPopupLevelsProbability)
				{
					levelsProgress = (levelsProgress != string.Empty) ? string.Format("{0};{1}", levelsProgress, progress) : progress.ToString();
					FilePlayerPrefs.SetString(m_setsTryLevelsString, levelsProgress);
					showSet = true;
				}
				break;

		    default:
				break;
		}
		return showSet;
	}

	/// <summary>
	/// Picks uniformly among the sets not yet purchased; returns None when there are none.
	/// </summary>
	public CharacterCustomizationSet GetRandomNotPurchasedSet()
	{
	    CharacterCustomizationSet notPurchased = CharacterCustomizationSet.None;
	    List<CharacterCustomizationSet> notPurchasedSets = BusInventory.Instance.GetNotPurchasedSets();
	    if (notPurchasedSets.Count > 0)
	    {
	        int index = UnityEngine.Random.Range(0, notPurchasedSets.Count);
	        notPurchased = notPurchasedSets[index];
	    }
	    return notPurchased;
	}

	public bool IsSetComplete(CharacterCustomizationSet set)
	{
	    List<BusCharacterCustomizationPartProduct> parts = BusInventory.Instance.GetSetPartsBought(set);
	    bool complete = false;
	    // Complete means at least four bought parts, matching the four slots read by
	    // GetCurrentSet.
	    if (parts.Count >= 4)
	        complete = true;
	    return complete;
	}

    public CharacterType GetCharacterTypeOfSet(CharacterCustomizationSet set)
    {
        return BusInventory.Instance.GetCharacterTypeOfSet(set);
    }

	/// <summary>
	/// Consumes the one-shot try values. Both reads reset their keys, so a second call in a row
	/// spawns the selected character. With a try set, the try character is spawned and forced to
	/// wear every part of that set; otherwise the selected character is spawned. The character is
	/// built before it is returned.
	/// </summary>
	public BusRushCharacter GetCurrentCharacter()
	{
        CharacterType nextTryCharacter = SetManager.Instance.GetCleanNextTryCharacter();
		CharacterCustomizationSet nextTrySet = SetManager.Instance.GetCleanNextTrySet();
        PrefabManager prefManager = FindObjectOfType(typeof(PrefabManager)) as PrefabManager;
        BusRushCharacter character;
		if (nextTrySet != CharacterCustomizationSet.None)
		{
            character = GameObject.Instantiate(prefManager.GetCharacter(nextTryCharacter)) as BusRushCharacter;
			string setCodification = SetManager.Instance.GetCharacterCustomizationString(nextTrySet);
			character.customization.customizationForce = setCodification;
		}
		else
		{
            character = Instantiate(prefManager.GetCharacter(BusInventory.Instance.selectedCharacter)) as BusRushCharacter;
		}
		character.customization.BuildCharacter();
		return character;
	}

	public void SetNextTrySet(CharacterCustomizationSet set)
	{
		FilePlayerPrefs.SetInt(m_nextTrySet, (int)set);
	}

    public void SetNextTryCharacter(CharacterType character)
    {
        FilePlayerPrefs.SetInt(m_nextTryCharacter, (int)character);
    }

	public CharacterCustomizationSet GetCleanNextTrySet()
	{
		CharacterCustomizationSet nextTrySet = GetNextTrySet();
		// Cleared right after reading, so a try set applies to one call only.
		SetNextTrySet(CharacterCustomizationSet.None);
		return nextTrySet;
	}

    public CharacterType GetCleanNextTryCharacter()
    {
        CharacterType nextTryCharacter = GetNextTryCharacter();
		// Resets to the currently selected character rather than to a default, so the next read
		// returns that character.
		SetNextTryCharacter(BusInventory.Instance.selectedCharacter);
        return nextTryCharacter;
    }

	public CharacterCustomizationSet GetNextTrySet()
	{
		CharacterCustomizationSet nextTrySet = (CharacterCustomizationSet)FilePlayerPrefs.GetInt(m_nextTrySet, (int)CharacterCustomizationSet.None);
		return nextTrySet;
	}

    public CharacterType GetNextTryCharacter()
    {
        // Falls back to the enum's default value, 0, when nothing is stored.
        CharacterType nextTryCharacter = (CharacterType)FilePlayerPrefs.GetInt(m_nextTryCharacter, (int)default(CharacterType));
        return nextTryCharacter;
    }
}
