/*
 * Builds a bonus-section road by appending streets from a spawn list as the tracked character
 * nears the path's end. Initialize picks that list and registers message listeners, and Stop
 * removes the same listeners. The EnterBonus message runs OnGameStart, which resets the street
 * index and starts a per-frame polling coroutine. That coroutine appends streets through
 * PathController.Instance, trims streets behind the player, and fills each new street with
 * obstacles from the spawn list. A revive clears destructible obstacles near the checked
 * transform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BonusSpawner : Spawner {
    #region Serialized
    [SerializeField]
    private List<BonusSpawnList> m_spawnLists;
    private Coroutine m_checkSpawnRoadCoroutine;
    private Coroutine m_checkSpawnObjectCoroutine;
    /// <summary>
    /// Instantiated copy picked in Initialize; the polling coroutine reads streets, obstacles and
    /// FinishSpawn from it.
    /// </summary>
    private BonusSpawnList m_spawnList;
    [SerializeField]
    private BonusSpawnList m_TutorialSpawnScript;
    int currentIndex = 0;
    [SerializeField]
    private float m_minSpawnDistance = 100f;
    [SerializeField]
    private float m_destroyDistance = 30f;
    #endregion
    /// <summary>
    /// Lets the first pass of the coroutine spawn a street even while the path is empty.
    /// </summary>
    bool m_isFirstSpawn = true;

    public override void Initialize(PrefabManager m_prefabManager, BusRushCharacter checkTransform) {
        base.Initialize(m_prefabManager, checkTransform);
        // Until the tutorial phase reaches Completed, the fixed tutorial script is used instead of
        // a randomly chosen list.
        if (Configuration.lastCompletedSkateParkTutorialPhase >= SkateParkTutorialPhase.Completed) {
            m_spawnList = GameObject.Instantiate(m_spawnLists[UnityEngine.Random.Range(0, m_spawnLists.Count)]);
        } else {
            m_spawnList = GameObject.Instantiate(m_TutorialSpawnScript);
        }

        Debug.Log("AddListener(BusEvent.GameStateEvents.GameStart");
        // Entering a bonus, not a general game start, is what triggers OnGameStart here.
        Messenger.AddListener((uint)BusEvent.BonusEvents.EnterBonus, OnGameStart);
        Messenger.AddListener((uint)BusEvent.GameStateEvents.GamePaused, OnGamePause);
        Messenger.AddListener((uint)BusEvent.GameStateEvents.GameResumed, OnGameResume);
        Messenger.AddListener((uint)BusEvent.GameStateEvents.Lose, OnGameLose);
        Messenger.AddListener((uint)BusEvent.GameStateEvents.GameOver, OnGameOver);
        Messenger.AddListener((uint)BusEvent.GameStateEvents.Reset, OnGameReset);
        Messenger.AddListener<ReviveType>((uint)BusEvent.GameStateEvents.Revive, OnGameRevive);
    }

    private void DynamicSpawnStart() {
        this.StartCoroutineSafe(ref m_checkSpawnObjectCoroutine, CheckSpawnObjectsCoroutine());
    }

    /// <summary>
    /// Removes exactly the listeners added in Initialize; OnDisable calls this as well.
    /// </summary>
    public override void Stop() {
        Messenger.RemoveListener((uint)BusEvent.BonusEvents.EnterBonus, OnGameStart);
        Messenger.RemoveListener((uint)BusEvent.GameStateEvents.GamePaused, OnGamePause);
        Messenger.RemoveListener((uint)BusEvent.GameStateEvents.GameResumed, OnGameResume);
        Messenger.RemoveListener((uint)BusEvent.GameStateEvents.Lose, OnGameLose);
        Messenger.RemoveListener((uint)BusEvent.GameStateEvents.GameOver, OnGameOver);
        Messenger.RemoveListener((uint)BusEvent.GameStateEvents.Reset, OnGameReset);
        Messenger.RemoveListener<ReviveType>((uint)BusEvent.GameStateEvents.Revive, OnGameRevive);
    }

    public virtual void OnDisable() {
        Debug.Log("EndlessSpawner OnDisable");
        Stop();
    }

    #region Event Delegates
    void OnGameStart() {
        Debug.Log("EndlessSpawner OnGameStart");
        ResetSpawner();
        DynamicSpawnStart();
    }

    void OnGamePause() {

    }

    void OnGameResume() {

    }

    void OnGameLose() {
       
    }

    void OnGameOver() {
       
    }

    void OnGameReset() {
        ResetSpawner();
    }

    void OnGameRevive(ReviveType type) {
        DeleteObstacles(50f);
    }
    #endregion

    public override void DeleteObstacles(float distance) {
        // Collects every collider within the given radius of the checked transform and walks them
        // backwards.
        Collider[] cols = Physics.OverlapSphere(m_checkTransform.position, distance);
        for (int i = cols.Length - 1; i >= 0; i--) {
            if(cols[i] != null) {
                ObstacleController objects;
                objects = cols[i].GetComponentInParent<ObstacleController>();
                // Colliders on child objects resolve to their parent obstacle; indestructible
                // obstacles are left in place.
                if (objects != null && !objects.indestructible) {
                    Destroy(objects.gameObject);
                }
            }
        }
    }

    public void InitializeStreet() {
        currentIndex = 0;
    }

    public IEnumerator CheckSpawnObjectsCoroutine() {
        while (true) {
            // Because && binds tighter than ||, the first spawn ignores FinishSpawn. Otherwise,
            // with currentDistance 250, spawnDistance 80 and a minimum of 100, 250 + 100 = 350 ≥
            // maxLength 340, so a street is added.
            if (m_isFirstSpawn || m_characterController.currentDistance + Mathf.Max(PathController.Instance.lastStreet.spawnDistance, m_minSpawnDistance) >= PathController.Instance.maxLength &&
                !m_spawnList.FinishSpawn) {
                m_isFirstSpawn = false;
                PathController.Instance.DestroyBehind(m_characterController.currentDistance - m_destroyDistance);
                // The street is always taken from index 0 of the spawn list, not from
                // currentIndex.
                lastStreet = GameObject.Instantiate(m_spawnList.GetStreetAtIndex(0));
                PathController.Instance.AddToPath(lastStreet);
                lastStreet.SpawnObstacles(m_spawnList.GetNextObstacleBonus());
            }

            yield return null;
        }
    }

    /// <summary>
    /// Only resets currentIndex; m_isFirstSpawn and the running coroutine are left as they are.
    /// </summary>
    public override void ResetSpawner() {
        InitializeStreet();
    }
}
