/*
 * Fills the share panel from the game that is running. In a mission it hides the distance display,
 * sets the level title with the level number, and lights stars by progress. Otherwise it hides the
 * stars and shows the distance as a whole number.
 */
using UnityEngine;

public class UIShareManager : MonoBehaviour {

    [SerializeField]
    private GameObject[] m_stars = null;

    [SerializeField]
    private Language.Components.StringTMSettings m_numberLevel = null;

    [SerializeField]
    private GameObject m_panelUI = null;

    [SerializeField]
    private GameObject m_objStars = null;

    [SerializeField]
    private UnityEngine.UI.Text m_distanceTxt = null;

    [SerializeField]
    private GameObject m_objDist = null;

    public void Start()
    {
        if(BR.MissionGameRules.current != null)
        {
            Level currentLevel = BR.MissionGameRules.current.currentLevel;
            m_objDist.gameObject.SetActive(false);
            m_numberLevel.SetIdString("global_leveltitle_lbl", currentLevel.levelNumber.ToString());

            for (int i = 0; i < 3; i++)
            {
                // Star i lights when progress is at least i + 1, so progress 2 lights the first
                // two of the three stars. m_stars needs at least three entries.
                m_stars[i].SetActive(currentLevel.progress >= (i + 1));
            }
        }
        else
        {
            m_objStars.SetActive(false);
            // The cast drops the fraction, so a distance of 123.9 shows as 123.
            m_distanceTxt.text = ((int) GameRules.current.distanceValue).ToString();
        }
    }

}
