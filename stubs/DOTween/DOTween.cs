// Stand-in for DOTween (DG.Tweening), the tweening plug-in: tweens of transforms, colours, fills, the
// camera's field of view and plain values, with eases, delays, loops and callbacks, advanced by the
// engine stand-in's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease { Linear, InSine, OutQuad, OutCubic, InBack, OutBack, InOutBack }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast }

    public class Tweener
    {
        internal readonly Object target;
        internal bool killed, angles, from;
        internal Func<float, Vector3> wave;
        readonly Func<float[]> get;
        readonly Action<float[]> set;
        readonly float duration;
        float[] start, end, change;
        double elapsed;
        float delay;
        int loops = 1;
        LoopType loopType;
        Ease ease = Ease.OutQuad; // the plug-in's default ease
        AnimationCurve curve;
        Action onComplete, onUpdate;
        bool started;

        internal Tweener(Object target, Func<float[]> get, Action<float[]> set, float[] end, float duration)
        {
            this.target = target; this.get = get; this.set = set; this.end = end; this.duration = duration;
        }

        public Tweener SetEase(Ease e) { ease = e; curve = null; return this; }
        public Tweener SetEase(AnimationCurve c) { curve = c; return this; }
        public Tweener SetLoops(int count, LoopType type = LoopType.Restart) { loops = count; loopType = type; return this; }
        public Tweener SetDelay(float d) { delay = d; return this; }
        public Tweener OnComplete(Action a) { onComplete = a; return this; }
        public Tweener OnUpdate(Action a) { onUpdate = a; return this; }

        // The start value is read when the tween starts: after its delay, or at once for From(). A
        // tween without an end value (punch, shake) ends where it started.
        internal void Start()
        {
            started = true;
            float[] now = get();
            if (from) { start = end; end = now; } else { start = now; end ??= now; }
            change = new float[end.Length];
            for (int i = 0; i < end.Length; i++)
            {
                float d = end[i] - start[i];
                change[i] = angles ? d - 360 * MathF.Round(d / 360) : d;
            }
        }

        internal void Update(float dt)
        {
            if (target is Object o && o == null) { killed = true; return; }
            elapsed += dt;
            double t = elapsed - delay;
            if (t < 0) return;
            if (!started) Start();
            bool done = loops >= 0 && t >= duration * loops;
            int loop = done ? loops - 1 : (int)(t / duration);
            Goto(loop, done ? 1 : (float)(t / duration - loop));
            if (onUpdate != null) Engine.Guard(onUpdate);
            if (done) Finish();
        }

        internal void Complete()
        {
            if (!started) Start();
            Goto(Math.Max(loops - 1, 0), 1);
            Finish();
        }

        void Finish()
        {
            killed = true;
            if (onComplete != null) Engine.Guard(onComplete);
        }

        internal void Goto(int loop, float f)
        {
            float p = loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - f : f;
            float e = p >= 1 ? 1 : p <= 0 ? 0 : curve != null ? curve.Evaluate(p) : Eval(p);
            int k = loopType == LoopType.Incremental ? loop : 0;
            Vector3 w = wave != null && e < 1 ? wave(e) : Vector3.zero;
            var v = new float[end.Length];
            for (int i = 0; i < v.Length; i++)
                v[i] = e == 1 && k == 0 ? end[i] : start[i] + change[i] * (k + e) + (i < 3 ? w[i] : 0);
            set(v);
        }

        float Eval(float p)
        {
            const float s = 1.70158f, s2 = s * 1.525f;
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.InSine: return 1 - MathF.Cos(p * MathF.PI / 2);
                case Ease.OutCubic: p -= 1; return p * p * p + 1;
                case Ease.InBack: return p * p * ((s + 1) * p - s);
                case Ease.OutBack: p -= 1; return p * p * ((s + 1) * p + s) + 1;
                case Ease.InOutBack:
                    p *= 2;
                    if (p < 1) return p * p * ((s2 + 1) * p - s2) / 2;
                    p -= 2;
                    return (p * p * ((s2 + 1) * p + s2) + 2) / 2;
                default: return p * (2 - p);
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tweener> tweens = new List<Tweener>();

        static DOTween()
        {
            Engine.Updating += () =>
            {
                foreach (Tweener t in tweens.ToArray())
                    if (!t.killed) Engine.Guard(() => t.Update(Time.deltaTime));
                tweens.RemoveAll(t => t.killed);
            };
            Engine.Resetting += tweens.Clear;
        }

        internal static Tweener Add(Tweener t)
        {
            tweens.Add(t);
            return t;
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            ShortcutExtensions.Num(null, getter, setter, endValue, duration);

        /// <summary>
        /// DOTween's Kill returns how many tweens it stopped and matches tweens by id as well as by
        /// target, while this one returns nothing and stops only tweens whose target is this very
        /// object.
        /// </summary>
        public static void Kill(object target, bool complete = false)
        {
            foreach (Tweener t in tweens.ToArray())
            {
                if (t.killed || !ReferenceEquals(t.target, target)) continue;
                if (complete) t.Complete();
                t.killed = true;
            }
        }
    }

    public static class ShortcutExtensions
    {
        static float[] A(Vector3 v) => new[] { v.x, v.y, v.z };
        static Vector3 V(float[] a) => new Vector3(a[0], a[1], a[2]);

        static Tweener Vec(Object target, Func<Vector3> get, Action<Vector3> set, Vector3? end, float d, Func<float, Vector3> wave = null, bool angles = false) =>
            DOTween.Add(new Tweener(target, () => A(get()), a => set(V(a)), end.HasValue ? A(end.Value) : null, d) { wave = wave, angles = angles });

        internal static Tweener Num(Object target, Func<float> get, Action<float> set, float end, float d) =>
            DOTween.Add(new Tweener(target, () => new[] { get() }, a => set(a[0]), new[] { end }, d));

        // A decaying oscillation of `vibrato` swings, the backward ones scaled by elasticity.
        static Func<float, Vector3> Punch(Vector3 punch, int vibrato, float elasticity) => e =>
        {
            float s = MathF.Sin(2 * MathF.PI * vibrato * e);
            return punch * ((1 - e) * (s < 0 ? s * elasticity : s));
        };

        public static Tweener DOMove(this Transform t, Vector3 end, float d) =>
            Vec(t, () => t.position, v => t.position = v, end, d);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d, bool snapping = false) =>
            Vec(t, () => t.localPosition, v => t.localPosition = snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v, end, d);
        public static Tweener DOScale(this Transform t, Vector3 end, float d) =>
            Vec(t, () => t.localScale, v => t.localScale = v, end, d);
        public static Tweener DOScale(this Transform t, float end, float d) => t.DOScale(Vector3.one * end, d);
        public static Tweener DORotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast) =>
            Vec(t, () => t.eulerAngles, v => t.eulerAngles = v, end, d, null, true);
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast) =>
            Vec(t, () => t.localEulerAngles, v => t.localEulerAngles = v, end, d, null, true);

        // Moves to end while making numJumps arcs of jumpPower height.
        public static Tweener DOJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float d) =>
            Vec(t, () => t.position, v => t.position = v, end, d, e =>
            {
                // DOTween's DOJump returns a Sequence of separate tweens; here the arcs are a
                // vertical offset added to one Tweener.
                float f = e * numJumps % 1;
                return Vector3.up * (jumpPower * 4 * f * (1 - f));
            });

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1) =>
            Vec(t, () => t.localScale, v => t.localScale = v, null, d, Punch(punch, vibrato, elasticity));
        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1) =>
            Vec(t, () => t.localEulerAngles, v => t.localEulerAngles = v, null, d, Punch(punch, vibrato, elasticity), true);

        // Each axis swings `vibrato` times, the axes apart in phase by `randomness` degrees.
        public static Tweener DOShakeScale(this Transform t, float d, float strength, int vibrato, float randomness, bool fadeOut) =>
            Vec(t, () => t.localScale, v => t.localScale = v, null, d, e =>
            {
                // DOTween's shake picks random directions, with randomness setting how far they
                // may stray; here each axis is a fixed sine and randomness only shifts its phase,
                // so every run gives the same shake.
                float a = 2 * MathF.PI * vibrato * e, r = randomness * Mathf.Deg2Rad;
                return new Vector3(MathF.Sin(a), MathF.Sin(a + r), MathF.Sin(a + 2 * r)) * (strength * (fadeOut ? 1 - e : 1));
            });

        public static Tweener DOFade(this Graphic g, float end, float d) =>
            Num(g, () => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), end, d);
        public static Tweener DOFade(this Material m, float end, float d) =>
            Num(m, () => m.color.a, a => m.color = new Color(m.color.r, m.color.g, m.color.b, a), end, d);
        public static Tweener DOColor(this SpriteRenderer r, Color end, float d) =>
            DOTween.Add(new Tweener(r, () => new[] { r.color.r, r.color.g, r.color.b, r.color.a },
                c => r.color = new Color(c[0], c[1], c[2], c[3]), new[] { end.r, end.g, end.b, end.a }, d));
        public static Tweener DOFillAmount(this Image i, float end, float d) =>
            Num(i, () => i.fillAmount, f => i.fillAmount = f, end, d);
        public static Tweener DOFieldOfView(this Camera c, float end, float d) =>
            Num(c, () => c.fieldOfView, f => c.fieldOfView = f, end, d);

        // From(): the given value becomes the start, the current one the end, and the target is set at once.
        public static T From<T>(this T t) where T : Tweener
        {
            t.from = true;
            t.Start();
            t.Goto(0, 0);
            return t;
        }

        public static void DOKill(this Object target, bool complete = false) => DOTween.Kill(target, complete);
    }
}

namespace DG.Tweening.Plugins.Options
{
    // BuildManager names this namespace; nothing in it is used.
    internal static class Namespace { }
}
