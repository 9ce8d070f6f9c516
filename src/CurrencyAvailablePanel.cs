/*
 * Label that shows the stock of one currency, formatted for the current language, and hides its
 * own GameObject when that stock is zero. It reads the stock from BusInventory on Start and then
 * follows CurrencyStockChanged messages for the same currency type.
 */
using BR.Store;
using Language;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyAvailablePanel : MonoBehaviour
{
    [SerializeField] private CurrencyType m_currencyType;
    [SerializeField] private Text m_text;
    private int stock;

    void Start()
    {
        Messenger.AddListener<BusCurrency>((uint)BusEvent.InventoryEvents.CurrencyStockChanged, UpdateCurrency);
        // Without a BusInventory instance the stock is taken as 0, so the panel hides itself right
        // away.
        stock = BusInventory.Instance != null ? (int)BusInventory.Instance.GetCurrencyStock(m_currencyType) : 0;
        UpdateText();
        CheckDisablePanel();
    }

    private void OnEnable()
    {
        UpdateText();
        Messenger.AddListener<BusCurrency>((uint)BusEvent.InventoryEvents.CurrencyStockChanged, UpdateCurrency);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener<BusCurrency>((uint)BusEvent.InventoryEvents.CurrencyStockChanged, UpdateCurrency);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener<BusCurrency>((uint)BusEvent.InventoryEvents.CurrencyStockChanged, UpdateCurrency);
    }

    private void UpdateCurrency(BusCurrency c)
    {
        if (c.type == m_currencyType)
        {
            // The stock is floored before it is shown and checked against zero. A stock of 12.9
            // shows as 12, and 0.5 floors to 0 and hides the panel.
            stock = Mathf.FloorToInt(c.stock);
            // A positive stock makes the panel active again before the text is refreshed.
            if (stock > 0 && !gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            UpdateText();

            CheckDisablePanel();
        }
    }

    private void CheckDisablePanel()
    {
        // Only a stock of exactly zero hides the panel; this method only ever hides it.
        if (stock == 0)
        {
            gameObject.SetActive(false);
        }
    }

    private void UpdateText()
    {
        if (m_text == null)
        {
            // Falls back to a Text on the same GameObject when none is assigned.
            m_text = GetComponent<Text>();
        }
        m_text.text = LanguageUtils.ConvertNumberToCurrency(stock, LanguageSettings.currentLanguage);
    }
}
