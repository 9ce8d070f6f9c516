// Stand-in for DOTween (DG.Tweening): src only imports the namespace (BR/UI/GUIPauseEndless.cs) and calls nothing in it, so no tween is written.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
