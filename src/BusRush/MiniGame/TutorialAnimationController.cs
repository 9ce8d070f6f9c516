/*
 * Base for tutorial hints that show arrows for any mix of four directions and hide them.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
	public abstract class TutorialAnimationController : MonoBehaviour
	{
		public abstract void Show(bool left, bool right, bool up, bool down);

		public abstract void Hide();
	}
}
