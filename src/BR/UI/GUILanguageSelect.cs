/*
 * Language picker that builds one button per supported language from a template, highlights the
 * current language and scrolls the list toward it. Picking a button applies that language at once.
 * Closing or cancelling restores the language that was active when the screen opened, while
 * accepting keeps the new one. Both paths call an optional callback passed in under
 * close_callback, then go back to the previous screen.
 */
using System.Collections;
using System.Collections.Generic;
using Language;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Language.Components;
using SystemLanguage = Language.SystemLanguage;

namespace BR.UI
{
    public class GUILanguageSelect : GUIBase
    {
        [SerializeField]
        private GameObject m_BaseButton;

        [SerializeField]
        private Transform m_Content;

        SystemLanguage[] m_LanguageSupported;

        /// <summary>
        /// The language that was active when Start ran; CloseButtonOnClick returns to it.
        /// </summary>
        SystemLanguage m_LastLanguageSelected = SystemLanguage.English;

        List<GameObject> m_Buttons = new List<GameObject>();

        System.Action m_CloseCallback;

        protected override void Start()
        {
            base.Start();

            m_LastLanguageSelected = Language.LanguageSettings.currentLanguage;
            m_LanguageSupported = Language.LanguageSettings.GetLanguagesSupported();

            for (int i = 0; i < m_LanguageSupported.Length; i++)
            {
                GameObject newObject = GameObject.Instantiate(m_BaseButton, m_Content);
                // The template's name is used as a format string, so a {0} in it is replaced by
                // the language name.
                newObject.name = string.Format(newObject.name, m_LanguageSupported[i].ToString());

                StringTMSettings setting = newObject.GetComponentInChildren<StringTMSettings>();
                SystemLanguage language =  m_LanguageSupported[i];
                
                // Each label gets the id from GetLanguageNameId along with its language.
                setting.SetIdString(GetLanguageNameId(language), m_LanguageSupported[i]);

                Button button = newObject.GetComponent<Button>();

                // The lambda captures the loop-local language, so each button selects its own
                // entry.
                button.onClick.AddListener(delegate()
                {
                    LanguageSelected(language);
                });

                m_Buttons.Add(newObject);
            }

            // The template is hidden after cloning, so it does not show as an extra row.
            m_BaseButton.gameObject.SetActive(false);
            UpdateButtonSelected();

            m_CloseCallback = GetObjectExtra<System.Action>("close_callback");

            StartCoroutine(WaitFrame());
        }

        IEnumerator WaitFrame()
        {
            // Waits one frame so the layout has placed the new buttons before their positions and
            // the content height are read.
            yield return null;

            float startPosition = -1, endPosition = -1;

            for (int i = 0; i < m_LanguageSupported.Length; i++)
            {
                if (Language.LanguageSettings.currentLanguage == m_LanguageSupported[i])
                {
                    // Integer division: 9 languages give a middle of 4, not 4.5.
                    float middle = m_LanguageSupported.Length / 2;
                    RectTransform contentRectTransform = (RectTransform)m_Buttons[0].transform.parent;

                    float heigthContainer = contentRectTransform.sizeDelta.y;
                    float positionY = Mathf.Abs(m_Buttons[i].transform.localPosition.y);

                    // The first two rows scroll to the top (1) and the last two to the bottom (0).
                    // Rows between go to 1 minus their depth over the content height; a row at y
                    // -360 in content 900 high gives 1 - 360/900 = 0.6.
                    if (i < 2)
                    {
                        endPosition = 1;
                    }
                    else if (i >= m_LanguageSupported.Length - 2)
                    {
                        endPosition = 0;
                    }
                    else
                    {
                        endPosition = 1 - (positionY / heigthContainer);
                    }

                    // The scroll starts from the bottom for rows up to the middle and from the top
                    // for the rest. If no entry matches the current language, both positions stay
                    // -1 and are passed on unchanged.
                    if (i <= middle)
                    {
                        startPosition = 0;
                    }
                    else
                    {
                        startPosition = 1;
                    }
                    break;
                }
            }

            StartCoroutine(MoveScrollLanguage(startPosition, endPosition, 1.0f));
        }

