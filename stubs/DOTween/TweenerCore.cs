// Stand-in for DG.Tweening.Core.TweenerCore, DOGetter/DOSetter and the plug-in option structs (DOTween): a value tween through a getter and a setter.
using System;

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// This struct is empty here; DOTween's FloatOptions holds the snapping flag.
    /// </summary>
    public struct FloatOptions { }
    public struct NoOptions { }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly DOGetter<T2> getter;
        readonly DOSetter<T2> setter;
        readonly Func<T2, T2, float, T2> lerp;
        readonly T2 endValue;
        T2 startValue;

        internal TweenerCore(object target, DOGetter<T2> getter, DOSetter<T2> setter, T2 endValue, float duration, Func<T2, T2, float, T2> lerp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup() { startValue = getter(); }
        internal override void Apply(float easedTime) { setter(lerp(startValue, endValue, easedTime)); }
    }
}
