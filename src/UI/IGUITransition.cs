using System;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// Show/hide animation of a screen. Implemented by the transition components and by GUIBase,
	/// which hands each call on to its transition. A returned coroutine may be null when the
	/// transition completes at once.
	/// </summary>
	public interface IGUITransition
	{
		/// <summary>
		/// True while a show or hide animation is running.
		/// </summary>
		bool isTransition { get; }

		/// <summary>
		/// Starts showing (activeState true) or hiding the screen; callback runs when it ends.
		/// </summary>
		Coroutine BeginTransition(bool activeState, Action callback);

		/// <summary>
		/// The running transition, to wait on.
		/// </summary>
		Coroutine GetTransition();

		/// <summary>
		/// Plays the running transition back to where it started.
		/// </summary>
		Coroutine RevertTransition();
	}
}
