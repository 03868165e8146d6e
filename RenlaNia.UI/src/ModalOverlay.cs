/*
 * Base for modal overlays: it stores the UIManager passed to SetViewManager for subclasses to use,
 * and offers enter, animated exit and instant exit hooks that do nothing by default.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace RenlaNia.UI
{
    public abstract class ModalOverlay : UIBehaviour
    {
        protected UIManager uiManager;

        public void SetViewManager(UIManager uiMgr)
        {
            this.uiManager = uiMgr;
        }

        public virtual void Enter(System.Action<ModalOverlay> callback = null)
        {
        }

        public virtual void Exit(System.Action<ModalOverlay> callback = null)
        {
        }

        public virtual void ExitNow() { }

    }
}
