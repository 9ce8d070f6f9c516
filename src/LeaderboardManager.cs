/*
 * Reports endless-mode high scores to a leaderboard. It subscribes to game over between Awake and
 * OnDestroy. When an endless ruleset is active, it finds the scene's HighscoreChecker and submits
 * the score through SocialManager only if that run set a new high score.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using BR.Endless;

public class LeaderboardManager : MonoBehaviour
{
    void Awake()
    {
        AddListeners();
    }

    void OnDestroy()
    {
        RemoveListeners();
    }

    void AddListeners()
    {
        Messenger.AddListener(BusEvent.GameStateEvents.GameOver, OnGameOver);
    }

    void RemoveListeners()
    {
        Messenger.RemoveListener(BusEvent.GameStateEvents.GameOver, OnGameOver);
    }

    void OnGameOver()
    {
        var gameRules = BR.EndlessGameRules.current;
        // Game over fires in every mode; only endless runs have leaderboard scores.
        if (gameRules != null)
        {
            var highscoreChecker = GameObject.FindObjectOfType<HighscoreChecker>();
            if (highscoreChecker != null)
            {
                // Submits only new records, so ordinary runs send nothing.
                if (highscoreChecker.highscoreMadeInCurrentRun)
                {
                    // The score is cast to long for the report, and the empty callback ignores the
                    // result.
                    BR.GPGS.SocialManager.Instance.ReportScore((long)highscoreChecker.highScore, "YOUR_LEADERBOARD_ID", (bool success) => 
                    {
                    });
                }
            }
        }
    }
}
