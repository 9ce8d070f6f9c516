/*
 * Maps integer ids to GUIBase prefabs assigned in the inspector. GetUI scans the array in order
 * and returns the first match, or null when no id matches.
 */
using UnityEngine;

namespace UI
{
    public class GUIPrefabs : MonoBehaviour
    {
        [SerializeField]
        UIBaseId[] m_uis;
        public GUIBase GetUI(int id)
        {
            foreach (var item in m_uis)
            {
                if (item.id.Equals(id))
                {
                    return item.ui;
                }
            }
            return null;
        }

        [System.Serializable]
        class UIBaseId
        {
            public int id;
            public GUIBase ui;
        }
    }
}
