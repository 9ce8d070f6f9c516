using UnityEngine;

/// <summary> Unparents pooled objects before destroing itself.
/// 
/// In some cases, the pooled object can be destroyed with a GameObject.Destroy call, from an external component. This component exist to prevent accidentally destroying the pool.</summary>
public class UnparentPoolObjectOnDestroy : MonoBehaviour
{

	void OnDestroy()
	{
        // Includes inactive children. Reparenting first moves pooled objects out from under this
        // object so its destruction doesn't take them along.
        foreach (var po in transform.GetComponentsInChildren<PoolObject>(true))
        {
            po.ResetParent();
            po.IsActive = false;
        }
    }

}
