// Stand-in for the DOTween tween library: the callback a tween runs when it completes.
namespace DG.Tweening
{
    public delegate void TweenCallback();
}
