// Stand-in for the Facebook SDK for Unity (Facebook.Unity): Init completes in the next frame; sign-in fails
// (cancelled) unless a test sets FacebookStandIn.LoginSucceeds; Graph API calls answer with an error unless a test
// supplied an answer (FacebookStandIn.SetApiAnswer); shares are cancelled unless FacebookStandIn.ShareSucceeds;
// app events, shares and API calls are recorded. Every callback comes through the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity.Mobile;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    /// <summary>
    /// Holds only a token string, user id and permission list; the SDK's AccessToken also carries
    /// ExpirationTime and LastRefresh, which this stub lacks, and the token string here is a fresh
    /// random GUID per sign-in.
    /// </summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = new List<string>(permissions);
        }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        /// <summary>A List&lt;string&gt; (callers cast it).</summary>
        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class Utilities
    {
        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            object found;
            if (dictionary != null && dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }
    }

    /// <summary>Stand-in controls and records for tests (not SDK API). Cleared by Engine.Reset.</summary>
    public static class FacebookStandIn
    {
        public class ApiCall
        {
            public string Query;
            public HttpMethod Method;
            public IDictionary<string, string> FormData;
            public WWWForm Form;
        }

        public class Share
        {
            public Uri ContentUrl, PhotoUrl;
            public string Title, Description;
        }

        /// <summary>Whether the next logins succeed, granting the permissions asked for (default false: cancelled).</summary>
        public static bool LoginSucceeds;
        public static string UserId = "100000000000001";
        /// <summary>Whether the share dialog reports a post (default false: cancelled).</summary>
        public static bool ShareSucceeds;
        public static string AppId = "";

        public static readonly List<ApiCall> ApiCalls = new List<ApiCall>();
        public static readonly List<Share> Shares = new List<Share>();
        /// <summary>App events: (name, valueToSum, parameters).</summary>
        public static readonly List<Tuple<string, float?, Dictionary<string, object>>> AppEvents = new List<Tuple<string, float?, Dictionary<string, object>>>();
        public static int ActivateAppCount { get; internal set; }

        static readonly Dictionary<string, Tuple<string, Texture2D>> s_answers = new Dictionary<string, Tuple<string, Texture2D>>();

        static FacebookStandIn()
        {
            Engine.Resetting += () =>
            {
                LoginSucceeds = false;
                ShareSucceeds = false;
                UserId = "100000000000001";
                AppId = "";
                ApiCalls.Clear();
                Shares.Clear();
                AppEvents.Clear();
                ActivateAppCount = 0;
                s_answers.Clear();
                FB.ResetState();
            };
        }

        internal static void Touch() { }

        /// <summary>The Graph API's answer to this call while logged in: a JSON object (e.g. {"data":[...]}) and/or a picture.
        /// The query is matched exactly as the game passes it.</summary>
        public static void SetApiAnswer(HttpMethod method, string query, string json, Texture2D texture = null)
        {
            s_answers[method + " " + query] = Tuple.Create(json, texture);
        }

        internal static bool TryGetAnswer(HttpMethod method, string query, out Tuple<string, Texture2D> answer)
        {
            return s_answers.TryGetValue(method + " " + query, out answer);
        }
    }

    public static class FB
    {
        static bool s_initialized;
        static readonly StandInMobile s_mobile = new StandInMobile();

        internal static void ResetState()
        {
            s_initialized = false;
            AccessToken.CurrentAccessToken = null;
        }

        public static string AppId { get { return FacebookStandIn.AppId; } }

        public static bool IsInitialized { get { return s_initialized; } }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static IMobileFacebook Mobile { get { return s_mobile; } }

        /// <summary>
        /// authResponse and onHideUnity are ignored here, so onHideUnity is never called; the SDK
        /// calls it when its own UI hides or shows the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            FacebookStandIn.Touch();
            Engine.NextFrame(() =>
            {
                s_initialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        public static void ActivateApp()
        {
            FacebookStandIn.ActivateAppCount++;
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            FacebookStandIn.AppEvents.Add(Tuple.Create(logEvent, valueToSum, parameters));
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var asked = permissions != null ? permissions.ToList() : new List<string>();
            Engine.NextFrame(() =>
            {
                StandInResult result;
                if (FacebookStandIn.LoginSucceeds)
                {
                    var granted = AccessToken.CurrentAccessToken != null
                        ? ((List<string>)AccessToken.CurrentAccessToken.Permissions).Union(asked).ToList()
                        : asked;
                    AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), FacebookStandIn.UserId, granted);
                    result = StandInResult.Success("{\"user_id\":\"" + FacebookStandIn.UserId + "\"}");
                    result.AccessToken = AccessToken.CurrentAccessToken;
                }
                else
                {
                    result = StandInResult.CancelledResult();
                }
                if (callback != null) callback(result);
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            FacebookStandIn.Shares.Add(new FacebookStandIn.Share { ContentUrl = contentURL, Title = contentTitle, Description = contentDescription, PhotoUrl = photoURL });
            bool posted = FacebookStandIn.ShareSucceeds;
            Engine.NextFrame(() =>
            {
                if (callback != null) callback(posted ? StandInResult.Success("{\"postId\":\"\"}") : StandInResult.CancelledResult());
            });
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            CallApi(new FacebookStandIn.ApiCall { Query = query, Method = method, FormData = formData }, callback);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            CallApi(new FacebookStandIn.ApiCall { Query = query, Method = method, Form = formData }, callback);
        }

        static void CallApi(FacebookStandIn.ApiCall call, FacebookDelegate<IGraphResult> callback)
        {
            FacebookStandIn.ApiCalls.Add(call);
            StandInResult result;
            Tuple<string, Texture2D> answer;
            if (!IsLoggedIn)
                result = StandInResult.Failure("An active access token must be used to query information about the current user.");
            else if (FacebookStandIn.TryGetAnswer(call.Method, call.Query, out answer))
            {
                result = StandInResult.Success(answer.Item1);
                result.Texture = answer.Item2;
            }
            else
                result = StandInResult.Failure("No answer for " + call.Method + " " + call.Query + " (stand-in)");
            Engine.NextFrame(() => { if (callback != null) callback(result); });
        }

        /// <summary>
        /// Always answers an empty success, so the result's Url is "" whatever opened the app; the
        /// SDK gives the link that launched it.
        /// </summary>
        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            Engine.NextFrame(() => { if (callback != null) callback(StandInResult.Success("{}")); });
        }

        class StandInMobile : IMobileFacebook
        {
            /// <summary>
            /// Hands back the current token unchanged, where the SDK asks Facebook for a renewed
            /// one; with no token it fails with a message of its own.
            /// </summary>
            public void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                Engine.NextFrame(() =>
                {
                    StandInResult result;
                    if (AccessToken.CurrentAccessToken != null)
                    {
                        result = StandInResult.Success("{}");
                        result.AccessToken = AccessToken.CurrentAccessToken;
                    }
                    else result = StandInResult.Failure("No current access token");
                    if (callback != null) callback(result);
                });
            }

            public void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                GetAppLink(callback);
            }
        }
    }
}

namespace Facebook.Unity.Mobile
{
    /// <summary>
    /// Has only two of the SDK's IMobileFacebook members.
    /// </summary>
    public interface IMobileFacebook
    {
        void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null);
        void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null);
    }
}
