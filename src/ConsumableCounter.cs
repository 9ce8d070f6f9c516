/*
 * Shows the stock of one consumable type as an integer on a Text. It reads the stock in Start,
 * then polls the inventory every frame and rewrites the text only when the value has changed.
 */
using BR;
using UnityEngine;
using UnityEngine.UI;

public class ConsumableCounter : MonoBehaviour
{
    [SerializeField]
    private ConsumableType m_consumableType;
    [SerializeField]
    private Text m_textCounter;

    private int m_quanitity;

    private void Start()
    {
        if (m_textCounter == null)
        {
            m_textCounter = GetComponent<Text>();
        }

        m_quanitity = (int) BR.Store.BusInventory.Instance.GetConsumableProduct(m_consumableType).stock;
        UpdateText();
    }

    private void Update()
    {
        var auxQuanitity = (int)BR.Store.BusInventory.Instance.GetConsumableProduct(m_consumableType).stock;
        if (m_quanitity != auxQuanitity)
        {
            m_quanitity = auxQuanitity;
            UpdateText();
        }
    }

    private void UpdateText()
    {
        m_textCounter.text = m_quanitity.ToString();
    }
}
