/*
 * Scratch-ticket prize screen. Start reads the "re_open_available" extra, picks or restores a
 * prize, renders it through its own camera instance and arms scratching. Update polls the brush.
 * Once the scratched fraction passes m_pencentageScraping, it starts the ticket completion
 * animation and grants the prize at once. Granting consumes one prize ticket and deletes the saved
 * pick, so the next ticket rolls again. Until then the pick is kept in "TicketPrizeRandom", so
 * closing the screen before scratching keeps the same prize. ReopenTicket resets the brush, texts
 * and camera and runs the same pick-and-scratch path again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using BR.Store;
using BR.Utils;
using AlbeTix.Store;

namespace BR.UI
{
	public class GUITicketPrizeRandom : global::UI.GUIBase
	{
		[SerializeField]
		Language.Components.StringTMSettings m_titleText;
		
		[SerializeField]
		Language.Components.StringTMSettings m_descriptionText;
		
		[SerializeField]
		Animation m_animationTicket;
		
		[SerializeField]
		UIBrush m_brushTicket;
		
		[SerializeField]
		BR.Utils.RandomGameObjectGetter m_randomPrize;
		
		/// <summary>
		/// Compared directly with GetScrapingPercentage every frame; the reveal fires once that
		/// value is strictly greater.
		/// </summary>
		[SerializeField]
		float m_pencentageScraping = 0.35f;
		
		bool m_ticketSelected = false;
		
		int m_prizeIndex;
		
		bool m_ReopenAvailable;
		
		Animation m_Animation;
        /// <summary>
        /// Looks up the Animation on this GameObject on first use and caches it.
        /// </summary>
        public Animation animation
        {
            get
            {
                if (m_Animation == null)
                {
                    m_Animation = this.GetComponent<Animation>();
                }
                return m_Animation;
            }
        }
		
		[SerializeField]
        private GameObject m_cameraRender;
        private GameObject m_instanceCamera;

        private Animation m_animationGive;
				
		protected override void Start()
		{
			base.Start();

			m_ReopenAvailable = GetBoolExtra("re_open_available", false);
			
			PrepareGift();

			SelectTicketOnClick();
		}
		
		void PrepareGift()
		{
			// -1 means there is no saved pick. Any other value is reused as is until GiveGift
			// deletes the key.
			m_prizeIndex = FilePlayerPrefs.GetInt("TicketPrizeRandom", -1);
			
			BusPrize prize = null;
			
			if ( m_prizeIndex.Equals(-1) )
			{
				int randomIndex = -1;
				
				// Rolls until a prize qualifies. Non-unique prizes always qualify. Unique ones
				// qualify only while their product is not bought. Debug builds accept the first
				// roll and draw indices incrementally instead of randomly.
				for ( ;; )
				{
					if ( UnityEngine.Debug.isDebugBuild )
					{
						randomIndex = m_randomPrize.GetElementIndexIncremental();
					}
					else
					{
						randomIndex = m_randomPrize.GetElementIndex();
					}

					prize = m_randomPrize.GetElement(randomIndex).GetComponent<BusPrize>();
					
					var product = BusInventory.Instance.FindProduct(prize.storeId);

					bool isItem = (prize.unique && !product.IsBought());
					
					if( isItem || !prize.unique || Debug.isDebugBuild )
					{
						m_prizeIndex = randomIndex;
						FilePlayerPrefs.SetInt("TicketPrizeRandom", m_prizeIndex);
						break;
					}
				}
			}
			
			// prize is still null only when a saved index was restored instead of rolled.
			if ( prize == null )
			{
				prize = m_randomPrize.GetElement(m_prizeIndex).GetComponent<BusPrize>();
			}
			
			InstantiateGift(prize.gObject, prize.positionLocal, prize.rotationLocal, prize.scaleLocal, prize.rotate);
		}
		
		// Update is called once per frame
		void Update ()
		{
			if ( m_ticketSelected )
			{
				// Checked only while m_ticketSelected is true. The flag is cleared at the end of
				// this block, so the reward runs once per scratch.
				if ( m_brushTicket.GetScrapingPercentage() > m_pencentageScraping )
				{
					// The lambda fills the reveal texts when TicketComplete finishes. GiveGift
					// below runs without waiting for it.
					StartCoroutine( m_animationTicket.Play("TicketComplete", false, () =>
					{
						m_descriptionText.SetIdString(m_randomPrize.GetElement(m_prizeIndex).GetComponent<BusPrize>().description);
						m_titleText.SetIdString("guiticketprizerandom_title_b_lbl");
						
						BusPrize CurrentPrize = m_randomPrize.GetElement(m_prizeIndex).GetComponent<BusPrize>();
						
						float QuantityPrize = CurrentPrize.quantity;
						
						BusCurrency _currency = (BusCurrency)BusInventory.Instance.FindCurrency(CurrentPrize.storeId);
						
						if(_currency!=null)
		            	{
		            		// Currency prizes are scaled by the "product_price_multiplier"
		            		// remote-config value, the same factor GiveGift uses. Example:
		            		// quantity 100 with a multiplier of 1.5 shows 150.
		            		QuantityPrize = Convert.ToInt32(QuantityPrize * Singleton<FirebaseRemoteConfigManager>.Instance.GetValueDouble("product_price_multiplier"));
		            	}
						
						// Fills the {0} placeholder with the amount in "n0" format: group
						// separators and no decimals.
						m_descriptionText.component.text = m_descriptionText.component.text.Replace("{0}",QuantityPrize.ToString("n0"));
						
						// The reopen variant plays only when reopening was allowed and the
						// "csmPrizeTicket" product is bought. Otherwise the plain reveal plays.
						if ( m_ReopenAvailable == false || BusInventory.Instance.FindProduct("csmPrizeTicket").IsBought() == false)
						{
							StartCoroutine(this.animation.Play("GUITicketRandom_ShowGift", false));
						}
						else
						{
							StartCoroutine(this.animation.Play("GUITicketRandom_ShowGiftReopen", false));
						}
					}));
					
					m_brushTicket.enabled = false;
				
					GiveGift();
					
					PlayAnimationRotationGift();
					
					m_ticketSelected = false;
				}
			}
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
            if (m_instanceCamera != null)
            {
                Destroy(m_instanceCamera);
            }
		}
		
		void GiveGift()
		{
			// The storeId is tried as a product first and, only when no product matches, as a
			// currency. A currency grant is multiplied by the remote-config value and converted
			// with Convert.ToInt32.
			BusPrize prize = m_randomPrize.GetElement(m_prizeIndex).GetComponent<BusPrize>();
			var _product = (BusProduct)BusInventory.Instance.FindProduct(prize.storeId);
			BusCurrency _currency = null;

			if (_product == null)
			{
				_currency = (BusCurrency)BusInventory.Instance.FindCurrency(prize.storeId);
				
				if(_currency!=null)
            	{
					BusInventory.Instance.GiveCurrency(_currency.type, Convert.ToInt32(prize.quantity * Singleton<FirebaseRemoteConfigManager>.Instance.GetValueDouble("product_price_multiplier")));
            	}
			}
			else
			{
				// The last argument is true only for products whose maxStock is 1.
				BusInventory.Instance.GiveProduct(_product, prize.quantity, _product.maxStock == 1);
			}
			BusInventory.Instance.GetConsumableProduct(ConsumableType.PrizeTicket).Consume();
			// Deleting the saved pick lets the next PrepareGift roll a new prize. The inventory
			// and prefs are then saved so the grant and the consumed ticket persist together.
			FilePlayerPrefs.DeleteKey("TicketPrizeRandom");
			BusInventory.Instance.Save();
			FilePlayerPrefs.Save();
		}
		
		public void SelectTicketOnClick()
		{
			m_ticketSelected = true;

			m_animationTicket.Play("TicketSelected");
		}
		
		public void ButtonCloseOnClick()
		{
			SoundManager.Instance.PlayButtonGeneric();

			global::UI.GUIManager.instance.BackUI(null, false);
		}

        public void ReopenTicket()
        {
            this.animation.Play("GUITicketRandom_Reset");
            m_animationTicket.Play("TicketReset");
			
			m_brushTicket.enabled = true;
			m_brushTicket.Reset();
            // The old camera and gift are removed here because PrepareGift instantiates a fresh
            // pair.
            if (m_instanceCamera != null)
            {
                Destroy(m_instanceCamera);
                m_instanceCamera = null;
            }
			
			m_descriptionText.SetIdString(string.Empty);
			// Clears both the localisation id and the visible text, so the previous prize
			// description does not remain.
			m_descriptionText.SetText(string.Empty);
			m_titleText.SetIdString("guiticketprizerandom_title_lbl");
			
			PrepareGift();
			
			m_ticketSelected = true;
        }
		
		public void InstantiateGift(GameObject obj, Vector3 localPosition, Vector3 localRotation, Vector3 localScale, bool rotate)
		{
			// Each call creates a new copy of the render camera prefab and parents the gift under
			// its "Pivot" child. The previous instance is destroyed only by ReopenTicket and
			// OnDestroy.
			m_instanceCamera = Instantiate(m_cameraRender);
            Transform pivot = m_instanceCamera.transform.Find("Pivot");
			GameObject gift = Instantiate(obj);
			
			gift.transform.SetParent(pivot);

			gift.transform.localPosition = localPosition;
			gift.transform.localRotation = Quaternion.Euler(localRotation);
			gift.transform.localScale = localScale;
				
			// The gift is moved to the "UI3D" layer. Its first child Rigidbody is made kinematic
			// so physics does not move it, and its particle systems are switched off.
			gift.SetLayerRecursive(LayerMask.NameToLayer("UI3D"));
			Rigidbody rigidbody = gift.GetComponentInChildren<Rigidbody>();
			
            if (rigidbody != null)
            {
                rigidbody.isKinematic = true;
            }

			if ( rotate )
			{
				// Only rotating prizes store the pivot's Animation, which
				// PlayAnimationRotationGift then plays.
				m_animationGive = pivot.GetComponent<Animation>();
			}
			
			var particleSystems = gift.GetComponentsInChildren<ParticleSystem>();
			
			for ( int i = 0; i < particleSystems.Length; i++ )
			{
				particleSystems[i].gameObject.SetActive(false);
			}
		}

        public void PlayAnimationRotationGift()
        {
			if ( m_animationGive != null )
			{
				m_animationGive.Play("RotatePivot");
			}
        }

        public override void OnCancel()
        {
            SoundManager.Instance.PlayButtonGeneric();

            global::UI.GUIManager.instance.BackUI(null, false);
        }
	}
}
