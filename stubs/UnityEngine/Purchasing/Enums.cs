// Stand-in for the enums of UnityEngine.Purchasing (Unity IAP package): product kinds and the store's answers.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        UserCancelled
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    /// <summary>Answer of SubscriptionInfo queries.</summary>
    public enum Result
    {
        True,
        False
    }
}
