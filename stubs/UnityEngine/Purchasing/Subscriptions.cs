// Stand-in for UnityEngine.Purchasing.SubscriptionManager/SubscriptionInfo (Unity IAP package): reads the stand-in
// store's receipt; a subscription is active from its purchase for the period the test paid for.
using System;

namespace UnityEngine.Purchasing
{
    public class SubscriptionManager
    {
        readonly Product m_product;

        public SubscriptionManager(Product product, string intro_json)
        {
            m_product = product;
        }

        public SubscriptionInfo getSubscriptionInfo()
        {
            if (m_product == null || !m_product.hasReceipt) throw new InvalidOperationException("SubscriptionManager: the product has no receipt.");
            if (m_product.definition.type != ProductType.Subscription) throw new InvalidOperationException("SubscriptionManager: " + m_product.definition.id + " is not a subscription.");
            return new SubscriptionInfo(m_product.purchaseDate + m_product.subscriptionPeriod);
        }
    }

    public class SubscriptionInfo
    {
        readonly DateTime m_expireDate;

        internal SubscriptionInfo(DateTime expireDate)
        {
            m_expireDate = expireDate;
        }

        /// <summary>True until the end of the period paid for.</summary>
        public Result isSubscribed() => DateTime.UtcNow < m_expireDate ? Result.True : Result.False;
    }
}
