/// <summary>
/// Internal push ids 0 to 2, matching ConstGUI.Push's first three values.
/// </summary>
enum PushType
{
    starterpack1  = 0,
    starterpack2,
    coinspack,
}
