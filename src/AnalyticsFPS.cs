/*
 * Measures the average frame rate of each game session, from GameStart until GameAborted or
 * GameOver, by counting frames and summing unscaled frame time in a coroutine. When the session
 * stops, the average is matched to an inspector-defined category and reported through
 * AnalyticsEventSender, both as custom dimension 2 and as a Firebase "FPS" event.
 */
using UnityEngine;
using System.Collections;

public class AnalyticsFPS : MonoBehaviour
{
    [SerializeField] private FPSCategory[] m_categoryDefinitions = default;

    private int FPSSum;
    private float elapsedTimeSum;
    private Coroutine updateFPSCoroutine;

    public AnalyticsFPS() { }

    void Start()
    {
        Messenger.AddListener(BusEvent.GameStateEvents.GameStart, StartFPSMeter);
        Messenger.AddListener(BusEvent.GameStateEvents.GameAborted, StopFPSMeter);
        Messenger.AddListener(BusEvent.GameStateEvents.GameOver, StopFPSMeter);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener(BusEvent.GameStateEvents.GameStart, StartFPSMeter);
        Messenger.RemoveListener(BusEvent.GameStateEvents.GameAborted, StopFPSMeter);
        Messenger.RemoveListener(BusEvent.GameStateEvents.GameOver, StopFPSMeter);
    }

    private void StopFPSMeter()
    {
        this.StopCoroutineSafe(ref this.updateFPSCoroutine);

        // The int sum divided by the float time gives a float. For example, 1800 frames over 30 s
        // rounds to 60.
        string categoryName = GetCategory(Mathf.RoundToInt(this.FPSSum / this.elapsedTimeSum));

        AnalyticsEventSender.Instance.SaveCustomDimension(2, categoryName);
        // Spaces become underscores in the Firebase value only; the custom dimension keeps the
        // name as configured.
        AnalyticsEventSender.Instance.LogEvent("FPS", "range", categoryName.Replace(' ', '_'));
    }

    string GetCategory(int fps)
    {
        // The search runs from last to first with inclusive bounds, so the later definition wins
        // where ranges overlap. A value that matches no range gives an empty string.
        for (int i = m_categoryDefinitions.Length - 1; i >= 0; i--)
        {
            if (fps >= m_categoryDefinitions[i].lowerLimit && fps <= m_categoryDefinitions[i].upperLimit)
            {
                return m_categoryDefinitions[i].categoryName;
            }
        }

        return string.Empty;
    }

    private void StartFPSMeter()
    {
        // Totals reset on each GameStart, so each average covers one session only.
        this.FPSSum = 0;
        this.elapsedTimeSum = 0f;

        this.StartCoroutineSafe(ref this.updateFPSCoroutine, UpdateFPS());

    }

    private IEnumerator UpdateFPS()
    {
        while (true)
        {
            this.FPSSum += 1;
            // Unscaled time keeps pauses or slow motion driven by timeScale from affecting the
            // average.
            this.elapsedTimeSum += Time.unscaledDeltaTime;

            yield return null;
        }
    }

    [System.Serializable]
    private struct FPSCategory
    {
        public int lowerLimit;
        public int upperLimit;
        public string categoryName;
    }
}
