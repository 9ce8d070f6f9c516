/*
 * Customization store screen with tabbed sub-screens. It switches menu music when the character, a
 * part or a set changes, and highlights the tab button of the shown sub-screen. It also logs
 * Firebase select-content events for what the player changed before leaving. A coroutine snapshots
 * the selected board and the saved customization string 0.1 seconds after Start. Back compares
 * that snapshot with the current values before returning to the main menu behind a gradient. Every
 * listener added in Start is removed in OnDestroy.
 */
using BR.Store;
using AlbeTix.Store;
using System.Collections;
using System.Linq;
using UI;
using UnityEngine;

namespace BR.UI {
    public class GUIStoreCustom : GUISubGUIBase {

        [SerializeField]
        [Tooltip("Animadores de los botones tomando el ordenamiento de los sub GUI")]
        Animator[] m_animatorButtons = default;

        /// <summary>
        /// -1 means no tab button has been activated yet, so there is nothing to switch off first.
        /// </summary>
        int m_lastIndex = -1;
        /// <summary>
        /// Baselines captured by WaitInitialSettings and compared in SendFirebaseAnalytics.
        /// </summary>
        BoardType m_boardInitial = default;
        string m_customInitial = string.Empty;

        protected override void Start() {
            base.Start();
            Messenger.AddListener<BusRushCharacter, string>((uint)BusEvent.CustomizationEvents.ChangePart, OnPartChanged);
            Messenger.AddListener((uint)BusEvent.CustomizationEvents.ChangeEquippedSet, OnSetChanged);
            Messenger.AddListener((uint)BusEvent.CustomizationEvents.RemoveEquippedSet, OnSetChanged);
            Messenger.AddListener<CharacterType>((uint)BusEvent.InventoryEvents.SelectedCharacterChanged, OnSelectedCharacterChanged);
            SoundManager.Instance.PlayMenuAlternative();

            SetInitialSettings();
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            Messenger.RemoveListener<BusRushCharacter, string>((uint)BusEvent.CustomizationEvents.ChangePart, OnPartChanged);
            Messenger.RemoveListener((uint)BusEvent.CustomizationEvents.ChangeEquippedSet, OnSetChanged);
            Messenger.RemoveListener((uint)BusEvent.CustomizationEvents.RemoveEquippedSet, OnSetChanged);
            Messenger.RemoveListener<CharacterType>((uint)BusEvent.InventoryEvents.SelectedCharacterChanged, OnSelectedCharacterChanged);
            // After the listeners are removed, Unity is asked to unload assets that nothing
            // references any more.
            Resources.UnloadUnusedAssets();
        }

        private void OnSelectedCharacterChanged(CharacterType type) {

            SoundManager.Instance.PlayMenuAlternative();
        }

        /// <summary>
        /// If the worn set has a music database, its character-specific menu clip plays; a set
        /// without one leaves the music unchanged. With no set, the main menu music plays.
        /// </summary>
        private void OnPartChanged(BusRushCharacter character, string partId) {
            if (character.setCustomization.currentSetObj != null) {
                if (character.setCustomization.currentSetObj.musicDatabase != null) {
                    SoundManager.Instance.PlayMusicClip(character.setCustomization.currentSetObj.musicDatabase.GetAudioClipById((uint)AudioID.Music.Menu.MenuCharacterSpecific));
                }
            }else {
                SoundManager.Instance.PlayMainMenu();
            }
        }

        private void OnSetChanged() {
            SoundManager.Instance.PlayMenuAlternative();
        }

        /// <summary>
        /// Clears Active on the previous tab's animator and sets it on the new one. A repeated call
        /// with the same index does nothing.
        /// </summary>
        private void AnimateButton(int index) {
            if (m_lastIndex != index) {
                if (m_lastIndex != -1 && m_animatorButtons[m_lastIndex] != null) {
                    m_animatorButtons[m_lastIndex].SetBool("Active", false);
                }

                if (m_animatorButtons[index] != null) {
                    m_animatorButtons[index].SetBool("Active", true);
                }
                m_lastIndex = index;
            }
        }

