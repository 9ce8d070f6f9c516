/*
 * Currency kinds numbered 0 to 7; the trailing max entry is 8, their count.
 */
namespace BR.Store
{
    public enum CurrencyType
    {
        virtualCoin,
        premiumCoin,
        characterCoin,
        boardCoin,
        hatCoin,
        shoesCoin,
        shirtCoin,
        pantCoin,
        max
    }
}
