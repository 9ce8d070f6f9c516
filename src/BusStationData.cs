/*
 * Keeps one bus station's saved state as four PlayerPrefsEntry values, with keys built from the
 * station id: the unlocked, claimed and activated flags and a prize index. The constructor makes
 * the entries and, unless told not to, reads their stored values. The properties read and write
 * those entries. SaveBusStationData writes back the entries and calls FilePlayerPrefs.Save once if
 * any of them reported a change.
 */
using UnityEngine;

public class BusStationData
{
    string m_busStationId;
    PlayerPrefsEntry m_unlocked;
    PlayerPrefsEntry m_claimed;
	public PlayerPrefsEntry m_prizeIndex;
	public PlayerPrefsEntry m_activated;
	
	public BusStationData(string busStationId, bool loadData = true)
    {
        m_busStationId = busStationId;
        m_unlocked = new PlayerPrefsEntry(string.Format("BusStationData_{0}_Unlocked", m_busStationId), 0);
        m_claimed = new PlayerPrefsEntry(string.Format("BusStationData_{0}_Claimed", m_busStationId), 0);
        // The prize index defaults to -1 when nothing has been stored yet.
        m_prizeIndex = new PlayerPrefsEntry(string.Format("BusStationData_{0}_PrizeIndex", m_busStationId), -1);
		m_activated = new PlayerPrefsEntry(string.Format("BusStationData_{0}_Activated", m_busStationId), 0);
		
        // With loadData false, the entries keep their defaults until LoadBusStationData is called.
        if (loadData)
        {
            m_unlocked.RetrieveValue();
            m_claimed.RetrieveValue();
            m_prizeIndex.RetrieveValue();
			m_activated.RetrieveValue();
        }
    }

    public bool unlocked
    {
        get
        {
            // Flags are stored as 1 or 0, and any other stored value reads as false.
            return (int)m_unlocked.Value == 1;
        }
        set
        {
            m_unlocked.Value = value ? 1 : 0;
        }
    }

    public bool claimed
    {
        get
        {
            return (int)m_claimed.Value == 1;
        }
        set
        {
            m_claimed.Value = value ? 1 : 0;
        }
    }

    public int prizeIndex
    {
        get
        {
            return (int)m_prizeIndex.Value;
        }
        set
        {
            // Setters only change the entry; nothing reaches FilePlayerPrefs.Save until
            // SaveBusStationData runs.
            m_prizeIndex.Value = value;
        }
    }

	public bool activated
	{
		get
		{
			return (int)m_activated.Value == 1;
		}
		set
		{
			m_activated.Value = value ? 1 : 0;
		}
	}
	
	
    public void LoadBusStationData()
    {
        m_unlocked.RetrieveValue();
        m_claimed.RetrieveValue();
        m_prizeIndex.RetrieveValue();
		m_activated.RetrieveValue();
    }

    public void SaveBusStationData()
    {
        bool saveChanges = false;
        // The SaveChanges call sits left of || so it runs for every entry. If the operands were
        // swapped, entries after the first change would be skipped.
        saveChanges = m_unlocked.SaveChanges() || saveChanges;
        saveChanges = m_claimed.SaveChanges() || saveChanges;
        saveChanges = m_prizeIndex.SaveChanges() || saveChanges;
		saveChanges = m_activated.SaveChanges() || saveChanges;

        if (saveChanges)
        {
            FilePlayerPrefs.Save();
        }
    }
}
