// Stand-in for UnityEngine.Cloth (Unity engine): an on/off switch only; no cloth simulation.
namespace UnityEngine
{
    public sealed class Cloth : Component
    {
        public bool enabled { get; set; } = true;
    }
}
