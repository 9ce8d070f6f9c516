/*
 * Represents one pickup slot that holds at most one GUIButtonItemMultiplayer. SetItem returns the
 * previous item to its button's count and takes one from the new one, which keeps the displayed
 * counts in step with what the slots hold. Select and UnSelect toggle the highlight background.
 */
using UnityEngine;
using UnityEngine.UI;
using Bus.DAO;

namespace BR.UI.Multiplayer
{
    public class GUIButtonPickup : MonoBehaviour
    {
        [SerializeField]
        private Image m_pickupIconSelected;

        [SerializeField]
        int m_indexSlot;

        [SerializeField]
        Image m_bgSelect;

        public int indexSlot
        {
            get
            {
                return m_indexSlot;
            }
        }

        RectTransform m_rectTranform;
        public RectTransform rectTranform
        {
            get
            {
                return m_rectTranform;
            }
        }

        MultiplayerConsumableType m_multiplayerConsumableType = MultiplayerConsumableType.None;
        public MultiplayerConsumableType multiplayerConsumableType
        {
            get
            {
                return m_multiplayerConsumableType;
            }
        }

		GUIButtonItemMultiplayer m_itemMultiplayer;

        void Start()
        {
            m_rectTranform = (RectTransform)this.transform;
        }

        /// <summary>
        /// Example: a slot holding A that is given B adds one back to A and removes one from B.
        /// Given null, it returns A, clears the type and hides the icon.
        /// </summary>
        public void SetItem(GUIButtonItemMultiplayer itemMultiplayer)
        {
			if (m_itemMultiplayer != null) {
				m_itemMultiplayer.AddItem ();
				m_itemMultiplayer = null;
			}
				
            if (itemMultiplayer != null)
            {
				m_pickupIconSelected.gameObject.SetActive (true);
                    
				m_itemMultiplayer = itemMultiplayer;
				m_itemMultiplayer.RemoveItem ();
				m_multiplayerConsumableType = itemMultiplayer.multiplayerConsumableType;
				m_pickupIconSelected.sprite = m_itemMultiplayer.sprite;
            }
            else
            {
				m_multiplayerConsumableType = MultiplayerConsumableType.None;
				m_pickupIconSelected.gameObject.SetActive (false);
            }
        }

		/// <summary>
		/// Unlike SetItem, this does not return a previously held item. On null it only hides the
		/// icon, leaving the type and the stored item as they were.
		/// </summary>
		public void Setting(GUIButtonItemMultiplayer itemMultiplayer)
		{
			if (itemMultiplayer != null)
			{
				m_pickupIconSelected.gameObject.SetActive (true);

				m_itemMultiplayer = itemMultiplayer;
				m_itemMultiplayer.RemoveItem ();
				m_multiplayerConsumableType = itemMultiplayer.multiplayerConsumableType;
				m_pickupIconSelected.sprite = itemMultiplayer.sprite;
			}
			else
			{			
				m_pickupIconSelected.gameObject.SetActive (false);
			}
		}

		/// <summary>
		/// Clears only the sprite and type; the stored item reference and the icon's visibility
		/// stay.
		/// </summary>
		public void Reset()
		{
			m_pickupIconSelected.sprite = null;
			m_multiplayerConsumableType = MultiplayerConsumableType.None;
		}

		public void Select()
		{
			m_bgSelect.gameObject.SetActive (true);
		}

		public void UnSelect()
		{
			m_bgSelect.gameObject.SetActive (false);
		}
    }
}
