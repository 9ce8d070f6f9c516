// Stand-in for the SimpleScrollSnap package: the namespace the game imports (it calls nothing in it), with the package's component.
namespace SimpleScrollSnap
{
    public class SimpleScrollSnap : UnityEngine.MonoBehaviour { }
}
