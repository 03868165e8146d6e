/*
 * Static helpers that find and cache the root Canvas and its CanvasScaler, convert screen pixels
 * to canvas units using the scaler's reference resolution, and stretch a RectTransform over a safe
 * area given in pixels. A cache is filled again only when it reads as null, for example after the
 * cached object has been destroyed.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RenlaNia.UI
{
    public class UIManagerEvent : UnityEvent { }

    public static class UIUtil
    {
        private static Canvas m_RootCanvas;
        private static UnityEngine.UI.CanvasScaler m_RootCanvasScaler;

        public static Canvas GetRootCanvas()
        {
            if (m_RootCanvas == null)
            {
                // Stops at the first root canvas in the returned array.
                var allCanvas = Object.FindObjectsOfType<Canvas>();

                for (int i = 0; i < allCanvas.Length; i++)
                {
                    if (allCanvas[i].isRootCanvas)
                    {
                        m_RootCanvas = allCanvas[i];
                        break;
                    }
                }
            }

            return m_RootCanvas;
        }

        public static UnityEngine.UI.CanvasScaler GetRootCanvasScaler()
        {
            if (m_RootCanvasScaler == null)
            {
                var rootCanvas = GetRootCanvas();
                m_RootCanvasScaler = rootCanvas != null ? rootCanvas.GetComponent<UnityEngine.UI.CanvasScaler>() : null;
            }

            return m_RootCanvasScaler;
        }

        //Calculate canvas scale with pixels
        public static float GetPixelsToCanvasScale()
        {
            var rootCanvasScaler = GetRootCanvasScaler();
            // With no scaler found, one pixel is taken as one canvas unit.
            if (rootCanvasScaler == null)
                return 1;

            var refResolution = rootCanvasScaler.referenceResolution;

            var ratio = new Vector2(refResolution.x / Screen.width, refResolution.y / Screen.height);

            float scaleFactor = 1;
            // When the reference is wider than the screen, the width ratio is used; otherwise the
            // height ratio is used. For example, a 1080x1920 reference on a 720x1920 screen gives
            // 1080/720 = 1.5 canvas units per pixel.
            if (refResolution.x / refResolution.y > (float)Screen.width / Screen.height)
                scaleFactor = ratio.x;
            else
                scaleFactor = ratio.y;

            return scaleFactor;
        }

        public static void FitToScreenSafeArea(RectTransform rectTransform, Rect safeArea)
        {
            // A safe area that reaches past the screen edges is replaced by the full screen.
            if (safeArea.xMax > Screen.width || safeArea.yMax > Screen.height)
                safeArea = new Rect(0, 0, Screen.width, Screen.height);

            var scaleFactor = GetPixelsToCanvasScale();

            rectTransform.anchorMin = new Vector2(0, 0);
            rectTransform.anchorMax = new Vector2(1, 1);

            // Turns pixel insets into canvas-unit offsets; the bottom inset is the safe area's bottom
            // edge, since the safe area's origin is the screen's bottom-left.
            rectTransform.offsetMin = new Vector2(safeArea.x * scaleFactor, safeArea.yMin * scaleFactor);
            // The top inset is the screen height minus the safe area's top edge.
            rectTransform.offsetMax = new Vector2(-(Screen.width - safeArea.xMax) * scaleFactor, -(Screen.height - safeArea.yMax) * scaleFactor);
        }
    }
}
