/*
 * Store card that shows its preview as a sprite: after the base setup binds the product, the given
 * sprite becomes the icon image.
 */
namespace BR.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ButtonStoreCustomSprite : ButtonStoreCustomBase<Sprite>
    {
        [SerializeField]
        private Image m_iconSprite;

        public override void Setting(string id, Sprite obj)
        {
            base.Setting(id, obj);
            m_iconSprite.sprite = obj;
        }
    }

}
