/*
 * When a Player-tagged collider enters this spring's trigger, it hides the offline in-game pause
 * button and activates the configured bonus.
 */
using BR;
using BR.UI;
using UnityEngine;

public class BonusStateSpring : Spring
{
    [SerializeField] ABonusSetting m_BonusSetting;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            FindObjectOfType<GUIInGameOffline>().pauseButton.SetActive(false);
            OfflineGameRules.current.ActiveBonus(m_BonusSetting);
        }
    }
}
