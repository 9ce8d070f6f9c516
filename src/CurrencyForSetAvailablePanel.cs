/*
 * Label showing the lowest stock among the hat, pant, shirt and shoes coins, formatted for the
 * current language. The value is computed from BusInventory on Start and recomputed on
 * CurrencyStockChanged messages for any of those four types. The panel hides its own GameObject
 * when the value is zero.
 */
using BR.Store;
using Language;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyForSetAvailablePanel : MonoBehaviour
{
    [SerializeField] private Text m_text;

    private int m_stock;

    void Start()
    {
        Messenger.AddListener<BusCurrency>((uint)BusEvent.InventoryEvents.CurrencyStockChanged, UpdateCurrency);
        UpdateStock();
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

    private void UpdateCurrency(BusCurrency busCurrency)
    {
        // Changes to other currencies are ignored. For these four, the value is recomputed and the
        // zero check runs, but the label text is not refreshed in this method.
        if (busCurrency.type == CurrencyType.hatCoin || busCurrency.type == CurrencyType.pantCoin || busCurrency.type == CurrencyType.shirtCoin ||
            busCurrency.type == CurrencyType.shoesCoin)
        {
            UpdateStock();
            CheckDisablePanel();
        }
    }

    private void CheckDisablePanel()
    {
        if (m_stock == 0)
        {
            gameObject.SetActive(false);
        }
    }

    private void UpdateText()
    {
        if (m_text == null)
        {
            m_text = GetComponent<Text>();
        }
        m_text.text = LanguageUtils.ConvertNumberToCurrency(m_stock, LanguageSettings.currentLanguage);
    }

    private void UpdateStock()
    {
        // Cast<BusCurrency> throws InvalidCastException if any entry is not a BusCurrency.
        var values = BusInventory.Instance.currencies.Cast<BusCurrency>().ToArray();
        // This is the starting value for the minimum search; if none of the four coins is in the
        // currency list, it stays 10000.
        m_stock = 10000;
        for (int i = 0; i < values.Length; i++)
        {
            bool isSet = true;
            var value = values[i];
            if (value.type != CurrencyType.hatCoin && value.type != CurrencyType.pantCoin &&
                    value.type != CurrencyType.shirtCoin && value.type != CurrencyType.shoesCoin) { isSet = false; }

            // Each of the four coins lowers the result when its stock is smaller, and the new
            // value is floored. With hat 3.7, pant 5, shirt 2 and shoes 9: 3.7 gives 3, 5 is not
            // below 3, 2 gives 2 and 9 is not below 2, so the result is 2.
            if (isSet)
            {
                if (values[i].stock < m_stock)
                {
                    m_stock = Mathf.FloorToInt(values[i].stock);
                }
            }
        }
    }
}
