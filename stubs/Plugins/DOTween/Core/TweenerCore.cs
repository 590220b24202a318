// Stand-in for DOTween's TweenerCore and its getter/setter delegates: tweens one value from its start to an end value.
using System;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly DOGetter<T1> _getter;
        private readonly DOSetter<T1> _setter;
        private readonly T2 _endValue;
        private readonly Func<T1, T2, float, T1> _interpolate;
        private T1 _startValue;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> interpolate)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _interpolate = interpolate;
            this.duration = duration;
        }

        /// <summary>
        /// The start value is read when the delay has passed, as DOTween does.
        /// </summary>
        internal override void Startup()
        {
            _startValue = _getter();
        }

        internal override void Apply(float t)
        {
            _setter(_interpolate(_startValue, _endValue, t));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions
    {
    }
}
