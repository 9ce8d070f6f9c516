using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shakes the object it sits on (the camera, under the camera rig that moves it) by adding up the offsets
/// of the shakes that are playing to its resting local position. Shakes are played from the presets set
/// in the inspector, by index; ShakeType names the indices the game asks for by name.
/// </summary>
public class CameraShakeManager : MonoBehaviour
{
    public enum ShakeType
    {
        Stunned = 0
    }

    [SerializeField]
    private CameraShake[] m_shakes = null;

    private readonly List<CameraShake> m_playing = new List<CameraShake>();
    private Vector3 m_restPosition;
    private bool m_moved;

    private void Awake()
    {
        m_restPosition = transform.localPosition;
    }

    public void Play(ShakeType type)
    {
        Play((int)type);
    }

    /// <summary>
    /// Starts a new shake from preset index; the caller keeps it to stop it later. Null (no shake) when
    /// there is no such preset.
    /// </summary>
    public CameraShake Play(int index)
    {
        if (m_shakes == null || index < 0 || index >= m_shakes.Length || m_shakes[index] == null)
        {
            Debug.LogWarningFormat("CameraShakeManager: no shake preset {0}", index);
            return null;
        }
        CameraShake shake = new CameraShake(m_shakes[index]);
        m_playing.Add(shake);
        return shake;
    }

    /// <summary>
    /// Immediate ends the shake at once; otherwise it fades out.
    /// </summary>
    public void Stop(CameraShake shake, bool immediate)
    {
        if (shake == null)
        {
            return;
        }
        shake.Stop(immediate);
        if (shake.isFinished)
        {
            m_playing.Remove(shake);
        }
    }

    private void LateUpdate()
    {
        if (m_playing.Count == 0 && !m_moved)
        {
            return;
        }

        Vector3 offset = Vector3.zero;
        for (int i = m_playing.Count - 1; i >= 0; i--)
        {
            offset += m_playing[i].Update(Time.deltaTime);
            if (m_playing[i].isFinished)
            {
                m_playing.RemoveAt(i);
            }
        }
        // Once nothing plays, the rest position is put back and the object is left alone.
        transform.localPosition = m_restPosition + offset;
        m_moved = m_playing.Count > 0;
    }
}
