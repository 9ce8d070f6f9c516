/*
 * Loading screen shown while another scene loads. On enable it builds an off-screen camera rig
 * that shows the selected character running, with flat materials. On first focus it loads the
 * requested scene and swaps in the requested screen, before or after the load depending on a flag.
 * The static m_LoadingActive stays true from Awake until OnDestroy, so other screens can wait for
 * loading to end. Start reads the scene name, screen id, data and ordering flag that LoadGame uses
 * from the screen's extras.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UI;
using UnityEngine.SceneManagement;
using BR.Facebook;

using ToggleG = Singleton<FirebaseRemoteConfigManager>;

namespace BR.UI
{
	public class GUILoadingIngame : GUIBase
	{
		public static bool m_LoadingActive = false;

		[SerializeField] GameObject m_cameraRender;
		[SerializeField] Material m_flatMaterial;

		Coroutine m_loadGameCoroutine;

		/// <summary>
		/// -1 means no screen was requested, and the main menu is shown instead.
		/// </summary>
		int m_guiId = -1;
		string m_sceneName = "Home";
		GameObject m_cameraRenderInstance;

		BusRushCharacter character;

		private Dictionary<object, object> m_dataNewGui= new Dictionary<object, object>();

		/// <summary>
		/// When true, the new screen replaces this one before the scene load starts; otherwise it
		/// does so after the load finishes.
		/// </summary>
		bool replaceBeforeChangeScene;

		public bool LoadingActive
        {
			get
            {
				return m_LoadingActive;
            }
        }

		protected override void Awake()
		{
			base.Awake();
			m_LoadingActive = true;
		}

		void OnEnable()
		{
			Time.timeScale = 1f;
			// The rig sits 1250 units up and is kept across scene loads, so OnDisable has to
			// destroy it.
			m_cameraRenderInstance = Instantiate(m_cameraRender);
			m_cameraRenderInstance.transform.position = Vector3.up * 1250f;
			DontDestroyOnLoad(m_cameraRenderInstance);

			//ROTAÇÃO DA RENDER 3D
			Transform whatTransform = m_cameraRenderInstance.transform.Find("Pivot");
			whatTransform.localPosition = new Vector3(0, -0.16f, -0.93f);
			whatTransform.localEulerAngles = new Vector3(0f, 90f, 0f);

			Camera cameraInstance = m_cameraRenderInstance.GetComponentInChildren<Camera>();
			cameraInstance.transform.localRotation = Quaternion.identity;
			cameraInstance.orthographic = true;
			cameraInstance.orthographicSize = 0.9f;

			CharacterType character =  Singleton<SetManager>.Instance.GetNextTryCharacter();
            CharacterCustomizationSet set = Singleton<SetManager>.Instance.GetNextTrySet();

			PrefabManager prefabBank = FindObjectOfType<PrefabManager>();
			BusRushCharacter prefab = FindObjectOfType<PrefabManager>().GetCharacter(BR.Store.BusInventory.Instance.selectedCharacter);

			BusRushCharacter characterGO = Instantiate(prefab);
			characterGO.transform.parent = whatTransform;
			characterGO.transform.ResetTransformation();

			// The copy is made purely visual: its behaviour is disabled, customization removed,
			// body made kinematic and everything moved to the UI3D layer before the running clip
			// plays.
			characterGO.GetComponent<BusRushCharacter>().enabled = false;
			Destroy(characterGO.GetComponentInChildren<SetCustomization>());

			characterGO.customization.BuildCharacter();
			characterGO.motor.rigidbody.isKinematic = true;
			characterGO.gameObject.SetLayerRecursive("UI3D");
			characterGO.armature.animator.Play("LoadingRunning");

			CharacterShadow shadow = FindObjectOfType<CharacterShadow>();

			if (shadow != null)
			{
				// Destroys the first CharacterShadow found in the scene, if there is one.
				DestroyImmediate(shadow.gameObject);
			}

			ParticleSystem[] particlesSystems = characterGO.GetComponentsInChildren<ParticleSystem>();

			foreach (ParticleSystem what in particlesSystems)
			{
				Destroy(what.gameObject);
			}
			Renderer[] renderers = characterGO.GetComponentsInChildren<Renderer>();

			foreach (Renderer what in renderers)
			{
				// Renderer.materials returns an array, so each slot is replaced and the array is
				// assigned back for the flat material to take effect.
				Material[] materials = what.materials;

				for (int i = 0; i < materials.Length; i++)
				{
					materials[i] = m_flatMaterial;
				}

				what.materials = materials;
			}
		}

		protected override void Start()
		{
			base.Start();
			m_sceneName = GetStringExtra("sceneName", m_sceneName);
			m_guiId = GetIntExtra("gui", m_guiId);
			replaceBeforeChangeScene = GetBoolExtra("isReplaceBeforeChangeScene", replaceBeforeChangeScene);
			
			// Data handed to the new screen through ReplaceUI in LoadGame.
			m_dataNewGui = GetObjectExtra("dataNewGui", m_dataNewGui);
			
		}

		private void OnDisable()
		{
			if (m_cameraRenderInstance != null)
				Destroy(m_cameraRenderInstance);
		}

		IEnumerator LoadGame()
		{
			if (replaceBeforeChangeScene)
			{
				if (m_guiId != -1)
				{
					//ADD USE OF OBJ EXTRAS USED TO SEND PARAMETERS TO THE NEW UI
					GUIManager.instance.ReplaceUI(m_guiId, true, 0, null, null, m_dataNewGui);
				}
				else
				{
					GUIManager.instance.ReplaceUI(ConstGUI.mainMenu);
				}
			}

			AsyncOperation load = SceneManager.LoadSceneAsync(m_sceneName);
			while (!load.isDone)
			{
				yield return null;
			}

			if (!replaceBeforeChangeScene)
			{
				if (m_guiId != -1)
				{
					GUIManager.instance.ReplaceUI(m_guiId, true, 0, null, null, m_dataNewGui);
				}
				else
				{
					GUIManager.instance.ReplaceUI(ConstGUI.mainMenu);
				}
			}

			// After the swap, the transition plays out and this object is destroyed, which clears
			// m_LoadingActive in OnDestroy.
			guiTransition.BeginTransition(false, () =>
			{
				Destroy(gameObject);
			});
		}

		public override void Focus()
		{
			base.Focus();
			// Focus can run more than once; only the first call starts a load.
			if (m_loadGameCoroutine == null)
			{
				m_loadGameCoroutine = StartCoroutine(LoadGame());
			}
			else
			{
				Debug.LogError("ERROR: LoadGame called multiple times!");
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			m_LoadingActive = false;
		}
	}
}
