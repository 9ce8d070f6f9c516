/*
 * Drives the main-menu indicator for the prize-ticket product. It shows the ticket stock, and
 * while the product is bought it animates in each time the main menu regains focus. Subscription
 * daily tickets first appear as a separate "+N" label and are then added into the count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BR;
using BR.Store;
using BR.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using Language.Components;

public class MainMenuTicketButton : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI m_QuantityText;
	[SerializeField]
	private StringTMSettings m_NewTicketText;
	[SerializeField]
	private Animator[] m_Animators;
	[SerializeField]
	private GameObject m_AddTicketText;
    private BusProduct m_BusProduct;
    private int m_Subtract = 0;
    private Coroutine m_Coroutine;
    private GUIMainMenu m_GUIMainMenu;
    private BusSubscriptionProduct m_Product;
    private bool m_IsShowed = false;

    private void Awake()
    {
        
    }

    private void Start()
    {
        // Registers here and unregisters in OnDestroy. Start also assigns the parent GUIMainMenu's
        // onFocus, which replaces any handler set there before.
        Messenger.AddListener<AlbeTix.Store.Product>((uint)BusEvent.InventoryEvents.ProductStockChanged, OnProductStockChanged);
        m_BusProduct = BusInventory.Instance.FindProduct<BusProduct>("csmPrizeTicket");

        m_GUIMainMenu = GetComponentInParent<GUIMainMenu>();
        m_GUIMainMenu.onFocus = MainMenuOnFocus;
        m_AddTicketText.SetActive(false);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<AlbeTix.Store.Product>((uint)BusEvent.InventoryEvents.ProductStockChanged, OnProductStockChanged);
    }

    void OnProductStockChanged(AlbeTix.Store.Product product)
    {
        if (product.id == m_BusProduct.id)
        {
            // Hides the indicator once the ticket is no longer bought. The count shown is stock
            // minus m_Subtract; for example, a stock of 5 with 2 daily tickets pending shows 3
            // until the add animation finishes.
            if (m_IsShowed && !m_BusProduct.IsBought())
            {
               
                Play("out");
               
                m_IsShowed = false;
            }
            
            m_QuantityText.text = (m_BusProduct.stock - m_Subtract).ToString();
        }
    }

    IEnumerator WaitTime(float time, Action callback)
    {
        yield return new WaitForSeconds(time);
        if (callback != null)
        {
            callback();
        }
    }

    public void TicketButtonOnClick()
    {
        if (m_IsShowed && m_BusProduct.IsBought())
        {
            BR.SoundManager.Instance.PlayButtonGeneric();
            UI.GUIManager.instance.ShowPopup(ConstGUI.ticketRandom, "re_open_available",true);
        }
    }

	/// <summary>
	/// Plays every clip whose name matches, ignoring case, on layer 0 of each animator; animators
	/// without such a clip are left alone.
	/// </summary>
	public void Play(string animationName)
	{
			for (var j = 0; j < m_Animators.Length; j++)
			{
				var m_Animator = m_Animators[j];
				AnimationClip[] m_ReferenceAnimations = m_Animator.runtimeAnimatorController.animationClips;
				for (int i = 0; i < m_ReferenceAnimations.Length; i++)
				{
					if (m_ReferenceAnimations[i].name.Equals(animationName, StringComparison.OrdinalIgnoreCase))
					{
						m_Animator.Play(m_ReferenceAnimations[i].name, 0);
					}
				}
			}
	}

    private void MainMenuOnFocus()
    {
        // Restarts the delayed check on every focus so that only one WaitShowIndicator runs at a
        // time; StartCoroutine is skipped while the object is inactive.
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }
        if (gameObject.activeSelf)
        {
            m_Coroutine = StartCoroutine(WaitShowIndicator());
        }
    }

    IEnumerator WaitShowIndicator()
    {
        // Waits half a second before reading the subscription's daily tickets; m_Subtract holds
        // them back from the count while the +N label announces them.
        yield return new WaitForSeconds(0.5f);
        m_Product = BusInventory.Instance.FindProductIAP<BusSubscriptionProduct>("subscrip1");
        if (m_BusProduct.IsBought())
        {
            if (m_Product.dailyProductsGiven > 0)
            {
                m_Subtract = m_Product.dailyProductsGiven;
                string m_NewText = Language.LanguageSettings.GetString("guisubscription1_viptitle_lbl");
                m_NewText = string.Format("{0} +{1}", m_NewText.Replace(".", string.Empty), m_Subtract); ;
                m_NewTicketText.SetText(m_NewText);
            }
            OnProductStockChanged(m_BusProduct);
            m_AddTicketText.SetActive(false);
        }
        m_Coroutine = null;
        if (m_GUIMainMenu.inputActive && m_BusProduct.IsBought())
        {
            if (!m_IsShowed)
            {
                    Play("in");
                m_IsShowed = true;
                yield return new WaitForSeconds(0.5f);
            }
            if (m_Product.dailyProductsGiven > 0)
            {
                m_AddTicketText.SetActive(true);
                Play("AddTicket");
                // Zeroing dailyProductsGiven makes the +N sequence play once per grant. After the
                // 1.3-second animation, m_Subtract is cleared and the full stock is shown.
                m_Product.dailyProductsGiven = 0;
                yield return new WaitForSeconds(1.3f);
                m_Subtract = 0;
                OnProductStockChanged(m_BusProduct);
            }
        }
    }
}
