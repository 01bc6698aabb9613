// Stand-in for DOTween (DG.Tweening), which cannot be had here: a small working replacement
// written from the project's callers. A tween moves its value from start to end over its
// duration after its delay (linear), honours loops (count, -1 forever; Restart, Yoyo,
// Incremental), runs OnComplete at its end and can be killed; a sequence runs its parts in order.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, OutBack, InBack, OutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onComplete;
        internal float elapsed;
        internal bool killed, paused, completed, inSequence;

        internal float Total => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        /// <summary>Puts the tween at a time since it began (delay included).</summary>
        internal abstract void Goto(float time);

        internal void Finish()
        {
            if (completed) return;
            completed = true;
            if (!float.IsInfinity(Total)) Goto(Total);
            onComplete?.Invoke();
        }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) Finish();
            killed = true;
        }
        public bool IsActive() => !killed;
        public void Pause() => paused = true;
        public void Play() => paused = false;
        public void Restart() { elapsed = 0; completed = false; paused = false; killed = false; Goto(0); TweenManager.Add(this); }
    }

    public class Tweener : Tween
    {
        readonly Func<float[]> m_get;
        readonly Action<float[], float[], float, int> m_set;   // start, end, t (0..1), loop index
        float[] m_start;
        readonly float[] m_end;
        int m_lastLoop;

        internal Tweener(object target, float duration, float[] end, Func<float[]> get, Action<float[], float[], float, int> set)
        {
            this.target = target;
            this.duration = duration;
            m_end = end;
            m_get = get;
            m_set = set;
            TweenManager.Add(this);
        }

        internal override void Goto(float time)
        {
            if (time < delay) return;
            if (m_start == null) m_start = m_get();
            float d = duration <= 0 ? 1e-6f : duration;
            float local = time - delay;
            int loop = (int)(local / d);
            if (loops >= 0 && loop >= loops) loop = loops - 1;
            float t = Math.Min(1f, (local - loop * d) / d);
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            m_lastLoop = loop;
            m_set(m_start, m_end, t, loopType == LoopType.Incremental ? loop : 0);
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> m_parts = new List<(float, Tween)>();
        float m_lastStart;

        internal Sequence() { TweenManager.Add(this); }

        public Sequence Append(Tween t) { return Insert(duration, t); }
        public Sequence Join(Tween t) { return Insert(m_lastStart, t); }
        public Sequence Insert(float at, Tween t)
        {
            t.inSequence = true;
            TweenManager.Remove(t);
            m_parts.Add((at, t));
            m_lastStart = at;
            duration = Math.Max(duration, at + t.Total);
            return this;
        }

        internal override void Goto(float time)
        {
            float local = time - delay;
            if (local < 0) return;
            foreach (var p in m_parts)
            {
                if (p.tween.killed || local < p.at) continue;
                p.tween.Goto(Math.Min(local - p.at, p.tween.Total));
                if (!p.tween.completed && local - p.at >= p.tween.Total)
                {
                    p.tween.completed = true;
                    p.tween.onComplete?.Invoke();
                }
            }
        }
    }

    static class TweenManager
    {
        static readonly List<Tween> s_tweens = new List<Tween>();
        static bool s_hooked;

        internal static void Add(Tween t)
        {
            if (!s_hooked) { s_hooked = true; Engine.LateTick += Tick; }
            if (!s_tweens.Contains(t)) s_tweens.Add(t);
        }
        internal static void Remove(Tween t) => s_tweens.Remove(t);
        internal static IEnumerable<Tween> Of(object target) => s_tweens.Where(t => t.target == target && !t.killed).ToArray();

        static void Tick(float dt)
        {
            if (dt < 0) { s_tweens.Clear(); return; }
            foreach (Tween t in s_tweens.ToArray())
            {
                if (t.killed) { s_tweens.Remove(t); continue; }
                if (t.paused) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.killed = true; s_tweens.Remove(t); continue; }
                t.elapsed += dt;
                if (t.elapsed >= t.Total)
                {
                    s_tweens.Remove(t);
                    t.Finish();
                    t.killed = true;
                }
                else t.Goto(t.elapsed);
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenManager.Of(target)) { t.Kill(complete); n++; }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType type) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = type; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween => t;
    }

    /// <summary>The DO... shortcuts on transforms and UI, as the project calls them.</summary>
    public static class ShortcutExtensions
    {
        static float[] ToFloats(Vector3 v) => new[] { v.x, v.y, v.z };
        static Vector3 Interpolate(float[] a, float[] b, float t, int loop) =>
            new Vector3(a[0] + (b[0] - a[0]) * (t + loop), a[1] + (b[1] - a[1]) * (t + loop), a[2] + (b[2] - a[2]) * (t + loop));

        static Tweener VectorTween(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            new Tweener(target, duration, ToFloats(end), () => ToFloats(get()), (a, b, t, loop) => set(Interpolate(a, b, t, loop)));

        static Tweener AxisTween(Transform tr, bool local, int axis, float end, float duration)
        {
            Func<Vector3> get = () => local ? tr.localPosition : tr.position;
            Action<Vector3> set = v => { if (local) tr.localPosition = v; else tr.position = v; };
            return new Tweener(tr, duration, new[] { end }, () => new[] { ToFloats(get())[axis] }, (a, b, t, loop) =>
            {
                Vector3 v = get();
                float x = a[0] + (b[0] - a[0]) * (t + loop);
                if (axis == 0) v.x = x; else if (axis == 1) v.y = x; else v.z = x;
                set(v);
            });
        }

        // Blendable tweens add their change to the value instead of setting it.
        static Tweener BlendTween(object target, Func<Vector3> get, Action<Vector3> set, Vector3 by, float duration)
        {
            Vector3 applied = Vector3.zero;
            return new Tweener(target, duration, ToFloats(by), () => new float[3], (a, b, t, loop) =>
            {
                Vector3 now = Interpolate(a, b, t, loop);
                set(get() + now - applied);
                applied = now;
            });
        }

        public static Tweener DOMove(this Transform tr, Vector3 end, float duration, bool snapping = false) =>
            VectorTween(tr, () => tr.position, v => tr.position = v, end, duration);
        public static Tweener DOMoveX(this Transform tr, float end, float duration, bool snapping = false) => AxisTween(tr, false, 0, end, duration);
        public static Tweener DOMoveY(this Transform tr, float end, float duration, bool snapping = false) => AxisTween(tr, false, 1, end, duration);
        public static Tweener DOLocalMove(this Transform tr, Vector3 end, float duration, bool snapping = false) =>
            VectorTween(tr, () => tr.localPosition, v => tr.localPosition = v, end, duration);
        public static Tweener DOLocalMoveX(this Transform tr, float end, float duration, bool snapping = false) => AxisTween(tr, true, 0, end, duration);
        public static Tweener DOLocalMoveY(this Transform tr, float end, float duration, bool snapping = false) => AxisTween(tr, true, 1, end, duration);
        public static Tweener DOScale(this Transform tr, Vector3 end, float duration) =>
            VectorTween(tr, () => tr.localScale, v => tr.localScale = v, end, duration);
        public static Tweener DOScale(this Transform tr, float end, float duration) => DOScale(tr, new Vector3(end, end, end), duration);
        public static Tweener DORotate(this Transform tr, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            VectorTween(tr, () => Signed(tr.eulerAngles), v => tr.eulerAngles = v, end, duration);
        public static Tweener DOLocalRotate(this Transform tr, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            VectorTween(tr, () => Signed(tr.localEulerAngles), v => tr.localEulerAngles = v, end, duration);
        static Vector3 Signed(Vector3 e) => new Vector3(e.x > 180 ? e.x - 360 : e.x, e.y > 180 ? e.y - 360 : e.y, e.z > 180 ? e.z - 360 : e.z);

        public static Tweener DOBlendableLocalMoveBy(this Transform tr, Vector3 by, float duration, bool snapping = false) =>
            BlendTween(tr, () => tr.localPosition, v => tr.localPosition = v, by, duration);
        public static Tweener DOBlendableScaleBy(this Transform tr, Vector3 by, float duration) =>
            BlendTween(tr, () => tr.localScale, v => tr.localScale = v, by, duration);
        public static Tweener DOBlendableRotateBy(this Transform tr, Vector3 by, float duration, RotateMode mode = RotateMode.Fast) =>
            BlendTween(tr, () => tr.localEulerAngles, v => tr.localEulerAngles = v, by, duration);

        /// <summary>Moves to end while hopping numJumps times jumpPower high.</summary>
        public static Tweener DOLocalJump(this Transform tr, Vector3 end, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            new Tweener(tr, duration, ToFloats(end), () => ToFloats(tr.localPosition), (a, b, t, loop) =>
                tr.localPosition = Interpolate(a, b, t, 0) + new Vector3(0, jumpPower * Math.Abs((float)Math.Sin(Math.PI * numJumps * t)), 0));

        /// <summary>Shakes the scale around its start and ends where it began.</summary>
        public static Tweener DOShakeScale(this Transform tr, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true) =>
            new Tweener(tr, duration, new float[3], () => ToFloats(tr.localScale), (a, b, t, loop) =>
            {
                float k = t >= 1 ? 0 : strength * (float)Math.Sin(2 * Math.PI * vibrato * t) * (1 - t);
                tr.localScale = new Vector3(a[0] + k, a[1] + k, a[2] + k);
            });

        static Tweener Fade(object target, Func<float> get, Action<float> set, float end, float duration) =>
            new Tweener(target, duration, new[] { end }, () => new[] { get() }, (a, b, t, loop) => set(a[0] + (b[0] - a[0]) * t));

        public static Tweener DOFade(this Graphic g, float end, float duration) =>
            Fade(g, () => g.color.a, v => { Color c = g.color; c.a = v; g.color = c; }, end, duration);
        public static Tweener DOFade(this AudioSource s, float end, float duration) =>
            Fade(s, () => s.volume, v => s.volume = v, end, duration);

        /// <summary>Types the text out over the duration.</summary>
        public static Tweener DOText(this Text text, string end, float duration)
        {
            end = end ?? "";
            return new Tweener(text, duration, new float[1], () => new float[1], (a, b, t, loop) =>
                text.text = end.Substring(0, (int)Math.Round(end.Length * t)));
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOPause(this Component target)
        {
            int n = 0;
            foreach (Tween t in TweenManager.Of(target)) { t.Pause(); n++; }
            return n;
        }
    }

    /// <summary>A path tween set up in the Inspector: its waypoints, relative to where it starts.</summary>
    public class DOTweenPath : MonoBehaviour
    {
        public float duration = 1f;
        public List<Vector3> wps = new List<Vector3>();
        Vector3 m_origin;
        bool m_hasOrigin;
        Tween m_tween;

        public void DORestart()
        {
            if (!m_hasOrigin) { m_origin = transform.localPosition; m_hasOrigin = true; }
            m_tween?.Kill();
            transform.localPosition = m_origin;
            if (wps.Count == 0) return;
            Sequence s = DOTween.Sequence();
            foreach (Vector3 p in wps) s.Append(transform.DOLocalMove(m_origin + p, duration / wps.Count));
            m_tween = s;
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>DOTween's core namespace; the scripts import it without using a type from it.</summary>
    public static class CoreNamespace { }
}
