using UnityEngine;

/// <summary>
/// Useful for effects that remains on the game scene, as, for example, a rag doll object
/// </summary>
public class UnparentParticleSystemOnDisable : MonoBehaviour 
{
	[SerializeField]
	private ParticleSystem[] m_particleSystems;
	[SerializeField]
	private Transform m_newParent;
	[SerializeField]
	private float m_destroyAfter = 2f;
	[SerializeField]
	private float m_playbackSpeed = 1f;


	private void OnDisable () 
	{
		foreach (var child in m_particleSystems) 
		{
			child.transform.parent = m_newParent;

			var emissionModule = child.emission;
			// Stopping emission lets particles already alive finish, instead of cutting them off.
			emissionModule.enabled = false;

			child.playbackSpeed = m_playbackSpeed;
			
			// A negative delay keeps the detached systems in the scene. The default removes them
			// after 2 seconds.
			if (m_destroyAfter >= 0) 
			{
				Destroy (child.gameObject, m_destroyAfter);
			}
		}
	}
}
