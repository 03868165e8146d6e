/*
 * Toast-style view: Show recentres it, fades it in over 0.3 s and holds it for 3 s. It then fades
 * out over 0.3 s and passes the view's name to closeCallback.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace RenlaNia.UI
{
    public class MessageView : UIView
    {
        public virtual void Show(string msg, string title = null, object args = null,Action<string> closeCallback = null)
        {
            rectTransform.anchoredPosition = Vector2.zero;
            canvasGroup.DOFade(0, 0.3f).From().OnComplete(() => {
                WaitForSecondsDo(3f, () =>
                {
                    canvasGroup.DOFade(0, 0.3f).OnComplete(() =>
                    {
                        closeCallback?.Invoke(ViewName);
                    });
                });
            });
        }
    }
}
