/*
 * Ties a bus station prefab, loaded from Resources under BusStations/ by id, to its saved progress
 * record and its prize. Unlocked, activated, claimed and the chosen prize index live in a lazily
 * created BusStationData. The wrappers here read that record, and Unlock, Activate, Claim and
 * OnDestroy write it back through SaveData. The prize comes from a random element list, skipping
 * store items that cannot be given. Claim grants it through the store inventory as a currency
 * amount or a product.
 */
using UnityEngine;

public class BusStation : MonoBehaviour
{
    #region Serialize

    [SerializeField]
    private int m_busStationNumber;
    [SerializeField]
    private string m_busStationName;
    [SerializeField]
    private string m_busStationId;
    [SerializeField]
    private RandomGameObjectGetter m_prizes;
    /// <summary>
    /// Cached for this component's lifetime and not serialized, so each loaded or spawned station
    /// resolves its prize again from the saved index.
    /// </summary>
    [System.NonSerialized]
    private BusPrize m_prize;
    /// <summary>
    /// Always reached through busStationData, which creates it on first use; reading this field
    /// directly can yield null.
    /// </summary>
    private BusStationData m_busStationData;
    [SerializeField]
    private SetPartPrize m_setPartPrize;

    #endregion

    #region Encapsulated vars

    public static BusStation Load(string busStationId)
    {
        // Returns the component on the prefab asset itself, not a scene copy; Insantiate is the
        // variant that spawns one. Both return null when no resource matches the id.
        GameObject res = Resources.Load("BusStations/" + busStationId) as GameObject;

        if (res != null)
        {
            BusStation busStation = res.GetComponent<BusStation>();
            busStation.ReloadData();

            return busStation;
        }
        return null;
    }

    public static BusStation Insantiate(string busStationId)
    {
        GameObject res = Resources.Load("BusStations/" + busStationId) as GameObject;

        if (res != null)
        {
            GameObject g = Instantiate(res);
            BusStation busStation = g.GetComponent<BusStation>();
            busStation.ReloadData();

            return busStation;
        }
        return null;
    }

    public int busStationNumber
    {
        get
        {
            return m_busStationNumber;
        }
        set
        {
            m_busStationNumber = value;
        }
    }

    public string busStationName
    {
        get
        {
            return m_busStationName;
        }
        set
        {
            m_busStationName = value;
        }
    }

    public string busStationId
    {
        get
        {
            return m_busStationId;
        }
    }

    /// <summary>
    /// Picked once and cached; a stored index is reused so the same prize comes back after reloads.
    /// Steps forward with wraparound to the first valid prize; if no element passes CheckPrize the
    /// starting prize is kept.
    /// </summary>
    public BusPrize prize
    {
        get
        {
            if (m_prize == null)
            {
                // A negative saved index means nothing was picked yet, so a random element index
                // is drawn and stored in the data record.
                if (prizeIndex < 0)
                {
                    prizeIndex = m_prizes.GetElementIndex();
                }

                m_prize = m_prizes.GetElement(prizeIndex).GetComponent<BusPrize>();
                int tries = 0;
                // tries caps the scan at one full pass. With 3 elements starting at index 2, it
                // checks 2, 0, 1, 2 and stops, keeping index 2 even if still invalid. Each step
                // writes prizeIndex into the record, which is persisted on the next SaveData.
                while (!CheckPrize(m_prize.storeId) && tries < m_prizes.elements.Count)
                {
                    tries++;
                    prizeIndex++;
                    if (prizeIndex >= m_prizes.elements.Count)
                    {
                        prizeIndex = 0;
                    }
                    m_prize = m_prizes.GetElement(prizeIndex).GetComponent<BusPrize>();
                }
            }

            return m_prize;
        }
    }

    public BusStationData busStationData
    {
        get
        {
            if(m_busStationData == null)
            {
                m_busStationData = new BusStationData(m_busStationId, true);
            }

            return m_busStationData;
        }
    }

    #endregion 

    #region Basic Functions

    void Awake()
    {
        // The set-part prize gets the station id before anything else. A station already unlocked
        // in its data is marked activated and saved right away.
        m_setPartPrize.SetBusStationId(busStationId);

        if (unlocked)
        {
            Activate();
        }
    }

    #endregion

    #region Personal Functions

    public bool unlocked
    {
        get
        {
            return busStationData.unlocked;
        }
    }

    public bool activated
    {
        get
        {
            return busStationData.activated;
        }
    }

    public bool claimed
    {
        get
        {
            // Reloads before reading, so the answer reflects stored state rather than only this
            // object's in-memory record; the other wrappers do not reload.
            ReloadData();
            return busStationData.claimed;
        }
    }

    public int prizeIndex
    {
        get
        {
            return busStationData.prizeIndex;
        }
        set
        {
            busStationData.prizeIndex = value;
        }
    }

    public void ReloadData()
    {
        busStationData.LoadBusStationData();
    }

    public void SaveData()
    {
        busStationData.SaveBusStationData();
    }

    public void Unlock()
    {
        busStationData.unlocked = true;
        SaveData();
    }

    public void Activate()
    {
        busStationData.activated = true;
        SaveData();
    }

    /// <summary>
    /// Products are looked up first and are valid only while stock is below maxStock. An id
    /// matching a currency is always valid. An id matching neither is invalid.
    /// </summary>
    public bool CheckPrize(string id)
    {
        BR.Store.BusProduct p = (BR.Store.BusInventory.Instance.FindProduct(id) as BR.Store.BusProduct);

        BR.Store.BusCurrency currency = null;
        if (p == null)
        {
            currency = BR.Store.BusInventory.Instance.FindCurrency(id) as BR.Store.BusCurrency;
            if (currency == null)
            {
                return false;
            }
        }
        else
        {
            return p.stock < p.maxStock;
        }

        return true;

    }

    public bool Claim()
    {
        BR.Store.BusProduct p = (BR.Store.BusInventory.Instance.FindProduct(prize.storeId) as BR.Store.BusProduct);

        BR.Store.BusCurrency currency = null;
        if (p == null)
        {
            currency = BR.Store.BusInventory.Instance.FindCurrency(prize.storeId) as BR.Store.BusCurrency;
            if (currency != null)
            {
                // Currency prizes are granted and recorded as claimed before this returns true.
                BR.Store.BusInventory.Instance.GiveCurrency(currency.type, prize.quantity);
                busStationData.claimed = true;
                SaveData();
                return true;
            }
        }
        else
        {
            // For products, claimed is set and saved inside the GiveProduct callback whatever its
            // result flag, yet true is returned here without waiting for it. The third argument is
            // true only when maxStock is 1.
            BR.Store.BusInventory.Instance.GiveProduct(p, prize.quantity, (p.maxStock == 1 ? true : false),
                delegate (AlbeTix.Store.TransactionVirtual transaction, bool result) {
                    busStationData.claimed = true;
                    SaveData();
                    return;
                });
            return true;
        }
        // Reached only when the id matches neither a product nor a currency; nothing is granted or
        // saved.
        return false;

    }

    void OnDestroy()
    {
        // Persists in-memory changes, such as a newly picked prize index, when the object is
        // destroyed.
        this.SaveData();
    }

    public SetPartPrize setPartPrize
    {
        get
        {
            // Null unless the set-part prize reports it holds something, so callers must check for
            // null.
            SetPartPrize sp = null;
            if (ConstainSetPartPrize())
            {
                sp = m_setPartPrize;
            }

            return sp;
        }
    }

    public bool ConstainSetPartPrize()
    {
        return m_setPartPrize.ContainSetPartPrize();
    }

    #endregion
}
