/*
 * On Start, sphere-casts down from 40 units above this object, reaching 8 units below it, to find
 * ground on layer 9, then places the object 0.02 above the hit point; without a hit, it sets its
 * local Y to 0.02.
 */
using UnityEngine;

//This is a workaround to prevent Z-Fighting. 
public class ShadowAlignToGround : MonoBehaviour {
	void Start () {		
		Debug.DrawRay(transform.position+Vector3.up*40, Vector3.down*48, Color.green, 0.1f);
		RaycastHit hitInfo;
		if (Physics.SphereCast(transform.position+Vector3.up*40, 5, Vector3.down, out hitInfo, 48, 1<<9, QueryTriggerInteraction.Ignore)){
			transform.SetPositionY(hitInfo.point.y + 0.02f);
		}else{
			transform.SetLocalPositionY(0.02f);
		}
	}
}
