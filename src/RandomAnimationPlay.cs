using UnityEngine;

/// <summary>
/// Starts the clip at a random point, so copies placed side by side don't animate in step.
/// </summary>
public class RandomAnimationPlay : MonoBehaviour 
{
	[SerializeField]
	private Animation m_animation;
	[SerializeField]
	private AnimationClip m_animClip;	

	// Use this for initialization
	void Start () 
	{
		// Set random position position on animation.
		m_animation [m_animClip.name].normalizedTime = UnityEngine.Random.Range (0f, 1f);
	}
}
