/*
 * Shows the player's stock of one currency type as localized currency text on the attached Text.
 * The stock is read from the inventory in Start and then kept current from currency-stock-changed
 * messages, which it receives only while enabled. The subclass CurrencyCounterAnimated builds on
 * the protected stock and the virtual handlers.
 */
using BR;
using BR.Store;
using AlbeTix.Store;
using Language;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Text))]
public class CurrencyCounter : MonoBehaviour
{
    [SerializeField]
    private CurrencyType m_currencyType;

    private Text m_text;
    protected int stock;

    public CurrencyType currencyType
    {
        get { return m_currencyType; }
    }

    public Text text
    {
        get { return m_text; }
    }

    private void Start()
    {

        // "##########" writes nothing for a zero stock, so the empty result becomes "0" before
        // int.Parse; a stock of 1500 gives "1500".
        var playerstock = BR.Store.BusInventory.Instance != null ? BR.Store.BusInventory.Instance.GetCurrencyStock(m_currencyType).ToString("##########") : string.Empty;
        // Without an inventory Instance the stock falls back to zero.
        stock = BR.Store.BusInventory.Instance != null ? int.Parse(playerstock.Equals(string.Empty) ? "0" : playerstock) : 0;
        UpdateText();
    }

    protected virtual void OnEnable()
    {
        // OnEnable runs before Start on first activation, so this first UpdateText shows the zero
        // default until Start reads the inventory.
        Messenger.AddListener<BusCurrency>((uint)BusEvent.InventoryEvents.CurrencyStockChanged, UpdateCurrency);
        UpdateText();
    }

    /// <summary>
    /// Unsubscribes on disable; OnEnable subscribes again.
    /// </summary>
    protected virtual void OnDisable()
    {
        Messenger.RemoveListener<BusCurrency>((uint)BusEvent.InventoryEvents.CurrencyStockChanged, UpdateCurrency);
    }

    protected virtual void UpdateCurrency(BusCurrency c)
    {
        // Messages for other currency types are ignored; the same empty-to-"0" mapping as in Start
        // applies.
        if (c.type == m_currencyType)
        {
            var playerstock = c.stock.ToString("##########");
            stock = int.Parse(playerstock.Equals(string.Empty) ? "0" : playerstock);
            UpdateText();
        }
    }

    private void UpdateText()
    {
        // The Text is fetched here rather than in Start because OnEnable can reach UpdateText
        // first.
        if (m_text == null)
        {
            m_text = GetComponent<Text>();
        }
        m_text.text = LanguageUtils.ConvertNumberToCurrency(stock, LanguageSettings.currentLanguage);
    }
}
