/*
 * Runs a five-day daily gift cycle in which each day's Prize holds currency amounts, product
 * quantities and an optional random board. Claiming gives that day's prize and advances the stored
 * day. Prize quantities are loaded from remote config whenever no disk cache exists and are then
 * cached as text. After the first run, that happens again only once the cycle wraps from day 4 and
 * the cache is deleted. Persisted state lives in FilePlayerPrefs under the current-day key, the
 * prize cache key and "boardid_dailygift".
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeTix;
using BR.Store;

public class DailyGiftPrize : MonoBehaviour
{
    /// <summary>
    /// SetNextDay only ever writes 0 to 4 here, and a missing key reads as 0.
    /// </summary>
    public const string currentDayId = "current_day_daily_gift";

    public const string prizesDaysSaving = "prizes_saving_daily_gift";

    [Serializable]
    public class Prize
    {
        [SerializeField]
        public CurrencyPrize[] currencyPrize;

        [SerializeField]
        public ProductPrize[] products;

        [SerializeField]
        public BoardRandomPrize boardRandom;

        public void Init()
        {
            // A board is drawn from the boards with zero stock and saved under
            // "boardid_dailygift", so the same board is offered until Claimed deletes that key.
            // When no such board exists, the id is left empty and Give pays the alternative
            // currency instead.
            if(boardRandom.active)
            {
                string boardid = FilePlayerPrefs.GetString("boardid_dailygift", string.Empty);
                if(boardid.Equals(string.Empty))
                {
                    List<string> boards = BusInventory.Instance.GetBoards()
                    .Select(x => x)
                    .Where(x => x.stock == 0)
                    .Select(x => x.id)
                    .ToList();

                    if(boards.Count > 0)
                    {
                        boardid = boardRandom.boardId = boards[UnityEngine.Random.Range(0, boards.Count)];
                        FilePlayerPrefs.SetString("boardid_dailygift", boardid);
                    }
                    else
                    {
                        boardRandom.boardId = string.Empty;
                    }
                }
                else
                {
                    boardRandom.boardId = boardid;
                }
            }
        }

        public bool IsBoardAvailable()
        {
             return BusInventory.Instance.GetBoards()
                    .Select(x => x)
                    .Where(x => x.stock == 0)
                    .Select(x => x.id)
                    .ToList().Count > 0;
        }

        public void Claimed()
        {
            if(FilePlayerPrefs.HasKey("boardid_dailygift"))
            {
                FilePlayerPrefs.DeleteKey("boardid_dailygift");
            }
        }

        public string Serialize()
        {
            // Writes six ';'-separated fields: currency 0, products 0 to 2, the board flag as 1 or
            // 0, and the alternative amount. For example, currency 100, products 1, 2 and 3, and
            // an active board with 50 as the alternative give "100;1;2;3;1;50". It reads
            // currencyPrize[0] and products[0] to [2], so those entries must exist.
            string data = string.Empty;

            data += currencyPrize[0].quantity + ";";
            data += products[0].quantity + ";";
            data += products[1].quantity + ";";
            data += products[2].quantity + ";";
            data += ((boardRandom.active) ? 1 : 0) + ";";
            data += boardRandom.prizeAlternative.quantity;

            return data;
        }

        public void Deserialize(string data)
        {
            string[] results = data.Split(';');

            // A string without exactly six fields is ignored entirely, and an empty field leaves
            // its value as it was.
            if(results.Length == 6)
            {
                if(!results[0].Equals(string.Empty)) currencyPrize[0].quantity = float.Parse(results[0]);

                if(!results[1].Equals(string.Empty)) products[0].quantity = float.Parse(results[1]);

                if(!results[2].Equals(string.Empty)) products[1].quantity = float.Parse(results[2]);
                
                if(!results[3].Equals(string.Empty)) products[2].quantity = float.Parse(results[3]);

                if(!results[4].Equals(string.Empty))
                {
                    boardRandom.active = (int.Parse(results[4]) == 1) ? true : false;
                    // The alternative amount is only read when the board flag is 1; with 0, the
                    // stored alternative stays unchanged.
                    if(boardRandom.active)
                        if(!results[5].Equals(string.Empty)) boardRandom.prizeAlternative.quantity = float.Parse(results[5]);
                }
            }
        }
    }

    [Serializable]
    public class CurrencyPrize
    {
        [SerializeField]
        public CurrencyType currency;

        [SerializeField]
        public float quantity;
    }

    [Serializable]
    public class ProductPrize
    {
        [SerializeField]
        public string productId;

        [SerializeField]
        public float quantity;
    }

    [Serializable]
    public class BoardRandomPrize
    {
        [SerializeField]
        public bool active;

        /// <summary>
        /// Set at run time by Init, not in the inspector; empty means no board was available.
        /// </summary>
        [HideInInspector]
        public string boardId = string.Empty;

        [SerializeField]
        public CurrencyPrize prizeAlternative;
    }

    [SerializeField]
    private Prize[] m_prize;

    private int m_currentDay;

    public int currentDay
    {
        get
        {
            return m_currentDay;
        }
    }

    void Awake()
    {
        m_currentDay = FilePlayerPrefs.GetInt(currentDayId, 0);
        
        // With no cached prizes, the remote values are loaded and cached immediately, so the next
        // run reads them from disk.
        if(!IsPrizesSaving())
        {
            LoadFromCloud();
            SaveDayPrizeInDisk();
        }
        else
        {    
            LoadDayPrizeInDisk();
        }
    }

    void SetNextDay()
    {                                
        // Day 4 wraps to 0 and any lower day advances by one, so 2 becomes 3. On the wrap from 4,
        // the prize cache is deleted, and the next Awake fetches the remote values again.
        int nextDay = (m_currentDay < 4) ? (m_currentDay + 1) : 0;

        if(currentDay == 4 && nextDay == 0)
        {
            FilePlayerPrefs.DeleteKey(prizesDaysSaving);

            Debug.Log("##### Reset Prizes #####");
        }

        // Only the stored day changes here; m_currentDay keeps its value until the next Awake
        // reads the key.
        FilePlayerPrefs.SetInt(currentDayId, nextDay);
        FilePlayerPrefs.Save();
    }

    public void Claimed()
    {       
        SetNextDay();
        // SetNextDay does not update m_currentDay, so Give and the Claimed call below still act on
        // the day just claimed.
        Give();

        m_prize[currentDay].Claimed();                                        
    }

    public void SaveDayPrizeInDisk()
    {
        List<string> prizes = new List<string>();

        for (int i = 0; i < m_prize.Length; i++)
        {
            prizes.Add(m_prize[i].Serialize());
        }

        FilePlayerPrefs.SetString(prizesDaysSaving, string.Join("|", prizes.ToArray()));
        FilePlayerPrefs.Save();
    }

    public void LoadDayPrizeInDisk()
    {
        if(FilePlayerPrefs.HasKey(prizesDaysSaving))
        {
            string datas = FilePlayerPrefs.GetString(prizesDaysSaving,string.Empty);
            
            if(datas != string.Empty)
            {
                // Entry i of the split string goes to day i, so the cached string needs at least
                // as many segments as m_prize has days.
                string[] prizes = datas.Split('|');
                for (int i = 0; i < m_prize.Length; i++)
                {
                    m_prize[i].Deserialize(prizes[i]);
                }
            }
        }
    }
  
    public bool IsPrizesSaving()
    {
        return FilePlayerPrefs.HasKey(prizesDaysSaving);
    }

    void Give()
    {
        Prize prize = GetPrize();

        foreach (CurrencyPrize currencyPrize in prize.currencyPrize)
        {            
            BusInventory.Instance.AddCurrencyStock(currencyPrize.currency,currencyPrize.quantity);         
        }

        foreach (ProductPrize product in prize.products)
        {
            BusInventory.Instance.FindProduct(product.productId).Give(product.quantity);
        }

        if(prize.boardRandom.active)
        {
            // An empty board id pays the alternative currency; otherwise one unit of that board is
            // given.
            if(prize.boardRandom.boardId.Equals(string.Empty))
            {
                CurrencyPrize alternative = prize.boardRandom.prizeAlternative;

                BusInventory.Instance.AddCurrencyStock(alternative.currency,alternative.quantity);
            }
            else
            {
                BusInventory.Instance.FindProduct(prize.boardRandom.boardId).Give(1);
            }                                                
        }
    }

    public void LoadFromCloud()
    {
        // Each day's current values are passed as the default, so a missing remote key leaves that
        // day as configured. Exactly five days are read, so m_prize needs at least five entries.
        m_prize[0].Deserialize(BxRemoteConfig.instance.GetStringProperty("dailygift_data_day1", m_prize[0].Serialize()));
        m_prize[1].Deserialize(BxRemoteConfig.instance.GetStringProperty("dailygift_data_day2", m_prize[1].Serialize()));
        m_prize[2].Deserialize(BxRemoteConfig.instance.GetStringProperty("dailygift_data_day3", m_prize[2].Serialize()));
        m_prize[3].Deserialize(BxRemoteConfig.instance.GetStringProperty("dailygift_data_day4", m_prize[3].Serialize()));
        m_prize[4].Deserialize(BxRemoteConfig.instance.GetStringProperty("dailygift_data_day5", m_prize[4].Serialize()));
    }

    public Prize GetPrize()
    {
        return m_prize[m_currentDay];
    }

    public Prize GetPrize(int day)
    {
        // The array is indexed directly, so day must lie between 0 and m_prize.Length - 1.
        return m_prize[day];
    }


}
