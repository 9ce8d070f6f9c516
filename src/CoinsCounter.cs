/*
 * Shows the coin value as whole-number text with group separators ("n0"). It subscribes to
 * coin-value updates in Start, shows the current value once, and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsCounter : MonoBehaviour
{
    [SerializeField]
    private Text m_text;

    void Start()
    {
        if (m_text == null)
        {
            m_text = GetComponent<Text>();
        }

        Messenger.AddListener<float>((uint)BusEvent.GameDataEvents.CoinValueUpdated, UpdateCoins);

        UpdateCoins(GameRules.current.coinValue);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<float>((uint)BusEvent.GameDataEvents.CoinValueUpdated, UpdateCoins);
    }

    void UpdateCoins(float value)
    {
        m_text.text = value.ToString("n0");
    }
}
