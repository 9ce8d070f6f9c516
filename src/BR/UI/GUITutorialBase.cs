/*
 * Base for tutorial screens that show one phase object at a time from a serialized array.
 */
using UnityEngine;

namespace BR.UI {
    public class GUITutorialBase : global::UI.GUIBase {
        [SerializeField]
        private GameObject[] m_GUITutorialPhase;

        /// <summary>
        /// Hides every phase first and then activates the one at index, which must lie within the
        /// array's bounds.
        /// </summary>
        protected void ShowTutorialPhase(int index) {
            HideAllGui();
            m_GUITutorialPhase[index].SetActive(true);
        }

        protected void HideAllGui() {
            for (int i = 0; i < m_GUITutorialPhase.Length; i++) {
                if (m_GUITutorialPhase[i].activeSelf) {
                    m_GUITutorialPhase[i].SetActive(false);
                }
            }
        }
    }
}
