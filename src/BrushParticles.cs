using UnityEngine;

/// <summary>
/// Clase para simular efecto de particulas en la posición del toque del jugador con Raycast
//  Class to simulate the effect particles on the position of the touch in the player using Raycast
/// </summary>
[RequireComponent(typeof(UIBrush))]
public class BrushParticles : MonoBehaviour
{
    [SerializeField] private ParticleSystem m_particlesBrush;
    [SerializeField] private AudioSource m_burshAudioSource;
    private UIBrush m_uibrush;
    private Camera m_camera;
    private RectTransform m_rectTranformMask;

    // Start is called before the first frame update
    void Start()
    {
        m_uibrush = GetComponent<UIBrush>();
        m_camera = m_uibrush.camera;
        m_rectTranformMask = m_uibrush.rectTranformMask;
    }

    // Update is called once per frame
	/// <summary>
	/// Update this instance.
	/// </summary>
    public void Update()
    {
        // The UIBrush camera is set in its own Start, which may run after this one, so the
        // references are fetched again until the camera exists.
        if (m_camera == null)
        {
            m_camera = m_uibrush.camera;
            m_rectTranformMask = m_uibrush.rectTranformMask;
            return;
        }

        if (m_uibrush.isPaint)
        {
            // Input.mousePosition is used for the particle position; on touch devices Unity maps
            // the first touch to it.
            m_particlesBrush.transform.position = GetImagePositionGlobal(Input.mousePosition);
            PlayEmitParticles();
        }
        else
        {
            StopEmitParticles();
        }
    }

    private Vector3 GetImagePositionGlobal(Vector2 pointScreen)
    {
        Vector3 worldPoint;
        if (!RectTransformUtility.ScreenPointToWorldPointInRectangle(m_rectTranformMask, pointScreen, m_camera, out worldPoint))
        {
            // A miss returns a point at (-100, -100) to put the particles out of view rather than
            // keep their last position.
            return new Vector2(-100, -100);
        }

        return worldPoint;
    }

    /// <summary>
    /// Play particle system.
    /// </summary>
    public void PlayEmitParticles()
    {
        // Play is only called when the system is not already playing, so the sound is not
        // restarted on every frame of a drag.
        if (!m_particlesBrush.isPlaying)
        {
            m_particlesBrush.Play();
            m_burshAudioSource.Play();
        }

    }

    /// <summary>
    /// Stop particle system.
    /// </summary>
    public void StopEmitParticles()
    {
        // The null check matters on destroy, when the particle system may already be gone.
        if (m_particlesBrush != null && m_particlesBrush.isPlaying)
        {
            m_particlesBrush.Stop();
            m_burshAudioSource.Stop();
        }
    }

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
    private void OnDestroy()
    {
        StopEmitParticles();
    }

	/// <summary>
	/// Raises the disable event.
	/// </summary>
    private void OnDisable()
    {
        StopEmitParticles();
    }
}
