/*
 * Draws a full-screen black overlay that fades in, optionally holds, fades out and then destroys
 * itself. The static ShowGradient builds the overlay under the GUIManager canvas and sets its
 * durations, hold flags and callbacks before Start runs the fade coroutine. The latest overlay is
 * kept in a static field so ContinueGradient can release its holds. Unscaled time is used
 * throughout, so the fade runs even while Time.timeScale is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;

public class GUIGradient : MonoBehaviour
{
    [SerializeField]
    private float m_appearDuration = 0;
    [SerializeField]
    private float m_colorSolidDuration = 0;
    [SerializeField]
    private float m_disappearDuration = 0;
    [SerializeField]
    private bool m_stopBeforeMaxGradient = false;
    [SerializeField]
    private bool m_stopAfterMaxGradient = false;

    /// <summary>
    /// Holds only the most recently created overlay and is cleared when an overlay finishes.
    /// </summary>
    static private GUIGradient m_instanceGradient = null;
    protected System.Action m_degradedFinishedcallback = null;
    protected System.Action m_degradedShowCompleteCallback = null;
    private Image m_image = null;

    static public GUIGradient ShowGradient(float appearDuration, float solidColorDuration, float disappearDuration, bool stopBeforeMaxGradient = false, bool stopAfterMaxGradient = false, System.Action degradedFinishedCallback = null, System.Action degradedShowCompleteCallback = null)
    {
        Canvas canvas = FindObjectOfType<GUIManager>().GetComponent<Canvas>();

        GameObject go = new GameObject();
        go.name = "Gradient";
        RectTransform rt = go.AddComponent<RectTransform>();
        // Anchors from 0 to 1 stretch the overlay over the whole canvas, and the z of -200 puts it
        // in front of the other elements.
        rt.parent = canvas.transform;
        rt.localScale = Vector3.one;
        rt.anchorMax = Vector2.one;
        rt.anchorMin = Vector2.zero;
        rt.anchoredPosition = Vector2.zero;
        rt.anchoredPosition3D = new Vector3(0, 0, -200);
        Image image = go.AddComponent<Image>();
        image.color = Color.black;
        GUIGradient gradient = go.AddComponent<GUIGradient>();
        gradient.m_appearDuration = appearDuration;
        gradient.m_colorSolidDuration = solidColorDuration;
        gradient.m_disappearDuration = disappearDuration;
        gradient.m_degradedFinishedcallback = degradedFinishedCallback;
        gradient.m_degradedShowCompleteCallback = degradedShowCompleteCallback;
        gradient.m_stopBeforeMaxGradient = stopBeforeMaxGradient;
        gradient.m_stopAfterMaxGradient = stopAfterMaxGradient;

        // A newer call replaces the stored overlay, so ContinueGradient only reaches the latest
        // one.
        m_instanceGradient = gradient;

        return m_instanceGradient;
    }

    static public void ShowGradient(float duration)
    {
        // Splits the time evenly with no hold: 1 second gives 0.5 seconds in and 0.5 seconds out.
        float actientTime = duration / 2f;
        ShowGradient(actientTime, 0, actientTime);
    }

    static public void ContinueGradient()
    {
        if (m_instanceGradient != null)
        {
            m_instanceGradient.Continue();
        }
    }

    void Start()
    {
        m_image = GetComponent<Image>();
        StartCoroutine(GradientCoroutine());
    }

    IEnumerator GradientCoroutine()
    {
        float elaped = 0;
        float percentage = 0;

        while (percentage != 1)
        {
            elaped += Time.unscaledDeltaTime;
            // A duration of 0 makes the ratio infinite on the first frame, which is clamped to 1
            // and ends the fade at once.
            percentage = elaped / m_appearDuration;

            if (percentage > 1)
            {
                percentage = 1;
            }

            Color color = m_image.color;
            color.a = Mathf.Lerp(0, 1, percentage);
            m_image.color = color;
            yield return null;
        }

        // Runs at full black, before any hold, so the callback can change the screen while it is
        // hidden.
        if (m_degradedShowCompleteCallback != null)
        {
            m_degradedShowCompleteCallback();
        }

        // Each hold waits until Continue clears its flag.
        while (m_stopBeforeMaxGradient)
        {
            yield return null;
        }

        if (m_colorSolidDuration > 0) yield return new WaitForSecondsRealtime(m_colorSolidDuration);

        while (m_stopAfterMaxGradient)
        {
            yield return null;
        }

        elaped = 0;
        percentage = 0;

        while (percentage != 1)
        {
            elaped += Time.unscaledDeltaTime;
            percentage = elaped / m_disappearDuration;

            if (percentage > 1)
            {
                percentage = 1;
            }

            Color color = m_image.color;
            color.a = Mathf.Lerp(1, 0, percentage);
            m_image.color = color;
            yield return null;
        }

        if (m_degradedFinishedcallback != null)
        {
            m_degradedFinishedcallback();
        }
        m_instanceGradient = null;

        Destroy(gameObject);
    }

    public void Continue()
    {
        // With both holds set, the first call clears the after-hold and a second call is needed
        // for the before-hold, which the coroutine reaches first.
        if (m_stopAfterMaxGradient)
        {
            m_stopAfterMaxGradient = false;
        }
        else if (m_stopBeforeMaxGradient)
        {
            m_stopBeforeMaxGradient = false;
        }
    }
}
