/*
 * Shows cross-promotion ads as bubbles that fly in to a docking point at the edge of a GUI
 * camera's view. On Start it reads remote config, scales itself to the camera's orthographic size
 * and builds camera bounds that it shares with UnscaledPhysicsController. It then waits for
 * CrossPromotionManager to report it is initialized before asking for the first ad. Each ad
 * arrives through onNextAdReady, which creates a bubble, fills it from the ad's URLs and moves it
 * with a docking coroutine; requests made while a bubble is docking are ignored. The active bubble
 * count drives the background fade and its raycaster, and clicks are reported to a remote event
 * URL only when a remote experiment number is set.
 */
using UnityEngine;
using UI = UnityEngine.UI;
using AlbeTix;
using AlbeTix.CrossPromotion;
using System.Collections;
using System.Collections.Generic;

namespace CrossPromotion
{
	public class CrossPromotionController : MonoBehaviour
	{
		private enum DockPosition
		{
			TopLeft = 0,
			TopCenter = 1,
			TopRight = 2,
			MiddleLeft = 3,
			MiddleRight = 4,
			BottomLeft = 5,
			BottomCenter = 6,
			BottomRight = 7
		}
		
		/// <summary>
		/// Placeholders in order: event URL, this app's identifier, destination package, icon file
		/// name, mode, language and experiment number, filled in SendBubbleClicked.
		/// </summary>
		private string OnClickMessageUrlFormat = "{0}?originpkg={1}&destpkg={2}&icon={3}&crossmode={4}&lang={5}&exp={6}";
		
		[SerializeField]
		private string CrossPromotionIconEventURL = "http://203.0.113.10/WebCheckIcon/CrossPromoIconEvent.aspx";
		/// <summary>
		/// Selects the outer bubble in onNextAdReady: 0 shows it at size 1, 1 shows it at size
		/// 1.51, 2 hides it, and any other value acts like 0. Start overwrites it from remote
		/// config, where the default is 0.
		/// </summary>
		public int crossPromoMode = 1;
				
		[SerializeField]
		public float bubbleInitialScale = 0f;
		
		[SerializeField]
		public float bubbleFinalScale;
		
		[SerializeField]
		private Camera _camera = null;
		
		[SerializeField]
		private DockPosition dockPosition;

		[SerializeField]
		private Vector3 dockOffset;
		
		[SerializeField]
		private UnityEngine.UI.GraphicRaycaster m_rayCaster;
		
		[SerializeField]
		private GameObject m_bubble;
		
		[SerializeField]
		private BackgroundController m_background;
		
		[SerializeField]
		private bool resetAdList = true;
		
		[SerializeField]
		private bool showPopup = true;
		
		[HideInInspector]
		private bool resetOnEnable = true;
		
		[SerializeField]
		private float backgroundAlpha = 0.6f;
		
		/// <summary>
		/// True while DockBubble runs; GetNextAd and onNextAdReady return early during that time,
		/// so only one bubble docks at a time.
		/// </summary>
		private bool _isDocking = false;
		
		/// <summary>
		/// Set in Start; the first bubble to finish docking gets a simulated click, which clears
		/// this flag.
		/// </summary>
		private bool _firstBubble = false;
		
		/// <summary>
		/// Created once in Start and passed on every request, so the manager always calls back into
		/// onNextAdReady.
		/// </summary>
		private CrossPromotionManager.GetNextAdDelegate getNextAdDelegate = null;

		/// <summary>
		/// Newest bubble; its docked flag is cleared when the next bubble arrives, so only the
		/// newest one stays docked.
		/// </summary>
		private BubbleController _lastBubble = null;

		public List<BubbleController> activeBubbles { get; set; }
		
		private Bounds cameraBounds;

		private int _activeBubbleCount = 0;

		/// <summary>
		/// The setter runs UpdateBackground, so every change, including each decrement in
		/// OnBackgroundTouch, refreshes the background and the manager's bubble-mode flag.
		/// </summary>
		public int activeBubbleCount
		{
			get
			{
				return _activeBubbleCount;
			}
			set
			{
				_activeBubbleCount = value;
				UpdateBackground();
			}
		}

		public int bubbleCount { get; set; }

		public Camera guiCamera
		{
			get
			{
				return _camera;
			}
		}
		
