using UnityEngine;

/// <summary>
/// One camera shake: a Perlin-noise wobble across the view, of up to magnitude units, that dies away
/// linearly over its duration. A duration of 0 or less keeps it going until it is stopped; a stop that is
/// not immediate fades it out over the fade-out time. Presets are set on CameraShakeManager, and each Play
/// there runs a new copy of one.
/// </summary>
[System.Serializable]
public class CameraShake
{
    [SerializeField]
    private float m_magnitude = 0.2f;
    [SerializeField]
    private float m_frequency = 20f;
    [SerializeField]
    private float m_duration = 0.4f;
    [SerializeField]
    private float m_fadeOutTime = 0.2f;

    private float m_time;
    private float m_stopTime = -1f;
    private bool m_finished;
    private float m_seedX;
    private float m_seedY;

    public CameraShake()
    {
    }

    public CameraShake(CameraShake preset)
    {
        m_magnitude = preset.m_magnitude;
        m_frequency = preset.m_frequency;
        m_duration = preset.m_duration;
        m_fadeOutTime = preset.m_fadeOutTime;
        // Far-apart noise rows keep the two axes uncorrelated.
        m_seedX = Random.Range(-1000f, 1000f);
        m_seedY = Random.Range(-1000f, 1000f);
    }

    public bool isFinished
    {
        get { return m_finished; }
    }

    public void Stop(bool immediate)
    {
        if (immediate || m_fadeOutTime <= 0f)
        {
            m_finished = true;
        }
        else if (m_stopTime < 0f)
        {
            m_stopTime = m_time;
        }
    }

    /// <summary>
    /// Advances the shake and returns its offset now (x right, y up); zero once finished.
    /// </summary>
    public Vector3 Update(float deltaTime)
    {
        if (m_finished)
        {
            return Vector3.zero;
        }
        m_time += deltaTime;

        float strength = 1f;
        if (m_duration > 0f)
        {
            strength = 1f - m_time / m_duration;
        }
        if (m_stopTime >= 0f)
        {
            strength *= 1f - (m_time - m_stopTime) / m_fadeOutTime;
        }
        if (strength <= 0f)
        {
            m_finished = true;
            return Vector3.zero;
        }

        float alpha = m_time * m_frequency;
        float x = Mathf.PerlinNoise(m_seedX, alpha) * 2f - 1f;
        float y = Mathf.PerlinNoise(m_seedY, alpha) * 2f - 1f;
        return new Vector3(x, y, 0f) * (m_magnitude * strength);
    }
}
