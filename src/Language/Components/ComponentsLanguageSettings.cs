using System;
using System.Collections.Generic;
using UnityEngine;

namespace Language.Components
{

    /// <summary>
    /// Inherit of this class to a config component based on other component,
    /// e.g. <seealso cref="TextLanguageSettings"/> <seealso cref="RectTransformLanguageSettings"/>
    /// </summary>
    /// <typeparam name="T">Component on the GameObject e.g.:<seealso cref="UnityEngine.RectTransform"/> <seealso cref="UnityEngine.UI.Text"/> </typeparam>
    /// <typeparam name="H">Inherit of <seealso cref="AComponentLanguageSetting{T}"/> e.g.:<seealso cref="RectTransformSettings"/> <seealso cref="TextSettings"/></typeparam>
    [DisallowMultipleComponent]
    public abstract class AComponentsLanguageSettings<T, H> : MonoBehaviour, IObjectLanguageSettings where H : AComponentLanguageSetting<T>, new()
    {

        /// <summary>
        /// The component reference.
        /// e.g.:<seealso cref="UnityEngine.RectTransform"/> <seealso cref="UnityEngine.UI.Text"/>
        /// </summary>
        [SerializeField]
        protected T m_component;

        /// <summary>
        /// This settings is applied if the language don't have a settings.
        /// </summary>
        [SerializeField]
        private H m_settingDefault = new H();

        /// <summary>
        /// List of settings by language.
        /// </summary>
        [SerializeField]
        private List<H> m_listSettingComponent = new List<H>();

        #region Properties

        /// <summary>
        /// The component reference.
        /// e.g.:<seealso cref="UnityEngine.RectTransform"/> <seealso cref="UnityEngine.UI.Text"/>
        /// </summary>
        public T component { get { return m_component; } set { m_component = value; } }

        /// <summary>
        /// Accesor to <seealso cref="m_settingDefault"/>
        /// </summary>
        public H settingDefault { get { return m_settingDefault; } set { m_settingDefault = value; } }

        /// <summary>
        /// Accesor to <seealso cref="m_listSettingComponent"/>
        /// </summary>
        public List<H> listSettingComponent { get { return m_listSettingComponent; } set { m_listSettingComponent = value; } }

        #endregion // End Properties

        #region Main Methods
        /// <summary>
        /// If <seealso cref="m_component"/> is null, try to get a component.
        /// </summary>
        protected virtual void Awake()
        {
            // Serialized references win; GetComponent runs only when none was assigned.
            if (m_component == null)
            {
                m_component = GetComponent<T>();
            }
        }

        protected virtual void Start()
        {

        }
        #endregion // End Main Methods
        #region Setting
        /// <summary>
        /// Setting the current component by a language.
        /// </summary>
        /// <param name="language">The language that we save the current component.</param>
        public virtual void Setting(SystemLanguage language)
        {
            // Searches the whole list, so with duplicate entries for one language the last entry
            // is used.
            H currentSetting = null;
            for (int i = 0; i < m_listSettingComponent.Count; i++)
            {
                H _item = m_listSettingComponent[i];
                if (_item.GetLanguage() == language)
                {
                    currentSetting = _item;
                }
            }
            // Saving for a new language appends an entry; an existing entry is overwritten in
            // place.
            if (currentSetting == null)
            {
                currentSetting = new H();
                currentSetting.Setting(m_component);
                currentSetting.SetLanguage(language);
                m_listSettingComponent.Add(currentSetting);
            }
            else
            {
                currentSetting.Setting(m_component);
            }
        }

        /// <summary>
        /// Change the object by a language.
        /// </summary>
        /// <param name="language">The language that we get the object, if don't exists we set the defaults <seealso cref="m_settingDefault"/>.</param>
        public virtual void SetObject(SystemLanguage language)
        {
            H currentSetting = null;
            for (int i = 0; i < m_listSettingComponent.Count; i++)
            {
                H _item = m_listSettingComponent[i];
                if (_item.GetLanguage() == language)
                {
                    currentSetting = _item;
                }
            }
            if (currentSetting == null)
            {
                // Languages without their own entry fall back to the default settings.
                m_settingDefault.SetObject(ref m_component);
            }
            else
            {
                currentSetting.SetObject(ref m_component);
            }
        }