		// Use this for initialization
		void Start ()
		{
			
			CrossPromotionIconEventURL = BxRemoteConfig.instance.GetStringProperty( "cross_promo_icon_event_url", "http://203.0.113.10/WebCheckIcon/CrossPromoIconEvent.aspx" );
			crossPromoMode = BxRemoteConfig.instance.GetIntProperty("cross_promo_mode", 0);

			_isDocking = false;

			_firstBubble = true;

			this.bubbleCount = 0;
			// Goes through the property, so UpdateBackground runs here already and needs
			// m_background and m_rayCaster to be assigned.
			this.activeBubbleCount = 0;
			this.activeBubbles = new List<BubbleController>();

			// Dividing by the current lossy scale makes the world scale orthographicSize/5 when
			// local scale starts at one; for example, size 10 under a parent scaled 0.5 gives a
			// local scale of 4 and a world scale of 2.
			Vector3 newScale = Vector3.one*(_camera.orthographicSize/5);
			
			newScale.x /= this.gameObject.transform.lossyScale.x;
			newScale.y /= this.gameObject.transform.lossyScale.y;
			newScale.z /= this.gameObject.transform.lossyScale.z;

			this.gameObject.transform.localScale = newScale;

			// Resets the manager's read index, so ads are handed out again from the start of the
			// list.
			if(this.resetAdList)
				CrossPromotionManager.GetInstance().RestartAdSequence();
			
			// GetDockPosition reads these bounds, so they must exist before any bubble docks; the
			// same bounds go to the physics controller.
			this.CreateCameraBounds();
			getNextAdDelegate = new CrossPromotionManager.GetNextAdDelegate(this.onNextAdReady);
			// Requested from a coroutine because the manager may not have its ad list yet.
			StartCoroutine(GetFirstAd());

			// Resets the physics controller's collision list and lets its Update start stepping.
			UnscaledPhysicsController.instance.Init();

			this.GetComponentInChildren<AdBubbleUIController>().Init();
		}

		void OnEnable()
		{
			// Re-enabling also restarts the ad order, so a reopened promotion begins again from
			// the first ad.
			if(this.resetAdList)
				CrossPromotionManager.GetInstance().RestartAdSequence();
		}

		/// <summary>
		/// Fades start only on a change of state (checked with isActive), so repeated count changes
		/// do not restart a fade. The raycaster is switched together with the background, so it
		/// takes touches only while bubbles are shown. The manager's bubble-mode flag is set on
		/// every call.
		/// </summary>
		void UpdateBackground()
		{
			if(activeBubbleCount <= 0)
			{
				if(m_background.isActive)
				{
					m_background.FadeOut(1f);
					this.m_rayCaster.enabled = false;
				}

				CrossPromotionManager.GetInstance().isInBubbleMode = false;
			}
			else
			{
				if(!m_background.isActive)
				{
					m_background.FadeIn(1f, this.backgroundAlpha);
					this.m_rayCaster.enabled = true;
				}

				CrossPromotionManager.GetInstance().isInBubbleMode = true;
			}
		}
				
		public void OnBackgroundTouch()
		{
			// Each bubble fades out over one second and lowers the count; the decrement that
			// reaches zero fades the background out. The list is cleared after the loop because it
			// cannot change during foreach.
			foreach(BubbleController bc in this.activeBubbles)
			{
				bc.FadeDestroy(1f);
				activeBubbleCount--;
			}

			this.activeBubbles.Clear();			
		}
		
		public void OnBackgroundRelease()
		{
			// Waits until the end of the frame before disabling the background Image, so the touch
			// currently being handled is finished first.
			StartCoroutine(DisableBackgroundCollider());
		}

		IEnumerator DisableBackgroundCollider()
		{
			yield return new WaitForEndOfFrame();
			this.m_background.GetComponent<UnityEngine.UI.Image>().enabled = false;
		}

		private void CreateCameraBounds()
		{
			Vector3 cameraPosition = guiCamera.transform.position;
			
			cameraPosition.z = transform.position.z;
			
			// Width is orthographicSize*aspect*2 and height is orthographicSize*2. For example,
			// size 5 with aspect 16/9 gives about 17.8 by 10, centered on the camera at this
			// object's z.
			cameraBounds = new Bounds(cameraPosition, new Vector3(guiCamera.orthographicSize*guiCamera.aspect*2, guiCamera.orthographicSize*2f));

			UnscaledPhysicsController.instance.cameraBounds = cameraBounds;
		}
				
		IEnumerator GetFirstAd()
		{
			// Skips one frame, then polls each frame until IsInitialized is set by SetAds or
			// Initialize(list, proxy).
			yield return null;
			while(!CrossPromotionManager.GetInstance().IsInitialized)
				yield return null;
			
			// The manager calls the delegate at once if the ad at its index is downloaded;
			// otherwise it keeps the delegate until a later download finishes.
			CrossPromotionManager.GetInstance().GetNextAd(getNextAdDelegate);
		}

