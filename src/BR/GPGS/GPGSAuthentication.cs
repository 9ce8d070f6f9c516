/*
 * Thin MonoBehaviour wrapper: Authenticate hands the callback to the Play Games local user's
 * sign-in, Signout signs out, and authenticated reads Unity's Social local user state.
 */
using UnityEngine;
using System;

namespace BR.GPGS
{
    public class GPGSAuthentication : MonoBehaviour
    {
        public void Authenticate(Action<bool> callback)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.localUser.Authenticate(callback);
        }

        public void Signout()
        {
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }

        public bool authenticated
        {
            get
            {
                return UnityEngine.Social.localUser.authenticated;
            }
        }
    }
}
