/*
 * Holds the game's prefab catalogues and answers lookups by name, type, index or environment.
 * Awake must run before the street and power-up lookups, because it builds the
 * environment-to-streets dictionary and the power-up dictionary from the serialized lists.
 * Character and board lookups go to their databases, which UnLoadResources also tells to unload.
 * Missing entries come back as null.
 */
using System.Collections.Generic;
using UnityEngine;
using Bus.DAO;

public class PrefabManager : MonoBehaviour {
    protected Dictionary<string, GameObject> _allPrefabs;
    public Dictionary<string, GameObject> AllPrefabs {
        get {
            // Created lazily, so lookups by name work even if nothing was ever assigned.
            if (_allPrefabs == null) _allPrefabs = new Dictionary<string, GameObject>();
            return _allPrefabs;
        }
        set { _allPrefabs = value; }
    }
    #region Serialized
    [SerializeField]
    private BoardDataBase m_boardDataBase;
    [SerializeField]
    private CharacterDataBase m_characterDataBase;
    [SerializeField]
    protected List<StreetController> m_serializedStreets;
    [SerializeField]
    protected List<StreetTransition> m_serializedTransitions;
    [SerializeField]
    protected List<ObstacleModule> m_serializedObstacles;
    [SerializeField]
    protected List<ObstacleModule> m_serializedLandingObstacles;
    [SerializeField]
    public List<BR.Multiplayer.MultiplayerPickup> m_serializedMultiplayerPickups;
    [SerializeField]
    protected List<PowerUp> m_selializedPowerUp;
    #endregion
    #region Generated
    /// <summary>
    /// Filled in Awake by grouping m_serializedStreets on their environment type.
    /// </summary>
    protected Dictionary<EnviromentType, List<StreetController>> m_streets;
    protected Dictionary<PowerUpType, PowerUp> m_powerUps;
    #endregion
    #region Properties
    public BoardDataBase boardDataBase {
        get {
            return m_boardDataBase;
        }
    }
    public CharacterDataBase characterDataBase {
        get {
            return m_characterDataBase;
        }
    }
    public List<StreetTransition> transitionList {
        get { return m_serializedTransitions; }
    }
    public List<ObstacleModule> landingObstacleList {
        get { return m_serializedLandingObstacles; }
    }
    public Dictionary<EnviromentType, List<StreetController>> streetList {
        get {
            return m_streets;
        }
        set {
            m_streets = value;
        }
    }
    public List<ObstacleModule> obstacleList {
        get { return m_serializedObstacles; }
        set { m_serializedObstacles = value; }
    }
    #endregion
    #region Methods
    public GameObject GetPrefabByName(string prefabName) {
        GameObject obj = null;
        // TryGetValue leaves obj null when the name is absent.
        AllPrefabs.TryGetValue(prefabName, out obj);
        return obj;
    }

    public BusRushCharacter GetCharacter(CharacterType id) {
        return m_characterDataBase.GetBusRushCharacterById(id);
    }

    public Board GetBoard(BoardType boardType) {
        return m_boardDataBase.GetBoardByBoardType(boardType);
    }

    public StreetController GetStreetAtIndex(int i) {
        // i / Count is integer division, so the index wraps: for i = 7 and 3 streets, 7 − 2·3 = 1.
        return m_serializedStreets[i - Mathf.FloorToInt(i / m_serializedStreets.Count) * m_serializedStreets.Count];
    }

    /// <summary>
    /// Scans every environment group and keeps the last street whose id matches.
    /// </summary>
    public StreetController GetStreet(string streetId) {
        StreetController candidate = null;
        foreach (KeyValuePair<EnviromentType, List<StreetController>> list in m_streets) {
            foreach (StreetController str in list.Value) {
                if (str.streetId == streetId)
                    candidate = str;
            }
        }
        return candidate;
    }

    /// <summary>
    /// Collects the obstacles tagged with the environment, then picks one uniformly; returns null
    /// when none match.
    /// </summary>
    public ObstacleModule GetRandomObstacle(EnviromentType enviromentType) {
        List<ObstacleModule> targetList = new List<ObstacleModule>();
        ObstacleModule result = null;
        foreach (ObstacleModule obs in m_serializedObstacles) {
            if (obs.enviromentType.Contains(enviromentType)) {
                targetList.Add(obs);
            }
        }
        if (targetList != null && targetList.Count > 0) {
            result = targetList[UnityEngine.Random.Range(0, targetList.Count)];
        }
        return result;
    }

    public PowerUp GetPowerUp(PowerUpType powerUpType) {
        PowerUp result = null;
        m_powerUps.TryGetValue(powerUpType, out result);
        return result;
    }
    #endregion
    #region Unity
    /// <summary>
    /// Appends each street to its environment's list, creating the list the first time that
    /// environment is seen.
    /// </summary>
    void Awake() {
        Debug.Log("PrefabManager Awake");
        m_streets = new Dictionary<EnviromentType, List<StreetController>>();
        foreach (StreetController str in m_serializedStreets) {
            if (m_streets.ContainsKey(str.enviromentType)) {
                List<StreetController> lst = null;
                m_streets.TryGetValue(str.enviromentType, out lst);
                if (lst != null) {
                    lst.Add(str);
                }
            } else {
                List<StreetController> lst = new List<StreetController>();
                lst.Add(str);
                m_streets.Add(str.enviromentType, lst);
            }
        }
        
        m_powerUps = new Dictionary<PowerUpType, PowerUp>();
        for (int i = 0; i < m_selializedPowerUp.Count; i++) {
            // For duplicate power-up types only the first entry is kept.
            if (!m_powerUps.ContainsKey(m_selializedPowerUp[i].powerUpType)) {
                m_powerUps.Add(m_selializedPowerUp[i].powerUpType, m_selializedPowerUp[i]);
            }
        }
        // After this the serialized list is gone, and power-ups can be reached only through
        // m_powerUps.
        m_selializedPowerUp.Clear();
        m_selializedPowerUp = null;

    }

    public void UnLoadResources() {
        m_boardDataBase.UnLoadAllData();
        m_characterDataBase.UnLoadAllData();
    }
    #endregion
}
