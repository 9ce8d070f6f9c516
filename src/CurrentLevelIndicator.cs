/*
 * Creates the marker for the player's current level on the level map. When the player is logged in
 * to Facebook it uses the Facebook variant and fills its picture with the player's own photo;
 * otherwise it uses the plain animated indicator.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using BR.Facebook;

public class CurrentLevelIndicator : UIBehaviour
{
    [SerializeField]
    private Animation m_animIndicatorNormal;
    [SerializeField]
    private Animation m_animIndicatorFacebook;

    public Animation GetInstanceCurrentIndicator(Transform parent)
    {
        if (BusFacebookManager.Instance.isPlayerLogged)
        {
            return GetIndicatorFacebook(parent);
        }
        else
        {
            return GetIndicatorNormal(parent);
        }
    }

    private Animation GetIndicatorFacebook(Transform parent)
    {
        // The clone is parented to the parent of the given transform, not to the transform itself,
        // and takes that parent's local space because worldPositionStays is false.
        Animation newIndicator = Instantiate(m_animIndicatorFacebook, parent.parent, false);
        // Assumes the prefab has a child at UserScale/UserPicture with an Image; the sprite is set
        // later by the callback, so the indicator can be returned before the picture arrives.
        Image userImage = newIndicator.transform.Find("UserScale/UserPicture").GetComponent<Image>();
        BusFacebookManager.Instance.GetUserPicture(BusFacebookManager.Instance.userLocalId, 
            (Sprite sprite)=> 
            {
                userImage.sprite = sprite;
            });

        return newIndicator;
    }

    private Animation GetIndicatorNormal(Transform parent)
    {
        return Instantiate(m_animIndicatorNormal, parent.parent, false);
    }
}    
