using UnityEngine;

namespace BR.UI
{
	/// <summary>
	/// Easing curves over k in 0..1, returning 0 at k = 0 and 1 at k = 1.
	/// </summary>
	public static class Easing
	{
		public static class Back
		{
			private const float s_overshoot = 1.70158f;

			/// <summary>
			/// Goes past 1 (about 10 % at k = 0.6) and settles back, for a springy stop; callers lerp
			/// unclamped.
			/// </summary>
			public static float Out(float k)
			{
				k -= 1f;
				return k * k * ((s_overshoot + 1f) * k + s_overshoot) + 1f;
			}
		}
	}
}
