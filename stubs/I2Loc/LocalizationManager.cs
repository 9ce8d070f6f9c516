// Stand-in for I2 Localization (I2.Loc): src only imports the namespace (BR/UI/*PackButton*, GUIPurchaseStarterPack) and calls nothing in it.
namespace I2.Loc
{
    public static class LocalizationManager
    {
    }
}
