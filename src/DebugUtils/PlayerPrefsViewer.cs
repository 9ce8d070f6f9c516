/*
 * Builds one PlayerPrefsElement row for each key from FilePlayerPrefs.GetAllKeys by cloning a
 * template under a content transform, and filters the rows with a case-insensitive key search.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

namespace DebugUtils
{
    public class PlayerPrefsViewer : MonoBehaviour
    {
        [SerializeField] InputField m_searchText;
        [SerializeField] Transform m_elementContent;
        [SerializeField] PlayerPrefsElement m_elementBase;
        List<PlayerPrefsElement> m_elements = new List<PlayerPrefsElement>();

        void Start()
        {
            // Hiding the template keeps it out of the list, so clones start inactive and
            // CreateElement activates each one.
            m_elementBase.gameObject.SetActive(false);
            UpdateDatas();
        }

        void CreateElement(string key)
        {
            var element = Instantiate(m_elementBase, m_elementContent, false);
            element.gameObject.SetActive(true);

            element.Init(key);

            m_elements.Add(element);
        }

        public void UpdateDatas()
        {
            // Each call appends rows for every key and keeps the rows already in m_elements.
            var keys = FilePlayerPrefs.GetAllKeys();
            foreach (var key in keys) {
                CreateElement(key);
            }
        }

        public void Search()
        {
            var data = m_searchText.text;
            // An empty search shows all rows; otherwise a row stays visible only if its key
            // contains the text, ignoring case.
            if (!string.IsNullOrEmpty(data)) {
                var result = m_elements.Select(x => x).Where(x => x.key.Contains(data, System.StringComparison.OrdinalIgnoreCase)).OrderBy(x => x.key).ToList();
                for(int i = 0; i < m_elements.Count; i++) {
                    m_elements[i].gameObject.SetActive(result.Contains(m_elements[i]));
                }
            }
            else {
                for (int i = 0; i < m_elements.Count; i++) {
                    m_elements[i].gameObject.SetActive(true);
                }
            }
        }

        public void Close()
        {
            this.gameObject.SetActive(false);
        }
    }
}
