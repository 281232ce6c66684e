// Stand-in for the DOTween tweening library: a tween moves a value from where it is to the end
// value over the duration, evenly, one step each frame of the engine stand-in, through the getter
// and setter it is given. As in the library's safe mode, a tween whose target is gone stops.
using System;
using DG.Tweening.Core;
using DG.Tweening.Core.Surrogates;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Core.Surrogates
{
    public struct Vector2Wrapper
    {
        public Vector2 value;

        public static implicit operator Vector2(Vector2Wrapper v)
        {
            return v.value;
        }

        public static implicit operator Vector2Wrapper(Vector2 v)
        {
            return new Vector2Wrapper { value = v };
        }
    }
}

namespace DG.Tweening
{
    public class Tweener
    {
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = getter();
            return Run(duration, t => setter(from + (endValue - from) * t));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            Vector2 from = getter();
            return Run(duration, t => setter(Lerp(from, endValue, t)));
        }

        public static Tweener To(DOGetter<Vector2Wrapper> getter, DOSetter<Vector2Wrapper> setter, Vector2 endValue, float duration)
        {
            Vector2 from = getter();
            return Run(duration, t => setter(Lerp(from, endValue, t)));
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        internal static Tweener Run(float duration, Action<float> apply)
        {
            float elapsed = 0f;
            Engine.EveryFrame(() =>
            {
                elapsed += Time.deltaTime;
                // t grows in step with elapsed time and reaches the setter unchanged, whereas the
                // library by default shapes it with its OutQuad ease.
                float t = duration <= 0f ? 1f : Math.Min(1f, elapsed / duration);
                try
                {
                    apply(t);
                }
                catch (NullReferenceException)
                {
                    return false;
                }
                return t < 1f;
            });
            return new Tweener();
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored here; in DOTween, true rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = target.anchoredPosition3D;
            return DOTween.Run(duration, t => target.anchoredPosition3D = new Vector3(from.x + (endValue.x - from.x) * t,
                from.y + (endValue.y - from.y) * t, from.z + (endValue.z - from.z) * t));
        }
    }
}
