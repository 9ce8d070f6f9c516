/*
 * Maps each prefab to its own Pool and is the entry point for taking, registering and pre-creating
 * pooled instances. The first request for an unknown prefab creates its Pool, whose constructor
 * finds or makes a scene object named after the prefab plus " Pool" to parent the copies. The map
 * is built in Awake, so callers must not use it before this component has woken. When debugMode is
 * set, a text summary of pool sizes is rebuilt after each GetElement.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalPool : MonoBehaviour {
	private static GlobalPool _instance;

	/// <summary>
	/// Searched for in the scene on first access and then cached; it is null when no GlobalPool
	/// exists, and the search repeats on the next access.
	/// </summary>
	public static GlobalPool instance{
		get{ 
			if (_instance == null) {
				_instance = GameObject.FindObjectOfType<GlobalPool> ();
			}
			return _instance;
		}
	}

	private Dictionary<GameObject, Pool> _globalPool;

	private bool debugMode = false;
	[SerializeField]
	private string debugText;

	private string debugLine;

	void Awake(){
		_globalPool = new Dictionary<GameObject, Pool> ();
		if (debugMode) {
			if (debugText != null) {
				debugLine = "GlobalPool Awake()";
				debugText = "GlobalPool Awake()";
			} else {
				debugMode = false;
			}
		} else {
			if (debugText != null) {
				debugText = string.Empty;
			}
		}
	}

	/// <summary>
	/// Lists each prefab pool with its size, then the totals. Count includes active and inactive
	/// entries alike, so pools of 3 and 5 give Total Objects: 8.
	/// </summary>
	private void UpdateDebugText(){
		if (debugMode){
			debugText = string.Empty;
			int objectsCount = 0;
			int poolsCount = 0;
            foreach (KeyValuePair<GameObject, Pool> pair in _globalPool)
            {
                poolsCount++;
				objectsCount += pair.Value.Count;
				debugText += pair.Key.name + " Pool: " + pair.Value.Count + "\n";
            }
			debugText += "Total Pools: " + poolsCount + "\n";
			debugText += "Total Objects: " + objectsCount + "\n";
			debugText += debugLine;
		}  
	}

	/// <summary>
	/// Adopts an existing PoolObject: points it at the prefab's Pool, creating that Pool if needed,
	/// and appends it unless it is already listed.
	/// </summary>
	public void AddElementToPoolList(GameObject prefab, PoolObject poolObject){
		Pool p;
		if (_globalPool.TryGetValue (prefab, out p)) {
			poolObject._pool = p;
			if (!p.poolList.Contains (poolObject)) {
				p.poolList.Add (poolObject);
			}
		} else {
			//create a new pool parent transform
			GameObject go = GameObject.Find (prefab.name + " Pool");
			// The object named here is the one the Pool constructor then finds by the same name,
			// so both use one parent.
			if (!go) {
				go = new GameObject ();
				go.name = prefab.name + " Pool";
			}
			//create a new pool
			_globalPool.Add(prefab, new Pool(prefab));
			_globalPool.TryGetValue (prefab, out p);
			poolObject._pool = p;
			if (!p.poolList.Contains (poolObject)) {
				p.poolList.Add (poolObject);
			}
		}
	}

	public GameObject GetElement(GameObject prefab, bool getOnlyPooled){
		return GetElement (prefab, Vector3.zero, Quaternion.identity, null, getOnlyPooled);
	}

	public GameObject GetElement(GameObject prefab, Vector3 position, Quaternion rotation, bool getOnlyPooled){
		return GetElement (prefab, position, rotation, null, getOnlyPooled);
	}

	public GameObject GetElement(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent){
		return GetElement (prefab, position, rotation, parent, false);
	}

	/// <summary>
	/// Returns null when getOnlyPooled is true and the pool has no inactive instance.
	/// </summary>
	public GameObject GetElement(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent, bool getOnlyPooled){
		Pool pool;
		GameObject go = null;
		//start storing new prefab
		if (_globalPool.TryGetValue (prefab, out pool)) {
			go = pool.GetElement (position, rotation, parent, getOnlyPooled);

			if (debugMode) {
				debugLine = "Got Element: " + go.name + "\n";
			}
		} else {
			//create a new pool parent transform
			GameObject poolGO = GameObject.Find (prefab.name + " Pool");
			if (!poolGO) {
				poolGO = new GameObject ();
			}
			poolGO.name = prefab.name + " Pool";


			_globalPool.Add(prefab, new Pool(prefab));
			_globalPool.TryGetValue (prefab, out pool);

			go = pool.GetElement (position, rotation, parent, getOnlyPooled);

			if (debugMode) {
				debugLine = "Created new Pool!\n" + "Got Element: " + go.name + "\n";
			}
		}
		UpdateDebugText ();
		return go;
	}
    

	public void CleanUpBehind(float zPosition){


	}

	public  void CleanUpInactives(){
        
	}

    /// <summary>
    /// Preinstantiates a dependent resource.
    /// </summary>
    /// <param name="prefab">Prefab.</param>
    /// <param name="quantity">Quantity.</param>
    public void Preinstantiate(GameObject prefab, int quantity){
		Pool pool;
		if (_globalPool.TryGetValue (prefab, out pool)) {
			pool.PreInstantiatePooled (quantity);
		} else {
			_globalPool.Add(prefab, new Pool(prefab));
			_globalPool.TryGetValue (prefab, out pool);
			pool.PreInstantiatePooled (quantity);
		}
	}
}
