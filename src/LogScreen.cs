/*
 * Captures Unity log messages while enabled and renders them as colour-tagged rich text into the
 * Text on the same object. HandleLog appends each message to a list and counts repeats in a map
 * keyed by the message's hash. Update redraws only when the list's count changes, while the static
 * toggles redraw at once through the static instance. The filter and collapse flags are static:
 * they are read from PlayerPrefs in Awake and written back in OnDestroy, so DebugManager can read
 * them through the static properties.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LogScreen : MonoBehaviour
{
    /// <summary>
    /// Set by the latest Awake. The static toggle and clear methods go through it, so a LogScreen
    /// must have awoken before they are called.
    /// </summary>
    private static LogScreen m_instance;

    private Text textLog;

    private int lastQuantityLog;

    private IList<Log> logs = new List<Log>();

    /// <summary>
    /// Keyed by message.GetHashCode(), so identical text shares one entry whatever its type or
    /// stack trace, and that entry keeps the first occurrence's type.
    /// </summary>
    private IDictionary<int, LogCollapse> logsCollapse = new Dictionary<int, LogCollapse>();

    private static bool m_isShowCustom = false;

    public static bool isShowCustom
    {
        get
        {
            return m_isShowCustom;
        }
    }

    private static bool m_isCollapse = false;

    public static bool isCollapse
    {
        get
        {
            return m_isCollapse;
        }
    }

    /// <summary>
    /// Covers all five LogType values, so the lookups while printing find a colour for any Unity
    /// log.
    /// </summary>
    private static readonly Dictionary<LogType, string> logTypeColors = new Dictionary<LogType, string>
         {
             { LogType.Assert, "White" },
             { LogType.Error, "Red" },
             { LogType.Exception, "Red" },
             { LogType.Log, "White" },
             { LogType.Warning, "Yellow" },
         };

    private class LogCollapse
    {
        public LogScreen.Log log;
        /// <summary>
        /// Starts at 0 and rises with each repeat, so a message logged three times shows 2.
        /// </summary>
        public int quantity;

        public LogCollapse(LogScreen.Log log)
        {
            this.log = log;
            this.quantity = 0;
        }
    }

    struct Log
    {
        public string message;
        public string stackTrace;
        public LogType type;
    }

    void Awake()
    {
        textLog = GetComponent<Text>();
        m_instance = this;

        LoadScreen();
    }

    void OnDestroy()
    {
        SaveScreen();
    }

    void SaveScreen()
    {
        PlayerPrefs.SetInt("isshowcustom", m_isShowCustom ? 1 : 0);
        PlayerPrefs.SetInt("iscollapse", m_isCollapse ? 1 : 0);
    }

    void LoadScreen()
    {
        // With no saved keys, the custom-only filter starts on and collapse starts off.
        m_isShowCustom = PlayerPrefs.GetInt("isshowcustom", 1) == 1 ? true : false;
        m_isCollapse = PlayerPrefs.GetInt("iscollapse", 0) == 1 ? true : false;
    }

    void OnEnable()
    {
        // Messages are captured only while enabled. Anything logged while disabled never reaches
        // the list.
        Application.logMessageReceived += HandleLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    void PrintLogs()
    {
        textLog.text = string.Empty;
        // Rebuilds the text from empty. At most one oldest entry is dropped per redraw once the
        // list passes 1000.
        if (logs.Count > 1000)
        {
            logs.RemoveAt(0);
        }

        if (m_isCollapse)
        {
            PrintCollapse();
        }
        else
        {
            PrintNormal();
        }
    }

    void PrintNormal()
    {
        // num is the last index to print, and each entry hidden by the filter raises it by one.
        // Unfiltered, the loop returns after printing index 36, which is 37 lines counted from the
        // oldest entry.
        int num = 35;
        for (int i = 0; i < logs.Count; i++)
        {
            Log log = logs[i];
            if (m_isShowCustom)
            {
                if (log.message.Contains("LogScreen"))
                {
                    textLog.text += "- <color=" + logTypeColors[log.type] + ">" + log.message.Replace("LogScreen", string.Empty) + "</color>\n";
                }
                else
                {
                    num++;
                }
            }
            else
            {
                textLog.text += "- <color=" + logTypeColors[log.type] + ">" + log.message + "</color>\n";
            }

            if (i > num)
            {
                return;
            }
        }
    }

    void PrintCollapse()
    {
        // Counts printed entries and stops after the 36th.
        int num = 0;
        foreach (KeyValuePair<int, LogCollapse> item in logsCollapse)
        {
            if (m_isShowCustom)
            {
                if (item.Value.log.message.Contains("LogScreen"))
                {
                    num++;
                    textLog.text += "- <color=" + logTypeColors[item.Value.log.type] + ">" + item.Value.log.message.Replace("LogScreen", string.Empty) + "     " + item.Value.quantity + "</color>\n";
                }
            }
            else
            {
                num++;
                textLog.text += "- <color=" + logTypeColors[item.Value.log.type] + ">" + item.Value.log.message + "     " + item.Value.quantity + "</color>\n";
            }

            if (num > 35)
            {
                return;
            }
        }
    }

    void Update()
    {
        // Only a change in count triggers a redraw, so the toggles call PrintLogs directly. clear
        // drops the count to 0, so the next frame redraws an empty text.
        if (lastQuantityLog != logs.Count)
        {
            lastQuantityLog = logs.Count;
            PrintLogs();
        }
    }

    void HandleLog(string message, string stackTrace, LogType type)
    {
        Log item = default(Log);
        item.message = message;
        item.stackTrace = stackTrace;
        item.type = type;
        logs.Add(item);

        // New messages increment the existing entry's counter, and first occurrences create an
        // entry with count 0.
        int hashCode = message.GetHashCode();
        if (logsCollapse.ContainsKey(hashCode))
        {
            logsCollapse[hashCode].quantity++;
        }
        else
        {
            logsCollapse.Add(hashCode, new LogCollapse(item));
        }
    }

    public static void ChangeStateFilter()
    {
        // The flag is static and saved only in OnDestroy.
        m_isShowCustom = !m_isShowCustom;
        m_instance.PrintLogs();
    }

    public static void ChangeStateCollapse()
    {
        m_isCollapse = !m_isCollapse;
        m_instance.PrintLogs();
    }

    public static void clear()
    {
        // Both the list and the repeat counters are emptied, so later messages start fresh counts.
        m_instance.logs.Clear();
        m_instance.logsCollapse.Clear();
    }
}
