/*
 * On the first player entry, plays a random fall animation and switches the fall collider on only
 * after the animator leaves "notAnim" and returns to it. Start moves the trigger activator back
 * along this object's back axis, in proportion to how far the character's speed exceeds the base
 * speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//This script is to control fall animation of stone and active its collider
//Wait finish animation for active collider

public class StoneFallController : MonoBehaviour {

	[SerializeField]
	private Animator m_animator;
	[SerializeField]
	private GameObject m_fallCollider;
	[SerializeField]
	private Transform m_triggerActivator;
	[SerializeField, HideInInspector]
	private List<string> m_fallAnimNames;

    private bool m_isActiveTramp;

    void Start(){
		m_fallCollider.SetActive (false);
        var rules = GameRules.current;
        // For example, with the activator 10 units away, a base speed of 10 and a current speed of
        // 15, it moves 15 × 10 / 10 − 10 = 5 units back. At the base speed it does not move.
        m_triggerActivator.position = GetPositionBySpeed(m_triggerActivator, rules.baseSpeed, rules.character.currentSpeed);
    }

	void OnTriggerEnter(Collider collider){
		if (!m_isActiveTramp && collider.tag == "Player") {
            m_isActiveTramp = true;
			m_animator.Play (m_fallAnimNames[Random.Range(0, m_fallAnimNames.Count)]);
			StartCoroutine (ActiveColliderWhenFinishAnim ());
		}
	}

	//Wait finish fall animation for active fall collider
	IEnumerator ActiveColliderWhenFinishAnim(){

		int hashStateAnimation = Animator.StringToHash ("notAnim");

		// The first loop waits for the fall to start; the second waits until the animator is back
		// in "notAnim".
		while (m_animator.GetCurrentAnimatorStateInfo (0).shortNameHash == hashStateAnimation) 
		{
			yield return null;
		}

		while (m_animator.GetCurrentAnimatorStateInfo (0).shortNameHash != hashStateAnimation) 
		{
			yield return null;
		}

		m_fallCollider.SetActive (true);
	}

	private Vector3 GetPositionBySpeed(Transform obj, float baseSpeed, float currentSpeed)
    {
        var backPos = transform.TransformDirection(Vector3.back);
        var distance = Vector3.Distance(transform.position, obj.position);

        // The offset is the extra distance covered at the current speed compared with the base
        // speed over the same time.
        return obj.position + (backPos * ((currentSpeed * distance) / baseSpeed - distance));
    }
}
