/*
 * Plays a particle prefab placed under the main camera, creating the instance on the first Execute
 * and reusing it afterwards. Stop halts emission but keeps the instance. Destroy forwards along
 * the chain and then removes the instance.
 */
using UnityEngine;

public class EffectParticlesOnCamera : Effect
{
    public GameObject prefab;
    [HideInInspector]
    public GameObject prefabInstance;

    [SerializeField]
    private Vector3 localPosition = Vector3.zero;
    [SerializeField]
    private Vector3 localRotation = Vector3.zero;
    [SerializeField]
    private Vector3 localScale = Vector3.one;

    private ParticleSystem m_particles;

    public override void Execute(BusRushCharacter character)
    {
        Initialize(Camera.main);

        // m_particles is refreshed on every Execute. Stop and Destroy act only when the instance
        // had a ParticleSystem.
        m_particles = prefabInstance.GetComponent<ParticleSystem>();
        if (m_particles != null)
        {
            prefabInstance.GetComponent<ParticleSystem>().Play();
        }
        base.Execute(character);
    }

    private void Initialize(Camera camera)
    {
        if (prefabInstance == null)
        {
            GameObject objectInstance = Instantiate(prefab, camera.transform);
            objectInstance.transform.localPosition = localPosition;
            objectInstance.transform.localRotation = Quaternion.Euler(localRotation);
            objectInstance.transform.localScale = localScale;
            objectInstance.SetLayerRecursive(camera.gameObject.layer);
            prefabInstance = objectInstance;
        }
    }

    public override void Stop()
    {
        if (m_particles != null)
        {
            m_particles.Stop();
        }
    }

    public override void Destroy()
    {
        base.Destroy();
        // Once destroyed, prefabInstance compares equal to null, so the next Execute instantiates
        // again.
        if (m_particles != null)
        {
            DestroyImmediate(prefabInstance);
        }
    }
}
