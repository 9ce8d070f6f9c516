/*
 * Shows an alert object until the "UISetsFlow" flag stored through FilePlayerPrefs is 1;
 * SetFlowComplete stores that flag and hides the alert at once.
 */
using UnityEngine;

public class FeedbackSets : MonoBehaviour
{
    [SerializeField] private GameObject m_alert;

    void Start()
    {
        CheckStatus();
    }

    private void OnEnable()
    {
        CheckStatus();
    }

    public void CheckStatus()
    {
        // The default of 0 is used when the key has no value, so the alert shows until
        // SetFlowComplete runs.
        m_alert.SetActive(FilePlayerPrefs.GetInt("UISetsFlow", 0) != 1);
    }

    public void SetFlowComplete()
    {
        FilePlayerPrefs.SetInt("UISetsFlow", 1);
        CheckStatus();
    }
}
