using System.Collections;
using UnityEngine;

namespace CrossPromotion
{
	/// <summary>
	/// One cross-promotion bubble: shows the ad's image, grows to finalScale once it is given,
	/// floats with _velocity (unscaled time) once it is no longer docked, and shrinks away on
	/// FadeDestroy.
	/// </summary>
	public class BubbleController : MonoBehaviour
	{
		[SerializeField]
		private UnityEngine.UI.Image m_icon;

		[SerializeField]
		private GameObject m_outsideBubble;

		[SerializeField]
		private float m_scaleTime = 0.5f;

		/// <summary>
		/// Pushes given by UnscaledPhysicsController; damped the way UnscaledPhysicsObject damps.
		/// </summary>
		public Vector3 _velocity;

		private float m_finalScale;
		private Coroutine m_scaling;
		private bool m_destroying;

		public string url { get; set; }
		public string destinationPackage { get; set; }
		public string imageFileName { get; set; }

		/// <summary>
		/// A docked bubble stays where it was docked and ignores pushes.
		/// </summary>
		public bool docked { get; set; }

		public Sprite adSprite
		{
			get { return m_icon.sprite; }
			set { m_icon.sprite = value; }
		}

		public float finalScale
		{
			get
			{
				return m_finalScale;
			}
			set
			{
				m_finalScale = value;
				if(!m_destroying)
					ScaleTo(value, m_scaleTime, false);
			}
		}

		void Update()
		{
			if(docked)
			{
				_velocity = Vector3.zero;
				return;
			}

			_velocity += -_velocity * Time.unscaledDeltaTime;
			transform.position += _velocity * Time.unscaledDeltaTime;
		}

		public void FadeDestroy(float time)
		{
			m_destroying = true;
			ScaleTo(0f, time, true);
		}

		public void SetOutsideBubbleActive(bool active)
		{
			m_outsideBubble.SetActive(active);
		}

		public void SetOutsideBubbleSize(float size)
		{
			m_outsideBubble.transform.localScale = Vector3.one * size;
		}

		private void ScaleTo(float scale, float time, bool destroyAtEnd)
		{
			if(m_scaling != null)
				StopCoroutine(m_scaling);

			m_scaling = StartCoroutine(Scale(scale, time, destroyAtEnd));
		}

		private IEnumerator Scale(float scale, float time, bool destroyAtEnd)
		{
			Vector3 startScale = transform.localScale;
			Vector3 endScale = Vector3.one * scale;
			float elapsedTime = 0f;

			while(elapsedTime < time)
			{
				elapsedTime += Time.unscaledDeltaTime;
				transform.localScale = Vector3.Lerp(startScale, endScale, Mathf.Clamp01(elapsedTime / time));
				yield return null;
			}

			transform.localScale = endScale;
			m_scaling = null;

			if(destroyAtEnd)
				Destroy(gameObject);
		}
	}
}
