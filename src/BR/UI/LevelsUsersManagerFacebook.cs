/*
 * Fetches the player's Facebook friends and hands each group of friends sharing a current level to
 * the matching level indicator. Levels are 1-based and map to array index level minus one; groups
 * for levels outside the array are dropped.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using BR.Facebook;

namespace BR.UI
{
    public class LevelsUsersManagerFacebook : UIBehaviour
    {
        [SerializeField]
        private LevelIndicatorFB[] m_levelsIndicatorsFB;

        protected override void Start()
        {
            base.Start();

            global::Facebook.FacebookManagerBase<BusUserData>.Instance.GetUserFriendsData((IList<BusUserData> usersData)=>
            {
                // The inner query only passes usersData through, so the result groups friends by
                // currentLevel.
                var linqLevel = from d in (from d in usersData select d) group d by d.currentLevel;

                foreach (var users in linqLevel)
                {
                    if (users.Key < 1 || users.Key > m_levelsIndicatorsFB.Length)
                    {
                        continue;
                    }

                    // For three friends at level 2 the call is m_levelsIndicatorsFB[1].SetUsers
                    // with a new list of those three, so SetUsers removing entries leaves the
                    // groups unchanged.
                    m_levelsIndicatorsFB[users.Key - 1].SetUsers(users.ToList());
                }
            });
        }
    }
}
