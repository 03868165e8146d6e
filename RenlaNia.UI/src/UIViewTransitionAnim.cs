/*
 * Default transition that plays no animation and calls the callback, if any, right away.
 */
using UnityEngine.EventSystems;
using System;

namespace RenlaNia.UI
{
    public abstract class UIViewTransitionAnim : UIBehaviour, IUIViewTransitionAnim
    {
        public virtual void PlayTransitionAnim(string clipTag, Action callback = null)
        {
            if(callback == null)
                return;

            callback();
        }
    }
}
