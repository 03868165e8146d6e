/*
 * Plays a transition animation chosen by tag, with an optional completion callback.
 */
using System;

namespace RenlaNia.UI
{
    public interface IUIViewTransitionAnim
    {
        void PlayTransitionAnim(string clipTag, Action callback = null);
    }
}