        public void Back() {
            // Analytics run first, comparing the snapshot with the selections still in place.
            SendFirebaseAnalytics();
            SoundManager.Instance.PlayButtonGeneric();

            GUIGradient.ShowGradient(0.35f, 0f, 0.25f, false, true, null, null);
            GUIManager.instance.ReplaceUI(ConstGUI.mainMenu, () => {
                GUIGradient.ContinueGradient();
            }, (System.Action)null);
        }

        public override void OnCancel() {
            Back();
        }

        public override void OpenGUI() {
            base.OpenGUI();
            // Reapplies the highlight for the tab that is current when the GUI opens.
            AnimateButton(currentIndex);
        }

        public override void ShowSubGui(int index) {

            // Selecting the tab already shown plays no sound and changes nothing.
            if (index == currentIndex) {
                return;
            }

            SoundManager.Instance.PlayButtonGeneric();
            AnimateButton(index);
            base.ShowSubGui(index);
        }

        #region CONSTANCE IN ANALYTICS
        /// <summary>
        /// Finds the scene's character on first use and caches it for later reads.
        /// </summary>
        BusRushCharacter busRushCharacter {
            get {
                if (m_busRushCharacter == null) {
                    m_busRushCharacter = FindObjectOfType<BusRushCharacter>();
                }
                return m_busRushCharacter;
            }
        }

        private BusRushCharacter m_busRushCharacter;


        private void SetInitialSettings() {
            StartCoroutine(WaitInitialSettings());
        }

        IEnumerator WaitInitialSettings() {
            // The snapshot is taken 0.1 seconds after Start, not during it.
            yield return new WaitForSeconds(0.1f);
            m_boardInitial = BusInventory.Instance.selectedBoard;
            m_customInitial = busRushCharacter.customization.savedPlayerCustomizationSettings;
        }

        private void SendFirebaseAnalytics() {
            // A different board logs one event with content type "Boards" and the board's name as
            // item id.
            if (m_boardInitial != BusInventory.Instance.selectedBoard) {
                AnalyticsEventSender.Instance.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventSelectContent, new System.Collections.Generic.Dictionary<string, object>() {
                {Firebase.Analytics.FirebaseAnalytics.ParameterContentType, "Boards" },
                {Firebase.Analytics.FirebaseAnalytics.ParameterItemId,BusInventory.Instance.selectedBoard.ToString() }
                });
            }

