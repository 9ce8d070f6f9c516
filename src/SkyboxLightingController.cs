/*
 * Switches skybox and fog settings by how high the character is. The character's height is
 * bucketed into floors of 8 units. The first matching LightingConfiguration, searched from the end
 * of the active SkyboxCustomSet, is faded in by a coroutine. That coroutine lerps fog colour and
 * skybox material properties over the configuration's transition duration. Awake works on a copy
 * of the skybox material so the fades leave the project's material asset alone, and applies the
 * default set.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// One lighting state: m_floor is the floor index that selects it, and m_floorThreshold is added to
/// the height when floors are computed while it is active. The underscore fields are the skybox
/// material values it fades to.
/// </summary>
[System.Serializable]
public class LightingConfiguration
{
    [SerializeField]
    public int m_floor;
    [SerializeField]
    public float m_floorThreshold;
    [SerializeField]
    public float m_transitionDuration;
    [SerializeField]
    public Color m_fogColor;

    public float _HorizonThickness;
    public float _Blur;
    public float _HorizonPosition;
    public Color _SkyTint;
    public Color _HorizonColor;
    public Color _GroundColor;
    public Texture2D _FrontTex;
    public Texture2D _BackTex;
    public Texture2D _LeftTex;
    public Texture2D _RightTex;
    public float _TexAlpha;
}

public class SkyboxLightingController : MonoBehaviour
{
    /// <summary>
    /// Selectable groups of lighting configurations; SetSkyboxSettingIndex picks one as the active
    /// set.
    /// </summary>
    [SerializeField] SkyboxCustomSet[] m_SkyboxCustomSet;

    [SerializeField]
    private int m_DefaultSkyboxIndex;

    private SkyboxCustomSet m_CurrentSkyboxCustomSet;
    private LightingConfiguration m_LightingConfiguration;
    private int m_CurrentSkyboxCustom = 0;

    /// <summary>
    /// Added to the character's height before bucketing into floors; replaced by each applied
    /// configuration's m_floorThreshold.
    /// </summary>
    private float m_currentFloorThreshold = 1;
    /// <summary>
    /// Position of the active configuration within its set, reused when the set changes.
    /// </summary>
    public int currLightingConfig = 0;
    /// <summary>
    /// Compared with each computed floor index so the search runs only when the floor changes.
    /// </summary>
    private float m_lastFloor = 999;

    private Coroutine m_changeLightingSettingsCoroutine;

    private BusRushCharacter m_character;
    private Material m_skyboxMaterial;

    /// <summary>
    /// Shader property IDs filled in Awake so per-frame material calls avoid string lookups.
    /// </summary>
    private int _HorizonThicknessHash;
    private int _BlurHash;
    private int _HorizonPositionHash;
    private int _SkyTintHash;
    private int _HorizonColorHash;
    private int _GroundColorHash;
    private int _TexAlphaHash;
    private int _FrontTexHash;
    private int _BackTexHash;
    private int _LeftTexHash;
    private int _RightTexHash;

    [System.Serializable]
    public class SkyboxCustomSet
    {
        [SerializeField]
        public LightingConfiguration[] lightingConfigurations;
    }

    private void Awake()
    {
        _HorizonThicknessHash = Shader.PropertyToID("_HorizonThickness");
        _BlurHash = Shader.PropertyToID("_Blur");
        _HorizonPositionHash = Shader.PropertyToID("_HorizonPosition");
        _SkyTintHash = Shader.PropertyToID("_SkyTint");
        _HorizonColorHash = Shader.PropertyToID("_HorizonColor");
        _GroundColorHash = Shader.PropertyToID("_GroundColor");
        _FrontTexHash = Shader.PropertyToID("_FrontTex");
        _BackTexHash = Shader.PropertyToID("_BackTex");
        _LeftTexHash = Shader.PropertyToID("_LeftTex");
        _RightTexHash = Shader.PropertyToID("_RightTex");
        _TexAlphaHash = Shader.PropertyToID("_TexAlpha");
        
        Messenger.AddListener<BusRushCharacter>(BusEvent.GameStateEvents.CharacterInstanceChanged, OnCharacterInstanceChanged);

        // Fix for in game unity editor since character can be destroyed and recreated after the gamerules already init.
        if(GameRules.current != null)
        {
            m_character = GameRules.current.character;
        }

        RenderSettings.skybox = Instantiate(RenderSettings.skybox); // Create new instance to not override project saved lighting
        // Needs m_SkyboxCustomSet to hold index m_DefaultSkyboxIndex; applies configuration
        // currLightingConfig of that set.
        SetSkyboxSettingIndex(m_DefaultSkyboxIndex);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener<BusRushCharacter>(BusEvent.GameStateEvents.CharacterInstanceChanged, OnCharacterInstanceChanged);
    }

    private void OnCharacterInstanceChanged(BusRushCharacter newChar)
    {
        m_character = newChar;
    }

    private void FixedUpdate()
    {
        if(m_character != null)
        {
            UpdateCameraLightingSettings();
        }
    }

    void UpdateCameraLightingSettings()
    {
        // Floors are 8 units tall: with threshold 1, a height of 15 gives floor(16 / 8) = 2 and a
        // height of 6.5 gives floor(7.5 / 8) = 0.
        int index = Mathf.FloorToInt((m_character.transform.position.y + m_currentFloorThreshold) / 8);

        if (m_lastFloor != index)
        {
            m_lastFloor = index;
            // Searches from the end, so the last configuration sharing a floor wins. With no match
            // the lighting stays the same, but m_lastFloor still updates, so the search waits for
            // the next floor change.
            for (int i = m_CurrentSkyboxCustomSet.lightingConfigurations.Length - 1; i >= 0; i--)
            {
                if (m_CurrentSkyboxCustomSet.lightingConfigurations[i].m_floor == index)
                {
                    SetSkyboxLighting(i);
                    // Set correct level light settings
                    break;
                }
            }
        }
    }

    private void SetSkyboxLighting(int lightConfig)
    {
        LightingConfiguration lightSettigs = m_CurrentSkyboxCustomSet.lightingConfigurations[lightConfig];
        // Reference comparison: reapplying the active configuration does nothing, so a running
        // fade continues untouched.
        if (m_LightingConfiguration != lightSettigs)
        {
            if(m_changeLightingSettingsCoroutine != null)
            {
                // Stops a running fade before starting a new one so two coroutines never write the
                // material at once.
                StopCoroutine(m_changeLightingSettingsCoroutine);
            }
            // The new threshold shifts the floor boundaries for the next index computation.
            m_currentFloorThreshold = lightSettigs.m_floorThreshold;
            m_LightingConfiguration = lightSettigs;
            m_changeLightingSettingsCoroutine = StartCoroutine(SkyboxChangeTransition(m_LightingConfiguration));
            currLightingConfig = lightConfig;
        }
    }

    // Smooth lighting settings transition (lerping values)
    IEnumerator SkyboxChangeTransition(LightingConfiguration lightingConfiguration)
    {
        // Start values are read from the material as it is now, so an interrupted fade resumes
        // from wherever it left off.
        Material skyboxMaterial = RenderSettings.skybox;

        Color currentFogColor = RenderSettings.fogColor;
        float currentHorizonThickness = skyboxMaterial.GetFloat(_HorizonThicknessHash);
        float currentBlur = skyboxMaterial.GetFloat(_BlurHash);
        float currentHorizonPosition = skyboxMaterial.GetFloat(_HorizonPositionHash);
        Color currentSkyTint = skyboxMaterial.GetColor(_SkyTintHash);
        Color currentHorizonColor = skyboxMaterial.GetColor(_HorizonColorHash);
        Color currentGroundColor = skyboxMaterial.GetColor(_GroundColorHash);
        float currentTexAlpha = skyboxMaterial.GetFloat(_TexAlphaHash);

        float progress = 0f;
        float elapsed = 0f;
        bool changedTextures = false;
        // Smooth transition to new values
        while (progress < 1f)
        {
            // Progress is 0 on the first pass and reaches 1 only after the duration; Lerp clamps,
            // so the last pass lands exactly on the target values before the loop exits.
            progress = elapsed / lightingConfiguration.m_transitionDuration;
            RenderSettings.fogColor = Color.Lerp(currentFogColor, lightingConfiguration.m_fogColor, progress);
            skyboxMaterial.SetFloat(_HorizonThicknessHash, Mathf.Lerp(currentHorizonThickness, lightingConfiguration._HorizonThickness, progress));
            skyboxMaterial.SetFloat(_BlurHash, Mathf.Lerp(currentBlur, lightingConfiguration._Blur, progress));
            skyboxMaterial.SetFloat(_HorizonPositionHash, Mathf.Lerp(currentHorizonPosition, lightingConfiguration._HorizonPosition, progress));
            skyboxMaterial.SetColor(_SkyTintHash, Color.Lerp(currentSkyTint, lightingConfiguration._SkyTint, progress));
            skyboxMaterial.SetColor(_HorizonColorHash, Color.Lerp(currentHorizonColor, lightingConfiguration._HorizonColor, progress));
            skyboxMaterial.SetColor(_GroundColorHash, Color.Lerp(currentGroundColor, lightingConfiguration._GroundColor, progress));

            // Switch Textures when transparent. Fade in
            if (progress < .5f)
            {
                // Texture alpha fades to 0 over the first half, the four textures are swapped once
                // at the midpoint, and then alpha rises to the target. E.g. with a 2 s duration,
                // alpha is halfway down at 0.5 s and halfway up at 1.5 s.
                skyboxMaterial.SetFloat(_TexAlphaHash, Mathf.Lerp(currentTexAlpha, 0, progress * 2));
            }
            else
            {
                if (!changedTextures)
                {
                    skyboxMaterial.SetTexture(_FrontTexHash, lightingConfiguration._FrontTex);
                    skyboxMaterial.SetTexture(_BackTexHash, lightingConfiguration._BackTex);
                    skyboxMaterial.SetTexture(_LeftTexHash, lightingConfiguration._LeftTex);
                    skyboxMaterial.SetTexture(_RightTexHash, lightingConfiguration._RightTex);
                    changedTextures = true;
                }
                skyboxMaterial.SetFloat(_TexAlphaHash, Mathf.Lerp(0, lightingConfiguration._TexAlpha, (progress - .5f) * 2));
            }

            yield return null;
            // Time advances after the yield, so each pass uses the previous frame's deltaTime.
            elapsed += Time.deltaTime;
        }
    }

    /// <summary>
    /// Changing sets keeps currLightingConfig, so the same position in the new set is applied; the
    /// fade runs only if that configuration object differs from the active one.
    /// </summary>
    public void SetSkyboxSettingIndex(int settingIndex)
    {
        m_CurrentSkyboxCustom = settingIndex;
        m_CurrentSkyboxCustomSet = m_SkyboxCustomSet[m_CurrentSkyboxCustom];
        SetSkyboxLighting(currLightingConfig);
    }
}