		public void GetNextAd()
		{
			if(this._isDocking)
				return;

			CrossPromotionManager.GetInstance().GetNextAd(getNextAdDelegate);
		}
						
		/// <summary>
		/// Waits in real time, then invokes the parameterless GetNextAd by name, which still
		/// returns early while a bubble is docking.
		/// </summary>
		public void GetNextAd(float time)
		{
			StartCoroutine(WaitRealSeconds(time, "GetNextAd"));
		}
		
		/// <summary>
		/// Counts unscaled time, so the delay also passes while Time.timeScale is zero. Passing an
		/// empty name skips the Invoke.
		/// </summary>
		IEnumerator WaitRealSeconds(float seconds, string invokeOnFinish = "")
		{
			float elapsedTime = 0f;
			while(elapsedTime < seconds)
			{
				elapsedTime += Time.unscaledDeltaTime;
				yield return null;
			}
			
			if(invokeOnFinish != string.Empty)
				Invoke(invokeOnFinish, 0f);
		}
		
		/// <summary>
		/// Maps dockPosition to a corner or edge midpoint of cameraBounds at this object's z;
		/// unlisted values fall back to the top right.
		/// </summary>
		Vector3 GetDockPosition()
		{
			Vector3 position;
			switch (this.dockPosition)
			{
			case DockPosition.TopLeft:
				position = new Vector3(cameraBounds.min.x, cameraBounds.max.y, transform.position.z);
				break;
			case DockPosition.TopCenter:
				position = new Vector3(cameraBounds.center.x, cameraBounds.max.y, transform.position.z);
				break;
			case DockPosition.TopRight:
				position = new Vector3(cameraBounds.max.x, cameraBounds.max.y, transform.position.z);
				break;
			case DockPosition.MiddleLeft:
				position = new Vector3(cameraBounds.min.x, cameraBounds.center.y, transform.position.z);
				break;
			case DockPosition.MiddleRight:
				position = new Vector3(cameraBounds.max.x, cameraBounds.center.y, transform.position.z);
				break;
			case DockPosition.BottomLeft:
				position = new Vector3(cameraBounds.min.x, cameraBounds.min.y, transform.position.z);
				break;
			case DockPosition.BottomCenter:
				position = new Vector3(cameraBounds.center.x, cameraBounds.min.y, transform.position.z);
				break;
			case DockPosition.BottomRight:
				position = new Vector3(cameraBounds.max.x, cameraBounds.min.y, transform.position.z);
				break;
			default:
				position = new Vector3(cameraBounds.max.x, cameraBounds.max.y, transform.position.z);
				break;
			}
			
			return position;
		}

		/// <summary>
		/// Spawn point is pushed outward from the docked position along the dock direction by 3.5
		/// times the absolute offset. For example, TopRight with offset (-1,-1,0) docks at
		/// corner+(-1,-1) and spawns at corner+(2.5,2.5), outside the bounds.
		/// </summary>
		Vector3 GetDockPositionInstantiate()
		{
			Vector3 position;
			switch (this.dockPosition)
			{
			case DockPosition.TopLeft:
				position = Vector3.up + Vector3.left;
				break;
			case DockPosition.TopCenter:
				position = Vector3.up;
				break;
			case DockPosition.TopRight:
				position = Vector3.up + Vector3.right;
				break;
			case DockPosition.MiddleLeft:
				position = Vector3.left;
				break;
			case DockPosition.MiddleRight:
				position = Vector3.right;
				break;
			case DockPosition.BottomLeft:
				position = Vector3.down + Vector3.left;
				break;
			case DockPosition.BottomCenter:
				position = Vector3.down;
				break;
			case DockPosition.BottomRight:
				position = Vector3.down + Vector3.right;
				break;
			default:
				position = Vector3.up + Vector3.right;
				break;
			}
			
			return GetDockPositionFinal() + new Vector3(position.x * Mathf.Abs(this.dockOffset.x), position.y * Mathf.Abs(this.dockOffset.y), position.z * Mathf.Abs(this.dockOffset.z))*3.5f;
		}

		Vector3 GetDockPositionFinal()
		{
			return this.GetDockPosition() + this.dockOffset;
		}
		
		public void SendBubbleClicked(BubbleController bubble)
		{
			// A report is sent only when the remote experiment number is nonzero; the coroutine
			// just logs the response.
			var expNumber = BxRemoteConfig.instance.GetIntProperty("cross_promo_exp", 0);

			if(expNumber != 0)
			{
				string message = string.Format(this.OnClickMessageUrlFormat,
				                               CrossPromotionIconEventURL,
				                               Application.identifier,
				                               bubble.destinationPackage,
				                               bubble.imageFileName,
				                               crossPromoMode.ToString(),
				                               BxLanguageNative.instance.GetApplicationLanguage(),
				                               expNumber.ToString());

				this.StartCoroutine(SendBubbleClickedRoutine(message));
			}
		}
		
