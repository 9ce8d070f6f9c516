/*
 * Decides when to show a sales popup and which one, cycling through an ordered list of offer
 * types. Start reads thresholds and the order from remote config and syncs them with values kept
 * in FilePlayerPrefs under Push_last_time, Push_index and Push_order. IsTimeToPush needs a play
 * threshold to be met and enough minutes since the last popup shown. PushLogic then tries entries
 * from the saved index, shows the first available offer and saves where to resume.
 */
using System;
using System.Collections.Generic;
using AlbeTix;
using AlbeTix.Store;
using UI;
using BR.Store;
using UnityEngine;

public class PushManager : MonoBehaviour
{

    static PushManager _instance;

    public static PushManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PushManager>();
            }
            return _instance;
        }
    }

    //duracion del lockeo en minutos
    int m_pushFrequency = 2 * 60;

    //cuando empieza el test T_T
    int m_pushStartEndlessCondition = 8 * 60;
    /// <summary>
    /// The popup starts once any threshold is reached: missionsWinCount at least 6,
    /// missionsLoseCount at least 7, or endlessSecondsCount at least 480.
    /// </summary>
    int m_pushStartMissionsWinCondition = 6;
    int m_pushStartMissionsLoseCondition = 7;

    /// <summary>
    /// Semicolon-separated PushType names; coinspack appears twice, so in each cycle of three it is
    /// tried twice.
    /// </summary>
    string m_pushOrder = PushType.starterpack1 + ";" + PushType.coinspack + ";" + PushType.coinspack;

    List<PushType> m_pushOrderList = new List<PushType>();

    void Start()
    {
        m_pushFrequency = BxRemoteConfig.instance.GetIntProperty("push_frequency", m_pushFrequency);
        m_pushStartEndlessCondition = BxRemoteConfig.instance.GetIntProperty("push_start_endless_condition", m_pushStartEndlessCondition);
        m_pushStartMissionsWinCondition = BxRemoteConfig.instance.GetIntProperty("push_start_missions_win_condition", m_pushStartMissionsWinCondition);
        m_pushStartMissionsLoseCondition = BxRemoteConfig.instance.GetIntProperty("push_start_missions_lose_condition", m_pushStartMissionsLoseCondition);
        m_pushOrder = BxRemoteConfig.instance.GetStringProperty("push_order", m_pushOrder);

        // A stored value that Convert.ToInt64 cannot parse is replaced with the current ticks, so
        // the next popup waits a full m_pushFrequency.
        try
        {
            var lastPush = FilePlayerPrefs.GetString("Push_last_time", string.Empty);
            if (!string.IsNullOrEmpty(lastPush))
            {
                long ticks = Convert.ToInt64(lastPush);
            }
        }
        catch (Exception)
        {
            FilePlayerPrefs.SetString("Push_last_time", System.DateTime.Now.Ticks.ToString());
        }

        // Resets the saved index when the order string has changed since the last run, which keeps
        // Push_index within the new list.
        CheckPushOrderChange();
        m_pushOrderList = GetPushOrderList();
    }

    /// <summary>
    /// Si el orden cambia el indice se resetea
    /// </summary>
    private void CheckPushOrderChange()
    {
        // When nothing is stored yet, the default equals m_pushOrder and the index is left alone.
        if (FilePlayerPrefs.GetString("Push_order", m_pushOrder) != m_pushOrder)
        {
            FilePlayerPrefs.SetInt("Push_index", 0);
        }

        FilePlayerPrefs.SetString("Push_order", m_pushOrder);
    }

    List<PushType> GetPushOrderList()
    {
        string[] pushList = m_pushOrder.Split(';');
        List<PushType> pushOrderList = new List<PushType>();
        for (int i = 0; i < pushList.Length; i++)
        {
            // Enum.Parse throws on a name that is not a PushType member, and an empty entry from a
            // doubled or trailing semicolon fails the same way.
            pushOrderList.Add((PushType)Enum.Parse(typeof(PushType), pushList[i]));
        }
        return pushOrderList;
    }

    private bool StartPushConditions()
    {
        bool pass = false;
        if (Configuration.missionsWinCount >= m_pushStartMissionsWinCondition
            || Configuration.missionsLoseCount >= m_pushStartMissionsLoseCondition
            || Configuration.endlessSecondsCount >= m_pushStartEndlessCondition)
        {
            pass = true;
        }
        return pass;
    }

    /// <summary>
    /// Sets the remote config default values for debug.
    /// </summary>
    public void DebugIgnorePushServer()
    {
        //duracion del lockeo en minutos
        m_pushFrequency = 2 * 60;

        //cuando empieza el test T_T
        m_pushStartEndlessCondition = 8 * 60;
        m_pushStartMissionsWinCondition = 6;
        m_pushStartMissionsLoseCondition = 7;

        // Restoring the default order runs the same order check, so the index resets if the remote
        // order was different.
        m_pushOrder = PushType.starterpack1 + ";" + PushType.coinspack + ";" + PushType.coinspack;
        CheckPushOrderChange();
        m_pushOrderList = GetPushOrderList();
    }

    /// <summary>
    /// Determines if is time to push.
    /// </summary>
    /// <returns><c>true</c> if is time to push; otherwise, <c>false</c>.</returns>
    public bool IsTimeToPush()
    {
        bool isTime = false;

        var lastPush = FilePlayerPrefs.GetString("Push_last_time", string.Empty);
        long binTime = 0;
        try
        {
            if (!string.IsNullOrEmpty(lastPush))
            {
                binTime = Convert.ToInt64(lastPush);
            }
        }
        catch (Exception)
        {
            binTime = 0;
            // A corrupt stored time is overwritten with now, but lastPush is also cleared, so this
            // same call counts as time to push once a threshold is met.
            lastPush = string.Empty;
            FilePlayerPrefs.SetString("Push_last_time", DateTime.Now.Ticks.ToString());
        }


        if (StartPushConditions())
        {
            // With m_pushFrequency at 120, a popup shown 90 minutes ago gives false and one shown
            // 130 minutes ago gives true.
            if (string.IsNullOrEmpty(lastPush) || (DateTime.Now - new DateTime(binTime)).TotalMinutes >= m_pushFrequency)
            {
                isTime = true;
            }
        }

        return isTime;
    }

    /// <summary>
    /// Shows the push.
    /// </summary>
    public void ShowPush()
    {
        ShowPush(null);
    }

    /// <summary>
    /// Shows the push.
    /// </summary>
    public void ShowPush(Action callbackOnClose)
    {
        // When it is not yet time, callbackOnClose is not invoked here.
        if (IsTimeToPush())
        {
            PushLogic(callbackOnClose);
        }
    }

    /// <summary>
    /// Pushs the logic.
    /// </summary>
    /// <param name="callbackOnClose">Callback on close.</param>
    public void PushLogic(Action callbackOnClose = null)
    {
        // The saved index stays within the list because CheckPushOrderChange resets it whenever
        // the order string changes.
        int index = FilePlayerPrefs.GetInt("Push_index", 0);

        bool showPush = false;

        int looksCount = 0;
        bool invokeCallback = false;
        // Tries each entry at most once per call, starting at the saved index. If no entry is
        // shown, callbackOnClose runs once after the loop.
        while (!showPush)
        {
            switch (m_pushOrderList[index])
            {
                case PushType.starterpack1:
                    var offerKey = PushType.starterpack1.ToString();
                    if (!OfferManager.Instance.OfferFinished(offerKey) && !BusInventory.Instance.FindProduct(offerKey).IsBought())
                    {
                        // The index extra (0, 1 or 2) tells the popup which offer to show, and the
                        // callback is handed to that popup through PutExtra instead of being
                        // called here.
                        GUIManager.instance.ShowPopup(ConstGUI.push, "index", 0);
                        if (callbackOnClose != null)
                        {
                            GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "callbackOnClose", callbackOnClose);
                        }
                        showPush = true;
                    }
                    else if (callbackOnClose != null)
                    {
                        invokeCallback = true;
                    }
                    break;
                case PushType.starterpack2:

                    offerKey = PushType.starterpack2.ToString();
                    if (!OfferManager.Instance.OfferFinished(offerKey) && !BusInventory.Instance.FindProduct(offerKey).IsBought())
                    {
                        GUIManager.instance.ShowPopup(ConstGUI.push, "index", 1);
                        if (callbackOnClose != null)
                        {
                            GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "callbackOnClose", callbackOnClose);
                        }
                        showPush = true;
                    }
                    else if (callbackOnClose != null)
                    {
                        invokeCallback = true;
                    }
                    break;
                case PushType.coinspack:
                    // A coinspack entry is shown when IAPOffer returns a product, which is passed
                    // to the popup as the product extra.
                    var product = OfferBusManager.Instance.IAPOffer();
                    if (product != null)
                    {
                        GUIManager.instance.ShowPopup(ConstGUI.push, "index", 2);
                        if (callbackOnClose != null)
                        {
                            GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "product", product, "callbackOnClose", callbackOnClose);
                        }
                        else
                        {
                            GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "product", product);
                        }

                        showPush = true;
                    }
                    else if (callbackOnClose != null)
                    {
                        invokeCallback = true;
                    }
                    break;
            }

            if (showPush)
            {
                FilePlayerPrefs.SetString("Push_last_time", System.DateTime.Now.Ticks.ToString());
                // Clears any callback flag set by entries skipped earlier in this call, since the
                // shown popup now holds the callback.
                invokeCallback = false;
            }

            //incrementamos siempre en el orden correspondiente
            index++;
            if (index >= m_pushOrderList.Count)
            {
                index = 0;
            }

            looksCount++;
            // Once every entry has been tried, the loop ends even though nothing was shown.
            if (looksCount >= m_pushOrderList.Count)
            {
                showPush = true;
            }
        }

        // Saves the position after the last entry tried. With the order starterpack1, coinspack,
        // coinspack and index 0, a bought starter pack is skipped, the first coinspack is shown
        // and 2 is saved, so the next call starts at the second coinspack.
        FilePlayerPrefs.SetInt("Push_index", index);

        if (invokeCallback)
        {
            callbackOnClose();
        }
    }
}
