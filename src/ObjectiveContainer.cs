/*
 * Fills an objective panel from the scene's Level, showing an empty or completed marker for each
 * of three stars. It sets the description by an id built from the objective, together with the
 * quantity for the next unearned star.
 */
using UnityEngine;
using Language.Components;

public class ObjectiveContainer : MonoBehaviour
{
    [SerializeField] private GameObject[] m_stars;
    [SerializeField] private GameObject[] m_starsCompleted;
    [SerializeField] private StringTMSettings m_descriptionString;

	void Start ()
    {
        Level level = FindObjectOfType<Level>();

        // Star i counts as completed once maxProgress reaches i + 1, so 1.5 completes only the
        // first star. Both arrays need at least three entries.
        for (int i = 0; i < 3; i++)
        {
            m_stars[i].SetActive(level.maxProgress < i + 1);
            m_starsCompleted[i].SetActive(level.maxProgress >= i + 1);            
        }

        m_descriptionString.SetIdString("guipausemissions_" + level.objectiveDescription, level.maxProgress < 1f ? level.firstStarQuantity : level.maxProgress < 2f ? level.secondStarQuantity : level.thirdStarQuantity);
    }
	
}