            string busrushChacterCustomizationSettings = busRushCharacter.customization.savedPlayerCustomizationSettings;
            // An identical customization string skips all part and set logging.
            if (busrushChacterCustomizationSettings != m_customInitial) {
                var productsCustom = new System.Collections.Generic.List<BusCharacterCustomizationPartProduct>();
                var changes = new System.Collections.Generic.List<BusCharacterCustomizationPartProduct>();

                // For each of the four parts (B, H, L, C), a changed id adds the new part's
                // product to both lists. An unchanged id adds the original product to
                // productsCustom only. So productsCustom ends with one entry per part, and changes
                // holds only the parts that moved.
                if (CharacterCustomization.GetPartID(m_customInitial, CustomizationPart.B) != CharacterCustomization.GetPartID(busrushChacterCustomizationSettings, CustomizationPart.B)) {
                    BusCharacterCustomizationPartProduct boots = BusInventory.Instance.GetCharacterCustomizationBootsProductById(CharacterCustomization.GetPartID(busrushChacterCustomizationSettings, CustomizationPart.B));
                    changes.Add(boots);
                    productsCustom.Add(boots);
                } else {
                    productsCustom.Add(BusInventory.Instance.GetCharacterCustomizationBootsProductById(CharacterCustomization.GetPartID(m_customInitial, CustomizationPart.B)));
                }

                if (CharacterCustomization.GetPartID(m_customInitial, CustomizationPart.H) != CharacterCustomization.GetPartID(busrushChacterCustomizationSettings, CustomizationPart.H)) {
                    BusCharacterCustomizationPartProduct head = BusInventory.Instance.GetCharacterCustomizationHeadProductById(CharacterCustomization.GetPartID(busrushChacterCustomizationSettings, CustomizationPart.H));
                    changes.Add(head);
                    productsCustom.Add(head);
                } else {
                    productsCustom.Add(BusInventory.Instance.GetCharacterCustomizationHeadProductById(CharacterCustomization.GetPartID(m_customInitial, CustomizationPart.H)));
                }

                if (CharacterCustomization.GetPartID(m_customInitial, CustomizationPart.L) != CharacterCustomization.GetPartID(busrushChacterCustomizationSettings, CustomizationPart.L)) {
                    BusCharacterCustomizationPartProduct legs = BusInventory.Instance.GetCharacterCustomizationLegsProductById(CharacterCustomization.GetPartID(busrushChacterCustomizationSettings, CustomizationPart.L));
                    changes.Add(legs);
                    productsCustom.Add(legs);
                } else {
                    productsCustom.Add(BusInventory.Instance.GetCharacterCustomizationLegsProductById(CharacterCustomization.GetPartID(m_customInitial, CustomizationPart.L)));
                }

                if (CharacterCustomization.GetPartID(m_customInitial, CustomizationPart.C) != CharacterCustomization.GetPartID(busrushChacterCustomizationSettings, CustomizationPart.C)) {
                    BusCharacterCustomizationPartProduct chest = BusInventory.Instance.GetCharacterCustomizationChestProductById(CharacterCustomization.GetPartID(busrushChacterCustomizationSettings, CustomizationPart.C));
                    changes.Add(chest);
                    productsCustom.Add(chest);
                } else {
                    productsCustom.Add(BusInventory.Instance.GetCharacterCustomizationChestProductById(CharacterCustomization.GetPartID(m_customInitial, CustomizationPart.C)));
                }

                bool sameSet = true;
                // Set logging needs at least one change, no changed part outside a set, and all
                // changed parts from one set.
                if (changes.Count == 0 || changes.Exists(x => x.set == CharacterCustomizationSet.None)) {
                    sameSet = false;
                } else
                    sameSet = changes.GroupBy(x => x.set).Count() > 1 ? false : true;

                if (sameSet) {
                    var customSet = changes[0].set;
                    // All four worn parts must also belong to that set. For example, if boots and
                    // head change to set X while legs and chest stay from set Y, the code falls
                    // back to per-part events.
                    if (productsCustom.Exists(x => x.set != customSet)) {
                        sameSet = false;
                    } else {
                        AnalyticsEventSender.Instance.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventSelectContent, new System.Collections.Generic.Dictionary<string, object>() {
                        {Firebase.Analytics.FirebaseAnalytics.ParameterContentType,"Sets" },
                        {Firebase.Analytics.FirebaseAnalytics.ParameterItemId,customSet.ToString() }
                    });
                    }
                }

                if (!sameSet) {
                    // Per-part events run from the last change back, giving chest, legs, head,
                    // boots order. The content type comes from the first lookup that finds the id.
                    for (int i = changes.Count - 1; i >= 0; i--) {
                        BusCharacterCustomizationPartProduct change = changes[i];
                        string name = string.Empty;
                        if (BusInventory.Instance.GetCharacterCustomizationBootsProductById(change.id) != null) {
                            name = "Shoes";
                        } else if (BusInventory.Instance.GetCharacterCustomizationHeadProductById(change.id) != null) {
                            name = "Hair";
                        } else if (BusInventory.Instance.GetCharacterCustomizationLegsProductById(change.id) != null) {
                            name = "Pants";
                        } else if (BusInventory.Instance.GetCharacterCustomizationChestProductById(change.id) != null) {
                            name = "Shirts";
                        }

                        // A changed id that no part lookup recognises logs nothing.
                        if (!string.IsNullOrEmpty(name)) {
                            AnalyticsEventSender.Instance.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventSelectContent, new System.Collections.Generic.Dictionary<string, object>() {
                            {Firebase.Analytics.FirebaseAnalytics.ParameterContentType,name },
                            {Firebase.Analytics.FirebaseAnalytics.ParameterItemId,change.id }
                        });
                        }
                    }
                }
            }
        }
        #endregion
    }
}
