/*
 * Holds the instances of one prefab, each carrying a PoolObject, and hands out inactive ones
 * before creating new copies. Handing an instance out marks it active, which cancels its timed
 * self-destruction in PoolObject. Deactivating it schedules that destruction again, and a
 * destroyed instance removes itself from poolList.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pool {

	private List<PoolObject> _poolList;

	private float _timeToLive;

	private GameObject _pooledPrefab;

	private Transform _parentTransform;
    

    //CONSTRUCTORS
    public Pool(GameObject prefab)
    {
		_pooledPrefab = prefab;
		_timeToLive = 5f;
		_poolList = new List<PoolObject> ();
		// Only this constructor creates the named parent object; the others keep the given parent,
		// which may be null.
		CreateParentTransform ();
    }

    public Pool(GameObject prefab, float timeToLive, Transform parent)
    {
		_pooledPrefab = prefab;
		_timeToLive = timeToLive;
		_poolList = new List<PoolObject> ();
		_parentTransform = parent;
    }

	public Pool(GameObject prefab, float timeToLive, Transform parent, int preinstantiateQuantity)
	{
		// On a prefab without PoolObject, it logs and returns before any field is set, so the list
		// stays null.
		if (prefab.GetComponent<PoolObject>() == null) {
			Debug.LogError ("New Pool object does not contain PoolObject component!");
			return;
		}
		_pooledPrefab = prefab;
		_timeToLive = timeToLive;
		_poolList = new List<PoolObject> ();
		_parentTransform = parent;
		PreInstantiatePooled (preinstantiateQuantity);
	}

	//PROPERTY
	public List<PoolObject> poolList
	{
		get {
			return _poolList;
		}
	}

	public Transform parentTransform{
		get{
			// Created lazily when no parent was given, reusing a scene object named after the
			// prefab plus " Pool" if one exists.
			if (_parentTransform == null) {
				CreateParentTransform ();
			}
			return _parentTransform;
		}
	}

	public int Count {
		get {
			return _poolList.Count;
		}
	}

	private void CreateParentTransform(){
		if (_pooledPrefab != null) {
			GameObject go = GameObject.Find (_pooledPrefab.name + " Pool");
			if (go == null) {
				go = new GameObject ();
			}
			go.name = _pooledPrefab.name + " Pool";
			_parentTransform = go.transform;
		}
	}

	public GameObject PooledPrefab{
		get{
			return _pooledPrefab;
		}
	}

    public float TimeToLive
    {
        get { return _timeToLive; }
        set { _timeToLive = value; }
    }

	//GET ELEMENT
    public GameObject GetElement(bool onlyPooled)
    {
		return GetElement (Vector3.zero, Quaternion.identity, onlyPooled);
    }
    
	public GameObject GetElement(Vector3 position, Quaternion rotation, bool onlyPooled)
    {
		return GetElement (position, rotation, null, onlyPooled);
	}
    
	public GameObject GetElement(Vector3 position, Quaternion rotation, Transform parent, bool onlyPooled){
		PoolObject po = null;
		// Null entries are skipped and the first inactive one wins. The instance is then moved
		// under the given parent, so a null parent leaves it at the scene root until ResetParent
		// is called.
		po = _poolList.Find (x => x != null && !x.IsActive);

        if (po == null && !onlyPooled)
		{
			po = InstantiatePooled (position, rotation);
        }

		if (po != null) {
            po.transform.parent = parent;
            po.transform.position = position;
			po.transform.rotation = rotation;
			po.IsActive = true;
			return po.gameObject;
		}

		return null;
	}

	public PoolObject GetElementPoolObject(Vector3 position, Quaternion rotation, bool onlyPooled){
		PoolObject po = null;
		// Unlike GetElement, this does not skip null entries and positions only newly created
		// instances, so a reused one keeps its previous transform and parent.
		po = _poolList.Find (x => x.IsActive == false);
		if (po == null && !onlyPooled) {
			po = InstantiatePooled (position, rotation);
		}
		if (po != null) {
			po.IsActive = true;
		}
		return po;
	}

	//INSTANTIATE ELEMENTS
	private PoolObject InstantiatePooled(Vector3 position, Quaternion rotation){
		GameObject go = GameObject.Instantiate (_pooledPrefab, position, rotation) as GameObject;
		// Uses the field, not parentTransform, so a pool built with a null parent leaves new
		// copies at the scene root.
		go.transform.parent = _parentTransform;

		PoolObject po = go.GetComponent<PoolObject> ();
		// Setting inactive schedules the copy's destruction after its timeToLive, unless it is
		// handed out first.
		po.IsActive = false;
		po._pool = this;

		_poolList.Add (po);
		return po;
	}

	public void PreInstantiatePooled(int quantity){
		PreInstantiatePooled (quantity, Vector3.zero, Quaternion.identity);
	}

	public void PreInstantiatePooled(int quantity, Vector3 position, Quaternion rotation){
		for (int i = 0; i < quantity; i++) {
			InstantiatePooled (position, rotation);
		}
	}
    
}
