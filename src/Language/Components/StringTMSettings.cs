/*
 * Shows on a TextMeshPro component the text for a string id looked up through LanguageSettings,
 * and looks it up again whenever a language is applied. Two one-shot flags let SetIdString with an
 * explicit language show that language's text without SetObject or UpdateText replacing it with
 * the current-language lookup.
 */
using UnityEngine;


namespace Language.Components
{

    [AddComponentMenu("MultiLanguageTools/String TM")]
    public class StringTMSettings : TMSettings
    {
        private bool m_IgnoreUpdateText;
        private bool m_IgnoreSetObject;

        [SerializeField]
        protected string m_StringId = string.Empty;

        public string stringId { get { return m_StringId; } set { m_StringId = value; } }

        protected override void Start()
        {
            base.Start();
        }

        public override void SetObject(SystemLanguage language)
        {
            base.SetObject(language);

            if (!m_IgnoreSetObject)
            {
                // With no id, text already present on the component becomes the cached text, so a
                // plain label keeps its authored text across language changes.
                if (m_StringId.Equals(string.Empty) && !component.text.Equals(string.Empty))
                {
                    textCached = component.text;
                }
                UpdateText();
            }
            else
            {
                m_IgnoreSetObject = false;
            }

        }

        public override void UpdateText()
        {
            if (!m_IgnoreUpdateText)
            {
                if (!m_StringId.Equals(string.Empty))
                {
                    textCached = LanguageSettings.GetString(m_StringId);
                }
            }
            else
            {
                m_IgnoreUpdateText = false;
            }

            base.UpdateText();
        }

        public void SetIdString(string idString, params object[] values)
        {
            m_StringId = idString;
            SetText(LanguageSettings.GetString(m_StringId), values);
        }

        public void SetIdString(string idString)
        {
            m_StringId = idString;
            SetText(LanguageSettings.GetString(m_StringId));
        }

        public void SetIdString(string stringId, SystemLanguage language)
        {
            // m_IgnoreUpdateText makes the next UpdateText keep the cached text instead of looking
            // the id up in the current language. m_IgnoreSetObject makes the following SetObject
            // skip its own lookup. Each flag clears itself after one use, so later calls look the
            // id up again.
            m_IgnoreUpdateText = true;
            m_StringId = stringId;
            SetText(LanguageSettings.GetString(m_StringId, language));

            m_IgnoreSetObject = true;
            SetObject(language);
        }
    }

}
