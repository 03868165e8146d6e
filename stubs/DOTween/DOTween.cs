// Stand-in for the DOTween tween library: the list of live tweens, advanced once a frame by a
// hidden runner object, and Kill by target.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tweener> s_Tweens = new List<Tweener>();
        static DOTweenRunner s_Runner;

        /// <summary>
        /// Stops every live tween whose target is targetOrId; with complete, each first jumps to
        /// its end value and runs its OnComplete. Returns how many were killed.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null)
            {
                return 0;
            }
            int killed = 0;
            foreach (Tweener tween in s_Tweens.ToArray())
            {
                if (!tween.active || !ReferenceEquals(tween.target, targetOrId))
                {
                    continue;
                }
                Remove(tween);
                killed++;
                if (complete && !tween.TargetGone)
                {
                    tween.WriteEnd();
                    tween.onComplete?.Invoke();
                }
            }
            return killed;
        }

        internal static void Add(Tweener tween)
        {
            EnsureRunner();
            s_Tweens.Add(tween);
        }

        internal static bool IsRunner(DOTweenRunner runner)
        {
            return ReferenceEquals(s_Runner, runner);
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tweener tween in s_Tweens.ToArray())
            {
                if (!tween.active)
                {
                    continue;
                }
                if (tween.TargetGone)
                {
                    Remove(tween);
                    continue;
                }
                if (tween.Advance(deltaTime))
                {
                    Remove(tween);
                    tween.onComplete?.Invoke();
                }
            }
        }

        static void Remove(Tweener tween)
        {
            tween.active = false;
            s_Tweens.Remove(tween);
        }

        static void EnsureRunner()
        {
            if (s_Runner != null)
            {
                return;
            }
            foreach (Tweener tween in s_Tweens.ToArray())
            {
                if (tween.TargetGone)
                {
                    Remove(tween);
                }
            }
            s_Runner = new GameObject("[DOTween]").AddComponent<DOTweenRunner>();
        }
    }
}
