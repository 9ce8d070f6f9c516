/*
 * Stores a level's best star progress and unlocked flag as PlayerPrefsEntry values, with keys
 * built from the level id. It reads them at construction unless told not to, and writes them back
 * with a single FilePlayerPrefs.Save only when an entry reports a change.
 */
using UnityEngine;

public class LevelData
{
    string m_levelId;
    PlayerPrefsEntry m_unlocked;
    PlayerPrefsEntry m_progress;

    public LevelData(string levelId, bool loadData = true)
    {
        m_levelId = levelId;
        m_progress = new PlayerPrefsEntry(string.Format("LevelData_{0}_Progress", m_levelId), 0.0f);
        m_unlocked = new PlayerPrefsEntry(string.Format("LevelData_{0}_Unlocked", m_levelId), 0);
        if (loadData)
        {
            m_progress.RetrieveValue();
            m_unlocked.RetrieveValue();
        }
    }

    public bool unlocked
    {
        get
        {
            // The flag is stored as 1 or 0, and any other stored value reads as false.
            return (int)m_unlocked.Value == 1;
        }
        set
        {
            m_unlocked.Value = value ? 1 : 0;
        }
    }

    public float progress
    {
        get
        {
            return (float)m_progress.Value;
        }
        set
        {
            m_progress.Value = value;
        }
    }

    public void LoadLevelData()
    {
        m_progress.RetrieveValue();
        m_unlocked.RetrieveValue();
    }

    public void SaveLevelData()
    {
        bool saveChanges = false;
        // SaveChanges is on the left of || so it runs for both entries even after the first one
        // reports a change.
        saveChanges = m_progress.SaveChanges() || saveChanges;
        saveChanges = m_unlocked.SaveChanges() || saveChanges;

        if (saveChanges)
        {
            FilePlayerPrefs.Save();
        }
    }
}
