/*
 * Dresses a character from a customization string of four-character part codes, each a letter H,
 * C, L or B followed by digits, as in the default template. Each code is resolved through the
 * matching part database to a cloth attachment, which is instantiated under this object, attached
 * to the armature and given this object's layer; after all four, the armature rebinds its animator
 * bones. The worn string lives in memory, while the saved string is stored in FilePlayerPrefs
 * under the character type name plus "Customization". Start builds the template look unless a
 * string has already been applied, which marks the character initialized.
 */
namespace BusRush.MiniGame {
    using Bus.DAO;
    using BR;
    using BR.Attachment;
    using UnityEngine;

    public class CharacterCustomizationLite : MonoBehaviour {
        [SerializeField]
        private CharacterArmature m_characterArmature;
        [SerializeField]
        private CharacterController m_characterController;
        private string m_customizationId;
        [SerializeField]
        private string m_customizationTemplate = "H000C000L000B000";
        public string m_currentPlayerCustomizationSettings;

        private bool m_characterInitialized;


        /// <summary>
        /// Reads under the same key that Awake builds for m_customizationId, so it works without an
        /// instance.
        /// </summary>
        public static string GetCustomSetting(CharacterType characterType, string valueDefault) {
            string value = string.Empty;
            string path = characterType.ToString() + "Customization";
            value = FilePlayerPrefs.GetString(path, valueDefault);
            return value;
        }

        private CharacterType characterType {
            get {
                return m_characterController.characterType;
            }
        }

        public string currentPlayerCustomizationSettings {
            get {
                return m_currentPlayerCustomizationSettings;
            }
            // Setting applies the whole string at once; ChangePart then writes each part it
            // resolves back into the stored string.
            set {
                m_currentPlayerCustomizationSettings = value;
                ChangeByCustomizationString(m_currentPlayerCustomizationSettings);
            }
        }

        /// <summary>
        /// Read from storage on every access, with the template passed as the default.
        /// </summary>
        public string savedPlayerCustomizationSettings {
            get {
                return FilePlayerPrefs.GetString(m_customizationId, m_customizationTemplate);
            }
        }

        public string customizationTemplate {
            get {
                return m_customizationTemplate;
            }
        }

        public string headDefault {
            get {
                return GetCustomizationString(m_customizationTemplate, CustomizationPart.H.ToString());
            }
        }

        public string chestDefault {
            get {
                return GetCustomizationString(m_customizationTemplate, CustomizationPart.C.ToString());
            }
        }

        public string legsDefault {
            get {
                return GetCustomizationString(m_customizationTemplate, CustomizationPart.L.ToString());
            }
        }

        public string bootsDefault {
            get {
                return GetCustomizationString(m_customizationTemplate, CustomizationPart.B.ToString());
            }
        }

        public bool characterInitialized {
            get {
                return m_characterInitialized;
            }
            set {
                m_characterInitialized = value;
            }
        }

        void Awake() {
            // Starting from the template gives ChangePart a slot to overwrite for each of H, C, L
            // and B.
            m_currentPlayerCustomizationSettings = m_customizationTemplate;
            // m_characterController must be assigned before Awake, since the key comes from its
            // characterType.
            m_customizationId = characterType.ToString() + "Customization";
            m_characterInitialized = false;
        }

        private void Start() {
            if (!characterInitialized) {
                // The template, not the saved string, is built here; applying a string before
                // Start sets the flag and skips this.
                BuildCharacter();
            }
        }

        public void BuildCharacter() {
            string customizationSettings = m_customizationTemplate;

            ChangeByCustomizationString(customizationSettings);
            characterInitialized = true;
        }

        public void ChangeByCustomizationString(string customization) {
            // With "H002C010L000B003", the four codes are "H002", "C010", "L000" and "B003"; a
            // missing letter yields null.
            string headDefault = GetCustomizationString(customization, CustomizationPart.H.ToString());
            string chestDefault = GetCustomizationString(customization, CustomizationPart.C.ToString());
            string legsDefault = GetCustomizationString(customization, CustomizationPart.L.ToString());
            string bootsDefault = GetCustomizationString(customization, CustomizationPart.B.ToString());

            ChangePart(headDefault);
            ChangePart(chestDefault);
            ChangePart(legsDefault);
            ChangePart(bootsDefault);

            characterInitialized = true;
            m_characterArmature.RebindAnimatorBonesPreservingState();
        }

        /// <summary>
        /// id형식은 "H000" 형식
        /// </summary>
        /// <param name="attachmentId"></param>
        public void ChangePart(string attachmentId) {
            ClothCharacterAttachment attachment = LoadPart(attachmentId);
            if (attachment != null) {
                // Each call instantiates a new copy under this object and attaches it to the
                // armature.
                ClothCharacterAttachment clothCharacterAttachmentInstance = GameObject.Instantiate(attachment, transform);
                clothCharacterAttachmentInstance.Attach(m_characterArmature);
                clothCharacterAttachmentInstance.gameObject.SetLayerRecursive(gameObject.layer);
                // The resolved code is written into the worn string at the first position of its
                // letter.
                m_currentPlayerCustomizationSettings = m_currentPlayerCustomizationSettings.ReplaceAtIndex(m_currentPlayerCustomizationSettings.IndexOf(attachmentId[0]), attachmentId);
            }
        }

