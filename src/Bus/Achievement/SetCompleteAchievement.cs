/*
 * Unlocks an achievement when one particular character customization set, m_setChecked, becomes
 * complete. It subscribes to product stock changes only while the loaded achievement is
 * incomplete. Each change is filtered down to customization parts belonging to that set, and then
 * SetManager is asked whether the set is complete. On success, it reports 100% and broadcasts
 * achievementUnlock.
 */
using UnityEngine;
using BR.Store;

namespace Bus.Achievement
{
    public class SetCompleteAchievement : Achievement
    {
        [SerializeField]
        CharacterCustomizationSet m_setChecked;  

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
            
            // Only customization part products carry a set, so all other products are ignored.
            if (product is BusCharacterCustomizationPartProduct == false)
            {
                return;
            }
            
            // Parts outside any set can never complete one.
            if ((product as BusCharacterCustomizationPartProduct).set == CharacterCustomizationSet.None)
            {
                return;
            }

            var p = product as BusCharacterCustomizationPartProduct;
            // Changes to other sets cannot affect m_setChecked, which avoids a needless
            // completeness query.
            if (p.set != m_setChecked)
            {
                return;
            }

            // Completeness comes from SetManager, so this check holds after any part of the set
            // arrives, not only the last one.
            if (SetManager.Instance.IsSetComplete(m_setChecked))
            {
                ReportProgress(100.0f);
                Messenger.Broadcast<Achievement>(BusEvent.SocialEvents.achievementUnlock, this);
            }
        }
    }
}
