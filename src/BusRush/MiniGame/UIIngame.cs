/*
 * Drives the in-game countdown display and plays the in-game music whenever the panel is enabled.
 * A positive count shows sprite value-1, so 3 shows m_counterSprite[2], with UI sound 8. Zero
 * hides the image and shows an empty text with sound 9. Negative values only clear the text, so
 * the sprite array must be at least as long as the highest count.
 */
using BusRush;
using UnityEngine;
using UnityEngine.UI;
using Language.Components;

namespace BusRush.MiniGame
{
	public class UIIngame : MonoBehaviour
	{
		[SerializeField] private Text m_countDownText = default;
		[SerializeField] private Image m_counterImage = default;
		[SerializeField] private Sprite[] m_counterSprite = default;

		public UIIngame()
		{
		}

		void OnEnable()
		{
			// Both indicators start hidden each time the panel is enabled, and only
			// UpdateCountdown shows them.
			this.m_countDownText.gameObject.SetActive(false);
			this.m_counterImage.gameObject.SetActive(false);

			if (gameObject.activeInHierarchy && SoundManager.instance)
			{
				SoundManager.instance.PlayInGameMusic();
			}
		}

		public void UpdateCountdown(int value)
		{

			if (value > 0)
			{
				SoundManager.instance.PlayUI(8);
			}
			else if (value == 0)
			{
				SoundManager.instance.PlayUI(9);
			}

			if (value > 0)
			{
				if (!this.m_counterImage.gameObject.activeInHierarchy)
				{
					this.m_counterImage.gameObject.SetActive(true);
				}

				this.m_counterImage.sprite = this.m_counterSprite[value - 1];
			}
			else if (value == 0)
			{
				this.m_counterImage.gameObject.SetActive(false);

				if (!this.m_countDownText.gameObject.activeInHierarchy)
				{
					this.m_countDownText.gameObject.SetActive(true);
				}

				this.m_countDownText.text = string.Empty;
			}
			else
			{
				this.m_countDownText.text = string.Empty;
			}
		}
	}
}
