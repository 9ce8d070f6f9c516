/*
 * Renders a camera into a screen-sized render texture and, on request, copies one rendered frame
 * into a Texture2D. CameraRenderTexture must run first, because a capture reads m_render's size.
 * GetpixelsScreen only arms a flag, and the copy happens in the next OnPostRender.
 */
using UnityEngine;
using System;

public class CameraShare : MonoBehaviour
{
    private bool m_capture = false;
    [SerializeField] private Camera m_camera;
    private RenderTexture m_render;
    private Action<Texture2D> m_callback;
    private Action m_animCallback;

    public Camera CameraRender { get { return m_camera; } }

    public RenderTexture Render { get { return m_render; } }

    public void CameraRenderTexture(Action<RenderTexture> callback)
    {
        m_render = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
        m_render.dimension = UnityEngine.Rendering.TextureDimension.Tex2D;
        CameraRender.targetTexture = m_render;
        callback(m_render);
    }
    
    public void GetpixelsScreen(Action<Texture2D> callback)
    {
        m_capture = true;
        m_callback = callback;
    }

    /// <summary>
    /// ReadPixels copies from the active render target after this camera has drawn; the callback
    /// runs once and the flag is cleared.
    /// </summary>
    void OnPostRender()
    {
        if (m_capture)
        {
            Texture2D tex = new Texture2D(m_render.width, m_render.height);
            tex.ReadPixels(CameraRender.pixelRect, 0, 0);
            tex.Apply();

            CameraRender.targetTexture = m_render;
            if (m_callback != null)
            {
                m_callback(tex);
            }

            m_capture = false;
        }
    }
}
