using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Language.Components
{

    /// <summary>
    /// Add this component to a GameObject to set differents text in agree to current language 
    /// using string Id to get the atributtes.
    /// </summary>
    [AddComponentMenu("MultiLanguageTools/String")]
    public class StringLanguageSettings : TextLanguageSettings
    {
        [SerializeField]
        protected string m_idString = string.Empty;


        #region Properties

        public String stringId { get { return m_idString; } internal set { m_idString = value; } }

        #endregion // End Properties

        #region Main Methods

        protected override void Start()
        {
            base.Start();
        }

        public override void SetObject(SystemLanguage language)
        {
            base.SetObject(language);
            // With no string id, text typed into the component is kept as the cached text for this
            // language.
            if (m_idString.Equals(string.Empty) && !component.text.Equals(string.Empty))
            {
                textCached = component.text;
            }
            UpdateText();
        }

        public override void UpdateText()
        {
            // A string id always overrides cached text with the current language's string.
            if (!m_idString.Equals(string.Empty))
            {
                textCached = LanguageSettings.GetString(m_idString);
            }
            base.UpdateText();
        }
        #endregion // End Main Methods

        #region set Text by Language
        /// <summary>
        /// Set the text by current language with the pattern to string {0},{1}...etc.
        /// </summary>
        /// <param name="idString">The string id.</param>
        /// <param name="values">a params values.</param>
        public void SetIdString(string idString, params object[] values)
        {
            m_idString = idString;
            // The looked-up string is used as the format pattern for values.
            SetText(LanguageSettings.GetString(m_idString), values);
        }

        public void SetIdString(string idString)
        {
            m_idString = idString;
            SetText(LanguageSettings.GetString(m_idString));
        }
        #endregion

    }
}
