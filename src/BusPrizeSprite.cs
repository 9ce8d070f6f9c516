/*
 * Sprite-based prize. Each read of gObject puts a sprite on the object's SpriteRenderer: the
 * serialized sprite if set, otherwise one created from the Resources texture at IconsUI/Custom/
 * followed by storeId.
 */
using UnityEngine;

public class BusPrizeSprite : BusPrize
{
    #region Serialize

    [SerializeField]
    private Sprite m_sprite;

    #endregion

    #region Encapsulated vars

    public override GameObject gObject
    {
        get
        {
            if(m_sprite == null)
            {
                m_gObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Texture2D>("IconsUI/Custom/" + storeId).Create();
            }
            else
            {
                m_gObject.GetComponent<SpriteRenderer>().sprite = m_sprite;
            }

            return m_gObject.gameObject;
        }
    }

    #endregion
}
