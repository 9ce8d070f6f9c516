/*
 * Puts profile pictures of Facebook friends on the pivots of one level button. SetUsers takes
 * friends at random without repeats, one for each pivot until pivots or friends run out, and asks
 * the Facebook manager for each picture. Each picture arrives through a callback into SetPicture,
 * which hides the image when none is returned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using BR.Facebook;

namespace BR.UI
{
    public class LevelIndicatorFB : UIBehaviour
    {
        [SerializeField]
        private Image m_userFriendFacebookPrefab;
        [SerializeField]
        private ButtonLevelSL m_LevelButton;

        [SerializeField]
        private RectTransform[] m_userFriendsPivot;

        public int level
        {
            get
            {
                return m_LevelButton.level.levelNumber;
            }
        }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// The list passed in is emptied of each friend placed, so callers should pass a copy they
        /// do not need.
        /// </summary>
        public void SetUsers(List<BusUserData> users)
        {
            var totalUser = users.Count;

            if (totalUser == 0)
            {
                return;
            }

            // With 5 friends and 3 pivots, 3 random friends are placed; with 2 friends and 3
            // pivots, the loop stops after 2 as the list empties.
            for (int i = 0; (users.Count > 0) && (i < m_userFriendsPivot.Length); i++)
            {
                // Declared inside the loop so each picture callback fills its own image, not the
                // last one created.
                var userImage = Instantiate(m_userFriendFacebookPrefab, m_userFriendsPivot[i], false);

                var user = users[Random.Range(0, users.Count)];
                
                global::Facebook.FacebookManagerBase<BusUserData>.Instance.GetUserPicture(user.userId, (Sprite picture)=> 
                            SetPicture(userImage, picture));
                
                users.Remove(user);
            }
        }

        protected void SetPicture(Image image, Sprite picture)
        {
            // True when no picture was returned; in that case the image is disabled so the empty
            // slot does not show.
            var hasPicture = picture == null;
            image.enabled = !hasPicture;

            if (!hasPicture)
            {
                image.sprite = picture;
            }
        }
    }
}
