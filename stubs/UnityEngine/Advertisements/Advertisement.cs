// Stand-in for Unity Ads (UnityEngine.Advertisements): src only imports the namespace (RaltaBex/BR2/UIDebugExtension.cs) and calls nothing in it.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
    }
}
