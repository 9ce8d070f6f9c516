using UnityEngine;

public class CarnivorousPlantController : MonoBehaviour {

	public enum CollisionTypes
	{
		Eat,
		FrontCollision,
		IDontKnow
	}

	[SerializeField]
	private Animator m_animator;

	//If player is in front plant, it does collision animation
	//If player is near the plant, it does a eat animation
	public void PlayAnimation(CollisionTypes collisionType){
		switch(collisionType){
		case CollisionTypes.Eat:
			m_animator.SetTrigger ("eat");
			break;
		case CollisionTypes.FrontCollision:
			m_animator.SetTrigger ("impact");
			break;
		}


	}

	//Returns collision type based on character world position
	public CollisionTypes GetCollisionType(Vector3 characteWorldPosition)
	{
		// Distances up to and including 2 units count as a front hit, anything farther is an eat;
		// IDontKnow is only reachable if the distance is NaN.
		var distanceToCharacter = Vector3.Distance (transform.position, characteWorldPosition);

		if (distanceToCharacter <= 2) {
			return CollisionTypes.FrontCollision;
		} else if(distanceToCharacter > 2) {
			return CollisionTypes.Eat;
		}

		return CollisionTypes.IDontKnow;
	}

	/// <summary>
	/// Any collider tagged Player entering this trigger fires the notEaten trigger, whatever
	/// PlayAnimation chose.
	/// </summary>
	private void OnTriggerEnter(Collider collider){
		if (collider.tag == "Player") {
			m_animator.SetTrigger ("notEaten");
		}
	}
}
