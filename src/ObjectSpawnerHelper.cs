/*
 * Builds an ObjectSpawner from this placeholder, copying its spawnable and its local position and
 * rotation.
 */
using UnityEngine;

public class ObjectSpawnerHelper : MonoBehaviour
{
    public Spawnable toSpawn;

    public virtual ObjectSpawner CreateSpawner()
    {
        ObjectSpawner objectSpawner = ScriptableObject.CreateInstance<ObjectSpawner>();
        objectSpawner.Init(toSpawn, this.transform.localPosition, this.transform.localRotation);
        return objectSpawner;
    }
}