        public void SaveCurrentCustomization() {
            // Writes only when the worn string differs from the saved one, then broadcasts the
            // saved string as read back after writing.
            if (savedPlayerCustomizationSettings != currentPlayerCustomizationSettings) {
                FilePlayerPrefs.SetString(m_customizationId, currentPlayerCustomizationSettings);
                Messenger.Broadcast((uint)BusEvent.CustomizationEvents.SavedCustomizationChanged, savedPlayerCustomizationSettings);
            }

        }

        private void SavePartCustomization(string value) {
            // With nothing saved, this reads the template, so the chosen part replaces the
            // template's matching part before it is written.
            string customization = FilePlayerPrefs.GetString(m_customizationId, m_customizationTemplate);
            if (ReplaceCustomizationString(ref customization, value)) {
                FilePlayerPrefs.SetString(m_customizationId, customization);
                Messenger.Broadcast((uint)BusEvent.CustomizationEvents.SavedCustomizationChanged, savedPlayerCustomizationSettings);
            }
        }

        /// <summary>
        /// This only saves the part; what is worn does not change. Resolving the attachment first
        /// keeps codes with an unknown letter out of storage.
        /// </summary>
        public void SetPart(string attachmentId) {
            ClothCharacterAttachment attachment = LoadPart(attachmentId);

            if (attachment != null) {
                SavePartCustomization(attachmentId);

            }
        }

        private ClothCharacterAttachment LoadPart(string attachmentId) {
            ClothCharacterAttachment attachment = GetClothCharacterAttachmentByAttachmentId(attachmentId);
            return attachment;
        }

        private ClothCharacterAttachment GetClothCharacterAttachmentByAttachmentId(string attachmentId) {
            ClothCharacterAttachment attachment = null;

            // The first character selects the database and the rest is parsed as the id, so "C010"
            // looks up id 10; a non-numeric remainder makes Convert.ToInt32 throw.
            switch (attachmentId[0]) {
                case 'H':
                    attachment = HeadCustomDataBase.Instance.GetDataById(System.Convert.ToInt32(attachmentId.Substring(1))).clothCharacterAttachment;
                    break;
                case 'C':
                    attachment = ChestCustomDataBase.Instance.GetDataById(System.Convert.ToInt32(attachmentId.Substring(1))).clothCharacterAttachment;
                    break;
                case 'L':
                    attachment = LegCustomDataBase.Instance.GetDataById(System.Convert.ToInt32(attachmentId.Substring(1))).clothCharacterAttachment;
                    break;
                case 'B':
                    attachment = BootsCustomDataBase.Instance.GetDataById(System.Convert.ToInt32(attachmentId.Substring(1))).clothCharacterAttachment;
                    break;
                default:
                    attachment = null;
                    break;
            }

            return attachment;
        }

        /// <summary>
        /// Reads the saved string, not the worn one.
        /// </summary>
        public string GetCustomization(CustomizationPart partID) {
            string customizationString = FilePlayerPrefs.GetString(m_customizationId, m_customizationTemplate);
            string customization = GetCustomizationString(customizationString, partID.ToString());

            return customization;
        }

        public static string GetPartID(string customization, CustomizationPart partID) {
            //H000000002 -> H000
            string partCustomization = null;
            // Takes four characters from the first occurrence of the part letter, so L in the
            // template gives "L000"; the result is null when the letter is absent.
            int index = customization.IndexOf(partID.ToString());
            if (index > -1) {
                partCustomization = customization.Substring(index, 4);
            }

            return partCustomization;
        }


        private string GetCustomizationString(string customization, string flag) {
            //H000000002 -> H000
            string partCustomization = null;
            int index = customization.IndexOf(flag);
            if (index > -1) {
                partCustomization = customization.Substring(index, 4);
            }

            return partCustomization;
        }

        private bool ReplaceCustomizationString(ref string customization, string value) {
            Debug.Log(string.Format("ReplaceCustomizationString"));
            //value는 C000 처럼 4자리 문자열
            if (value.Length == 4) {
                // The first occurrence of the part letter marks the slot: "B003" is found at index
                // 12 of the template, giving "H000C000L000B003".
                int index = customization.IndexOf(value[0]);
                if (index > -1) {
                    customization = customization.Remove(index, 4);
                    customization = customization.Insert(index, value);
                    return true;
                }
            }
            // Returns false when the length is not 4 or the letter is absent, and
            // SavePartCustomization then writes nothing.
            return false;
        }
    }
}
