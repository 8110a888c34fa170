// Stand-in for DOTween (DG.Tweening): DOScale, DORotate, DOKill, SetEase (the ease is kept, the motion is
// linear) and OnComplete. Tweens advance each frame through a hidden driver object.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset = 0, Linear = 1, InSine, OutSine, InOutSine, InQuad = 5, OutQuad = 6, InOutQuad, OutBack = 27 }

    public enum RotateMode { Fast = 0, FastBeyond360 = 1, WorldAxisAdd = 2, LocalAxisAdd = 3 }

    public abstract class Tween
    {
        internal Ease m_Ease = Ease.OutQuad;
        internal TweenCallback m_OnComplete;
        internal Component m_Target;
        internal float m_Duration, m_Elapsed;
        internal abstract void Apply(float t);
    }

    public abstract class Tweener : Tween { }

    sealed class Vector3Tweener : Tweener
    {
        internal Vector3 m_From, m_To;
        internal System.Action<Vector3> m_Set;
        internal override void Apply(float t) { m_Set(Vector3.Lerp(m_From, m_To, t)); }
    }

    sealed class TweenDriver : MonoBehaviour
    {
        internal static TweenDriver s_Instance;
        internal static readonly List<Tween> s_Tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (s_Instance == null)
            {
                s_Tweens.Clear();
                s_Instance = new GameObject("[DOTween]").AddComponent<TweenDriver>();
            }
            s_Tweens.Add(t);
        }

        internal static void Finish(Tween t)
        {
            s_Tweens.Remove(t);
            t.Apply(1f);
            t.m_OnComplete?.Invoke();
        }

        void Update()
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (!s_Tweens.Contains(t)) continue;
                if (t.m_Target == null) { s_Tweens.Remove(t); continue; }
                t.m_Elapsed += Time.deltaTime;
                if (t.m_Elapsed >= t.m_Duration) Finish(t);
                else t.Apply(t.m_Elapsed / t.m_Duration);
            }
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Start(Transform target, Vector3 from, Vector3 to, float duration, System.Action<Vector3> set)
        {
            var t = new Vector3Tweener { m_Target = target, m_From = from, m_To = to, m_Duration = duration, m_Set = set };
            TweenDriver.Add(t);
            return t;
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Start(target, target.localScale, endValue, duration, v => target.localScale = v);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = target.localEulerAngles;
            // Every mode lerps the Euler angles component by component. Fast does not take
            // DOTween's shortest turn: from y 350 to 10 it swings back 340 degrees rather than
            // forward 20. FastBeyond360 acts as Fast, and WorldAxisAdd adds to local angles like
            // LocalAxisAdd.
            Vector3 to = mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd ? from + endValue : endValue;
            return Start(target, from, to, duration, v => target.localEulerAngles = v);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            var killed = TweenDriver.s_Tweens.FindAll(t => t.m_Target == target || (target != null && t.m_Target == target.transform));
            foreach (var t in killed)
            {
                if (complete) TweenDriver.Finish(t);
                else TweenDriver.s_Tweens.Remove(t);
            }
            return killed.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }
    }
}
