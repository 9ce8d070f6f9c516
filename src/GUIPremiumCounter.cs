/*
 * Shows the premium coin counter when a premium currency stock change is broadcast, then hides it
 * again. The listener is added in OnEnable and removed in OnDisable. A change that arrives while
 * any animation is playing is ignored. After the show animation ends, hideUI waits until more than
 * timeToHide seconds of scaled time have passed, then plays the hide animation.
 */
using UnityEngine;
using System.Collections;
using BR.Store;

public class GUIPremiumCounter : MonoBehaviour
{
	Animation _animation;
	
	[SerializeField]
	float timeToHide = 2f;
	
	
    void OnEnable()
    {
        Messenger.AddListener<BusCurrency>((uint)BusEvent.InventoryEvents.CurrencyStockChanged, onPickup);
        _animation = GetComponent<Animation>();
    }
	
	void OnDisable()
	{
		Messenger.RemoveListener<BusCurrency>((uint)BusEvent.InventoryEvents.CurrencyStockChanged, onPickup);
	}
		
	// Update is called once per frame
    void Update()
    {    
    }
	
	void onPickup(BusCurrency aCurrency)
	{
		if(aCurrency.type == CurrencyType.premiumCoin && !_animation.isPlaying)
		{
			showUI();
		}
	}

    void showUI()
    {
		_animation.Play("ShowPremiumCounter");
		StartCoroutine(WaitForAnimation(_animation));
    }

    IEnumerator hideUI()
    {
		float timeCounter = 0;
		// Counts Time.deltaTime, so the wait stretches or stops with timeScale.
		while(timeCounter <= timeToHide)
		{
			timeCounter += Time.deltaTime;
			yield return null;
		}
		
		_animation.Play("HidePremiumCounter");
    }
	
	IEnumerator WaitForAnimation ( Animation animation )
	{
		// Waits at least one frame before checking isPlaying, so the freshly started show
		// animation is seen as playing.
		do
		{
			yield return null;
		} while ( animation.isPlaying );

		StartCoroutine(hideUI());
	}
}