        /// <summary>
        /// Sets the attribute <seealso cref="m_settingDefault"/> based on the current component.
        /// </summary>
        public virtual void SetDefaultSetting()
        {
            m_settingDefault = new H();
            m_settingDefault.Setting(m_component);
        }

        /// <summary>
        /// Compare a current settings with the current component.
        /// </summary>
        /// <param name="language">The language to search the settings.</param>
        /// <returns></returns>
        public virtual bool CompareCurrentSetting(SystemLanguage language)
        {
            H currentSetting = null;
            for (int i = 0; i < m_listSettingComponent.Count; i++)
            {
                H _item = m_listSettingComponent[i];
                if (_item.GetLanguage() == language)
                {
                    currentSetting = _item;
                }
            }
            if (currentSetting == null)
            {
                return false;
            }

            // Compares a setting with the component itself; RectTransformSettings.Equals returns
            // false for any other type, so this only holds for settings whose Equals accepts T.
            return currentSetting.Equals(m_component);
        }

        /// <summary>
        /// If the settings if null.
        /// </summary>
        /// <returns></returns>
        public virtual bool DefaultSettingIsNull()
        {
            // Treats the default as unset when it equals a freshly constructed H.
            return m_settingDefault.Equals(new H());
        }

        #endregion

        /// <summary>
        /// Deep enough to be independent lists, but each entry is a member-wise clone, so reference
        /// fields stay shared.
        /// </summary>
        public virtual bool CopyValues(object obj)
        {
            // obj must not be null; only the exact same concrete type is copied.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            m_settingDefault = ((AComponentsLanguageSettings<T, H>)obj).m_settingDefault.Clone() as H;
            m_listSettingComponent.Clear();
            AComponentsLanguageSettings<T, H> item = (AComponentsLanguageSettings<T, H>)obj;
            foreach (H _append in item.listSettingComponent)
            {
                m_listSettingComponent.Add(_append.Clone() as H);
            }
            return true;
        }
    }



    /// <summary>
    /// Inherit of this class to set a config settings,
    /// e.g. <seealso cref="TextLanguageSettings"/> <seealso cref="RectTransformLanguageSettings"/>
    /// </summary>
    /// <typeparam name="T">Component on the GameObject e.g.:<seealso cref="UnityEngine.RectTransform"/> <seealso cref="UnityEngine.UI.Text"/> </typeparam>
    [Serializable]
    public abstract class AComponentLanguageSetting<T> : ICloneable
    {
        [SerializeField]
        private SystemLanguage m_language;

        #region Properties
        public SystemLanguage language { get { return m_language; } set { m_language = value; } }

        /// <summary>
        /// Accesor to <seealso cref="m_language"/>.
        /// </summary>
        /// <returns><seealso cref="m_language"/>.</returns>
        public SystemLanguage GetLanguage()
        {
            return m_language;
        }

        /// <summary>
        /// set <seealso cref="m_language"/>
        /// </summary>
        /// <param name="language">new language to set</param>
        public void SetLanguage(SystemLanguage language)
        {
            m_language = language;
        }

        #endregion // End Properties

        #region Setting

        /// <summary>
        /// Setting the component reference by the current scpecial settings,
        /// e.g: textSettings
        /// </summary>
        /// <param name="obj">Component reference.</param>
        public abstract void Setting(T obj);

        /// <summary>
        /// Setting the object by the especial settings,
        /// e.g: textSettings
        /// </summary>
        /// <param name="obj">Object reference to change.</param>
        public abstract void SetObject(ref T obj);
        #endregion

        public virtual object Clone()
        {
            // Shallow copy; value-type fields such as vectors are copied, references are shared.
            return this.MemberwiseClone();
        }
    }

}
