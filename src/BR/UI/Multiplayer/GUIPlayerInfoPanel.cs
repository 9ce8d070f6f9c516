/*
 * Shows one lobby slot, either as a waiting placeholder or as a player's nickname, flag, equipped
 * pickup icons and a live 3D render of their character. For the render, a camera prefab is
 * instantiated far from the scene and its camera draws into a new 512x512 render texture shown on
 * a RawImage. The character model is spawned under the prefab's Pivot child. Initialize fills the
 * slot from network player info, InitializeLocal fills it from the local inventory and settings,
 * and Disconnected clears it; isInitialized tells the lobby which slots are free.
 */
using Bus.DAO;
using UnityEngine;
using UnityEngine.UI;

namespace BR.UI.Multiplayer
{
    public class GUIPlayerInfoPanel : MonoBehaviour
    {
        //Lo utilizamos para all cargar el personaje localmente todos tenemos la misma imagen y el mismo objeto
        [SerializeField]
        ItemsIDforUI m_pickupsIconsUI;
        [SerializeField]
        FlagDataBase m_flagDataBase;
        //Lo utilizamos para mostrar el personaje en la cámara 3D
        [SerializeField]
        protected RawImage m_playerImage;
        //Lo utilizamos cuando el player remoto se conecto a nuestra sala para activar el panel del player con sus datos (No cuando estamos cargando).
        [SerializeField, Tooltip("Panel cuando el player se conecto en la sala.")]
        GameObject m_panelPlayer;
        [SerializeField]
        GameObject m_waitingPanel;
        //Iconos con los pickups del player.
        [SerializeField]
        Image[] m_imagesIconsPickups;
        [SerializeField]
        Text m_nicknameText;
        [SerializeField]
        GameObject m_goCameraBase;
        [SerializeField]
        Image m_flagIcon;

        /// <summary>
        /// Camera rig for this slot's render. It is destroyed when the character is rebuilt, on
        /// disconnect and on destroy, and it is kept across scene loads.
        /// </summary>
        GameObject m_cameraInstantiate = null;
        // Pivote para armar el personaje.
        Transform m_pivotCharacter;

        public string playerId
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        protected string m_id;

        bool m_initialized;

        public bool isInitialized
        {
            get
            {
                return m_initialized;
            }
        }

        /// <summary>
        /// A slot that is not yet filled shows the waiting panel whenever it is enabled.
        /// </summary>
        void OnEnable()
        {
            if (!m_initialized)
            {
                m_panelPlayer.SetActive(false);
                m_waitingPanel.SetActive(true);
            }
        }

        void OnDestroy()
        {
            if (m_cameraInstantiate != null)
            {
                Destroy(m_cameraInstantiate);
            }
        }

        /// <summary>
        /// Stores the id that the lobby matches on disconnect, builds the character with its
        /// customization string, and sets one pickup icon per image slot. equippedPickups needs at
        /// least as many entries as there are icon images.
        /// </summary>
        public virtual void Initialize(BR.Multiplayer.NetworkPlayerInfo playerInfo)
        {
            m_id = playerInfo.id;
            m_nicknameText.text = playerInfo.playerName;

            InstantiateCharacter(playerInfo.characterType, playerInfo.playerCustomizationSettings);

            m_waitingPanel.SetActive(false);
            m_panelPlayer.SetActive(true);
            MultiplayerConsumableType[] m_multiplayerConsumablesTypes = playerInfo.equippedPickups;

            for (int i = 0; i < m_imagesIconsPickups.Length; i++)
            {
                m_imagesIconsPickups[i].sprite = m_pickupsIconsUI.GetObject<Sprite>(m_multiplayerConsumablesTypes[i].ToString());
            }

            m_flagIcon.sprite = m_flagDataBase.GetFlagSprite(playerInfo.country);
            m_initialized = true;
        }

