using System;
using UnityEngine;

namespace AlbeTix.CrossPromotion
{
    /// <summary>
    /// Base of the cross-promotion views that CrossPromotionManager instantiates from its prefabs.
    /// The prefab's adType says which kind of ad it shows; adClosed is raised once, when the view
    /// goes away, whoever destroys it.
    /// </summary>
    public abstract class ACPView : MonoBehaviour
    {
        [SerializeField]
        AdType m_AdType;

        public event Action adClosed;

        public AdType adType
        {
            get { return m_AdType; }
            set { m_AdType = value; }
        }

        /// <summary>
        /// Nothing to do per frame in the base; views override it for their own input.
        /// </summary>
        protected virtual void Update()
        {
        }

        protected void DestroySelf()
        {
            Destroy(gameObject);
        }

        protected virtual void OnDestroy()
        {
            if (adClosed != null)
            {
                adClosed();
            }
        }
    }
}
