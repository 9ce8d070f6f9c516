/*
 * Unlocks an achievement on the first purchase of a product that is neither a BusIAPProduct nor a
 * BusPremiumProduct. It listens for purchases only while the platform reports the achievement as
 * not yet completed.
 */
using UnityEngine;
using Bus.Achievement.Plugin;
using BR.Store;
using AlbeTix.Store;
using UnityEngine.SocialPlatforms;

namespace Bus.Achievement
{
    public class BuyAnyProductNoIAPAchievement : Achievement
    {
        /// <summary>
        /// Guards AddListeners and RemoveListeners, so the purchase handler is subscribed at most
        /// once and is unsubscribed only when it was subscribed.
        /// </summary>
        private bool m_isAddedListeners;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveListeners();
        }

        protected override void AchievementInitialized(IAchievement achievement)
        {
            base.AchievementInitialized(achievement);

            // A null result or an already completed achievement leaves the handler unsubscribed.
            if (achievement != null && !achievement.completed)
            {
                AddListeners();
            }
        }

        protected void AddListeners()
        {
            if (!m_isAddedListeners)
            {
                m_isAddedListeners = true;
                Messenger.AddListener<Product>((uint)BusEvent.InventoryEvents.ProductPurchased, OnProductPurchased);
            }
        }

        protected void RemoveListeners()
        {
            if (m_isAddedListeners)
            {
                m_isAddedListeners = false;
                Messenger.RemoveListener<Product>((uint)BusEvent.InventoryEvents.ProductPurchased, OnProductPurchased);
            }
        }

        void OnProductPurchased(Product product)
        {
            if (!(product is BusIAPProduct) && !(product is BusPremiumProduct))
            {
                // Reports 100 as the progress value, then unsubscribes, so later purchases report
                // nothing more.
                ReportProgress(100, null);
                RemoveListeners();

                Messenger.Broadcast<Achievement>((uint)BusEvent.SocialEvents.achievementUnlock, this);
            }
        }
    }
}
