using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode()]
public class PrefabReference : MonoBehaviour 
{
	public GameObject prefab;
	public bool replace = false;
}
