/*
 * Attaches one prefab instance to a humanoid bone of the character and removes it on Stop.
 */
using UnityEngine;

public class EffectGameobject : Effect {

    public HumanBodyBones bone;
    public GameObject prefab;
    [HideInInspector]
    public GameObject prefabInstance;

    [SerializeField] 
    private Vector3 localPosition = Vector3.zero;
    [SerializeField]
    private Vector3 localRotation = Vector3.zero;
    [SerializeField] 
    private Vector3 localScale = Vector3.one;

    public override void Execute(BusRushCharacter character)
    {
        Initialize(character);
        base.Execute(character);
    }

    private void Initialize(BusRushCharacter character)
    {
        // Created once, and later Executes reuse the instance until Stop destroys it. After that
        // the next Execute makes a fresh one.
        if (prefabInstance == null)
        {
            Transform bonTransform = character.armature.animator.GetBoneTransform(bone);
            GameObject objectInstance = Instantiate(prefab, bonTransform);
            objectInstance.transform.localPosition = localPosition;
            // localRotation holds Euler angles in degrees.
            objectInstance.transform.localRotation = Quaternion.Euler(localRotation);
            objectInstance.transform.localScale = localScale;
            // Uses the bone's layer so cameras that render the character also render the instance.
            objectInstance.SetLayerRecursive(bonTransform.gameObject.layer);
            prefabInstance = objectInstance;
        }
    }

    public override void Stop()
    {
        if (prefabInstance != null)
        {
            DestroyImmediate(prefabInstance);
        }
    }
}
