/*
 * Shows, during a run, the Facebook friend whose high score the player is about to beat. After a
 * half-second delay, a logged-in player's friends are fetched and sorted by ascending high score.
 * Distance updates from the Messenger bus then pick the first friend still ahead, fetch that
 * friend's picture and show the remaining gap. When the distance passes that score, a reaching
 * animation plays and the target is cleared, so the next update picks the following friend.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BR.Facebook;
using Facebook;
using UnityEngine;
using UnityEngine.EventSystems;
using Action = System.Action;
using Random = UnityEngine.Random;

namespace BR.UI
{
    public class UserFriendController : UIBehaviour
    {
        [SerializeField] private UserFriendEndlees m_userFriendEndless;
        [SerializeField] private UserFriendEndlees m_userFriendReaching;
        [SerializeField] private Animation m_animation;

        private BusUserData m_currentUserToReach;
        /// <summary>
        /// Friends sorted by ascending highScore. The list stays empty until the asynchronous
        /// friends callback returns a non-null list, and while it is empty OnDistanceChanged does
        /// nothing.
        /// </summary>
        private IList<BusUserData> m_busUsersData = new List<BusUserData>();

        /// <summary>
        /// Lets OnDistanceChanged trigger ShowFriend only for the first target found in this
        /// component's lifetime.
        /// </summary>
        private bool m_isFirstShowFriend = true;

        protected override void Start()
        {
            base.Start();
            m_userFriendEndless.gameObject.SetActive(false);
            m_userFriendReaching.gameObject.SetActive(false);

            StartCoroutine(WaitToShowButtonFacebook());
        }

        IEnumerator WaitToShowButtonFacebook()
        {
            yield return new WaitForSeconds(0.5f);

            if (BusFacebookManager.Instance.isPlayerLogged)
            {
                BusFacebookManager.Instance.GetUserFriendsData(delegate(IList<BusUserData> busUsersData)
                {
                    if (busUsersData != null)
                    {
                        m_busUsersData = busUsersData.OrderBy(x => x.highScore).ToList();
                    }
                });

                // The distance listener is added only if the player is logged in at this moment,
                // which is why OnDestroy checks the same condition before removing it.
                Messenger.AddListener<float>((uint)BusEvent.CharacterEvents.DistanceUpdated, OnDistanceChanged);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Re-enabling mid-run replays the show animation for a pending target; with no target,
            // both friend views are hidden.
            if (m_currentUserToReach != null)
            {
                m_animation.Play("ShowFriendToReach");
            }
            else
            {
                m_userFriendEndless.gameObject.SetActive(false);
                m_userFriendReaching.gameObject.SetActive(false);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (BusFacebookManager.Instance != null && BusFacebookManager.Instance.isPlayerLogged)
            {
                Messenger.RemoveListener<float>((uint)BusEvent.CharacterEvents.DistanceUpdated, OnDistanceChanged);
            }
        }

        private void OnDistanceChanged(float distance)
        {
            if (m_busUsersData.Count == 0)
            {
                return;
            }

            if (m_currentUserToReach == null)
            {
                m_currentUserToReach = GetNextUserFriendToReach(distance);
                if (m_currentUserToReach != null)
                {
                    BusFacebookManager.Instance.GetUserPicture(m_currentUserToReach.userId, delegate(Sprite picture)
                    {
                        m_userFriendEndless.SetPicture(picture);
                    });

                    if (m_isFirstShowFriend)
                    {
                        m_isFirstShowFriend = false;
                        ShowFriend();
                    }
                }
            }

            if (m_currentUserToReach != null)
            {
                // Example: with friends scored 100 and 250, a distance of 120 selects 250 and
                // shows a gap of 130. At a distance of 250 or more the gap is zero or negative,
                // and the friend counts as reached.
                float difference = m_currentUserToReach.highScore - distance;

                if (difference <= 0f)
                {
                    // AnimateFriendReaching looks up the target's index, so it must run before the
                    // target is cleared.
                    AnimateFriendReaching();
                    m_currentUserToReach = null;
                }
                else
                {
                    m_userFriendEndless.SetDistance(difference);
                }
            }
        }

        /// <summary>
        /// Returns the first friend in the sorted list scoring strictly above the given distance,
        /// so a score equal to the distance is skipped. Returns null once every friend has been
        /// passed.
        /// </summary>
        private BusUserData GetNextUserFriendToReach(float currentDistance)
        {
            if (m_busUsersData != null)
            {
                for (int i = 0; i < m_busUsersData.Count; i++)
                {

                    BusUserData busUserData = m_busUsersData[i];

                    if (busUserData.highScore > currentDistance)
                    {
                        return busUserData;
                    }
                }
            }
            return null;
        }

        private int GetIndexUserFriend(BusUserData userData)
        {
            for (int i = 0; i < m_busUsersData.Count; i++)
            {
                if (m_busUsersData[i] == userData)
                {
                    return i;
                }
            }

            return -1;
        }

        public void ShowFriend()
        {
            m_animation.Play("ShowFriendToReach");
        }

        public void AnimateFriendReaching()
        {
            m_userFriendReaching.SetPicture(m_userFriendEndless.GetSprite());
            m_userFriendReaching.SetDistance(0f);

            int indexUserFriend = GetIndexUserFriend(m_currentUserToReach);

            // Every friend except the last in the list plays ReachingFriend; the last one, at
            // index Count - 1, plays ReachingFriendComplete.
            if (indexUserFriend < m_busUsersData.Count - 1)
            {
                m_animation.Play("ReachingFriend");
            }
            else
            {
                m_animation.Play("ReachingFriendComplete");
            }
        }
    }
}
