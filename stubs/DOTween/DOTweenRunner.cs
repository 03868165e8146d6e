// Stand-in for the DOTween tween library: the hidden component whose Update advances every live
// tween once a frame.
using UnityEngine;

namespace DG.Tweening
{
    internal class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            if (DOTween.IsRunner(this))
            {
                DOTween.Step(Time.deltaTime);
            }
        }
    }
}
