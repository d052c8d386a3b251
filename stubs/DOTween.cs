// Stand-in for the DOTween plug-in (DG.Tweening), not DOTween's code: small real tweens driven by Host.Tweening.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these three eases exist in this stub; DOTween's Ease enum has many more, so other names
    /// won't compile against it.
    /// </summary>
    public enum Ease { Linear, OutBack, InBack }

    public enum LoopType { Restart, Yoyo }

    /// <summary>Base of tweens and sequences. Time runs from the frame after creation.</summary>
    public abstract class Tween
    {
        internal float duration;          // one loop
        internal int loops = 1;           // -1 = for ever
        internal LoopType loopType = LoopType.Restart;
        internal Ease? ease;              // null = the library's default (out-quad)
        internal bool playing = true;
        internal bool killed;
        internal bool started;
        internal float elapsed;
        internal Sequence parent;
        internal int bornFrame;

        internal bool Infinite { get { return loops < 0; } }
        internal float TotalDuration { get { return Infinite ? float.PositiveInfinity : duration * Math.Max(1, loops); } }

        /// <summary>Advances by dt; returns true when finished (or dead).</summary>
        internal abstract bool Advance(float dt);
        /// <summary>Jumps to the end state (callbacks of a sequence fire).</summary>
        internal abstract void GoToEnd();
    }

    /// <summary>A tween of one value of one target.</summary>
    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Action begin;            // captures the start value
        readonly Action<float> apply;     // sets the value at a position (eased, may overshoot)

        internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            this.begin = begin;
            this.apply = apply;
            DOTween.Add(this);
        }

        internal bool TargetAlive { get { return target != null; } }

        internal override bool Advance(float dt)
        {
            if (killed) return true;
            if (!TargetAlive) { killed = true; return true; }
            if (!started) { started = true; begin(); }
            elapsed += dt;
            if (duration <= 0f || (!Infinite && elapsed >= TotalDuration))
            {
                apply(EndPosition());
                return true;
            }
            int loop = (int)(elapsed / duration);
            float local = (elapsed - loop * duration) / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) local = 1f - local;
            apply(Eased(local));
            return false;
        }

        internal override void GoToEnd()
        {
            if (killed || !TargetAlive) return;
            if (!started) { started = true; begin(); }
            apply(EndPosition());
        }

        float EndPosition()
        {
            bool back = loopType == LoopType.Yoyo && !Infinite && loops % 2 == 0;
            return back ? Eased(0f) : Eased(1f);
        }

        float Eased(float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                default: return -t * (t - 2f); // out-quad
            }
        }
    }

    /// <summary>Steps played one after the other: tweens, callbacks, intervals.</summary>
    public class Sequence : Tween
    {
        class Step { public Tween tween; public TweenCallback callback; public float interval; }

        readonly List<Step> steps = new List<Step>();
        int cursor;
        float inStep; // time spent in the current interval

        internal Sequence() { DOTween.Add(this); }

        public Sequence Append(Tween t)
        {
            if (t == null) return this;
            DOTween.Remove(t);
            t.parent = this;
            if (t.loops < 0) t.loops = 1; // a nested tween cannot loop for ever
            steps.Add(new Step { tween = t });
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            if (callback != null) steps.Add(new Step { callback = callback });
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            steps.Add(new Step { interval = Math.Max(0f, interval) });
            return this;
        }

        /// <summary>
        /// Loops, loop type and ease set on a Sequence are never read here, so a sequence plays its
        /// steps once; in DOTween, sequences loop and ease like tweens.
        /// </summary>
        internal override bool Advance(float dt)
        {
            if (killed) return true;
            started = true;
            float left = dt;
            while (cursor < steps.Count)
            {
                if (killed) return true; // a callback killed this sequence
                Step st = steps[cursor];
                if (st.callback != null)
                {
                    cursor++;
                    DOTween.Invoke(st.callback);
                    continue;
                }
                if (st.tween != null)
                {
                    Tween t = st.tween;
                    if (t.killed) { cursor++; continue; }
                    if (t is Tweener tw && !tw.TargetAlive) { killed = true; return true; }
                    // A nested Sequence never gets a duration, so its TotalDuration is 0 and it
                    // jumps to its end at once, whereas DOTween plays a nested sequence over its
                    // steps' time.
                    float need = t.TotalDuration - t.elapsed;
                    if (left >= need)
                    {
                        t.GoToEnd();
                        t.elapsed = t.TotalDuration;
                        left -= need;
                        cursor++;
                        continue;
                    }
                    t.Advance(left);
                    return false;
                }
                float rest = st.interval - inStep;
                if (left >= rest) { left -= rest; inStep = 0f; cursor++; continue; }
                inStep += left;
                return false;
            }
            return true;
        }

        internal override void GoToEnd()
        {
            while (!killed && cursor < steps.Count)
            {
                Step st = steps[cursor++];
                if (st.callback != null) DOTween.Invoke(st.callback);
                else if (st.tween != null) st.tween.GoToEnd();
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static int lastFrame;

        static DOTween()
        {
            Host.Tweening += Update;
        }

        public static Sequence Sequence() { return new Sequence(); }

        internal static void Add(Tween t)
        {
            CheckReset();
            t.bornFrame = Time.frameCount;
            active.Add(t);
        }

        // Host.Reset puts the frame counter back to 0: the tweens of the old world are dropped then.
        static void CheckReset()
        {
            int frame = Time.frameCount;
            if (frame < lastFrame)
            {
                foreach (Tween t in active) t.killed = true;
                active.Clear();
            }
            lastFrame = frame;
        }

        internal static void Remove(Tween t) { active.Remove(t); }

        internal static void Invoke(TweenCallback cb)
        {
            // As DOTween's safe mode: an error inside a callback is logged (Host.Exceptions), the tweens go on.
            try { cb(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Update(float dt)
        {
            CheckReset();
            int frame = Time.frameCount;
            foreach (Tween t in active.ToArray())
            {
                if (t.killed) { active.Remove(t); continue; }
                if (!t.playing || t.bornFrame >= frame) continue; // new ones start next frame
                if (t.Advance(dt)) { t.killed = true; active.Remove(t); }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t != null)
            {
                t.loops = loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Accepts a null or dead tween.</summary>
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && !t.killed) t.playing = false;
            return t;
        }

        /// <summary>Accepts a null or dead tween. complete = jump to the end first.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete) t.GoToEnd();
            t.killed = true;
            DOTween.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        static float L(float a, float b, float p) { return a + (b - a) * p; }

        static Vector3 L(Vector3 a, Vector3 b, float p)
        {
            return new Vector3(L(a.x, b.x, p), L(a.y, b.y, p), L(a.z, b.z, p));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default(Vector3);
            return new Tweener(target, duration, () => from = target.localScale,
                p => target.localScale = L(from, endValue, p));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.localPosition.x, p =>
            {
                Vector3 v = target.localPosition;
                float x = L(from, endValue, p);
                target.localPosition = new Vector3(snapping ? (float)Math.Round(x) : x, v.y, v.z);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.localPosition.y, p =>
            {
                Vector3 v = target.localPosition;
                float y = L(from, endValue, p);
                target.localPosition = new Vector3(v.x, snapping ? (float)Math.Round(y) : y, v.z);
            });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.anchoredPosition.y, p =>
            {
                Vector2 v = target.anchoredPosition;
                float y = L(from, endValue, p);
                target.anchoredPosition = new Vector2(v.x, snapping ? (float)Math.Round(y) : y);
            });
        }

        static Color L(Color a, Color b, float p)
        {
            return new Color(L(a.r, b.r, p), L(a.g, b.g, p), L(a.b, b.b, p), L(a.a, b.a, p));
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color from = default(Color);
            return new Tweener(target, duration, () => from = target.color, p => target.color = L(from, endValue, p));
        }

        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            Color from = default(Color);
            return new Tweener(target, duration, () => from = target.color, p => target.color = L(from, endValue, p));
        }

        /// <summary>
        /// Shakes localEulerAngles towards punch and back, vibrato swings, fading out, ending at the start.
        /// elasticity (0..1) is how far the swings go past the start on the other side.
        /// </summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 from = default(Vector3);
            int swings = Math.Max(1, vibrato);
            float back = Math.Max(0f, Math.Min(1f, elasticity));
            Tweener t = new Tweener(target, duration, () => from = target.localEulerAngles, p =>
            {
                p = Math.Max(0f, Math.Min(1f, p));
                // The swing is a sine fading with 1 - p: vibrato 10 gives 10 half-swings, and the
                // reverse swings are scaled by elasticity. DOTween builds the punch as a path of
                // waypoints instead, so exact angles differ.
                float w = (float)Math.Sin(p * Math.PI * swings) * (1f - p);
                if (w < 0f) w *= back;
                target.localEulerAngles = new Vector3(from.x + punch.x * w, from.y + punch.y * w, from.z + punch.z * w);
            });
            t.ease = Ease.Linear;
            return t;
        }
    }
}
