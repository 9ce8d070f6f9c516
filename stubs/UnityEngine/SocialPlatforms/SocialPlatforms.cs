// Stand-in for Unity's social API interfaces (UnityEngine.SocialPlatforms): the members the game reads.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>The platform Social uses until another is activated: nobody can sign in, so every report fails.</summary>
    public class Local : ISocialPlatform
    {
        readonly Impl.LocalUser m_localUser = new Impl.LocalUser();

        public ILocalUser localUser { get { return m_localUser; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null) Engine.NextFrame(() => callback(false));
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null) Engine.NextFrame(() => callback(false));
        }

        public void ShowAchievementsUI() { Debug.Log("Social: no achievements UI on the local platform"); }

        public void ShowLeaderboardUI() { Debug.Log("Social: no leaderboard UI on the local platform"); }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    /// <summary>The local platform's user: sign-in always fails (the callback gets false in the next frame).</summary>
    public class LocalUser : ILocalUser
    {
        public string userName { get { return ""; } }
        public string id { get { return ""; } }
        public bool authenticated { get { return false; } }

        public void Authenticate(Action<bool> callback)
        {
            if (callback != null) Engine.NextFrame(() => callback(false));
        }
    }
}
