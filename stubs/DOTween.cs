// Stand-in for DOTween (DG.Tweening): frame-driven tweens, eases, loops, ids, SetRelative, OnComplete and sequences, as src/ uses them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only these eases exist here; DOTween's Ease has many more, such as the Cubic, Elastic and
    /// Bounce families.
    /// </summary>
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, InOutSine, InQuart, OutQuart, InBack, OutBack }
    /// <summary>
    /// DOTween also has LoopType.Incremental, which is absent here.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// DOTween's RotateMode also has WorldAxisAdd and LocalAxisAdd. FastBeyond360 here tweens
    /// straight to the given Euler angles.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public abstract class Tween
    {
        internal object id, target;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool unscaled, relative, started, killed, done;
        internal TweenCallback onComplete;
        internal float startAt;
        internal double elapsed;

        internal abstract float Duration { get; }
        internal float Full => loops < 0 ? float.PositiveInfinity : loops * Duration;
        internal virtual void Start() { }
        internal abstract void Goto(float time);

        // Place in the current loop (0..1), reversed on a Yoyo's odd loops.
        internal float LoopFrac(float time, float d)
        {
            int n; float f;
            if (loops > 0 && time >= loops * d) { n = loops - 1; f = 1; }
            else if (d <= 0) { n = 0; f = 1; }
            else { n = (int)(time / d); f = time / d - n; }
            return loopType == LoopType.Yoyo && (n & 1) == 1 ? 1 - f : f;
        }

        internal void Step(float dt)
        {
            if (target is UnityEngine.Object o && !o) { Kill(); return; }
            if (!started) { started = true; Start(); }
            elapsed += dt;
            float full = Full;
            if (elapsed >= full - 1e-5) elapsed = full; // 50 frames of 0.02f end a 1 s tween
            Goto((float)elapsed);
            if (elapsed >= full) { onComplete?.Invoke(); Kill(); }
        }

        public void Kill()
        {
            if (killed) return;
            killed = true;
            DOTween.live.Remove(this);
            if (this is Sequence s) foreach (var c in s.items) c.Kill();
        }
    }

    public class Tweener : Tween
    {
        internal float duration;
        internal Action start;
        internal Action<float> apply;
        internal override float Duration => duration;
        internal override void Start() => start?.Invoke();
        internal override void Goto(float time) => apply(DOTween.Eval(ease, LoopFrac(time, duration)));
    }

    public class Sequence : Tween
    {
        internal readonly List<Tween> items = new List<Tween>();
        float dur, last;
        internal override float Duration => dur;

        public Sequence Append(Tween t) => Add(t, dur);
        public Sequence Join(Tween t) => Add(t, last);

        Sequence Add(Tween t, float at)
        {
            if (started || killed || t == null) return this;
            DOTween.live.Remove(t);
            t.startAt = last = at;
            items.Add(t);
            dur = Math.Max(dur, at + t.Full);
            return this;
        }

        internal override void Goto(float time)
        {
            float local = LoopFrac(time, dur) * dur;
            foreach (var c in items.ToArray())
            {
                if (c.killed || local < c.startAt && !c.started) continue;
                if (c.target is UnityEngine.Object o && !o) { c.Kill(); continue; }
                if (!c.started) { c.started = true; c.Start(); }
                float full = c.Full, ct = local >= dur ? full : Math.Clamp(local - c.startAt, 0, full);
                c.Goto(ct);
                if (ct >= full && !c.done) { c.done = true; c.onComplete?.Invoke(); }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> live = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween { live.Add(t); return t; }

        public static Sequence Sequence() => Add(new Sequence());

        public static int Kill(object targetOrId)
        {
            int n = 0;
            if (targetOrId != null)
                foreach (var t in live.ToArray())
                    if (!t.killed && (Equals(t.id, targetOrId) || Equals(t.target, targetOrId))) { t.Kill(); n++; }
            return n;
        }

        internal static void Tick()
        {
            foreach (var t in live.ToArray())
                if (!t.killed) t.Step(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        internal static void Reset()
        {
            foreach (var t in live.ToArray()) t.Kill();
            live.Clear();
        }

        // Penner's equations; 0 and 1 map exactly.
        internal static float Eval(Ease e, float t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            const float s = 1.70158f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1) / 2;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: t -= 1; return 1 - t * t * t * t;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                default: return t * (2 - t);
            }
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) =>
            ShortcutExtensions.F(null, duration, () => from, x => onVirtualUpdate(x), to);
    }

    public static class ShortcutExtensions
    {
        internal static Tweener F(object target, float d, Func<float> get, Action<float> set, float end)
        {
            var t = new Tweener { target = target, duration = d };
            float s = 0, e = 0;
            t.start = () => { s = get(); e = t.relative ? s + end : end; };
            t.apply = p => set(p == 1 ? e : s + (e - s) * p);
            return DOTween.Add(t);
        }

        static Tweener V(object target, float d, Func<Vector3> get, Action<Vector3> set, Vector3 end, bool fast = false)
        {
            var t = new Tweener { target = target, duration = d };
            Vector3 s = default, e = default;
            t.start = () => { s = get(); e = t.relative ? s + end : fast ? new Vector3(Near(s.x, end.x), Near(s.y, end.y), Near(s.z, end.z)) : end; };
            t.apply = p => set(p == 1 ? e : s + (e - s) * p);
            return DOTween.Add(t);
        }

        // End angle moved by whole turns to within 180 of the start.
        static float Near(float s, float e)
        {
            float d = (e - s) % 360;
            return s + (d > 180 ? d - 360 : d < -180 ? d + 360 : d);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d) =>
            V(t, d, () => t.localPosition, v => t.localPosition = v, end);
        public static Tweener DOLocalMoveX(this Transform t, float end, float d) =>
            F(t, d, () => t.localPosition.x, x => { var p = t.localPosition; p.x = x; t.localPosition = p; }, end);
        public static Tweener DOScale(this Transform t, Vector3 end, float d) =>
            V(t, d, () => t.localScale, v => t.localScale = v, end);
        public static Tweener DOScale(this Transform t, float end, float d) => t.DOScale(Vector3.one * end, d);
        public static Tweener DOScaleX(this Transform t, float end, float d) =>
            F(t, d, () => t.localScale.x, x => { var p = t.localScale; p.x = x; t.localScale = p; }, end);
        public static Tweener DOScaleY(this Transform t, float end, float d) =>
            F(t, d, () => t.localScale.y, y => { var p = t.localScale; p.y = y; t.localScale = p; }, end);
        public static Tweener DORotate(this Transform t, Vector3 endEuler, float d, RotateMode mode = RotateMode.Fast) =>
            V(t, d, () => t.eulerAngles, v => t.rotation = Quaternion.Euler(v), endEuler, mode == RotateMode.Fast);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endEuler, float d, RotateMode mode = RotateMode.Fast) =>
            V(t, d, () => t.localEulerAngles, v => t.localRotation = Quaternion.Euler(v), endEuler, mode == RotateMode.Fast);
        public static Tweener DOAnchorPosY(this RectTransform t, float end, float d) =>
            F(t, d, () => t.anchoredPosition.y, y => { var p = t.anchoredPosition; p.y = y; t.anchoredPosition = p; }, end);
        public static Tweener DOFade(this CanvasGroup g, float endAlpha, float d) =>
            F(g, d, () => g.alpha, a => g.alpha = a, endAlpha);
        public static Tweener DOFade(this Graphic g, float endAlpha, float d) =>
            F(g, d, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endAlpha);
    }
}
