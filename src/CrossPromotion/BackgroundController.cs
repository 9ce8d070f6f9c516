using System.Collections;
using UnityEngine;

namespace CrossPromotion
{
	/// <summary>
	/// The dimmed layer behind the cross-promotion bubbles. Fades its Image's alpha in unscaled
	/// time, so it also fades while the game is paused; isActive follows the last fade asked for.
	/// </summary>
	public class BackgroundController : MonoBehaviour
	{
		private UnityEngine.UI.Image m_image;
		private Coroutine m_fade;
		private bool m_isActive;

		public bool isActive
		{
			get { return m_isActive; }
		}

		private UnityEngine.UI.Image image
		{
			get
			{
				if(m_image == null)
					m_image = GetComponent<UnityEngine.UI.Image>();

				return m_image;
			}
		}

		/// <summary>
		/// Turns the image on again (the controller turns it off after a release) and fades it to
		/// alpha over time seconds.
		/// </summary>
		public void FadeIn(float time, float alpha)
		{
			m_isActive = true;
			image.enabled = true;
			StartFade(alpha, time);
		}

		public void FadeOut(float time)
		{
			m_isActive = false;
			StartFade(0f, time);
		}

		private void StartFade(float alpha, float time)
		{
			if(m_fade != null)
				StopCoroutine(m_fade);

			m_fade = StartCoroutine(Fade(alpha, time));
		}

		private IEnumerator Fade(float alpha, float time)
		{
			Color color = image.color;
			float startAlpha = color.a;
			float elapsedTime = 0f;

			while(elapsedTime < time)
			{
				elapsedTime += Time.unscaledDeltaTime;
				color.a = Mathf.Lerp(startAlpha, alpha, Mathf.Clamp01(elapsedTime / time));
				image.color = color;
				yield return null;
			}

			color.a = alpha;
			image.color = color;
			m_fade = null;
		}
	}
}
