/*
 * Shared enums for view kinds, popup sorting layers, transition effects, easing choices and layer
 * names.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace RenlaNia.UI
{
    public enum ViewType
    {
        Screen, Window, Widget, SubView, None
    }

    /// <summary>
    /// PopupSorter sorts by these values ascending, so Message popups go above Loading, Loading
    /// above Effect, and so on. Any integer passed to the int RegisterChild overload, such as 150,
    /// sorts between the two named layers around it.
    /// </summary>
    public enum PopupSortingLayer
    {
        MaskLow = 0,
        Dialog = 100,
        Widget = 200,
        Mask = 300,
        Effect = 400,
        Loading = 500,
        Message = 600,
    }

    /// <summary>
    /// None is 0 and the other members count up from 1 in declaration order, so inserting a member
    /// renumbers every member after it.
    /// </summary>
    public enum EffectType
    {
        None = 0,
        FadeIn,
        FadeOut,
        ZoomOut,
        ZoomIn,
        ZoomOutFadeOut,
        ZoomInFadeIn,

        FromRight,
        FromLeft,
        FromTop,
        FromBottom,
        FromRightFadeIn,
        FromLeftFadeIn,
        FromTopFadeIn,
        FromBottomFadeIn,
        ToRight,
        ToLeft,
        ToTop,
        ToBottom,
        ToRightFadeOut,
        ToLeftFadeOut,
        ToTopFadeOut,
        ToBottomFadeOut,
    }
    public enum EffectEase
    {
        InQuad,
        OutQuad,
        InOutQuad,

        InCubic,
        OutCubic,
        InOutCubic,

        InQuart,
        OutQuart,
        InOutQuart,

        InQuint,
        OutQuint,
        InOutQuint,

        InSine,
        OutSine,
        InOutSine,

        InExpo,
        OutExpo,
        InOutExpo,

        InCirc,
        OutCirc,
        InOutCirc,

        InBounce,
        OutBounce,
        InOutBounce,

        InBack,
        OutBack,
        InOutBack,

        InElastic,
        OutElastic,
        InOutElastic,

        Linear,

        CustomCurve

    }

    public enum LayerName
    {
        Screen = 1,
        Popup = 2,
    }
}
