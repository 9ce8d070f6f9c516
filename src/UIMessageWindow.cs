/*
 * Shows a tutorial message whose localized id is built from the given text; for example, "intro"
 * gives "tutorial_snake_minigame_intro_lbl". An optional parameter is passed through for
 * formatting. Show does not activate the object. Close deactivates it, then runs the stored
 * callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Language.Components;

public class UIMessageWindow : MonoBehaviour
{
	[SerializeField] private Image m_touchArea = default;
	[SerializeField] private StringTMSettings m_text = default;

	private Action m_callback;

	public void Show(string text, Action callback, float offset, bool enableCollider = true, string param = null)
	{
		if (param == null) {
			this.m_text.SetIdString (string.Format ("tutorial_snake_minigame_{0}_lbl", (object)text));
		} else {
			this.m_text.SetIdString (string.Format ("tutorial_snake_minigame_{0}_lbl", (object)text), (object)param);
		}
		this.m_callback = callback;
		// When false, the touch area no longer catches raycasts, so taps are not caught by it.
		this.m_touchArea.raycastTarget = enableCollider;
	}

	public void Close()
	{
		gameObject.SetActive(false);

		// The callback runs after deactivation and stays stored, so a second Close runs it again.
		if (this.m_callback != null)
		{
			this.m_callback();
		}
	}
}
