// Stand-in for the DOTween plug-in: tweens and sequences that move a value to its end over their duration in the engine's frame loop, then run their callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each tween adds itself to DOTween's list when it is built, and that also hooks Tick to
    /// EngineLoop.OnFrame. Each tick moves every live tween on by EngineLoop.FrameTime, kills it
    /// when it completes or its target is destroyed, and drops killed tweens from the list. A
    /// Sequence takes its parts out of that list and advances them itself, one after another,
    /// handing the time left over from one part to the next.
    /// </summary>
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InBack,
        OutBack,
        InOutBack
    }

    /// <summary>Restart goes back to the start value each loop; Yoyo runs back and forth; Incremental is run as Restart here.</summary>
    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd
    }

    /// <summary>
    /// A running tween. Each frame (EngineLoop.OnFrame) it moves on by EngineLoop.FrameTime; when
    /// its duration has passed it sets the end value, then runs onComplete after the last loop
    /// (never with infinite loops) and is killed. A tween whose target was destroyed is killed.
    /// </summary>
    public abstract class Tween
    {
        private const float Epsilon = 1e-4f;

        public object target { get; internal set; }
        public TweenCallback onComplete;
        public TweenCallback onKill;

        internal float mDuration;
        internal int mLoops = 1;
        internal LoopType mLoopType = LoopType.Restart;
        internal Ease mEase = Ease.OutQuad;
        internal bool mKilled;
        internal bool mComplete;
        internal Sequence mParent;
        private int mCompletedLoops;

        public bool active
        {
            get { return !mKilled; }
        }

        /// <summary>Moves on by dt seconds; returns the time left over once complete, or -1 while running.</summary>
        internal float Advance(float dt)
        {
            while (true)
            {
                float left = AdvanceOnce(dt);
                if (left < 0f)
                {
                    return -1f;
                }
                mCompletedLoops++;
                if (mLoops >= 0 && mCompletedLoops >= Math.Max(1, mLoops))
                {
                    mComplete = true;
                    Run(onComplete);
                    return left;
                }
                NextLoop();
                if (left <= 0f || LoopDuration() <= 0f)
                {
                    return -1f;
                }
                dt = left;
            }
        }

        /// <summary>Back to the state before the first frame (a Sequence does this to its parts each loop).</summary>
        internal void ResetAll()
        {
            mCompletedLoops = 0;
            mComplete = false;
            Rewind();
        }

        internal void Complete()
        {
            if (mComplete)
            {
                return;
            }
            GoToEnd();
            mComplete = true;
            Run(onComplete);
        }

        internal void DoKill(bool complete)
        {
            if (mKilled)
            {
                return;
            }
            if (complete)
            {
                Complete();
            }
            mKilled = true;
            Run(onKill);
        }

        internal static bool IsGone(object o)
        {
            return o is UnityEngine.Object uo && uo == null;
        }

        internal static float Progress(float elapsed, float duration)
        {
            return elapsed >= duration - Epsilon ? 1f : elapsed / duration;
        }

        internal static void Run(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogError("DOTween callback error: " + e);
            }
        }

        internal abstract float AdvanceOnce(float dt);
        internal abstract void NextLoop();
        internal abstract void Rewind();
        internal abstract void GoToEnd();
        internal abstract float LoopDuration();
        internal abstract bool IsTargetGone();

        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine:
                    return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InQuad:
                    return t * t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InBack:
                    return t * t * ((s + 1f) * t - s);
                case Ease.OutBack:
                    return (t - 1f) * (t - 1f) * ((s + 1f) * (t - 1f) + s) + 1f;
                case Ease.InOutBack:
                {
                    const float s2 = s * 1.525f;
                    float u = 2f * t;
                    return u < 1f ? u * u * ((s2 + 1f) * u - s2) / 2f : ((u - 2f) * (u - 2f) * ((s2 + 1f) * (u - 2f) + s2) + 2f) / 2f;
                }
                default:
                    return t * (2f - t);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        /// <summary>Sets the value the tween starts from and puts the target there now (DOTween rewinds).</summary>
        public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1f);
    }

    /// <summary>A tween of one value of type T, read and written through the target's property.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> mGetter;
        private readonly Action<T> mSetter;
        private readonly Func<T, T, float, T> mLerp;
        private readonly Func<T, T, T> mEndFrom;
        private readonly T mEndValue;
        private T mStart;
        private T mEnd;
        private bool mStarted;
        private bool mForward = true;
        private float mElapsed;

        /// <param name="endFrom">Gives the end value from the start value (for relative tweens); null = endValue.</param>
        public ValueTweener(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> endFrom = null)
        {
            this.target = target;
            mGetter = getter;
            mSetter = setter;
            mEndValue = endValue;
            mDuration = duration;
            mLerp = lerp;
            mEndFrom = endFrom;
            DOTween.Add(this);
        }

        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
        {
            T start;
            if (newStartValue is T typed)
            {
                start = typed;
            }
            else if (typeof(T) == typeof(float) && newStartValue is IConvertible)
            {
                start = (T)(object)Convert.ToSingle(newStartValue);
            }
            else
            {
                Debug.LogWarning("DOTween ChangeStartValue: incorrect newStartValue type " + (newStartValue == null ? "null" : newStartValue.GetType().Name));
                return this;
            }
            if (newDuration > 0f)
            {
                mDuration = newDuration;
            }
            Begin(start);
            mElapsed = 0f;
            mForward = true;
            Set(mStart);
            return this;
        }

        private void Begin(T start)
        {
            mStarted = true;
            mStart = start;
            mEnd = mEndFrom != null ? mEndFrom(start, mEndValue) : mEndValue;
        }

        private void Set(T value)
        {
            if (!IsTargetGone())
            {
                mSetter(value);
            }
        }

        internal override float AdvanceOnce(float dt)
        {
            if (!mStarted)
            {
                Begin(mGetter());
            }
            mElapsed += dt;
            float p = mDuration > 0f ? Progress(mElapsed, mDuration) : 1f;
            if (p >= 1f)
            {
                Set(mForward ? mEnd : mStart);
                return Math.Max(0f, mElapsed - mDuration);
            }
            float e = Evaluate(mEase, p);
            Set(mForward ? mLerp(mStart, mEnd, e) : mLerp(mEnd, mStart, e));
            return -1f;
        }

        internal override void NextLoop()
        {
            mElapsed = 0f;
            if (mLoopType == LoopType.Yoyo)
            {
                mForward = !mForward;
            }
            else
            {
                Set(mStart);
            }
        }

        internal override void Rewind()
        {
            mElapsed = 0f;
            mForward = true;
            if (mStarted)
            {
                Set(mStart);
            }
        }

        internal override void GoToEnd()
        {
            if (!mStarted)
            {
                Begin(mGetter());
            }
            Set(mEnd);
        }

        internal override float LoopDuration()
        {
            return mDuration;
        }

        internal override bool IsTargetGone()
        {
            return IsGone(target);
        }
    }

    /// <summary>Runs its parts one after another; its loops restart them all from their start values.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> mParts = new List<Tween>();
        private int mIndex;

        internal Sequence()
        {
            DOTween.Add(this);
        }

        internal void AppendPart(Tween t)
        {
            if (t == null || t == this || t.mParent != null)
            {
                return;
            }
            DOTween.Remove(t);
            t.mParent = this;
            mParts.Add(t);
        }

        /// <summary>
        /// The sequence's own mEase is never read here, so SetEase on a Sequence has no effect in
        /// this stub and each part keeps its own ease; in DOTween a Sequence's ease shapes its
        /// whole timeline.
        /// </summary>
        internal override float AdvanceOnce(float dt)
        {
            while (mIndex < mParts.Count)
            {
                float left = mParts[mIndex].Advance(dt);
                if (left < 0f)
                {
                    return -1f;
                }
                mIndex++;
                dt = left;
            }
            return dt;
        }

        /// <summary>
        /// A Yoyo loop type on a Sequence runs as Restart in this stub, because each new loop
        /// rewinds every part; DOTween plays a Yoyo sequence backwards on alternate loops.
        /// </summary>
        internal override void NextLoop()
        {
            Rewind();
        }

        internal override void Rewind()
        {
            for (int i = mParts.Count - 1; i >= 0; i--)
            {
                mParts[i].ResetAll();
            }
            mIndex = 0;
        }

        internal override void GoToEnd()
        {
            for (; mIndex < mParts.Count; mIndex++)
            {
                mParts[mIndex].Complete();
            }
        }

        internal override float LoopDuration()
        {
            float total = 0f;
            foreach (Tween t in mParts)
            {
                total += t.LoopDuration() * Math.Max(1, t.mLoops);
            }
            return total;
        }

        internal override bool IsTargetGone()
        {
            return mParts.Exists(t => t.IsTargetGone());
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> sTweens = new List<Tween>();

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Kills the running tweens whose target is this object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in sTweens.ToArray())
            {
                // Only the target is compared in this stub; DOTween also kills tweens whose id, as
                // set by SetId, equals targetOrId.
                if (!t.mKilled && Equals(t.target, targetOrId))
                {
                    t.DoKill(complete);
                    count++;
                }
            }
            sTweens.RemoveAll(t => t.mKilled);
            return count;
        }

        internal static void Add(Tween t)
        {
            sTweens.Add(t);
            // Subscribing again each time keeps one subscription even if the loop was reset.
            EngineLoop.OnFrame -= Tick;
            EngineLoop.OnFrame += Tick;
        }

        internal static void Remove(Tween t)
        {
            sTweens.Remove(t);
        }

        private static void Tick()
        {
            foreach (Tween t in sTweens.ToArray())
            {
                if (t.mKilled)
                {
                    continue;
                }
                if (t.IsTargetGone())
                {
                    t.DoKill(false);
                    continue;
                }
                try
                {
                    if (t.Advance(EngineLoop.FrameTime) >= 0f)
                    {
                        t.DoKill(false);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("DOTween tween error: " + e);
                    t.DoKill(false);
                }
            }
            sTweens.RemoveAll(t => t.mKilled);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.mEase = ease == Ease.Unset ? Ease.OutQuad : ease;
            return t;
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.mLoops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.mLoops = loops;
            t.mLoopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.AppendPart(t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null)
            {
                return;
            }
            t.DoKill(complete);
            DOTween.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        private static float LerpFloat(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        private static Vector2 LerpVector2(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(LerpFloat(a.x, b.x, t), LerpFloat(a.y, b.y, t));
        }

        private static Vector3 LerpVector3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(LerpFloat(a.x, b.x, t), LerpFloat(a.y, b.y, t), LerpFloat(a.z, b.z, t));
        }

        private static Color LerpColor(Color a, Color b, float t)
        {
            return new Color(LerpFloat(a.r, b.r, t), LerpFloat(a.g, b.g, t), LerpFloat(a.b, b.b, t), LerpFloat(a.a, b.a, t));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.alpha, v => target.alpha = v, endValue, duration, LerpFloat);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.color.a, v =>
            {
                Color c = target.color;
                c.a = v;
                target.color = c;
            }, endValue, duration, LerpFloat);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new ValueTweener<Color>(target, () => target.color, v => target.color = v, endValue, duration, LerpColor);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v, endValue, duration, LerpVector3);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<float>(target, () => target.localPosition.x, v =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(snapping ? (float)Math.Round(v) : v, p.y, p.z);
            }, endValue, duration, LerpFloat);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<float>(target, () => target.localPosition.y, v =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, snapping ? (float)Math.Round(v) : v, p.z);
            }, endValue, duration, LerpFloat);
        }

        /// <summary>
        /// Tweens the Euler angles. Fast takes the short way round each axis; FastBeyond360 goes
        /// the full way (-360 spins once); the AxisAdd modes add endValue to the start.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Func<Vector3, Vector3, Vector3> endFrom;
            switch (mode)
            {
                case RotateMode.FastBeyond360:
                    endFrom = null;
                    break;
                // Both AxisAdd modes add the Euler angles to the start in this stub, so world and
                // local axes are not told apart as they are in DOTween.
                case RotateMode.WorldAxisAdd:
                case RotateMode.LocalAxisAdd:
                    endFrom = (start, end) => new Vector3(start.x + end.x, start.y + end.y, start.z + end.z);
                    break;
                default:
                    endFrom = (start, end) => new Vector3(start.x + ShortAngle(end.x - start.x), start.y + ShortAngle(end.y - start.y), start.z + ShortAngle(end.z - start.z));
                    break;
            }
            return new ValueTweener<Vector3>(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, LerpVector3, endFrom);
        }

        private static float ShortAngle(float delta)
        {
            delta %= 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            // The snapping argument is ignored in this stub; DOTween rounds the tweened size to
            // whole numbers when it is true.
            return new ValueTweener<Vector2>(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, LerpVector2);
        }

        /// <summary>Kills the tweens started on this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
