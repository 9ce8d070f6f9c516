/*
 * Keeps a character's worn set in step with its customization string. On Start, on the
 * part-changed event and on the equipped-set messages, CheckSet finds which set, if any, all four
 * parts share. When that differs from the current set, it undoes the old set's sound, animator and
 * items, destroys the old instance with its effects, then loads the new set prefab from Resources
 * and instantiates it under this object. ConfigureSet then applies the new set's sound database,
 * animator and items.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using BR;
using BR.Store;
using BR.Attachment;
using UI;

public class SetCustomization : MonoBehaviour
{
    private BusRushCharacter      m_character;
    public  SetController currentSetObj;
    public CharacterCustomizationSet currentSetType;
    /// <summary>
    /// The set whose sound, animator and items are applied. ResetSet undoes them through this
    /// field, so it must still point at the old set when CheckSet calls ResetSet.
    /// </summary>
    private SetController         m_currentSet;

    [SerializeField]
    private RuntimeAnimatorController m_defaultAnimator;

    private GameObject    m_itemInstance;
    private GameObject    m_itemMenuInstance;

    /// <summary>
    /// Keeps ConfigureSet from reapplying a set type already equipped; ResetSet sets it back to
    /// None.
    /// </summary>
    private CharacterCustomizationSet  m_currentEquipSetType;

    void Awake()
    {
        m_character = GetComponentInParent<BusRushCharacter>();
        Messenger.AddListener(BusEvent.CustomizationEvents.ChangeEquippedSet, OnSetChanged);
        Messenger.AddListener(BusEvent.CustomizationEvents.RemoveEquippedSet, OnSetRemoved);

        // Subscribed in Awake, so changes made before Start are also seen; OnDestroy removes it.
        m_character.customization.onPartChanged += CheckSet;
    }

    void OnDestroy()
    {
        Messenger.RemoveListener(BusEvent.CustomizationEvents.ChangeEquippedSet, OnSetChanged);
        Messenger.RemoveListener(BusEvent.CustomizationEvents.RemoveEquippedSet, OnSetRemoved);

        m_character.customization.onPartChanged -= CheckSet;
    }

	void Start()
    {
        CheckSet(m_character.customization.currentPlayerCustomizationSettings);
	}

	public void CheckSet(string characterCustomization)
    {
        CharacterCustomizationSet currentSet = GetCurrentSet(characterCustomization);

        // Nothing happens when the computed set equals the current one, so repeated messages for
        // an unchanged customization do no work.
        if (currentSetType != currentSet) {
            ResetSet();

            if (currentSetObj != null) {
                for (int i = 0; i < currentSetObj.effects.Count; i++) {
                    currentSetObj.effects[i].effect.Destroy();
                }
                // DestroyImmediate removes the old set object at once, before the new one is
                // instantiated under the same parent.
                DestroyImmediate(currentSetObj.gameObject);
            }

            currentSetType = currentSet;

            if (currentSetType != CharacterCustomizationSet.None) {
                // The enum name is appended to the path, so each set value needs a prefab of the
                // same name in that folder.
                SetController set = Resources.Load("Customization/Sets/" + currentSetType, typeof(SetController)) as SetController;
                currentSetObj = Instantiate(set, transform);
                ConfigureSet();
            }
        }
	}

    /// <summary>
    /// Returns the hat's set only if the gloves, boots and body parts report that same set; the
    /// loop stops at the first mismatch. Null or empty input gives None. Example: hat, gloves and
    /// boots in one set with body in another returns None.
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
    /// Takes the flag letter plus the next three characters, starting at the letter's first
    /// occurrence anywhere in the string; returns null when the letter is absent.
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

    void OnSetChanged()
    {
        CheckSet(m_character.customization.currentPlayerCustomizationSettings);
    }

    private void OnSetRemoved()
    {
        CheckSet(m_character.customization.currentPlayerCustomizationSettings);
    }

    public void ConfigureSet()
    {
        m_currentSet = currentSetObj;

        // Skips when this set type is already equipped.
        if (m_currentSet != null && m_currentSet.setType != m_currentEquipSetType) {
            m_character.soundCharacter.ReplaceSoundDataBase(m_currentSet.characterSoundDatabase);

            SetAnimator(m_currentSet.animator);
            SetItems();

            m_currentEquipSetType = m_currentSet.setType;
        }
    }

    public void ResetSet()
    {
        // Does nothing until ConfigureSet has stored a set.
        if (m_currentSet != null) {
            m_character.soundCharacter.ReplaceDefaultSoundDataBase(null);

            SetAnimator(m_defaultAnimator);
            ResetItems();

            m_currentEquipSetType = CharacterCustomizationSet.None;
        }
    }

    private void SetAnimator(RuntimeAnimatorController animator)
    {
        // A null controller leaves the current animator in place, so a set without an override
        // keeps whatever is active.
        if (animator != null) {
            m_character.armature.animator.runtimeAnimatorController = animator;
        }
    }

	void SetItems()
    {
        // Clears this set's earlier instances before creating new ones, so repeated calls do not
        // stack attachments.
        ResetItems();

        // Menu attachments are added only while the current GUI id is one of these values.
        int[] menuIDs = { 4, 16, 40, 7, 38 };
        if (menuIDs.Contains(GUIManager.instance.currentGUIId) && m_currentSet.itemMenus != null) {
			m_currentSet.itemMenuInstances = new GameObject[m_currentSet.itemMenus.Length];
			for (int i = 0; i < m_currentSet.itemMenus.Length; i++) {
				CharacterAttachment attachmentIns = Instantiate(m_currentSet.itemMenus[i]);
				// Gives the whole attachment the character's layer.
				attachmentIns.gameObject.SetLayerRecursive(m_character.gameObject.layer);
				// The attachment's first child is what gets recorded, and it is what ResetItems
				// later destroys.
				m_currentSet.itemMenuInstances[i] = attachmentIns.transform.GetChild(0).gameObject;
				attachmentIns.Attach(m_character.armature);
			}
		}

        if (m_currentSet.items != null) {
            m_currentSet.itemInstances = new GameObject[m_currentSet.items.Length];

            for (int i = 0; i < m_currentSet.items.Length; i++) {
                CharacterAttachment attachmentIns = Instantiate(m_currentSet.items[i]);
                attachmentIns.gameObject.SetLayerRecursive(m_character.gameObject.layer);
                m_currentSet.itemInstances[i] = attachmentIns.transform.GetChild(0).gameObject;
                attachmentIns.Attach(m_character.armature);
            }
        }
	}

    void ResetItems()
    {
        if (m_currentSet.itemInstances != null) {
            for (int i = 0; i < m_currentSet.itemInstances.Length; i++) {
                if (m_currentSet.itemInstances[i] != null) {
                    Destroy(m_currentSet.itemInstances[i]);
                }
            }
        }

        if (m_currentSet.itemMenuInstances != null) {
            for (int i = 0; i < m_currentSet.itemMenuInstances.Length; i++) {
                if (m_currentSet.itemMenuInstances[i] != null) {
                    Destroy(m_currentSet.itemMenuInstances[i]);
                }
            }
        }
    }
}
