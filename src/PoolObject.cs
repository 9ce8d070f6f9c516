/*
 * Tracks whether a pooled instance is in use, notifies its IPooleable children on each change, and
 * destroys the instance after timeToLive seconds of disuse.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolObject : MonoBehaviour
{
	public bool _isActive = true;

	public float timeToLive = 15;
    
	public Pool _pool;

	private float _lastActivationTime;

	private IPooleable[] m_poolableBehaviours;
	public bool IsActive
	{
		get {
			return _isActive;
		}
		set {
			_isActive = value;
			
			if (value){
				_lastActivationTime = Time.time;

				if (m_poolableBehaviours != null)
				{
					for (int i = m_poolableBehaviours.Length - 1; i >= 0; i--)
					{ 
						m_poolableBehaviours[i].OnPoolActivate();
					}
				}

				// Cancels every pending Destroy, including the one scheduled in Awake, so an
				// instance that has been handed out stays alive.
				CancelInvoke ("Destroy");
			}
			else{
				if (m_poolableBehaviours != null)
				{
					for (int i = m_poolableBehaviours.Length - 1; i >= 0; i--)
					{ 
						m_poolableBehaviours[i].OnPoolDeactivate();
					}
				}

				// Schedules destruction; OnDestroy then drops the instance from its pool's list.
				Invoke ("Destroy", timeToLive);
			}
		}
	}

	public float LastActivationTime
	{
		get { return _lastActivationTime; }
	}

	public void SetInactiveInTime(float timeSeconds)
	{
		Invoke ("SetInactive", timeSeconds);
	}

	void Awake(){
		m_poolableBehaviours = GetComponentsInChildren<IPooleable>();
		// An instance that is never activated is destroyed after timeToLive, which is 15 seconds
		// by default.
		Invoke ("Destroy", timeToLive);
	}

	public void ResetParent(){
		transform.parent = _pool.parentTransform;
	}

	private void Destroy(){
		Destroy (gameObject);
	}

	private void SetInactive(){
		IsActive = false;
	}

	void OnDestroy(){
		if (_pool != null) {
			_pool.poolList.Remove (this);
		}
	}
}
