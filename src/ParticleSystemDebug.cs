/*
 * Copies a particle system's runtime state into public fields on each LateUpdate so it can be
 * watched in the Inspector. In FixedUpdate it adds the parent rigidbody's velocity into an
 * accumulated offset and an elapsed time. The ParticleSystem and Rigidbody are both looked up on
 * first access and cached. The rigidbody property hides the inherited Component member by using
 * new.
 */
using UnityEngine;

/*
 * Utility component for debugging particle systems.
 */

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemDebug : MonoBehaviour {
	[SerializeField]
	private AnimationCurve m_x;
	[SerializeField]
	private AnimationCurve m_y;
	[SerializeField]
	private AnimationCurve m_z;

	private ParticleSystem m_particleSystem;
	public ParticleSystem particleSystem {
		get { 
			if (m_particleSystem == null) {
				m_particleSystem = GetComponent<ParticleSystem> ();
			}
			return m_particleSystem;
		}
		set { m_particleSystem = value; }
	}


	private Rigidbody m_rigidbody;
	public new Rigidbody rigidbody {
		get { 
			if (m_rigidbody == null) {
				// GetComponentInParent checks this object first, then its ancestors.
				m_rigidbody = GetComponentInParent<Rigidbody> ();
			}
			return m_rigidbody;
		}
		set { m_rigidbody = value; }
	}

	private ParticleSystem.Particle[] m_particles;
	private Vector3 accumOffset = Vector3.zero;
	private float accumDeltaTime = 0.0f;

	public float particleSystemTime = 0.0f;
	public float particleSystemDuration = 0.0f;

	public bool particleSystemisPlaying = false;
	public bool particleSystemisStopped = false;
	public bool particleSystemisPaused = false;

	public int particleCount = 0;

	// Use this for initialization
	void Awake () {
		// The buffer is sized once from maxParticles, so GetParticles can copy every live
		// particle; if maxParticles is raised later, the count stops at the buffer length.
		m_particles = new ParticleSystem.Particle[particleSystem.main.maxParticles];
		accumOffset = Vector3.zero;
		accumDeltaTime = 0.0f;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		particleSystemTime = particleSystem.time;	
		particleSystemDuration = particleSystem.main.duration;
		particleSystemisPlaying = particleSystem.isPlaying;
		particleSystemisStopped = particleSystem.isStopped;
		particleSystemisPaused = particleSystem.isPaused;
		// GetParticles returns how many particles it wrote into the buffer, and that number
		// becomes the shown count.
		particleCount = particleSystem.GetParticles (m_particles);
	}

	void FixedUpdate() {
		// Without a rigidbody on this object or its parents, nothing is accumulated.
		if (!rigidbody) return;

		// Each step adds velocity times the step length: a velocity of (0, 0, 10) with a 0.02 s
		// step adds 0.2 to z.
		accumOffset += rigidbody.velocity * Time.fixedDeltaTime;
		accumDeltaTime += Time.fixedDeltaTime;
	}
}