        IEnumerator MoveScrollLanguage(float startPosition, float endPosition, float time)
        {
            ScrollRect scrollRect = m_BaseButton.GetComponentInParent<ScrollRect>();
            float elapsed = 0.0f;
            float percentage = 0.0f;

            scrollRect.verticalNormalizedPosition = startPosition;
            while (true)
            {
                elapsed += Time.deltaTime;
                percentage = elapsed / time;

                // Lerp clamps past 1, and the final assignment sets the end position exactly once
                // elapsed time exceeds time.
                scrollRect.verticalNormalizedPosition = Mathf.Lerp(startPosition, endPosition, percentage);
                if (percentage > 1)
                {
                    scrollRect.verticalNormalizedPosition = endPosition;
                    break;
                }

                yield return null;
            }
        }

        void UpdateButtonSelected()
        {
            SystemLanguage currentLanguage = Language.LanguageSettings.currentLanguage;

            for (int i = 0; i < m_LanguageSupported.Length; i++)
            {
                // Child 0 of m_Content is skipped and rows are read as i + 1, which expects the
                // template to be the first child.
                RectTransform newObject = m_Content.GetChild(i + 1) as RectTransform;

                // The selected row shows its BgSelected background and grows to 90 high; the other
                // rows are 80.
                if (currentLanguage == m_LanguageSupported[i])
                {
                    newObject.transform.Find("BgSelected").gameObject.SetActive(true);
                    newObject.sizeDelta = new Vector2(newObject.sizeDelta.x, 90);
                }
                else
                {
                    newObject.transform.Find("BgSelected").gameObject.SetActive(false);
                    newObject.sizeDelta = new Vector2(newObject.sizeDelta.x, 80);
                }
            }
        }

        string GetLanguageNameId(SystemLanguage systemLanguage)
        {
            // Languages not listed below return an empty id.
            string language = string.Empty;

            switch (systemLanguage)
            {
                case SystemLanguage.English:
                    language = "language_en";
                    break;
                case SystemLanguage.Spanish:
                    language = "language_es";
                    break;
                case SystemLanguage.German:
                    language = "language_de";
                    break;
                case SystemLanguage.French:
                    language = "language_fr";
                    break;
                case SystemLanguage.Italian:
                    language = "language_it";
                    break;
                case SystemLanguage.Portuguese:
                    language = "language_pt";
                    break;
                case SystemLanguage.Russian:
                    language = "language_ru";
                    break;
                case SystemLanguage.ChineseTraditional:
                    language = "language_zh";
                    break;
				case SystemLanguage.Korean:
					language = "language_ko";
					break;
                case SystemLanguage.Danish:
                    language = "language_da";
                    break;
                case SystemLanguage.Hindi:
                    language = "language_hi";
                    break;
                case SystemLanguage.Japanese:
                    language = "language_ja";
                    break;
                case SystemLanguage.Norwegian:
                    language = "language_no";
                    break;
                case SystemLanguage.Polish:
                    language = "language_pl";
                    break;
                case SystemLanguage.Swedish:
                    language = "language_sv";
                    break;
                case SystemLanguage.Thai:
                    language = "language_th";
                    break;
                case SystemLanguage.Turkish:
                    language = "language_tr";
                    break;
                case SystemLanguage.Dutch:
                    language = "language_nl";
                    break;
			}

            return language;
        }
        
        public override void OnCancel()
        {
            base.OnCancel();
            CloseButtonOnClick();
        }

        public void CloseButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();

            // Cancelling undoes any language picked on this screen by restoring the one saved in
            // Start.
            if (m_LastLanguageSelected != Language.LanguageSettings.currentLanguage)
                Language.LanguageSettings.SetLanguage(m_LastLanguageSelected);

            if (m_CloseCallback != null)
                m_CloseCallback();

            GUIManager.instance.BackUI();
        }

        public void LanguageSelected(SystemLanguage language)
        {
            Language.LanguageSettings.SetLanguage(language);
            UpdateButtonSelected();
        }

        public void AcceptNewLanguage()
        {
            SoundManager.Instance.PlayButtonGeneric(); 

            if (m_CloseCallback != null)
                m_CloseCallback();

            GUIManager.instance.BackUI();
        }
    }
}
