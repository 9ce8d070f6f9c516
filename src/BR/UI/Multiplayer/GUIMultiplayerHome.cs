/*
 * Runs the multiplayer home screen, where the player fills three pickup slots from a strip of item
 * buttons before starting a quick match. Start builds a separate camera rig with a 3D preview of
 * the selected character, randomly equips pickups on the first visit, then creates the item
 * buttons and fills the slot buttons from BusInventory's equipped list, in that order. Items reach
 * a slot by drag and drop or by tapping a slot and then an item. After each change the quick match
 * button is re-tinted. Messenger inventory events keep the free box count and the random pickup
 * button current; listeners and the camera rig are released in OnDestroy.
 */
using BR.Store;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BR.UI.Multiplayer
{
	public class GUIMultiplayerHome : GUIBase
	{
		[SerializeField] ItemsIDforUI m_pickupsIconsUI = null;

		[SerializeField] GUIButtonItemMultiplayer m_itemBase = null;
		[SerializeField] Image m_dragButton = null;
		[SerializeField] RectTransform m_transformContent = null;

		[SerializeField] GUIButtonPickup[] m_pickupButtons = null;

		/// <summary>
		/// Plays the show and hide clips for the panel of available items;
		/// m_isShowPanelsItemsMutliplayer tracks which of the two was played last.
		/// </summary>
		[SerializeField] Animation m_animationAddItems = null;

		[SerializeField] GameObject m_goCamera = null;

		[SerializeField] Material m_shadowMaterial = null;

		[SerializeField] GameObject m_pickupsFreePanel = null;
		[SerializeField] Text m_pickupsFreeQuantityText = null;
		[SerializeField] Text m_userNameText = null;

		[SerializeField] FeedbackHomeMultiplayer m_feedbackHome = null;

		[Header("Pickups Random")]
		[SerializeField] List<Graphic> m_randomPuckupButtonToDisable = null;
		[SerializeField] List<Graphic> m_quickMatchToDisable = null;
		[SerializeField] Material m_greyScaleMaterial = null;
		[SerializeField] List<Graphic> m_colorRandomPickupButtonToDisable = null;
		[SerializeField] List<Graphic> m_colorQuickMatchButtonToDisable = null;
		[SerializeField] Color m_colorDisable;

		// Tela offline
		[SerializeField] bool m_isOffline;

		/// <summary>
		/// Guards ShowPanelItems and HidePanelItems so a clip is not replayed when the panel is
		/// already in that state.
		/// </summary>
		bool m_isShowPanelsItemsMutliplayer = false;

		/// <summary>
		/// Item buttons created by LoadPickups, one per consumable type; empty until LoadPickups
		/// has run.
		/// </summary>
		List<GUIButtonItemMultiplayer> m_buttonsItemMultiplayer = new List<GUIButtonItemMultiplayer>();

		GUIButtonItemMultiplayer m_itemInDrag;

		RectTransform m_transformDragButton;

		Camera m_camera;

		/// <summary>
		/// Index of the slot that a tapped item goes into; -1 means no slot has been chosen, so
		/// Select does nothing.
		/// </summary>
		int m_currentButtonSelected = -1;
		GameObject m_instanceGameObjectCamera;
		GameObject m_instanceCharacter;
		Transform m_pivotCharacter;

		/// <summary>
		/// Canvas width at the reference height Globals.SCREEN_HEIGHT for the current aspect ratio;
		/// the drag icon uses it to turn pointer pixels into anchored positions.
		/// </summary>
		float m_fixedScreenWitdh;

		#region MonoBehaviour
		protected override void Start()
		{
			AnalyticsEventSender.Instance.LogEvent("multiplayer_home");

			// Starting the hide clip at 98% of its length puts the items panel in its hidden pose
			// almost at once.
			m_animationAddItems.Play("HideItemAvailable");
			m_animationAddItems["HideItemAvailable"].normalizedTime = 0.98f;

			m_instanceGameObjectCamera = Instantiate(m_goCamera, new Vector3(0, 1100, 0), Quaternion.identity);
			// The rig survives scene loads, so OnDestroy has to destroy it by hand.
			DontDestroyOnLoad(m_instanceGameObjectCamera);
			m_pivotCharacter = m_instanceGameObjectCamera.transform.Find("Pivot");

			InstantiatePlayer(BusInventory.Instance.selectedCharacter);

			m_camera = GetComponentInParent<Canvas>().worldCamera;

			m_fixedScreenWitdh = Globals.SCREEN_HEIGHT * ((float)Screen.width / (float)Screen.height);

			AddListener();

			if (string.IsNullOrEmpty(Configuration.nicknameUser))
			{
				// Random.Range with ints excludes the upper bound, so the suffix runs from 0 to
				// 99998, e.g. a character name followed by 4711.
				Configuration.nicknameUser = BusInventory.Instance.GetCharacterProduct(BusInventory.Instance.selectedCharacter).name + Random.Range(0, 99999);
			}

			UserNameUpdate();

			// Random equipping happens only on the first visit. It runs before LoadPickups, so the
			// item list is still empty and EquipRandomPickups skips the slot buttons;
			// LoadPickupsButtons then fills them from the inventory.
			if (FilePlayerPrefs.GetInt("firstEntryToMultiplayer", 0) != 1)
			{
				EquipRandomPickups();
				FilePlayerPrefs.SetInt("firstEntryToMultiplayer", 1);
			}
			LoadPickups();
			LoadPickupsButtons();
			UpdatePickupsQuantity();

			if (!HasMinMultiplayerConsumable())
			{
				DisableRandomPickupButton();
			}
			CheckStateQuickMatchButton();
			base.Start();
		}

		/// <summary>
		/// Clears all three slots, then fills them from a pool in which each type appears once per
		/// unit of stock. Picking uniformly and removing each pick weights types by stock without
		/// replacement. Example: stock A=2 and B=1 gives the pool [A,A,B], so the three slots get
		/// some order of A, A and B. Nothing changes when total stock is below three.
		/// </summary>
		public void EquipRandomPickups()
		{
			var currencies = BusInventory.Instance.GetMultiplayerConsumableProducts();

			if (HasMinMultiplayerConsumable())
			{
				var types = currencies.Where(x => x.stock > 0 && x.type != MultiplayerConsumableType.None).Select(x => GetMultiplayerConsumableTypeRepeat(x.type, x.stock)).SelectMany(x => x).ToList();
				for(int i = 0; i < 3; i++)
				{
					BusInventory.Instance.EquipMultiplayerConsumable(i, MultiplayerConsumableType.None);
				}

				for (int i = 0; i < 3; i++)
				{
					var index = Random.Range(0, types.Count);
					var item = types[index];

					BusInventory.Instance.EquipMultiplayerConsumable(i, item);
					// Slot buttons are refreshed only after LoadPickups has created the item
					// buttons.
					if (m_buttonsItemMultiplayer != null && m_buttonsItemMultiplayer.Count > 0)
					{
						m_pickupButtons[i].SetItem(GetItemButton(item));
					}

					types.RemoveAt(index);
				}
				CheckStateQuickMatchButton();
			}
		}

		/// <summary>
		/// Sums stock over every product that GetMultiplayerConsumableProducts returns; three units
		/// are enough to fill all slots.
		/// </summary>
		bool HasMinMultiplayerConsumable()
		{
			var currencies = BusInventory.Instance.GetMultiplayerConsumableProducts();

			return currencies.Sum(x => x.stock) >= 3;
		}

		/// <summary>
		/// The loop runs while i &lt; quantity, so a fractional stock rounds up; 2.5 yields three
		/// entries and 0 yields none.
		/// </summary>
		List<MultiplayerConsumableType> GetMultiplayerConsumableTypeRepeat(MultiplayerConsumableType type, float quantity)
		{
			var itens = new List<MultiplayerConsumableType>();

			for(var i = 0; i < quantity; i++)
			{
				itens.Add(type);
			}

			return itens;
		}

		void ActiveRandomPickupButton()
		{
			SettingRandomPickupButtonDisable(null, Color.white);
		}

		void DisableRandomPickupButton()
		{
			SettingRandomPickupButtonDisable(m_greyScaleMaterial, m_colorDisable);
		}

		/// <summary>
		/// A null material restores the default look and turns the Animators back on. The
		/// grey-scale material turns them off, so no animation runs while the button is greyed out.
		/// </summary>
		void SettingRandomPickupButtonDisable(Material greyScaleMaterial, Color color)
		{
			for (int i = m_randomPuckupButtonToDisable.Count - 1; i >= 0; i--)
			{
				m_randomPuckupButtonToDisable[i].material = greyScaleMaterial;

				var anim = m_randomPuckupButtonToDisable[i].GetComponent<Animator>();
				if (anim != null)
				{
					anim.enabled = greyScaleMaterial == null ? true : false;
				}
			}

			for (int i = m_colorRandomPickupButtonToDisable.Count - 1; i >= 0; i--)
			{
				m_colorRandomPickupButtonToDisable[i].color = color;
			}
		}

		/// <summary>
		/// Reads the equipped list from BusInventory, not the slot buttons. Any slot still holding
		/// None greys out the quick match button.
		/// </summary>
		void CheckStateQuickMatchButton()
		{
			var hasItem = !BusInventory.Instance.equippedMultiplayerConsumables.Contains(MultiplayerConsumableType.None);

			if (hasItem)
			{
				SettingQuickMatchButtonDisable(null, Color.white);
			}
			else
			{
				SettingQuickMatchButtonDisable(m_greyScaleMaterial, m_colorDisable);
			}
		}

		void SettingQuickMatchButtonDisable(Material greyScaleMaterial, Color color)
		{
			for (int i = m_quickMatchToDisable.Count - 1; i >= 0; i--)
			{
				m_quickMatchToDisable[i].material = greyScaleMaterial;
			}

			for(int i = m_colorQuickMatchButtonToDisable.Count - 1; i >= 0; i--)
			{
				m_colorQuickMatchButtonToDisable[i].color = color;
			}
		}

		/// <summary>
		/// Removes the Messenger listeners so they stop calling this object after it is destroyed.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			RemoveListener();

			Destroy(m_instanceGameObjectCamera);
		}

		void UpdatePickupsQuantity()
		{
			// At zero the free box panel is hidden; otherwise only the count text is written and
			// the panel's active state is left as it is.
			int quantity = (int)BusInventory.Instance.GetConsumableProduct(ConsumableType.PickupBox).stock;
			if (quantity == 0)
			{
				m_pickupsFreePanel.SetActive(false);
			}
			else
			{
				m_pickupsFreeQuantityText.text = quantity.ToString();
			}
		}

		void AddListener()
		{
			Messenger.AddListener<BusConsumableProduct>((uint)BusEvent.InventoryEvents.ConsumableUsed, ConsumableUsed);
			Messenger.AddListener<AlbeTix.Store.Product>((uint)BusEvent.InventoryEvents.ProductStockChanged, ProductStockChanged);
		}

		void RemoveListener()
		{
			Messenger.RemoveListener<BusConsumableProduct>((uint)BusEvent.InventoryEvents.ConsumableUsed, ConsumableUsed);
			Messenger.RemoveListener<AlbeTix.Store.Product>((uint)BusEvent.InventoryEvents.ProductStockChanged, ProductStockChanged);
		}

		void ConsumableUsed(BusConsumableProduct busCurrency)
		{
			if (busCurrency.type == ConsumableType.PickupBox)
			{
				UpdatePickupsQuantity();
			}
		}

		/// <summary>
		/// Only turns the random pickup button back on when stock reaches three; it is greyed out
		/// only in Start.
		/// </summary>
		void ProductStockChanged(AlbeTix.Store.Product product)
		{
			if (product is BusMultiplayerConsumableProduct && HasMinMultiplayerConsumable())
			{
				ActiveRandomPickupButton();
			}
		}

		/// <summary>
		/// Any CharacterShadow already in the scene is destroyed first, so only the new model's
		/// shadow is left. The prefab is placed on the rig's pivot, its motor is switched off and
		/// its Rigidbody made kinematic so it stays put. It is moved to the UI3D layer and given
		/// the shadow material, and the earlier preview is destroyed last.
		/// </summary>
		public void InstantiatePlayer(CharacterType type)
		{
			var charShadow = FindObjectOfType<CharacterShadow>();
			if (charShadow != null)
			{
				Destroy(charShadow.gameObject);
			}

			GameObject go = Instantiate(FindObjectOfType<PrefabManager>().GetCharacter(type).gameObject) as GameObject;
			go.transform.SetParent(m_pivotCharacter);
			go.transform.position = m_pivotCharacter.position;
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;

			go.GetComponent<BusRushCharacter>().motor.gameObject.SetActive(false);
			go.GetComponent<Rigidbody>().isKinematic = true;

			go.SetLayerRecursive("UI3D");

			var shadow = go.GetComponentInChildren<CharacterShadow>();
			shadow.GetComponentInChildren<MeshRenderer>().sharedMaterial = m_shadowMaterial;

			if (m_instanceCharacter != null)
			{
				Destroy(m_instanceCharacter);
			}

			m_instanceCharacter = go;
		}

		#endregion

		#region User Interface
		void LoadPickupsButtons()
		{
			var equippedItens = BusInventory.Instance.equippedMultiplayerConsumables;

			// Assumes the equipped list has at least as many entries as there are slot buttons.
			for(var i = 0; i < m_pickupButtons.Length; i++)
			{
				m_pickupButtons[i].Setting(GetItemButton(equippedItens[i]));
			}
		}

		/// <summary>
		/// Creates buttons for the enum values 1 to 5 and skips 0. SetAsFirstSibling puts each new
		/// button before the earlier ones, so type 5 shows first and type 1 last.
		/// </summary>
		void LoadPickups()
		{
			var count = 6;

			for (var i = 1; i < count; i++)
			{
				var item = Instantiate(m_itemBase) as GUIButtonItemMultiplayer;

				var type = (MultiplayerConsumableType)i;

				item.SetButton(m_pickupsIconsUI.GetObject<Sprite>(type.ToString()), BusInventory.Instance.GetMultiplayerConsumableProduct(type));

				item.name = "Item-" + type.ToString();
				item.gameObject.SetActive(true);
				item.transform.SetParent(m_transformContent, true);
				item.transform.localScale = Vector3.one;
				item.transform.SetAsFirstSibling();

				m_buttonsItemMultiplayer.Add(item);
			}
		}

		/// <summary>
		/// Adds the stock of the same five types that LoadPickups shows, casting each value to int.
		/// </summary>
		public int PickupsTotalStock()
		{
			int totalMType = 6;
			int total = 0;
			for (var i = 1; i < totalMType; i++)
			{
				var type = (MultiplayerConsumableType)i;

				int qtd = (int)BusInventory.Instance.GetMultiplayerConsumableProduct(type).stock;
				total += qtd;
			}

			return total;
		}

		/// <summary>
		/// Choosing a slot ends the slot hint feedback and highlights that slot; the next item tap
		/// in Select goes into it.
		/// </summary>
		public void SelectButton(GUIButtonPickup buttonSelected)
		{
			m_feedbackHome.EndFeedback(FeedbackHomeMultiplayer.Feedback.PickupSlots);
			m_currentButtonSelected = buttonSelected.indexSlot;
			ShowGlowButtonSelect(m_currentButtonSelected);
		}

		void ShowGlowButtonSelect(int index)
		{
			for (var i = 0; i < m_pickupButtons.Length; i++)
			{
				if (m_pickupButtons[i].indexSlot == index)
				{
					m_pickupButtons[i].Select();
				}
				else
				{
					m_pickupButtons[i].UnSelect();
				}
			}
		}

		public override void OnCancel()
		{
			if (inputActive)
			{
				SoundManager.Instance.PlayButtonGeneric();
				// The callback destroys GUI 7 once GUI 34 is shown; the dictionary carries the
				// extras that GUI 34 reads.
				GUIManager.instance.ShowGUIIndependent(34, () =>
				{
					GUIManager.instance.DestroyGUI(7);
				}, new Dictionary<object, object>() {
					{ "gui", 1 },
					{ "sceneName", "Home" },
					{ "isReplaceBeforeChangeScene", true }
				});
			}
		}

		public override void OpenGUI()
		{
			base.OpenGUI();

			NotificationScheduler.instance.CheckAccessByNotification();
		}
		#endregion

		#region Drag Drop
		public void OnBeginDrag(BaseEventData baseEventData)
		{
			Vector2 eventPos = ((PointerEventData)baseEventData).position;

			m_itemInDrag = GetItemButtonPointScreen(eventPos);

			// An item can be dragged when it has stock or units already counted in
			// numberItemToConsume.
			if(m_itemInDrag != null && (m_itemInDrag.productConsumable.stock + m_itemInDrag.numberItemToConsume) > 0)
			{
				m_dragButton.gameObject.SetActive(true);
				m_dragButton.sprite = m_itemInDrag.sprite;

				// Pointer pixels are normalised to 0–1 and scaled to the reference canvas. For
				// example, with a height constant of 720 on a 1920x1080 screen, m_fixedScreenWitdh
				// is 1280 and the pointer at (960,540) gives (640,360).
				Vector2 fixWidth = new Vector2(eventPos.x / Screen.width, eventPos.y / Screen.height);
				m_dragButton.rectTransform.anchoredPosition = new Vector2(m_fixedScreenWitdh * fixWidth.x, Globals.SCREEN_HEIGHT * fixWidth.y);
			}
		}

		public void OnDrag(BaseEventData baseEventData)
		{
			if(m_itemInDrag != null)
			{
				Vector2 eventPos = ((PointerEventData)baseEventData).position;

				Vector2 fixWidth = new Vector2(eventPos.x / Screen.width, eventPos.y / Screen.height);
				m_dragButton.rectTransform.anchoredPosition = new Vector2(m_fixedScreenWitdh * fixWidth.x, Globals.SCREEN_HEIGHT * fixWidth.y);
			}
		}
		
		/// <summary>
		/// The drag icon is hidden and m_itemInDrag is cleared even when the drop misses every slot
		/// or the inventory refuses the item.
		/// </summary>
		public void OnEndDrag(BaseEventData baseEventData)
		{
			Vector2 movPosition = ((PointerEventData)baseEventData).position;

			GUIButtonPickup itemPickFinal = GetPickupButtonPointScreen(movPosition);

			if(m_itemInDrag != null && itemPickFinal != null)
			{
				// The slot button is updated only if BusInventory accepts the item for that slot.
				if (BusInventory.Instance.EquipMultiplayerConsumable(itemPickFinal.indexSlot, m_itemInDrag.multiplayerConsumableType))
				{
					itemPickFinal.SetItem(m_itemInDrag);
					CheckStateQuickMatchButton();
				}
			}

			m_itemInDrag = null;
			m_dragButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Puts the tapped item into the chosen slot, then moves the selection to the next slot,
		/// wrapping from 2 to 0 across three slots. For example, filling slot 2 moves the highlight
		/// to slot 0.
		/// </summary>
		public void Select(BaseEventData baseEventData)
		{
			Vector2 clickPosition = ((PointerEventData)baseEventData).position;

			GUIButtonItemMultiplayer itemSelected = GetItemButtonPointScreen(clickPosition);

			if(m_currentButtonSelected != -1 && itemSelected != null && ((itemSelected.productConsumable.stock + itemSelected.numberItemToConsume) > 0))
			{
				// m_currentButtonSelected holds a slot index and also indexes m_pickupButtons, so
				// array order has to match indexSlot.
				if (BusInventory.Instance.EquipMultiplayerConsumable(m_pickupButtons[m_currentButtonSelected].indexSlot, itemSelected.multiplayerConsumableType))
				{
					m_pickupButtons[m_currentButtonSelected].SetItem(itemSelected);
					
					m_currentButtonSelected++;
					if(m_currentButtonSelected > 2)
					{
						m_currentButtonSelected = 0;
					}

					ShowGlowButtonSelect(m_currentButtonSelected);
					CheckStateQuickMatchButton();
				}
			}
		}
		#endregion

		#region Panel Items
		public void ShowPanelItems()
		{
			SoundManager.Instance.PlayButtonGeneric();
			if (!m_isShowPanelsItemsMutliplayer)
			{
				m_isShowPanelsItemsMutliplayer = true;
				m_animationAddItems.Play("ShowItemAvailable");
			}
		}

		public void HidePanelItems()
		{
			SoundManager.Instance.PlayButtonGeneric();		
			if (m_isShowPanelsItemsMutliplayer)
			{
				m_isShowPanelsItemsMutliplayer = false;
				m_animationAddItems.Play("HideItemAvailable");
			}
		}

		#endregion

		#region Methods
		GUIButtonItemMultiplayer GetItemButton(MultiplayerConsumableType multiplayerConsumableType)
		{
			for (var i = 0; i < m_buttonsItemMultiplayer.Count; i++)
			{
				if (m_buttonsItemMultiplayer[i].multiplayerConsumableType == multiplayerConsumableType)
				{
					return m_buttonsItemMultiplayer[i];
				}
			}
			return null;
		}

		/// <summary>
		/// When buttons overlap, the last matching button in the list wins, since the loop keeps
		/// going after a hit.
		/// </summary>
		GUIButtonItemMultiplayer GetItemButtonPointScreen(Vector2 positionScreen)
		{
			GUIButtonItemMultiplayer buttonPoint = null;

			for (var i = 0; i < m_buttonsItemMultiplayer.Count; i++)
			{
				if (RectTransformUtility.RectangleContainsScreenPoint(m_buttonsItemMultiplayer[i].rectTranform, positionScreen, m_camera))
				{
					buttonPoint = m_buttonsItemMultiplayer[i];
				}
			}

			return buttonPoint;
		}

		GUIButtonPickup GetPickupButtonPointScreen(Vector2 positionScreen)
		{
			GUIButtonPickup buttonPoint = null;

			for (var i = 0; i < m_pickupButtons.Length; i++)
			{
				if (RectTransformUtility.RectangleContainsScreenPoint(m_pickupButtons[i].rectTranform, positionScreen, m_camera))
				{
					buttonPoint = m_pickupButtons[i];
				}
			}

			return buttonPoint;
		}

		Sprite GetSpritePickup(MultiplayerConsumableType multiplayerConsumableType)
		{
			var itemButton = GetItemButton(multiplayerConsumableType);
			if(itemButton != null)
			{
				return itemButton.sprite;
			}
			return null;
		}
		#endregion

		#region Button
		/// <summary>
		/// All three slot buttons have to hold an item before a scene loads. Otherwise the popup
		/// shows index 0 when stock could fill the slots and index 2 when it could not.
		/// </summary>
		public void QuickMatch()
		{
			SoundManager.Instance.PlayButtonGeneric();
			if (IsAllPickupSelected())
			{
				if (Application.internetReachability != NetworkReachability.NotReachable)
				{
					// Subscribes before LoadScene so SceneLoaded catches the loaded scene;
					// SceneLoaded then unsubscribes itself.
					SceneManager.sceneLoaded += SceneLoaded;
					m_isOffline = true;
					if (m_isOffline) {
						PrinoNex.UNet.UNetwork.current.isHost = true;
						PrinoNex.UNet.UNetwork.current.isHostLocal = true;

						SceneManager.LoadScene("Multiplayer Server Offline");
					} else
					{
						PrinoNex.UNet.UNetwork.current.isHost = false;
						PrinoNex.UNet.UNetwork.current.isHostLocal = false;

						SceneManager.LoadScene("Multiplayer Lobby");
					}
				}
				else
				{
					GUIManager.instance.ShowPopup(20, "index", 1);
					// Marks the current GUI so it does not treat the popup as a scene load.
					GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "is_load_scene", false);
				}
			}
			else
			{
				if (HasMinMultiplayerConsumable())
				{
					GUIManager.instance.ShowPopup(20, "index", 0);
				} else
				{
					GUIManager.instance.ShowPopup(20, "index", 2);
				}
			}
		}

		public void ButtonConfigOnClick()
		{
			if (inputActive)
			{
				GUIManager.instance.ReplaceUI(5);
			}
		}

		public void ButtonHomeOnClick()
		{
			OnCancel();
		}

		public void ButtonBuyBoxOnClick()
		{
			if (inputActive)
			{
				SoundManager.Instance.PlayButtonGeneric();
				// When the box popup closes, DisableBoxFeedback runs and resets the box hint
				// feedback.
				GUIManager.instance.ShowPopup(27, "OnCloseCallback", (System.Action)DisableBoxFeedback);
			}
		}

		void DisableBoxFeedback()
		{
			m_feedbackHome.PrepareAnimationsFeedback(FeedbackHomeMultiplayer.Feedback.PickUpBoxes);
		}

		public void ChangeUserNameButtonOnClick()
		{
			if (inputActive)
			{
				SoundManager.Instance.PlayButtonGeneric();
				GUIManager.instance.ShowPopup(25, "changeUserNameCallback", (System.Action)PlayerChangeUserName);
			}
		}
		#endregion

		/// <summary>
		/// Checks the slot buttons, not the inventory list that CheckStateQuickMatchButton reads.
		/// </summary>
		public bool IsAllPickupSelected()
		{
			for(var i = 0; i < m_pickupButtons.Length; i++)
			{
				if(m_pickupButtons[i].multiplayerConsumableType == MultiplayerConsumableType.None)
				{
					return false;
				}
			}

			return true;
		}

		void PlayerChangeUserName()
		{
			m_feedbackHome.EndFeedback(FeedbackHomeMultiplayer.Feedback.UserName);
			UserNameUpdate();
		}

		void UserNameUpdate()
		{
			m_userNameText.text = Configuration.nicknameUser;
		}

		/// <summary>
		/// Runs once after the next scene finishes loading, shows popup 24 and logs the search
		/// event. Popup 24's callback destroys GUI 7.
		/// </summary>
		void SceneLoaded(Scene scene, LoadSceneMode loadSceneMode)//Esta tela tem q aparecer so quando a cena for carregada
		{
			GUIManager.instance.ShowPopup(24, 0f, () =>
			{
				GUIManager.instance.DestroyGUI(7);
			}, null);

			AnalyticsEventSender.Instance.LogEvent("multiplayer_searchinggame");

			SceneManager.sceneLoaded -= SceneLoaded;
		}

		/// <summary>
		/// Sets the flag that QuickMatch reads to pick the offline server scene or the lobby scene.
		/// </summary>
		public void SetMultiplayerOffline(bool isActive)
		{
			m_isOffline = isActive;
		}
	}
}
