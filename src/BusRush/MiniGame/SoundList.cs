/*
 * Holds jump and selection audio clips set in the Inspector, next to the PlayJump and PlaySelected
 * entry points.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
	public class SoundList : MonoBehaviour
	{
		[SerializeField]
		AudioClip _jumpSound;

		[SerializeField]
		AudioClip _selectionSound;

		public void PlayJump()
		{
		}

		public void PlaySelected()
		{
		}
	}
}
