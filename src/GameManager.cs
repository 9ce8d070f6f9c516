/*
 * Keeps one manager alive across scenes. The first instance to run Start claims the singleton and
 * survives scene loads; later ones destroy themselves. It loads configuration on start, saves it
 * on quit or when the app pauses, and maps game modes to scene names for restarting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    [System.Serializable]
    private struct GameModeSceneSerialization
    {
        public GameMode mode;
        public string scene;
    }


    [SerializeField]
    private GameModeSceneSerialization[] m_modes;

    //Singleton
    private static GameManager _instance;

    public static GameManager Instance
    {
        get { return _instance; }
    }

    private static GameManager GenerateSingletonInstance(GameManager instance)
    {
        if (_instance == null)
        {
            _instance = instance;
            DontDestroyOnLoad(instance.gameObject);
        }

        return _instance;
    }

    private void OnApplicationQuit()
    {
        Configuration.SaveValues();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Configuration.SaveValues();
        }
    }

    private void Start()
    {
        // Instance is set only here, so it is null for any code that reads it before this Start
        // runs.
        if(GenerateSingletonInstance(this) != this)
        {
            Destroy(gameObject);
            return;
        }
        Configuration.LoadValues();
    }

    public void RestartGame()
    {
        SceneManager.LoadScene(GetGameSceneName(Configuration.currentGameMode));
    }

    public string GetGameSceneName(GameMode mode)
    {
        // An unmapped mode yields an empty string; the first matching entry wins.
        string ret = string.Empty;

        foreach (GameModeSceneSerialization gms in m_modes)
        {
            if(gms.mode.Equals(mode))
            {
                ret = gms.scene;
                break;
            }
        }

        return ret;
    }

    public void StartGame()
    {
        Messenger.Broadcast(BusEvent.GameStateEvents.GameStart);
    }
}
