// Stand-in for the Google Play Games plugin's platform (GooglePlayGames): sign-in fails unless a test sets
// PlayGamesStandIn.SignInSucceeds; achievements, scores and saved games are kept in memory; the saved-game picker picks
// only the slot a test names (PlayGamesStandIn.PickSavedGame); answers come in the next frame of the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>Stand-in controls and records for tests (not plugin API). Cleared by Engine.Reset.</summary>
    public static class PlayGamesStandIn
    {
        /// <summary>Whether the next sign-ins succeed (default false: sign-in fails).</summary>
        public static bool SignInSucceeds;
        public static string PlayerName = "Player";
        public static string PlayerId = "g00000000000000000001";

        /// <summary>Achievements by id, as defined by a test with DefineAchievement; reports on other ids fail, as for an id the game's console lacks.</summary>
        public static readonly Dictionary<string, PlayGamesAchievement> Achievements = new Dictionary<string, PlayGamesAchievement>();

        /// <summary>Every score reported while signed in: (leaderboard id, score).</summary>
        public static readonly List<KeyValuePair<string, long>> Scores = new List<KeyValuePair<string, long>>();

        /// <summary>Native screens asked for: "achievements", "leaderboard", "leaderboard:&lt;id&gt;", "select-saved-game".</summary>
        public static readonly List<string> ShownUIs = new List<string>();

        /// <summary>Saved-game slots by file name.</summary>
        public static readonly Dictionary<string, SavedGameSlot> SavedGames = new Dictionary<string, SavedGameSlot>();

        /// <summary>The slot the player picks in the next saved-game picker (null: the player closes it). Used up by that picker.</summary>
        public static string PickSavedGame;

        static PlayGamesStandIn()
        {
            Engine.Resetting += () =>
            {
                SignInSucceeds = false;
                PlayerName = "Player";
                PlayerId = "g00000000000000000001";
                Achievements.Clear();
                Scores.Clear();
                ShownUIs.Clear();
                SavedGames.Clear();
                PickSavedGame = null;
                PlayGamesPlatform.ResetState();
            };
        }

        /// <summary>Declares an achievement as the game's console would; totalSteps above 0 makes it incremental.</summary>
        public static PlayGamesAchievement DefineAchievement(string id, int totalSteps = 0)
        {
            var achievement = new PlayGamesAchievement { id = id, totalSteps = totalSteps };
            Achievements[id] = achievement;
            return achievement;
        }

        internal static void Touch() { }
    }

    public class PlayGamesAchievement : IAchievement
    {
        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed { get { return percentCompleted >= 100.0; } }
        public int currentSteps { get; set; }
        public int totalSteps { get; set; }

        internal PlayGamesAchievement Copy()
        {
            return (PlayGamesAchievement)MemberwiseClone();
        }
    }

    public class PlayGamesUserProfile : IUserProfile
    {
        protected internal PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
            SetProfile(displayName, playerId, avatarUrl);
        }

        public string userName { get; private set; }
        public string id { get; private set; }
        public string AvatarURL { get; private set; }

        protected void SetProfile(string displayName, string playerId, string avatarUrl)
        {
            userName = displayName ?? "";
            id = playerId ?? "";
            AvatarURL = avatarUrl ?? "";
        }
    }

    public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
    {
        internal PlayGamesLocalUser() : base("", "", "") { }

        public bool authenticated { get; private set; }

        /// <summary>Answers in the next frame: true only if PlayGamesStandIn.SignInSucceeds.</summary>
        public void Authenticate(Action<bool> callback)
        {
            Engine.NextFrame(() =>
            {
                bool success = PlayGamesStandIn.SignInSucceeds;
                if (success)
                {
                    authenticated = true;
                    SetProfile(PlayGamesStandIn.PlayerName, PlayGamesStandIn.PlayerId, "");
                }
                if (callback != null) callback(success);
            });
        }

        internal void SignOut()
        {
            authenticated = false;
            SetProfile("", "", "");
        }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform s_instance;

        readonly PlayGamesClientConfiguration m_configuration;
        readonly PlayGamesLocalUser m_localUser = new PlayGamesLocalUser();
        readonly StandInSavedGameClient m_savedGameClient = new StandInSavedGameClient();

        PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            PlayGamesStandIn.Touch(); // so Engine.Reset also forgets the instance
            m_configuration = configuration ?? PlayGamesClientConfiguration.DefaultConfiguration;
        }

        internal static void ResetState()
        {
            s_instance = null;
            DebugLogEnabled = false;
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return s_instance ?? (s_instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration)); }
        }

        /// <summary>Creates the instance with this configuration; ignored once an instance exists, as in the plugin.</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (s_instance != null)
            {
                Debug.LogWarning("PlayGamesPlatform already initialized. Ignoring this call.");
                return;
            }
            s_instance = new PlayGamesPlatform(configuration);
        }

        /// <summary>Makes the plugin the platform behind UnityEngine.Social.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return m_localUser; } }

        public bool IsAuthenticated() { return m_localUser.authenticated; }

        /// <summary>Null unless saved games were enabled in the configuration.</summary>
        public ISavedGameClient SavedGame
        {
            get { return m_configuration.EnableSavedGames ? m_savedGameClient : null; }
        }

        public void SignOut()
        {
            m_localUser.SignOut();
        }

        /// <summary>Fails when nobody is signed in or the id was not defined (PlayGamesStandIn.DefineAchievement).</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            PlayGamesAchievement achievement = null;
            bool success = IsAuthenticated() && achievementID != null
                && PlayGamesStandIn.Achievements.TryGetValue(achievementID, out achievement);
            if (success)
            {
                double percent = Math.Max(achievement.percentCompleted, Math.Min(100.0, progress));
                achievement.percentCompleted = percent;
                if (achievement.totalSteps > 0)
                    achievement.currentSteps = Math.Max(achievement.currentSteps, (int)Math.Round(percent * achievement.totalSteps / 100.0));
            }
            Answer(callback, success);
        }

        /// <summary>Adds steps to an incremental achievement; fails when nobody is signed in or the achievement is not incremental.</summary>
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            PlayGamesAchievement achievement = null;
            bool success = IsAuthenticated() && achievementID != null
                && PlayGamesStandIn.Achievements.TryGetValue(achievementID, out achievement) && achievement.totalSteps > 0;
            if (success)
            {
                achievement.currentSteps = Math.Min(achievement.totalSteps, achievement.currentSteps + Math.Max(0, steps));
                achievement.percentCompleted = achievement.currentSteps * 100.0 / achievement.totalSteps;
            }
            Answer(callback, success);
        }

        /// <summary>Copies of the known achievements; empty while nobody is signed in.</summary>
        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] achievements = IsAuthenticated()
                ? PlayGamesStandIn.Achievements.Values.Select(a => (IAchievement)a.Copy()).ToArray()
                : new IAchievement[0];
            Engine.NextFrame(() => callback(achievements));
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool success = IsAuthenticated() && !string.IsNullOrEmpty(board);
            if (success) PlayGamesStandIn.Scores.Add(new KeyValuePair<string, long>(board, score));
            Answer(callback, success);
        }

        public void ShowAchievementsUI()
        {
            if (IsAuthenticated()) PlayGamesStandIn.ShownUIs.Add("achievements");
        }

        public void ShowLeaderboardUI()
        {
            if (IsAuthenticated()) PlayGamesStandIn.ShownUIs.Add("leaderboard");
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            if (IsAuthenticated()) PlayGamesStandIn.ShownUIs.Add(string.IsNullOrEmpty(leaderboardId) ? "leaderboard" : "leaderboard:" + leaderboardId);
        }

        static void Answer(Action<bool> callback, bool success)
        {
            if (callback != null) Engine.NextFrame(() => callback(success));
        }
    }
}
