/*
 * Shows the level objective in a text field, replacing # with the quantity for the star the player
 * is working toward. The text is blanked again after a delay passed to WaitAndCall: 10 at start
 * and 5 after each progress update.
 */
using UnityEngine;

public class GUIMissions : MonoBehaviour
{
    [SerializeField] UnityEngine.UI.Text objectiveText;

    public void Start()
    {
        Level level = FindObjectOfType<Level>();

        objectiveText.text = string.Empty;
        if (level)
        {
            objectiveText.text = level.objectiveDescription.Replace("#", level.firstStarQuantity.ToString());
            this.WaitAndCall(() => { objectiveText.text = string.Empty; }, 10f);
        }
    }

    public void OnLevelProgressUpdated(Level level)
    {
        if (level)
        {
            // Progress below 1 targets the first star, below 2 the second, and anything else the
            // third; for example, 1.4 shows secondStarQuantity.
            if (level.progress < 1f)
            {
                objectiveText.text = level.objectiveDescription.Replace("#", level.firstStarQuantity.ToString());
            }
            else if (level.progress < 2f)
            {
                objectiveText.text = level.objectiveDescription.Replace("#", level.secondStarQuantity.ToString());
            }
            else
            {
                objectiveText.text = level.objectiveDescription.Replace("#", level.thirdStarQuantity.ToString());
            }

            this.WaitAndCall(() => { objectiveText.text = string.Empty; }, 5f);
        }
    }
}
