/*
 * Describes one mission level. It holds the level's star thresholds, its objective counter and its
 * spawn settings, and ties the counter's quantity to star progress that is saved per level. Remote
 * config may replace the objective prefab and the thresholds before the counter is cloned in
 * Awake. Each quantity update is turned into a progress value from 0 to 3, and a new best is
 * stored in LevelData. Progress, star, completion and unlock events are broadcast through
 * Messenger.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class Level : MonoBehaviour
{
	[SerializeField]
	private int m_levelNumber;
	[SerializeField]
	private string m_levelName;
	[SerializeField]
	private string m_levelId;
	[SerializeField]
	private int m_firstStarQuantity;
	[SerializeField]
	private int m_secondStarQuantity;
	[SerializeField]
	private int m_thirdStarQuantity;
	[SerializeField]
	private ObjectiveCounter m_objectiveCounter;
	[SerializeField]
	private int m_minToComplete;
	[SerializeField]
	private SpawnScript m_spawnScript;

	private LevelData m_levelData;
	private float m_progress;

	[SerializeField]
	private string m_spawnScriptSubwayDir;

	[SerializeField]
    private string m_spawnScriptSewerDir;

    [Header("PowerUp Probability Extra")]
    [SerializeField]
    PowerUpProbability m_PowerUpProbabilityExtra;

    [SerializeField]
    private float m_timeToShowObjective = 75.0f;

	public static Level Load(string levelId)
	{
		// The prefab's own component is configured and returned without instantiating it, so Awake
		// does not run on this path. A missing resource returns null.
		var goLevel = Resources.Load("Levels/" + levelId) as GameObject;
		if (goLevel != null)
		{
			var level = goLevel.GetComponent<Level>();
			level.LoadRemoteConfig();
			level.ReloadData();

			return level;
		}

		return null;
	}

    // Use this for initialization
    void Awake()
	{
		// Remote config runs before Instantiate so that a configured objective prefab, not the
		// serialized one, is the one that gets cloned.
		LoadRemoteConfig();
		
		// The level works on its own clone, parented under it, with quantity updates routed to
		// OnQuantityUpdated.
		m_objectiveCounter = Object.Instantiate(m_objectiveCounter);
		m_objectiveCounter.transform.parent = transform;
		m_objectiveCounter.OnQuantityUpdated = OnQuantityUpdated;

		if (m_levelData == null)
		{
			m_levelData = new LevelData(m_levelId);
		}
	}

	void LoadRemoteConfig()
	{
		Debug.LogFormat("Level {0} LoadRemoteConfig", levelId);

		// The property value names an ObjectiveCounter prefab under Levels/Objectives. If it is
		// missing or fails to load, the serialized counter is kept.
		var objectiveString = AlbeTix.BxRemoteConfig.instance.GetStringProperty("level_objective_" + levelId, string.Empty);
		if (!string.IsNullOrEmpty(objectiveString))
		{
			Debug.LogFormat("Level Objective Info found: {0}", objectiveString);

			var objectiveCounter = Resources.Load<ObjectiveCounter>(string.Format("Levels/Objectives/{0}", objectiveString));
			if (objectiveCounter != null)
			{
				m_objectiveCounter = objectiveCounter;

				Debug.LogFormat("Loaded Objective: {0}", m_objectiveCounter.name);
			}
			else
				Debug.LogFormat("Couldn't load Level Objective");
		}

		objectiveString = AlbeTix.BxRemoteConfig.instance.GetStringProperty("level_stars_" + levelId, string.Empty);
		if (!string.IsNullOrEmpty(objectiveString))
		{
			Debug.LogFormat("Level Star Info found: {0}", objectiveString);

			// Star thresholds come as three integers separated by ';'. They are applied only if
			// all three parse and are distinct, after sorting into ascending order. Example:
			// "30;10;20" gives 10, 20 and 30, while "10;10;20" or "10;x;20" leaves the serialized
			// values unchanged.
			var values = objectiveString.Split(';');
			if (values.Length == 3)
			{
				List<int> starQuantity = new List<int>();
				int parsedValue;
				for (int i = 0; i < 3; i++)
				{
					if (int.TryParse(values[i], out parsedValue))
					{
						starQuantity.Add(parsedValue);
					}
					else
					{
						break;
					}
				}
				if (starQuantity.Count == 3 && starQuantity[0] != starQuantity[1] && starQuantity[0] != starQuantity[2] && starQuantity[1] != starQuantity[2])
				{
					starQuantity.Sort();
					m_firstStarQuantity = starQuantity[0];
					m_secondStarQuantity = starQuantity[1];
					m_thirdStarQuantity = starQuantity[2];
				}
			}
		}
	}

	void OnDestroy()
	{
		// Saved progress and unlock state are written when the level object is destroyed.
		levelData.SaveLevelData();
	}

	public int levelNumber
	{
		get
		{
			return m_levelNumber;
		}
		set
		{
			m_levelNumber = value;
		}
	}

	public string levelName
	{
		get
		{
			return m_levelName;
		}
		set
		{
			m_levelName = value;
		}
	}

	public string levelId
	{
		get
		{
			return m_levelId;
		}
	}

	public int firstStarQuantity
	{
		get
		{
			return m_firstStarQuantity;
		}
	}

	public int secondStarQuantity
	{
		get
		{
			return m_secondStarQuantity;
		}
	}

	public int thirdStarQuantity
	{
		get
		{
			return m_thirdStarQuantity;
		}
	}

    public float progressQuantity
    {
        get
        {
            return m_objectiveCounter.quantity;
        }
    }

	public SpawnScript spawnScript
	{
		get
		{
			return m_spawnScript;
		}
	}

	/// <summary>
	/// LevelData is created on first use and reads its stored values at construction.
	/// </summary>
	private LevelData levelData
	{
		get
		{
			if (m_levelData == null)
			{
				m_levelData = new LevelData(m_levelId);
			}
			return m_levelData;
		}
	}

    public float timeToShowObjective
    {
        get
        {
            return m_timeToShowObjective;
        }
    }

	public string spawnScriptSubwayDir
	{
		get
		{
			return m_spawnScriptSubwayDir;
		}
	}
	public string spawnScriptSewertDir
	{
		get
		{
			return m_spawnScriptSewerDir;
		}
	}

	public string objectiveDescription
	{
		get
		{
			return m_objectiveCounter.description;
		}
	}

	public float progress
	{
		get
		{
			return m_progress;
		}
	}

	public bool unlocked
	{
		get
		{
			return levelData.unlocked;
		}
	}

	public float maxProgress
	{
		get
		{
			return levelData.progress;
		}
	}

    public PowerUpProbability powerUpProbabilityExtra
    {
        get
        {
            return m_PowerUpProbabilityExtra;
        }
    }

	void OnQuantityUpdated()
	{
		// Once progress reaches 3, later updates change nothing and broadcast nothing.
		if (m_progress >= 3)
			return;
		if (m_firstStarQuantity < m_secondStarQuantity && m_secondStarQuantity < m_thirdStarQuantity)
		{
			// Each star band adds up to 1. Example: with thresholds 10, 20 and 40 and a quantity
			// of 30, the sum is 1 + 1 + 10/20, giving 2.5.
			m_progress = Mathf.Clamp01((float)m_objectiveCounter.quantity / (float)m_firstStarQuantity) +
				   Mathf.Clamp01((float)(m_objectiveCounter.quantity - m_firstStarQuantity) / (float)(m_secondStarQuantity - m_firstStarQuantity)) +
				   Mathf.Clamp01((float)(m_objectiveCounter.quantity - m_secondStarQuantity) / (float)(m_thirdStarQuantity - m_secondStarQuantity));
		}
		else if (m_firstStarQuantity == m_secondStarQuantity && m_secondStarQuantity == m_thirdStarQuantity)
		{
			// When all three thresholds are equal, progress is quantity divided by the threshold,
			// capped at 3. Thresholds that are neither strictly ascending nor all equal leave
			// progress unchanged.
			m_progress = Mathf.Clamp(m_objectiveCounter.quantity / m_firstStarQuantity, 0f, 3f);
		}

		// Only a new best is stored and announced as a star update, while MissionProgressUpdated
		// fires on every update that reaches this point.
		if (m_progress > levelData.progress)
		{
			levelData.progress = m_progress;
			Messenger.Broadcast<Level>((uint)BusEvent.MissionModeEvents.MissionStarsUpdated, this);
		}

		Messenger.Broadcast<Level>((uint)BusEvent.MissionModeEvents.MissionProgressUpdated, this);
		if (m_progress >= 3)
		{
			Messenger.Broadcast<Level>((uint)BusEvent.MissionModeEvents.MissionCompleted, this);
		}
	}
	public int GetNumberStars()
	{
		int stars = 0;
		var quantity = m_objectiveCounter.quantity;
		// Stars follow the thresholds directly. Example: with thresholds 10, 20 and 40, a quantity
		// of 25 gives 2 stars and 40 or more gives 3.
		if (quantity >= m_firstStarQuantity && quantity < m_secondStarQuantity)
			stars = 1;
		else if (quantity >= m_secondStarQuantity && quantity < m_thirdStarQuantity)
			stars = 2;
		else if (quantity >= m_thirdStarQuantity)
			stars = 3;
		return stars;
	}
	public void ReloadData()
	{
		levelData.LoadLevelData();
	}
	public void SaveData()
	{
		levelData.SaveLevelData();
	}
	public void Unlock()
	{
		levelData.unlocked = true;
		levelData.SaveLevelData();
		Messenger.Broadcast<Level>((uint)BusEvent.MissionModeEvents.MissionUnlocked, this);
		// The unlocked level's number is also written to FilePlayerPrefs under LastLevelComplete.
		FilePlayerPrefs.SetInt("LastLevelComplete", levelNumber);
	}
}
