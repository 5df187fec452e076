// Stand-in for DOTween's tween core (DG.Tweening), written from the game's calls: values really move over frame time, every ease linearly.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, OutBack, OutBounce, OutQuad, OutSine }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd, WorldAxisAdd }

    public abstract class Tween
    {
        internal object target;
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        // (start, change, progress) -> value; null moves straight from start to start + change
        internal Func<Vector3, Vector3, float, Vector3> shape;
        internal Vector3 endValue, startValue, change;
        internal float duration, delay, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool relative, isFrom, speedBased, unscaled, wrapAngles, started, paused, killed;
        internal TweenCallback onComplete, onUpdate;

        internal Tween() { }

        internal void Startup()
        {
            started = true;
            Vector3 cur = getter();
            if (isFrom)
            {
                startValue = relative ? cur + endValue : endValue;
                change = cur - startValue;
            }
            else
            {
                startValue = cur;
                change = relative ? endValue : endValue - cur;
            }
            if (wrapAngles) change = new Vector3(Wrap(change.x), Wrap(change.y), Wrap(change.z));
            if (speedBased) duration = duration > 0 ? change.magnitude / duration : 0;
        }

        static float Wrap(float a)
        {
            a %= 360;
            return a > 180 ? a - 360 : a < -180 ? a + 360 : a;
        }

        Vector3 Eval(int loop, float p)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            Vector3 start = loopType == LoopType.Incremental ? startValue + change * loop : startValue;
            return shape != null ? shape(start, change, p) : start + change * p;
        }

        int LastLoop { get { return loops < 0 ? 0 : loops - 1; } }

        // one frame; false once the tween is over
        internal bool Update(float dt)
        {
            if (killed) return false;
            if (target is UnityEngine.Object o && !o) { killed = true; return false; }
            if (paused) return true;
            position += dt;
            if (position < delay) return true;
            if (!started) Startup();
            float t = position - delay;
            int loop = 0;
            float p = 1;
            bool done = loops >= 0;
            if (duration > 0)
            {
                loop = (int)(t / duration);
                p = t / duration - loop;
                done = loops >= 0 && loop >= loops;
                if (done) { loop = loops - 1; p = 1; }
            }
            else loop = LastLoop;
            setter(Eval(loop, p));
            Call(onUpdate);
            if (done)
            {
                killed = true;
                Call(onComplete);
            }
            return !killed;
        }

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Engine.Report(e); }
        }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            killed = true;
            if (!complete) return;
            if (!started) Startup();
            setter(Eval(LastLoop, 1));
            Call(onComplete);
        }

        public bool IsPlaying()
        {
            return !killed && !paused;
        }

        public void Restart(bool includeDelay = true)
        {
            if (killed) return;
            position = includeDelay ? 0 : delay;
            paused = false;
            if (started) setter(Eval(0, 0));
        }
    }

    public class Tweener : Tween
    {
        internal Tweener() { }
    }

    public sealed class Sequence : Tween
    {
        internal Sequence() { }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T t, object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) where T : Tween
        {
            t.target = target;
            t.getter = get;
            t.setter = set;
            t.endValue = end;
            t.duration = duration;
            tweens.Add(t);
            return t;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new Tweener(), null, () => new Vector3(getter(), 0, 0), v => setter(v.x), new Vector3(endValue, 0, 0), duration);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new Tweener(), null, () => new Vector3(getter(), 0, 0), v => setter((int)Math.Round(v.x)), new Vector3(endValue, 0, 0), duration);
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed || !Equals(t.target, targetOrId)) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }

        internal static void Step(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                try { t.Update(t.unscaled ? unscaledDeltaTime : deltaTime); }
                catch (Exception e) { t.killed = true; Engine.Report(e); }
            }
            tweens.RemoveAll(t => t.killed);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        /// <summary>
        /// The ease is dropped here, so a tween without SetEase also moves linearly, unlike
        /// DOTween, whose default ease is OutQuad.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }

        // starts at the given value at once and goes to the current one
        public static T From<T>(this T t, bool isRelative = false) where T : Tweener
        {
            t.isFrom = true;
            t.relative = isRelative;
            t.Startup();
            t.setter(t.startValue);
            return t;
        }
    }
}
