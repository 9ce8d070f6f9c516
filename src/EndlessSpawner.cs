/*
 * Keeps an endless run going by adding a street with obstacles ahead of the character whenever the
 * end of the path comes within reach, and by removing streets left behind. Initialize subscribes
 * handlers to Messenger game events and picks the first spawn script. Game start and reset rebuild
 * the first street, and game start also launches a per-frame coroutine that keeps extending the
 * path. Spawn scripts are swapped by event: the active script is stored in queuedSpawnScripts
 * under its resource folder and a random one is loaded from the new folder, and a later event can
 * bring a stored script back by its key. Jetpack events predict where the character will land, so
 * the street covering that point gets landing obstacles. Stop removes each listener that
 * Initialize added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;

public class EndlessSpawner : Spawner 
{
    Coroutine m_checkSpawnRoadCoroutine;
    /// <summary>
    /// Handle for the spawn loop that DynamicSpawnStart starts.
    /// </summary>
    Coroutine m_checkSpawnObjectCoroutine;
    [SerializeField]
    private float m_minSpawnDistance = 100f; //Initial spawn distance
    [SerializeField]
    private float m_destroyDistance = 30f; //Initial destroy distance
    [SerializeField]
    private SpawnScript m_tutorialSpawnScript;

    /// <summary>
    /// Key under which the active script is stored when it is replaced. It starts at the default
    /// folder even when the tutorial script is active.
    /// </summary>
    private string currentSpawnScriptDir = "SpawnScripts/Default";
    /// <summary>
    /// Created on first read, so assigning null gives an empty dictionary on the next access.
    /// </summary>
    public Dictionary<string, SpawnScript> queuedSpawnScripts
    {
        get
        {
            if (m_queuedSpawnScripts == null)
            {
                m_queuedSpawnScripts = new Dictionary<string, SpawnScript>();
            }
            return m_queuedSpawnScripts;
        }
        set { m_queuedSpawnScripts = value; }
    }
    Dictionary<string, SpawnScript> m_queuedSpawnScripts = null;
    SpawnScript m_spawnScript;

    bool jetpackMode = false;
    /// <summary>
    /// Path distance where the jetpack flight is predicted to end. It is set when the jetpack is
    /// equipped.
    /// </summary>
    float jetpackLandDistance;

    public override void Initialize(PrefabManager prefabManager, BusRushCharacter checkTransform)
    {
        base.Initialize(prefabManager, checkTransform);
        Debug.Log("AddListener(BusEvent.GameStateEvents.GameStart");
        Messenger.AddListener(BusEvent.GameStateEvents.GameStart, OnGameStart);
        Messenger.AddListener(BusEvent.GameStateEvents.GamePaused, OnGamePause);
        Messenger.AddListener(BusEvent.GameStateEvents.GameResumed, OnGameResume);
        Messenger.AddListener(BusEvent.GameStateEvents.Lose, OnGameLose);
        Messenger.AddListener(BusEvent.GameStateEvents.GameOver, OnGameOver);
        Messenger.AddListener(BusEvent.GameStateEvents.Reset, OnGameReset);
        Messenger.AddListener<ReviveType>(BusEvent.GameStateEvents.Revive, OnGameRevive);
        Messenger.AddListener<BusRushCharacter>(BusEvent.GameStateEvents.CharacterInstanceChanged, OnCharacterInstanceChanged);
        Messenger.AddListener<CollectableType, float>(BusEvent.CollectableEvents.CollectableTimerSet, OnCollectableTimerStarted);
        Messenger.AddListener(BusEvent.PowerUpEvents.JetpackEquipped, OnJetpackEquipped);
        Messenger.AddListener(BusEvent.PowerUpEvents.JetpackOver, OnJetpackOver);
        Messenger.AddListener<string,SpawnScriptReplaceOptions>(BusEvent.SpawnerEvents.SetRandomSpawner, SetRandomSpawnScript);
        Messenger.AddListener<string>(BusEvent.SpawnerEvents.RestorePreviousSpawner, RestorePreviousSpawnScript);
        // Players who reached at least the movement tutorial phase get a random default script;
        // others get a copy of the tutorial script.
        if (Configuration.lastCompletedBasicTutorialPhase >= TutorialPhase.MovementTutorial)
        {
            SetRandomSpawnScript("SpawnScripts/Default");
        }
        else
        {
            m_spawnScript = Instantiate(m_tutorialSpawnScript);
        }
    }

    /// <summary>
    /// Destroys the active script's object and makes the script stored under key the active one,
    /// removing it from the queue. It does nothing while the queue is empty. If the key is absent,
    /// TryGetValue leaves the active script null.
    /// </summary>
    public void RestorePreviousSpawnScript(string key)
    {
        Debug.Log("RestorePreviousSpawnScript()");
        if (queuedSpawnScripts.Count > 0)
        {
            if (m_spawnScript != null)
                Destroy(m_spawnScript.gameObject);
            SpawnScript previousSpawnScript = null;
            queuedSpawnScripts.TryGetValue(key, out previousSpawnScript);
            m_spawnScript = previousSpawnScript;
            queuedSpawnScripts.Remove(key);
            currentSpawnScriptDir = key;
        }
    }
    /// <summary>
    /// Stores the active script under its folder key, destroying any script already stored there,
    /// then instantiates a random SpawnScript loaded from the Resources folder at path.
    /// Random.Range with int bounds excludes the maximum, so the index runs from 0 to Count - 1.
    /// </summary>
    public void SetRandomSpawnScript(string path, SpawnScriptReplaceOptions options = SpawnScriptReplaceOptions.None)
    {
        Debug.Log("SetRandomSpawnScript()");
        if (m_spawnScript != null)
        {
            if (queuedSpawnScripts.ContainsKey(currentSpawnScriptDir) && queuedSpawnScripts[currentSpawnScriptDir] != null)
            {
                Destroy(queuedSpawnScripts[currentSpawnScriptDir].gameObject);
            }
            queuedSpawnScripts[currentSpawnScriptDir] = m_spawnScript;
        }
        List<SpawnScript> spawnScripts = new List<SpawnScript>(Resources.LoadAll<SpawnScript>(path));
        m_spawnScript = Instantiate(spawnScripts[Random.Range(0, spawnScripts.Count)]);
        currentSpawnScriptDir = path;
    }

    /// <summary>
    /// Reruns only the base setup with the stored prefab manager, so spawn checks follow the new
    /// character while the event listeners stay as they are.
    /// </summary>
    private void OnCharacterInstanceChanged(BusRushCharacter newChar)
    {
        base.Initialize(m_prefabManager, newChar);
    }

   
    private void DynamicSpawnStart()
    {
        ExtensionMethods.StartCoroutineSafe(this, ref m_checkSpawnObjectCoroutine, CheckSpawnObjectsCoroutine());
    }

    /// <summary>
    /// Also reached from OnDisable.
    /// </summary>
    public override void Stop()
    {
        // Unsubscribe from all game events.
        Messenger.RemoveListener(BusEvent.GameStateEvents.GameStart, OnGameStart);
        Messenger.RemoveListener(BusEvent.GameStateEvents.GamePaused, OnGamePause);
        Messenger.RemoveListener(BusEvent.GameStateEvents.GameResumed, OnGameResume);
        Messenger.RemoveListener(BusEvent.GameStateEvents.Lose, OnGameLose);
        Messenger.RemoveListener(BusEvent.GameStateEvents.GameOver, OnGameOver);
        Messenger.RemoveListener(BusEvent.GameStateEvents.Reset, OnGameReset);
        Messenger.RemoveListener<ReviveType>(BusEvent.GameStateEvents.Revive, OnGameRevive);
        Messenger.RemoveListener<BusRushCharacter>(BusEvent.GameStateEvents.CharacterInstanceChanged, OnCharacterInstanceChanged);
        Messenger.RemoveListener<CollectableType, float>(BusEvent.CollectableEvents.CollectableTimerSet, OnCollectableTimerStarted);
        Messenger.RemoveListener(BusEvent.PowerUpEvents.JetpackEquipped, OnJetpackEquipped);
        Messenger.RemoveListener(BusEvent.PowerUpEvents.JetpackOver, OnJetpackOver);
        Messenger.RemoveListener<string, SpawnScriptReplaceOptions>(BusEvent.SpawnerEvents.SetRandomSpawner, SetRandomSpawnScript);
        Messenger.RemoveListener<string>(BusEvent.SpawnerEvents.RestorePreviousSpawner, RestorePreviousSpawnScript);
    }

    /// <summary>
    /// Only the jetpack's timer switches on jetpack mode; other collectable timers are ignored.
    /// </summary>
    void OnCollectableTimerStarted(CollectableType type, float time)
    {
        if (type == CollectableType.Jetpack)
        {
            OnJetpackGrabbed();
        }
    }

    /// <summary>
    /// Predicts where the jetpack ride ends. It advances the character's distance in fixedDeltaTime
    /// steps at the current speed for jetpackBaseTime, then adds a fall: t = sqrt(height / (0.5 *
    /// g)), and a horizontal distance of speed * t * 0.25. For example, a base time of 2 s at speed
    /// 20 gives roughly 40; a height of 8 with g = 16 gives t = 1 and 5 more, so the result is
    /// about 45 past the start.
    /// </summary>
    float GetJetpackEndDistance()
    {
        float jetpackDuration = m_characterController.GetComponent<JetpackHandler>().jetpackBaseTime;

        float jDur = 0f;
        float initialDistance = m_characterController.currentDistance;
        float initialSpeed = m_characterController.currentSpeed;
        GetSpeedMultiplierDelegate initialSpeedFetcher = m_characterController.SpeedGetter;
        while (jDur < jetpackDuration)
        {
            m_characterController.currentDistance += m_characterController.currentSpeed * Time.fixedDeltaTime;
            jDur += Time.fixedDeltaTime;
        }

        float fallSpeed = Mathf.Abs(m_characterController.defaultGravityScale * Physics.gravity.y);
        float fallDuration = Mathf.Sqrt(Mathf.Abs((-m_characterController.transform.position.y) / (0.5f * fallSpeed)));
        float fallDistance = m_characterController.currentSpeed * fallDuration * 0.25f;

        float jetpackEndDistance = m_characterController.currentDistance + fallDistance;
        // The loop advanced the real controller's distance, so it is put back before returning.
        m_characterController.currentDistance = initialDistance;
        return jetpackEndDistance;
    }

    void OnJetpackEquipped()
    {
        jetpackLandDistance = GetJetpackEndDistance();
    }

    void OnJetpackGrabbed()
    {
        jetpackMode = true;
        m_spawnScript.SetJetpackMode(true);
    }

    void OnJetpackOver()
    {
        jetpackMode = false;
        m_spawnScript.SetJetpackMode(false);
    }

    /// <summary>
    /// Unsubscribes when disabled, so a disabled spawner receives no more game events.
    /// </summary>
    public virtual void OnDisable()
    {
        Stop();
    }

    private void OnGameStart()
    {
        ResetSpawner();
        DynamicSpawnStart();
    }

    private void OnGamePause()
    {

    }

    private void OnGameResume()
    {
    }

    private void OnGameLose()
    {
    }

    private void OnGameOver()
    {
    }

    private void OnGameReset()
    {
        ResetSpawner();
    }

    private void OnGameRevive(ReviveType reviveType)
    {
    }

    /// <summary>
    /// Finds colliders within distance of the check transform and destroys, immediately, the root
    /// object of each non-indestructible ObstacleController above them.
    /// </summary>
    public override void DeleteObstacles(float distance)
    {
        //Delete objects will all their spawned objects.
        Collider[] objectsToDelete = Physics.OverlapSphere(m_checkTransform.position, distance);

        for (int i = objectsToDelete.Length - 1; i >= 0; i--)
        {
            // An obstacle with several colliders is destroyed with the first one, so its later
            // entries in the array can already be destroyed and compare equal to null.
            if (objectsToDelete[i] != null)
            {
                ObstacleController controller = objectsToDelete[i].GetComponentInParent<ObstacleController>();
                
                if (controller != null && !controller.indestructible)
                {
                    DestroyImmediate(controller.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Clears the path and places the first street with ordinary obstacles, ignoring jetpack state.
    /// </summary>
    public void InitializeStreet()
    {
        PathController.Instance.Reset();
        lastStreet = Instantiate(m_spawnScript.GetNextStreet());
        PathController.Instance.AddToPath(lastStreet);
        lastStreet.SpawnObstacles(m_spawnScript.GetNextObstacle());
    }

    public IEnumerator CheckSpawnObjectsCoroutine()
    {
        while (true)
        {
            // Because && binds tighter than ||, a forced spawn happens even while paused.
            // Otherwise a street is added once the distance plus the lookahead reaches maxLength.
            if (m_ForceSpawn || !isPaused && m_characterController.currentDistance + Mathf.Max(PathController.Instance.lastStreet.spawnDistance, m_minSpawnDistance) >= PathController.Instance.maxLength)
            {
                // Old streets are removed before the new one is added, using the character's
                // current distance.
                PathController.Instance.DestroyBehind(m_characterController.currentDistance - m_destroyDistance);

                lastStreet = Instantiate<StreetController>(m_spawnScript.GetNextStreet());

                Messenger.Broadcast(BusEvent.SpawnerEvents.StreetSpawned, lastStreet);
                PathController.Instance.AddToPath(lastStreet);

                // The range test reads maxLength after AddToPath, so it includes the new street. A
                // forced spawn also gets landing obstacles.
                if (m_ForceSpawn || ((jetpackMode) && (jetpackLandDistance >= m_characterController.currentDistance && jetpackLandDistance <= PathController.Instance.maxLength)))
                {
                    lastStreet.SpawnObstacles(m_spawnScript.GetLandingObstacle());
                }
                else
                {
                    lastStreet.SpawnObstacles(m_spawnScript.GetNextObstacle());
                }

                // A forced spawn adds only one street.
                m_ForceSpawn = false;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Used on both game start and reset.
    /// </summary>
    public override void ResetSpawner()
    {

        InitializeStreet();
    }


    /// <summary>
    /// Set by Continue and cleared after one street has been spawned.
    /// </summary>
    private bool m_ForceSpawn = false;
    public override void Continue()
    {
        base.Continue();
        m_ForceSpawn = true;
    }
}
