/*
 * Plays a particle prefab attached to a humanoid bone of the character, created on the first
 * Execute and reused after that. Stop halts emission. Destroy forwards along the chain and then
 * removes the instance.
 */
using UnityEngine;



public class EffectParticlesOnCharacter : Effect {

    public HumanBodyBones bone;

    public bool playOnJetPack;
    public bool playOnBoard;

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
        // Returning early also skips base.Execute. The rest of the chain therefore doesn't run
        // while a jetpack or board is equipped and the matching flag is off.
        if (!playOnJetPack && character.isJetPackEquipped)
        {
            return;
        }

        if (!playOnBoard && character.isBoardEquipped)
        {
            return;
        }

        Initialize(character);
        // Refreshed on each Execute. Stop and Destroy act only when a ParticleSystem was found.
        m_particles = prefabInstance.GetComponent<ParticleSystem>();
        if (m_particles != null)
        {
            prefabInstance.GetComponent<ParticleSystem>().Play();
        }
        base.Execute(character);
    }

    private void Initialize(BusRushCharacter character)
    {
        if (prefabInstance == null)
        {
            Transform bonTransform = character.armature.animator.GetBoneTransform(bone);
            GameObject objectInstance = Instantiate(prefab, bonTransform);
            objectInstance.transform.localPosition = localPosition;
            objectInstance.transform.localRotation = Quaternion.Euler(localRotation);
            objectInstance.transform.localScale = localScale;
            // Takes the bone's layer so the effect renders with the character.
            objectInstance.SetLayerRecursive(bonTransform.gameObject.layer);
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
        // After destruction prefabInstance equals null, so a later Execute instantiates a new
        // copy.
        if (m_particles != null) { 
            DestroyImmediate(prefabInstance);
        }
    }
}
