using UnityEngine;

public class RemoveSplash : MonoBehaviour {

	/// <summary>
	/// Destroying SewerSplash also runs its OnDestroy, which removes the board ground-threshold
	/// offset and its listeners.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		// Check if it's the player.
		if (other.CompareTag ("Player")) {
			// Get character.
			var character = other.GetComponentInParent<BusRushCharacter> ();

			// Eliminate the splash component if its attached to the character.
			var sewerSplash = character.armature.GetComponent<SewerSplash> ();

			if (sewerSplash != null) {
				// Remove splash component from character.
				Destroy (sewerSplash);
			}
		}
	}
}