        /// <summary>
        /// Fills the slot from local data instead of a network record, so m_id is left unchanged.
        /// The flag comes from the ads instance's GetCountry, called with "default".
        /// </summary>
        public void InitializeLocal()
        {
            m_nicknameText.text = Configuration.nicknameUser;
            m_waitingPanel.SetActive(false);
            m_panelPlayer.SetActive(true);

            InstantiateCharacter(BR.Store.BusInventory.Instance.selectedCharacter);

            MultiplayerConsumableType[] m_multiplayerConsumablesTypes = BR.Store.BusInventory.Instance.equippedMultiplayerConsumables;

            for (int i = 0; i < m_imagesIconsPickups.Length; i++)
            {
                m_imagesIconsPickups[i].sprite = m_pickupsIconsUI.GetObject<Sprite>(m_multiplayerConsumablesTypes[i].ToString());
            }

            m_flagIcon.sprite = m_flagDataBase.GetFlagSprite(AlbeTix.BxAds.instance.GetCountry("default"));

            m_initialized = true;
        }

        /// <summary>
        /// Clears the id and nickname, returns to the waiting panel and destroys the rig;
        /// isInitialized turning false frees the slot for the next arrival.
        /// </summary>
        public void Disconnected()
        {
            m_id = string.Empty;
            m_nicknameText.text = string.Empty;
            m_waitingPanel.SetActive(true);
            m_panelPlayer.SetActive(false);

            if (m_cameraInstantiate != null)
            {
                Destroy(m_cameraInstantiate);
            }

            m_initialized = false;
        }

        /// <summary>
        /// Replaces any previous rig, and each call makes a new render texture. The rig is placed
        /// at x = transform.position.y * 10 and y = 1000, so panels at different heights get
        /// separate rigs; for example, a panel at y 3 puts its rig at (30, 1000, 0).
        /// </summary>
        public void InstantiateCharacter(CharacterType m_characterType, string customization = "")
        {
            if (m_cameraInstantiate != null)
            {
                Destroy(m_cameraInstantiate);
            }
            // Creamos el render texture
            RenderTexture renderTexture = new RenderTexture(512, 512, 16, RenderTextureFormat.ARGB32);
            // Lo asignamos a la imagen para usarlo
            m_playerImage.texture = renderTexture;
            m_cameraInstantiate = Instantiate(m_goCameraBase, new Vector3(transform.position.y * 10, 1000, 0), Quaternion.identity);
            m_cameraInstantiate.GetComponentInChildren<Camera>().targetTexture = renderTexture;
            m_pivotCharacter = m_cameraInstantiate.transform.Find("Pivot");
            InstantiatePlayer(m_characterType, customization);
        }

        /// <summary>
        /// Removes any CharacterShadow in the scene and instantiates the character under the pivot
        /// at unit scale and zero local rotation. Its motor is disabled and its rigidbody made
        /// kinematic so it stays put, and it moves to the UI3D layer for the rig camera.
        /// Customization applies only when a string is given, and the idle animation starts after
        /// 0.5 s.
        /// </summary>
        void InstantiatePlayer(CharacterType type, string customization)
        {
            CharacterShadow characterShadow = FindObjectOfType<CharacterShadow>();
            if (characterShadow != null)
            {
                Destroy(characterShadow.gameObject);
            }

            GameObject nextCharacter = Instantiate(FindObjectOfType<PrefabManager>().GetCharacter(type).gameObject);
            nextCharacter.transform.SetParent(m_pivotCharacter);
            nextCharacter.transform.position = m_pivotCharacter.position;
            nextCharacter.transform.localScale = Vector3.one;
            nextCharacter.transform.localRotation = Quaternion.identity;
            nextCharacter.GetComponent<BusRushCharacter>().motor.gameObject.SetActive(false);
            nextCharacter.GetComponent<Rigidbody>().isKinematic = true;
            nextCharacter.SetLayerRecursive("UI3D");
            if (!string.IsNullOrEmpty(customization))
            {
                nextCharacter.GetComponent<BusRushCharacter>().customization.ChangeByCustomizationString(customization);
            }
            nextCharacter.GetComponent<BusRushCharacter>().WaitAndCall(() =>
                {
                    nextCharacter.GetComponent<BusRushCharacter>().armature.PlayMultiplayerIdle();
                }, 0.5f);
            // The rig, with the character parented under it, survives scene loads; only this
            // panel's destroy paths remove it.
            DontDestroyOnLoad(m_cameraInstantiate);
        }

        public void SetNickname(string nickname)
        {
            m_nicknameText.text = nickname;
        }
    }
}
