using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a legacy Animation clip as a coroutine and calls back when it has ended, e.g.
/// StartCoroutine(anim.Play("TicketComplete", false, OnDone)). With useTimeScale false the clip is
/// stepped by hand in real time, so menu animations also play while Time.timeScale is 0.
/// </summary>
public static class AnimationExtensions
{
	/// <summary>
	/// Plays the component's default clip.
	/// </summary>
	public static IEnumerator Play(this Animation animation, bool useTimeScale, Action onComplete = null)
	{
		return Play(animation, animation.clip != null ? animation.clip.name : string.Empty, useTimeScale, onComplete);
	}

	public static IEnumerator Play(this Animation animation, string clipName, bool useTimeScale, Action onComplete = null)
	{
		AnimationState state = animation[clipName];
		if (state == null)
		{
			Debug.LogErrorFormat("{0}: no animation clip {1}", animation.name, clipName);
		}
		else
		{
			animation.Play(clipName);
			float speed = Mathf.Abs(state.speed) > 0f ? Mathf.Abs(state.speed) : 1f;
			float duration = state.length / speed;
			float elapsed = 0f;

			if (useTimeScale)
			{
				// The engine plays the clip in game time; ends early if it is stopped.
				while (elapsed < duration && animation.IsPlaying(clipName))
				{
					yield return null;
					elapsed += Time.deltaTime;
				}
			}
			else
			{
				while (elapsed < duration)
				{
					yield return null;
					elapsed += Time.unscaledDeltaTime;
					state.time = Mathf.Min(elapsed, duration) * speed;
					animation.Sample();
				}
				// Left on its last frame; stopped so that isPlaying reads false as it would after a
				// normal play.
				animation.Stop(clipName);
			}
		}

		if (onComplete != null)
		{
			onComplete();
		}
	}
}
