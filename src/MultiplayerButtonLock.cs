/*
 * Shows the multiplayer button as locked or unlocked. The lock condition is a "bool;level" string
 * cached in FilePlayerPrefs and copied from remote config the first time. The button is unlocked
 * when the flag is false or City1 level m_LevelToUnlock - 1 is fully completed. A cloud load can
 * unlock it later if multiplayer was already played or that level is complete, and the unlock is
 * saved as "false;1".
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class MultiplayerButtonLock : MonoBehaviour
{
    [SerializeField]
    private Material m_LockMaterial;
    [SerializeField]
    private Color m_LockColor;
    [SerializeField]
    private Graphic[] m_GraphicChangeMaterial;
    [SerializeField]
    private Graphic[] m_GraphicChangeColor;
    [SerializeField]
    private Animation m_Animation;
    [SerializeField]
    private string m_AnimationName;
    [SerializeField]
    private GameObject[] m_Lightings;
    private int m_LevelToUnlock = 0;
    public bool isLockCloud
    {
        get { return m_IsLockCloud; }
    }

    public int levelToUnlock
    {
        get { return m_LevelToUnlock; }
    }

    bool m_IsLockCloud = true;

    void Awake()
    {
        Messenger.AddListener<bool>((uint)BusEvent.CloudEvents.LoadFromCloud, OnLoadCloud);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<bool>((uint)BusEvent.CloudEvents.LoadFromCloud, OnLoadCloud);
    }

    void OnLoadCloud(bool status)
    {
        Configuration.LoadValues();
        //Busca el ultimo nivel jugado 
        Level level = Level.Load(@"City1/Level" + (m_LevelToUnlock - 1).ToString());
        if (m_IsLockCloud)
        {
            // Example: with condition "true;3", a completed City1/Level2 (maxProgress 1) or any
            // earlier multiplayer game unlocks the button.
            if (Configuration.playMultiplayerCount > 0 || (level != null && level.maxProgress >= 1f))
            {
                FilePlayerPrefs.SetString("multiplayer_lock_condition_local", "false;1");
                m_IsLockCloud = false;
                m_LevelToUnlock = 1;
                Unlock();
            }
        }
    }
    // Use this for initialization
    void Start()
    {
        string lockCondition = FilePlayerPrefs.GetString("multiplayer_lock_condition_local", string.Empty);
        if (string.IsNullOrEmpty(lockCondition))
        {
            lockCondition = Singleton<FirebaseRemoteConfigManager>.Instance.GetValueString("multiplayer_lock_condition");
            FilePlayerPrefs.SetString("multiplayer_lock_condition_local", lockCondition);
        }
        var splitConditionLock = lockCondition.Split(';');
        m_IsLockCloud = System.Convert.ToBoolean(splitConditionLock[0]);
        m_LevelToUnlock = System.Convert.ToInt32(splitConditionLock[1]);

        // A remote value whose flag is false overrides a cached lock and rewrites the cache. A
        // remote true never locks a button that the cache marks as unlocked.
        string valueCloud = Singleton<FirebaseRemoteConfigManager>.Instance.GetValueString("multiplayer_lock_condition");
        if (m_IsLockCloud && !string.IsNullOrEmpty(valueCloud))
        {
            var split = valueCloud.Split(';');
            if (!System.Convert.ToBoolean(split[0]))
            {
                m_IsLockCloud = false;
                FilePlayerPrefs.SetString("multiplayer_lock_condition_local", "false;1");
            }
        }

        // A true result from IsUnlock leads to Unlock, and false leads to Lock.
        bool isLock = IsUnlock();
        if (!isLock)
        {
            Lock();
        }
        else
        {
            Unlock();
        }
    }

    void Lock()
    {
        ChangeStateGraph(m_LockMaterial, m_LockColor);
    }

    void Unlock()
    {
        // A null material makes each Graphic fall back to its default material.
        ChangeStateGraph(null, Color.white);
        // The lights and animation play only when no multiplayer game has been played and the lock
        // flag is still set, that is, when a completed level unlocked the button rather than the
        // flag.
        bool firstTime = Configuration.playMultiplayerCount == 0;
        if (firstTime && m_IsLockCloud)
        {
            for (int i = 0; i < m_Lightings.Length; i++)
            {
                m_Lightings[i].SetActive(true);
            }
            m_Animation.Play(m_AnimationName);
        }
    }

    void ChangeStateGraph(Material material, Color color)
    {
        for (int i = 0; i < m_GraphicChangeMaterial.Length; i++)
        {
            m_GraphicChangeMaterial[i].material = material;
        }
        for (int i = 0; i < m_GraphicChangeColor.Length; i++)
        {
            m_GraphicChangeColor[i].color = color;
        }
    }

    public bool IsUnlock()
    {
        if (m_IsLockCloud)
        {
            // With the flag set, a level of 0 or below never unlocks. Level N checks
            // City1/Level(N-1); for example, 1 checks Level0.
            if (m_LevelToUnlock > 0)
            {
                Level level = Level.Load(@"City1/Level" + (m_LevelToUnlock - 1).ToString());
                if (level.maxProgress >= 1f)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        return true;
    }
}
