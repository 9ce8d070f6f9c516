/*
 * Shows a podium view in a RawImage and lets the player snapshot it, which opens popup 41 with the
 * texture. Unlike the endless screen, it spawns nothing. It finds the existing PodiumView(Clone)
 * object, enables that object's camera while this GUI lives, and disables it again on destroy.
 */
using UnityEngine;
using AlbeTix;
using System.Collections.Generic;
using UI;
using BR.Attachment;
using UnityEngine.UI;
using BR;

public class GUIShareMultiplayer : GUIBase
{
    [SerializeField] private GameObject m_objCamera;
    [SerializeField] private GameObject m_buttons;
    [SerializeField] private RawImage m_imgRender;
    [SerializeField] private RenderTexture m_gameOverRender;
        
    private CharacterAttachment m_boardInstance;
    private GameObject m_renderObj;
    private CameraShare m_camerashare;
    private Camera m_camera;

    void Start()
    {
        BxAds.instance.OnEnterIngame();
        // Looked up by name, so the podium must already exist under exactly this clone name.
        m_renderObj = GameObject.Find("PodiumView(Clone)");

        m_camerashare = m_renderObj.GetComponentInChildren<CameraShare>();
        m_camera = m_camerashare.CameraRender;
        m_camera.enabled = true;
        m_camerashare.CameraRenderTexture(InitRender);
    }

    private void InitRender(RenderTexture render)
    {
        m_imgRender.texture = render;
    }

    public void ShareScreenShot()
    {
        SoundManager.Instance.PlayButtonGeneric();
        m_camerashare.GetpixelsScreen(OnGetPixelsComplete);
    }

    private void OnGetPixelsComplete(Texture2D Tex)
    {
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

    /// <summary>
    /// Unlike the endless screen, this leaves the podium object in place; only the GUI is popped.
    /// </summary>
    public void GoBack()
    {
        SoundManager.Instance.PlayButtonGeneric();
        GUIGradient.ShowGradient(0.25f, 0f, 0.25f, false, true, null, () =>
        {
            GUIManager.instance.BackUI(null, false);

            GUIGradient.ContinueGradient();
        });

    }

    public override void OnCancel()
    {
        base.OnCancel();
        GoBack();
    }

    /// <summary>
    /// Turns the podium camera back off and balances the ads call made in Start.
    /// </summary>
    private void OnDestroy()
    {
        BxAds.instance.OnExitIngame();
        m_camera.enabled = false;
        base.OnDestroy();
    }
}
