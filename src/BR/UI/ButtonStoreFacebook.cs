/*
 * Store-scroll page that offers a Facebook login. On Start it removes a page from the surrounding
 * scroll and destroys itself when Facebook is inactive or BusFacebookManager.LoginOnce returns
 * true. A successful login from the connect button also removes the page from the scroll.
 */
using BR.Facebook;
using Facebook;
using UnityEngine;
using UnityEngine.UI.Extensions;


namespace BR.UI
{
    public class ButtonStoreFacebook : MonoBehaviour
    {
        protected void Start()
        {
            bool loginOnce = BusFacebookManager.LoginOnce();

            if (!BusFacebookManager.isFacebookActive || loginOnce)
            {
                RemoveItemFromScroll();
                Destroy(gameObject);
            }
        }

        public void ConnectButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            Singleton<FacebookManagerBase<BusUserData>>.Instance.Login(success =>
            {
                if (success)
                {
                    RemoveItemFromScroll();
                }
            });
        }

        void RemoveItemFromScroll()
        {
            var scroll = gameObject.GetComponentInParent<HorizontalScrollSnap>();
            GameObject go;
            // The page is removed by the fixed index 3 in the HorizontalScrollSnap, and the object
            // handed back through out is not used.
            scroll.RemoveChild(3, out go);
        }
    }
}
