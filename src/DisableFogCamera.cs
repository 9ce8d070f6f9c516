/*
 * Before its camera renders, saves the global fog flag and sets fog to !enabled; after rendering,
 * restores the saved flag.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class DisableFogCamera : MonoBehaviour
{
    private bool m_revertFogState;

    void OnPreRender()
    {
        m_revertFogState = RenderSettings.fog;
        RenderSettings.fog = !enabled;
    }

    void OnPostRender()
    {
        RenderSettings.fog = m_revertFogState;
    }
}
