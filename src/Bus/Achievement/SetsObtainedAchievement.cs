/*
 * Unlocks an achievement once every set in m_sets is complete. It subscribes to product stock
 * changes while the loaded achievement is incomplete. Each change that touches one of the listed
 * sets triggers a check of all of them through SetManager. When all are complete, it reports 100%,
 * unsubscribes and broadcasts achievementUnlock.
 */
using System.Collections.Generic;
using UnityEngine;
using BR.Store;

namespace Bus.Achievement
{
    public class SetsObtainedAchievement : Achievement
    {
        [SerializeField]
        List<CharacterCustomizationSet> m_sets;  

        bool m_isAddedListeners = false;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveListeners();
        }

        protected override void AchievementInitialized(UnityEngine.SocialPlatforms.IAchievement achievement)
        {
            base.AchievementInitialized(achievement);
            // A null or completed achievement leaves this instance unsubscribed.
            if (achievement != null && achievement.completed == false)
            {
                AddListeners();
            }
        }

        protected void AddListeners()
        {
            if (m_isAddedListeners == false)
            {
                m_isAddedListeners = true;
                Messenger.AddListener<AlbeTix.Store.Product>(BusEvent.InventoryEvents.ProductStockChanged, ProductStockChanged);
            }
        }

        protected void RemoveListeners()
        {
            if (m_isAddedListeners == true)
            {
                m_isAddedListeners = false;
                Messenger.RemoveListener<AlbeTix.Store.Product>(BusEvent.InventoryEvents.ProductStockChanged, ProductStockChanged);
            }
        }

        void ProductStockChanged(AlbeTix.Store.Product product)
        {
            if (_achievementManager.authenticated == false)
            {
                return;
            }
            
            // Non-part products have no set and are skipped.
            if (product is BusCharacterCustomizationPartProduct == false)
            {
                return;
            }
            
            // Parts belonging to no set cannot advance the achievement.
            if ((product as BusCharacterCustomizationPartProduct).set == CharacterCustomizationSet.None)
            {
                return;
            }

            var p = product as BusCharacterCustomizationPartProduct;
            // Only a change to a listed set can change the outcome; an empty m_sets always returns
            // here.
            if (!m_sets.Contains(p.set))
            {
                return;
            }

            
            var isAllSetComplete = true;
            // Stops at the first incomplete set; for example, with three sets where only the last
            // listed is incomplete, the loop fails on its first check.
            for (int i = m_sets.Count - 1; i >= 0; i--)
            {
                if (SetManager.Instance.IsSetComplete(m_sets[i]) == false)
                {
                    isAllSetComplete = false;
                    break;
                }
            }
            if (isAllSetComplete)
            {
                ReportProgress(100.0f);
                RemoveListeners();
                Messenger.Broadcast<Achievement>(BusEvent.SocialEvents.achievementUnlock, this);
            }
        }
    }
}
