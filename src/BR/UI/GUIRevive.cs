/*
 * Revive screens. GUIRevive adds nothing to its sub-GUI base. The endless and mission variants
 * extend AGUIRevive to show how far the player is from a target. The endless screen switches its
 * text groups in Awake from the highscore checker, then fills the distance gap in Start. The
 * mission screen fills the quantity still needed for the current star and animates the level
 * progress bar.
 */
using UnityEngine;

namespace BR.UI
{
	public class GUIRevive : global::UI.GUISubGUIBase
	{
	}
	
	public class GUIReviveEndless : AGUIRevive
	{
		[SerializeField]
		Language.Components.StringTMSettings m_descriptionMetersText;
		
		[SerializeField]
		GameObject m_highScoreTexts;
		
		[SerializeField]
		GameObject m_noHighScoreTexts;
		
		
		protected override void Awake()
		{
			base.Awake();
			
			var _highscoreChecker = FindObjectOfType<BR.Endless.HighscoreChecker>();
			
			// Exactly one of the two text groups ends up active.
			if ( _highscoreChecker.highscoreMadeInCurrentRun )
			{
				m_highScoreTexts.SetActive(true);
				m_noHighScoreTexts.SetActive(false); 
			}
			else
			{
				m_noHighScoreTexts.SetActive(true);
				m_highScoreTexts.SetActive(false); 
			}
		}
		
		protected override void Start()
		{
			base.Start();
			
			// Both values are truncated to int before subtracting. Example: a best of 1250.7 and a
			// current distance of 980.2 give 1250 - 980 = 270, formatted as currency for the
			// current language.
			int _bestHighscore = (int)(FilePlayerPrefs.GetFloat("HighScore", 0f));
			int _currentPlayerScore = (int)(EndlessGameRules.current.distanceValue);
			
			// The gap is written only when the meters text object is itself active.
			if ( m_descriptionMetersText.gameObject.activeSelf )
			{
				m_descriptionMetersText.SetIdString("guireviveendless_descriptionnohighscore_lbl_2", Language.LanguageUtils.ConvertNumberToCurrency(_bestHighscore - _currentPlayerScore, Language.LanguageSettings.currentLanguage));
			}
		}
	}
	
	public class GUIReviveMissions : AGUIRevive
	{
		[SerializeField]
		SliderController m_levelProgress;
		
		[SerializeField]
		Language.Components.StringTMSettings m_descriptionText;
		
		
		protected override void Start()
		{
			base.Start();
			
			Level level = FindObjectOfType<Level>();

			// Example: progress 1.4 takes secondStarQuantity; if that is 30 and progressQuantity
			// is 22, the text shows 8. A progress of 3 or more matches no branch, so numStars
			// stays 0.
			float numStars = 0;
			
			if (level.progress < 1f)
            {
                numStars = level.firstStarQuantity;
            }
            else if (level.progress < 2f)
            {
                numStars = level.secondStarQuantity;
            }
            else if (level.progress < 3f)
            {
                numStars = level.thirdStarQuantity;
            }
			
			m_descriptionText.SetIdString("guirevivemissions_" + level.objectiveDescription, (int)(numStars - level.progressQuantity));
			
			m_levelProgress.LerpValueAnimated(level.progress);
		}
	}
}
