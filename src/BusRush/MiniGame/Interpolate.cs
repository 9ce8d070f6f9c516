using UnityEngine;

namespace BusRush.MiniGame
{
	/// <summary>
	/// Time-based easing: a value from start to end after elapsed of duration seconds.
	/// </summary>
	public static class Interpolate
	{
		/// <summary>
		/// Slow at both ends. Elapsed past the duration gives end exactly, so a loop run until the
		/// result reaches end terminates.
		/// </summary>
		public static float EaseInOutSine(float start, float end, float elapsed, float duration)
		{
			float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
			if (t >= 1f)
			{
				return end;
			}
			return start + (end - start) * 0.5f * (1f - Mathf.Cos(Mathf.PI * t));
		}
	}
}
