/*
 * Drives an inventory button for one multiplayer consumable. SetButton binds the sprite and
 * product. Slots call RemoveItem when they take one and AddItem when they give it back, so
 * m_numberItemToConsume is an offset that goes negative and the label shows stock plus that
 * offset. Between Awake and OnDestroy the button listens for stock change messages and refreshes
 * when the changed product has this product's id.
 */
using UnityEngine;
using UnityEngine.UI;
using Bus.DAO;

namespace BR.UI.Multiplayer
{
	public class GUIButtonItemMultiplayer : MonoBehaviour 
	{
		[SerializeField]
		Text m_numberAvailable;

		[SerializeField]
		Image m_imageItemSelected;
			
		/// <summary>
		/// Offset added to the stock; each item assigned to a slot lowers it by one.
		/// </summary>
		int m_numberItemToConsume;

		public Sprite sprite 
		{
			get
			{
				return m_imageItemSelected.sprite;
			}
		}

		public MultiplayerConsumableType multiplayerConsumableType
		{
			get
			{
				return m_productConsumable.type;
			}
		}
		public int numberItemToConsume
		{
			get
			{
				return m_numberItemToConsume;
			}
		}

		/// <summary>
		/// Assigned in Start, so it is null before then.
		/// </summary>
		RectTransform m_rectTranform;
		BR.Store.BusMultiplayerConsumableProduct m_productConsumable = null;
		public BR.Store.BusMultiplayerConsumableProduct productConsumable{get{ return m_productConsumable; }}

		void Awake()
		{
			AddListeners ();
		}

		void Start ()
		{
			m_rectTranform = (RectTransform)this.transform;
		}

		void OnDestroy()
		{
			RemoveListeners ();
		}
			
		void AddListeners()
		{
			Messenger.AddListener<AlbeTix.Store.Product>((uint)BusEvent.InventoryEvents.ProductStockChanged, ProductStockChanged);
		}

		void RemoveListeners()
		{
			Messenger.RemoveListener<AlbeTix.Store.Product>((uint)BusEvent.InventoryEvents.ProductStockChanged, ProductStockChanged);
		}

		void ProductStockChanged(AlbeTix.Store.Product product)
		{
			if(product.id == m_productConsumable.id)
			{
				QuantityConsumableUpdate ();
			}		
		}
			
		public void SetButton(Sprite sprite, BR.Store.BusMultiplayerConsumableProduct product)
		{
			m_imageItemSelected.sprite = sprite;
			m_productConsumable = product;
			QuantityConsumableUpdate ();
		}
			
		public void AddItem()
		{
			m_numberItemToConsume += 1;
			QuantityConsumableUpdate (); 
		}

		public void RemoveItem()
		{
			m_numberItemToConsume -= 1;
			QuantityConsumableUpdate ();
		}

		void QuantityConsumableUpdate()
		{
			// Example: stock 3 with two items taken shows 1, and a total of 0 or below greys the
			// icon.
			m_numberAvailable.text = ((int)(m_productConsumable.stock + m_numberItemToConsume)).ToString ();
			if (m_productConsumable.stock + m_numberItemToConsume <= 0) {
				m_imageItemSelected.color = Color.grey;
			} else {
				m_imageItemSelected.color = Color.white;
			}
		}

		public RectTransform rectTranform
		{
			get
			{
				return m_rectTranform;
			}
		}
	}
}
