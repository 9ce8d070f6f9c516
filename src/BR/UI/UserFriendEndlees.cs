/*
 * Displays one friend panel: an image for the friend's picture and a text for the remaining
 * distance. UserFriendController fills one panel and copies its sprite to the other through
 * GetSprite.
 */
using Facebook;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace BR.UI
{
    public class UserFriendEndlees : MonoBehaviour
    {
        [SerializeField] private Image m_userPicture;
        [SerializeField] private Text m_distanceText;

        /// <summary>
        /// Returns the sprite as currently set, so it can lag behind a picture request still in
        /// flight.
        /// </summary>
        public Sprite GetSprite()
        {
            return m_userPicture.sprite;
        }

        public void SetPicture(Sprite userPicture)
        {
            m_userPicture.sprite = userPicture;
        }

        public void SetDistance(float distance)
        {
            // The cast truncates toward zero, so 249.9 shows "249", without group separators.
            m_distanceText.text = ((int)distance).ToString();
        }
    }
}
