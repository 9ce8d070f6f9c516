/*
 * Builds an off-screen 3D scene for sharing an endless run: a camera rig matching the environment
 * at the player's current distance, with the run's character posed at its pivot, rendered into a
 * RawImage. The player can toggle the selected board on the character and take a snapshot, which
 * opens popup 41 with the texture. Start must call InitEnvironment before instantiating the rig,
 * because it replaces m_objCamera with that environment's prefab. It must also find the pivot
 * before InitCharacter parents to it.
 */
using UnityEngine;
using AlbeTix;
using System.Collections.Generic;
using UI;
using BR.Attachment;
using UnityEngine.UI;
using BR;
using BR.Store;

public class GUIShareEndless : GUIBase
{
    [SerializeField] private GameObject m_objCamera;
    [SerializeField] private GameObject m_buttons;
    [SerializeField] private PrefabsListShare m_envPrefabs;
    [SerializeField] private Animator m_boardAnimation;
    [SerializeField] private RawImage m_imgRender;
        
    private CharacterAttachment m_boardInstance;
    private GameObject m_renderObj;
    private CameraShare m_cameraComponent;


    /// <summary>
    /// Prefab resolved once, on the first InitCharacter, and reused on every rebuild.
    /// </summary>
    private BusRushCharacter m_busCharacter;
    private BusRushCharacter m_busCharInstance;
    private Transform m_pivot;
    private BusRushCharacter m_charIngame;
    private EnviromentType m_targetEnv;
    /// <summary>
    /// True when a try-set is active, so each rebuilt instance gets that set's customization
    /// string.
    /// </summary>
    private bool m_isSetSelected = false;

    void Start()
    {
        BxAds.instance.OnEnterIngame();
        InitEnvironment();
        if (m_renderObj == null)
            m_renderObj = Instantiate(m_objCamera, new Vector3(0, 1100, 0), Quaternion.identity);

        m_cameraComponent = m_renderObj.GetComponentInChildren<CameraShare>();
        if (m_pivot == null) m_pivot = m_renderObj.transform.Find("Pivot");
        InitCharacter();
        m_cameraComponent.CameraRenderTexture(InitRender);
    }

    private void InitRender(RenderTexture render)
    {
        m_imgRender.texture = render;
    }

    private void InitCharacter()
    {
        // Each call replaces the rendered character with a fresh copy of the cached prefab.
        if (m_busCharInstance != null)//Personaje que se renderiza
        {
            DestroyImmediate(m_busCharInstance.gameObject);
        }
        if (m_busCharacter == null)
        {
            // A trySet of 0 means no trial set, so the player's own character type is used;
            // otherwise the trial character is used.
            if ((int)GameRules.current.trySet == 0)
            {//voy a mirar los sets de usuario
                m_busCharacter = GameRules.current.prefabList.GetCharacter(GameRules.current.character.characterType);
                m_isSetSelected = false;
            }
            else
            {//voy a mirar el set seleccionado por parametro
                m_busCharacter = GameRules.current.prefabList.GetCharacter(GameRules.current.tryCharacter);
                m_isSetSelected = true;
            }
        }

        m_busCharInstance = Instantiate(m_busCharacter);

        if (m_isSetSelected)
        {
            string customStr = SetManager.Instance.GetCharacterCustomizationString(GameRules.current.trySet);
            m_busCharInstance.customization.ChangeByCustomizationString(customStr);
        }

        m_busCharInstance.transform.SetParent(m_pivot);
        m_busCharInstance.transform.position = m_pivot.transform.position;
        m_busCharInstance.transform.localPosition = Vector3.zero;
        m_busCharInstance.transform.localRotation = Quaternion.identity;

        // The motor object is switched off and the body is made kinematic so that physics cannot
        // move the copy off the pivot. The copy is then moved to the UI3D layer.
        m_busCharInstance.GetComponent<BusRushCharacter>().motor.gameObject.SetActive(false);
        m_busCharInstance.GetComponent<Rigidbody>().isKinematic = true;
        m_busCharInstance.gameObject.SetLayerRecursive("UI3D");
    }

    private void InitEnvironment()
    {
        StreetController street = PathController.Instance.GetStreetAt(GameRules.current.character.currentDistance);
        m_targetEnv = street.enviromentType;
        m_objCamera = m_envPrefabs.GetUI(m_targetEnv);
    }
    
    public void ShowBoardONOFF()
    {
        SoundManager.Instance.PlayButtonGeneric();

        // Toggles the board. Removing it also rebuilds the character. Adding one rebuilds the
        // character first so the board attaches to the fresh instance's armature. The animator's
        // Active flag tracks which state is shown.
        if (m_boardInstance != null)
        {
            Destroy(m_boardInstance.gameObject);
            m_boardAnimation.SetBool("Active", false);
            InitCharacter();
        }
        else
        {
            InitCharacter();

            m_boardInstance = Instantiate(GameRules.current.prefabList.GetBoard(BusInventory.Instance.selectedBoard).characterAttachment);
            m_boardInstance.gameObject.SetLayerRecursive("UI3D");
            m_boardInstance.Attach(m_busCharInstance.armature);
            m_boardAnimation.SetBool("Active", true);
        }
    }

    public void ShareScreenShot()
    {
        SoundManager.Instance.PlayButtonGeneric();
        // Only arms the capture; OnGetPixelsComplete runs after the camera's next render.
        m_cameraComponent.GetpixelsScreen(OnGetPixelsComplete);
    }

    private void OnGetPixelsComplete(Texture2D Tex)
    {
        // The popup's callback hides the buttons and drops focus; Focus shows them again when this
        // GUI regains focus.
        GUIManager.instance.ShowPopup(41, 1, () =>
        {
            m_buttons.SetActive(false);
            LostFocus();
        }, new Dictionary<object, object> { { "texture", Tex } });
    }

    public override void Focus()
    {
        base.Focus();
        m_buttons.SetActive(true);
    }

    public void GoBack()
    {
        SoundManager.Instance.PlayButtonGeneric();

        // The render rig is destroyed only after BackUI, while the screen is faded out.
        GUIGradient.ShowGradient(0.25f, 0f, 0.25f, false, true, null, () =>
        {
            GUIManager.instance.BackUI(null, false);
            Destroy(m_renderObj.gameObject);
            GUIGradient.ContinueGradient();
        });

    }

    public override void OnCancel()
    {
        base.OnCancel();
        GoBack();
    }

    /// <summary>
    /// Removes the board and character copies and balances the OnEnterIngame call made in Start.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if(m_boardInstance != null)
            Destroy(m_boardInstance.gameObject);
        if (m_busCharInstance != null)
            Destroy(m_busCharInstance.gameObject);
        BxAds.instance.OnExitIngame();
    }
}
