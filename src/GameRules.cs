/*
 * Tracks the state of one run (coins, distance, premium currency, boards used, revives and timing)
 * and reacts to game-state events sent through Messenger. Initialize resets the counters, picks
 * the trial character and set, registers every handler and reads the coin multiplier from the
 * store. Stop, called from OnDisable, removes the same handlers. A static current reference points
 * at the active instance and falls back to a scene search. Timing uses real time since startup and
 * adds up pause spans so gameTimeFinal leaves them out. Subclasses override the virtual hooks and
 * character.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class GameRules : MonoBehaviour 
{
    /// <summary>
    /// Counts how many times the run was continued with one revive type; reviveCount sums these
    /// counts over all types.
    /// </summary>
    public class ReviveStat
    {
        public ReviveType reviveType;
        public int numberRevive;

        public ReviveStat(ReviveType reviveType)
        {
            this.reviveType = reviveType;
        }
    }

    //Gets and Setters of This 
    public static GameRules current
    {
        // Found with FindObjectOfType when unset. Initialize assigns it directly, and OnDestroy
        // clears it only while it still points at that instance.
        get
        {
            if (m_currentRules == null)
            {
                m_currentRules = FindObjectOfType<GameRules>();
            }
            return m_currentRules;
        }
        set
        {
            m_currentRules = value;
        }
    }

    

    #region Vars 

    private static GameRules m_currentRules = null;

    //Game Data
    protected float m_coinValue;
    protected float m_distanceValue;
    protected float m_premiumValue;
    protected float m_boardsUsed;

    protected float m_gameStartedTime;
    /// <summary>
    /// Also moved forward at each resume, abort and revive, so gameTime runs up to the latest of
    /// these events, not only to game over.
    /// </summary>
    protected float m_gameFinishdTime;
    /// <summary>
    /// Set both by a pause and by a loss, so a later resume, abort or revive counts the time since
    /// either one as paused.
    /// </summary>
    protected float m_pauseStartedTime;
    protected float m_pauseFinishdTime;
    protected float m_timePaused;

    /// <summary>
    /// Initialize replaces these two default entries with an empty list; OnRevive then creates
    /// entries on demand.
    /// </summary>
    protected List<ReviveStat> m_reviveStats = new List<ReviveStat>() {
        new ReviveStat(ReviveType.Coins),
        new ReviveStat(ReviveType.RewardedAd)
    };

    //GameScene
    [SerializeField]
    protected PrefabManager m_prefabList = null;

    [SerializeField]
    protected float m_baseSpeed;

    [SerializeField]
    protected float m_baseJumpSpeed;

    /// <summary>
    /// True until the first InGame event that finds a character; it decides between starting and
    /// continuing the in-game music.
    /// </summary>
    private bool m_IsFirstPlay = true;

    protected int m_deadCounter;

    protected CharacterCustomizationSet m_trySet;
    protected CharacterType m_tryCharacter;

    protected bool m_bonusActive = false;

    #endregion

    #region Gets And Sets 

    public float coinValue
    {
        get
        {
            return m_coinValue;
        }
        // Private, so coins change only through AddCoins, and each change broadcasts the new
        // total. The direct field resets in Initialize and OnGameStart broadcast nothing.
        private set
        {
            m_coinValue = value;
            Messenger.Broadcast(BusEvent.GameDataEvents.CoinValueUpdated, m_coinValue);
        }
    }
    public float distanceValue
    {
        get
        {
            return m_distanceValue;
        }
        // Every assignment broadcasts the new distance; the resets that write the field directly
        // do not.
        set
        {
            m_distanceValue = value;
            Messenger.Broadcast(BusEvent.GameDataEvents.DistanceValueUpdated, m_distanceValue);
        }
    }
    public float premiumCoin
    {
        get
        {
            return m_premiumValue;
        }
        set
        {
            m_premiumValue = value;
        }
    }
    public float boardsUsed
    {
        get
        {
            return m_boardsUsed;
        }
    }

    public List<ReviveStat> reviveStats
    {
        get
        {
            return m_reviveStats;
        }
    }

    public int reviveCount
    {
        get
        {
            return m_reviveStats.Sum(x => x.numberRevive);
        }
    }

    public float gameTime
    {
        get
        {
            // Meaningful only once a finish time exists for the current run; before that it can
            // refer to the previous run or be negative.
            return m_gameFinishdTime - m_gameStartedTime;
        }
    }

    public float gameTimeFinal
    {
        get
        {
            // Example: start at 10 s, pause at 20 s, resume at 25 s, game over at 40 s gives
            // gameTime 30 and gameTimeFinal 25.
            return gameTime - m_timePaused;
        }
    }

    public PrefabManager prefabList
    {
        get
        {
            return m_prefabList;
        }
        set
        {
            m_prefabList = value;
        }
    }

    public float baseSpeed
    {
        get
        {
            return m_baseSpeed;
        }
        set
        {
            m_baseSpeed = value;
        }
    }

    public float baseJumpSpeed
    {
        get
        {
            return m_baseJumpSpeed;
        }
        set
        {
            m_baseJumpSpeed = value;
        }
    }

    public Spawner spawnerInstance { get; protected set; }


    /// <summary>
    /// The base rules have no character: the getter returns null and the setter ignores the value,
    /// so OnIngame does nothing unless a subclass overrides this.
    /// </summary>
    public virtual BusRushCharacter character
    {
        get
        {
            return null;
        }
        set
        {
            return;
        }
    }

    public int deadCounter
    {
        get
        {
            return m_deadCounter;
        }
        set
        {
            m_deadCounter = value;
        }
    }

    public CharacterCustomizationSet trySet
    {
        get
        {
            return m_trySet;
        }
    }

    public CharacterType tryCharacter
    {
        get
        {
            return m_tryCharacter;
        }
    }

    public bool BonusActive
    {
        get
        {
            return m_bonusActive;
        }
    }

    /// <summary>
    /// 2 when the coinsMultiplier IAP product is bought, else 1. It is set in Initialize and stays
    /// 0 before that, so AddCoins adds nothing until then.
    /// </summary>
    public int coinsMultiplier { get; protected set; }

    #endregion

    #region Basic Functions 

    public virtual void Initialize()
    {
        m_currentRules = this;
        m_reviveStats = new List<ReviveStat>();
        m_coinValue = 0;
        m_distanceValue = 0;
        m_premiumValue = 0;
        m_boardsUsed = 0;
        m_tryCharacter = SetManager.Instance.GetNextTryCharacter();
        m_trySet = SetManager.Instance.GetNextTrySet();

        // Stop removes exactly these registrations, so any handler added here must also be removed
        // there.
        Messenger.AddListener(BusEvent.GameStateEvents.MainInitializing, OnGameInitializing);
        Messenger.AddListener(BusEvent.GameStateEvents.MainInitialized, OnGameInitialized);
        Messenger.AddListener(BusEvent.GameStateEvents.GameStart, OnGameStart);
        Messenger.AddListener(BusEvent.GameStateEvents.InGame, OnIngame);
        Messenger.AddListener(BusEvent.GameStateEvents.GamePaused, OnGamePaused);
        Messenger.AddListener(BusEvent.GameStateEvents.GameResumed, OnGameResumed);
        Messenger.AddListener(BusEvent.GameStateEvents.GameAborted, OnGameAborted);
        Messenger.AddListener(BusEvent.GameStateEvents.Lose, OnLose);
        Messenger.AddListener<ReviveType>(BusEvent.GameStateEvents.Revive, OnRevive);
        Messenger.AddListener(BusEvent.GameStateEvents.GameOver, OnGameOver);
        Messenger.AddListener(BusEvent.GameStateEvents.Reset, OnReset);
        Messenger.AddListener(BusEvent.PowerUpEvents.BoardEquipped, OnBoardEquipped);
        // Normal and super boards both count toward boardsUsed.
        Messenger.AddListener(BusEvent.PowerUpEvents.SuperBoardEquipped, OnBoardEquipped);

        coinsMultiplier = BR.Store.BusInventory.Instance.FindProductIAP("coinsMultiplier").IsBought() ? 2 : 1;
    }

    public void AddCoins(float quantity)
    {
        // Truncates after multiplying: 2.7 coins with multiplier 2 adds 5. It uses the multiplier
        // of the current rules, which need not be this instance.
        coinValue += (int)(quantity * GameRules.current.coinsMultiplier);
    }

    public virtual void Stop()
    {
        Messenger.RemoveListener(BusEvent.GameStateEvents.MainInitializing, OnGameInitializing);
        Messenger.RemoveListener(BusEvent.GameStateEvents.MainInitialized, OnGameInitialized);
        Messenger.RemoveListener(BusEvent.GameStateEvents.GameStart, OnGameStart);
        Messenger.RemoveListener(BusEvent.GameStateEvents.InGame, OnIngame);
        Messenger.RemoveListener(BusEvent.GameStateEvents.GamePaused, OnGamePaused);
        Messenger.RemoveListener(BusEvent.GameStateEvents.GameResumed, OnGameResumed);
        Messenger.RemoveListener(BusEvent.GameStateEvents.GameAborted, OnGameAborted);
        Messenger.RemoveListener(BusEvent.GameStateEvents.Lose, OnLose);
        Messenger.RemoveListener<ReviveType>(BusEvent.GameStateEvents.Revive, OnRevive);
        Messenger.RemoveListener(BusEvent.GameStateEvents.GameOver, OnGameOver);
        Messenger.RemoveListener(BusEvent.GameStateEvents.Reset, OnReset);
        Messenger.RemoveListener(BusEvent.PowerUpEvents.BoardEquipped, OnBoardEquipped);
        Messenger.RemoveListener(BusEvent.PowerUpEvents.SuperBoardEquipped, OnBoardEquipped);
    }

    

    public virtual void AddListener(ID id)
    {
        return;
    }

    public virtual void RemoveListener(ID id)
    {
        return;
    }

    public virtual void OnGameInitializing()
    {
        return;
    }

    public virtual void OnGameInitialized()
    {
        return;
    }

    public virtual void OnGameStart()
    {
        // Counters are reset again at every GameStart, and playCount rises once per start.
        Configuration.playCount++;
        m_coinValue = 0;
        m_distanceValue = 0;
        m_premiumValue = 0;
        m_boardsUsed = 0;
        m_timePaused = 0;
        m_gameStartedTime = Time.realtimeSinceStartup;
    }

    public virtual void OnIngame()
    {
        // The music database is swapped only when the character's set has a current set object.
        if (character != null)
        {
            // Activar la musica de la dakimakura
            if (character.setCustomization != null && character.setCustomization.currentSetObj != null)
            {
                BR.SoundManager.Instance.ReplaceMusicDataBase(character.setCustomization.currentSetObj.musicDatabase);
            }

            if(m_IsFirstPlay)
            {
                BR.SoundManager.Instance.PlayInGame(0.5f);
                m_IsFirstPlay = false;
            }
            else
            {
                BR.SoundManager.Instance.ContinueIngame(0.5f);
            }
        }
    }

    public virtual void OnGamePaused()
    {
        m_pauseStartedTime = Time.realtimeSinceStartup;
    }

    public virtual void OnGameResumed()
    {
        m_gameFinishdTime = Time.realtimeSinceStartup;
        // Closes the pause span opened by OnGamePaused and adds its length to the paused total.
        m_timePaused += m_gameFinishdTime - m_pauseStartedTime;
    }

    public virtual void OnGameAborted()
    {
        BR.SoundManager.Instance.ReplaceDefaultMusicDataBase(null);
        m_gameFinishdTime = Time.realtimeSinceStartup;
        m_gameFinishdTime = Time.realtimeSinceStartup;
        // Time since the last pause or loss counts as paused.
        m_timePaused += m_gameFinishdTime - m_pauseStartedTime;
    }

    public virtual void OnLose()
    {
        m_pauseStartedTime = Time.realtimeSinceStartup;
    }

    public virtual void OnRevive(ReviveType reviveType)
    {
        // A type not yet in the list gets a new entry, so after Initialize each type appears once,
        // when it is first used.
        var reviveStat = m_reviveStats.Find(x => x.reviveType == reviveType);
        if (reviveStat == null)
        {
            reviveStat = new ReviveStat(reviveType);
            m_reviveStats.Add(reviveStat);
        }
        if (reviveStat != null)
        {
            reviveStat.numberRevive++;
        }
        
        // Time between losing and reviving counts as paused, so it is left out of gameTimeFinal.
        m_gameFinishdTime = Time.realtimeSinceStartup;
        m_timePaused += m_gameFinishdTime - m_pauseStartedTime;
    }

    public virtual void OnGameOver() 
    {
        BR.SoundManager.Instance.ReplaceDefaultMusicDataBase(null);

        // No pause span is added here, so time between the last loss and game over stays in
        // gameTimeFinal.
        m_gameFinishdTime = Time.realtimeSinceStartup;
    }

    public virtual void OnReset()
    {
        BR.SoundManager.Instance.ReplaceDefaultMusicDataBase(null);
    }

    public virtual void OnBoardEquipped()
    {
        m_boardsUsed++;
    }

    #endregion

    #region Unity Methods 

    void OnDisable()
    {
        // Handlers are removed whenever the component is disabled; re-enabling does not restore
        // them unless Initialize runs again.
        this.Stop();
    }

    #endregion

    #region Destroy 

    protected virtual void OnDestroy()
    {
        if(m_currentRules == this)
        {
            m_currentRules = null;
        }
    }

    #endregion
}