		IEnumerator SendBubbleClickedRoutine(string request)
		{
			Debug.Log("CrossPromotionIconEvent Request");

			using (WWW www = new WWW(request))
			{
				yield return www;
				Debug.Log ("CrossPromotionIconEvent Response: " + www.text);
			}
		}

		void onNextAdReady(CrossPromotionAd theAd)
		{
			// !this uses Unity's destroyed-object check, because the manager can call back after
			// this controller is gone.
			if(this._isDocking || !this)
				return;

			if(_lastBubble && _lastBubble.docked)
				_lastBubble.docked = false;

			// Instantiated at the spawn point in world space and parented with its world position
			// kept; it then starts at bubbleInitialScale, which defaults to 0.
			RectTransform bubble = (Instantiate(m_bubble, GetDockPositionInstantiate(), Quaternion.identity) as GameObject).transform as RectTransform;
			bubble.gameObject.SetActive(true);
			bubble.SetParent(this.transform, true);
			bubble.localScale = Vector3.one * this.bubbleInitialScale;
			
			BubbleController controller = bubble.GetComponent<BubbleController>();

			// The image file name is the last segment after '/'; for example, ".../icons/game.png"
			// gives "game.png".
			string[] splittedBuffer = theAd.imageUrl.Split('/');

			string replacement = string.Empty;
			if(splittedBuffer.Length > 0)
			{
				replacement = splittedBuffer[splittedBuffer.Length-1];
			}
			else
			{
				replacement = theAd.imageUrl;
			}

			controller.imageFileName = replacement;

			// The destination is the text after the last "id=" in the ad URL's last segment; for
			// example, "details?id=abc" gives "abc". If that throws, the image URL is used
			// instead.
			splittedBuffer = theAd.url.Split('/');

			string destination = string.Empty;

			try
			{
				destination = splittedBuffer[splittedBuffer.Length - 1].Substring(splittedBuffer[splittedBuffer.Length-1].LastIndexOf("id=") + 3);
			}
			catch
			{
				destination = theAd.imageUrl;
			}

			controller.destinationPackage = destination;

			controller.adSprite = theAd.sprite;
			controller.url = theAd.url;
			controller.docked = true;
			controller.finalScale = this.bubbleFinalScale;
			
			switch(this.crossPromoMode)
			{
				case 0:
					controller.SetOutsideBubbleActive(true);
					controller.SetOutsideBubbleSize(1f);
					break;

				case 1:
					controller.SetOutsideBubbleActive(true);
					controller.SetOutsideBubbleSize(1.51f);
					break;

				case 2:
					controller.SetOutsideBubbleActive(false);
					break;

				default:
					controller.SetOutsideBubbleActive(true);
					controller.SetOutsideBubbleSize(1f);
					break;
			}

			bubble.GetComponent<Animator>().SetInteger("state", 0);

			// Docks to the dock point plus dockOffset over one second.
			StartCoroutine(DockBubble(bubble, GetDockPositionFinal(), 1f));
			_lastBubble = controller;
		}
		
		/// <summary>
		/// Interpolates the local position with unscaled time, and converts the target into this
		/// transform's space to account for parenting. With time 1, the bubble is a quarter of the
		/// way after 0.25 s. The loop ends early if the bubble is destroyed.
		/// </summary>
		IEnumerator DockBubble(Transform bubble, Vector3 finalPosition, float time)
		{
			float elapsedTime = 0f;
			float percent = 0f;
			
			// The coroutine runs up to its first yield inside StartCoroutine, so the flag is
			// already set when onNextAdReady returns.
			this._isDocking = true;			

			Vector3 startPosition = bubble.localPosition;
			Vector3 endPosition = transform.InverseTransformPoint(finalPosition);
			
			while(percent < 1f && bubble != null)
			{
				elapsedTime += Time.unscaledDeltaTime;
				
				percent = Mathf.Clamp01(elapsedTime/time);
				
				bubble.localPosition = Vector3.Lerp(startPosition, endPosition, percent);
				yield return null;
			}

			if(this._firstBubble && bubble != null)
			{
				this._firstBubble = false;
				bubble.GetComponent<AdBubbleEventHandler>().OnClick();
			}

			this._isDocking = false;
		}
	}
}
