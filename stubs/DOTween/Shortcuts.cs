// Stand-in for DOTween's DO* shortcuts on Transform, RectTransform, Material and UI graphics, written from the game's calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly System.Random rnd = new System.Random(1);

        static Tweener Make(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            return DOTween.Add(new Tweener(), target, get, set, end, duration);
        }

        static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

        static Vector3 With(Vector3 v, int axis, float f)
        {
            if (axis == 0) v.x = f; else if (axis == 1) v.y = f; else v.z = f;
            return v;
        }

        // one axis of position or localPosition
        static Tweener Axis(Transform t, bool local, int axis, float end, float duration)
        {
            return Make(t, () => new Vector3(Get(local ? t.localPosition : t.position, axis), 0, 0), v =>
            {
                if (local) t.localPosition = With(t.localPosition, axis, v.x);
                else t.position = With(t.position, axis, v.x);
            }, new Vector3(end, 0, 0), duration);
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(t, () => t.position, v => t.position = v, endValue, duration);
        }
        /// <summary>
        /// The snapping argument is ignored by every shortcut in this stub, so values are never
        /// rounded to whole numbers, unlike DOTween, which snaps them when it is true.
        /// </summary>
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, false, 0, endValue, duration); }
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, false, 1, endValue, duration); }
        public static Tweener DOMoveZ(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, false, 2, endValue, duration); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, true, 1, endValue, duration); }
        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, true, 2, endValue, duration); }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return Make(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        }
        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        static Tweener Rotate(Tweener tw, RotateMode mode)
        {
            tw.wrapAngles = mode == RotateMode.Fast;
            tw.relative = mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd;
            return tw;
        }
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(Make(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration), mode);
        }
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(Make(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration), mode);
        }

        // swings about the start scale, dying out, and ends there
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Tweener tw = Make(t, () => t.localScale, v => t.localScale = v, punch, duration).SetRelative();
            tw.shape = (s, c, p) =>
            {
                float f = Mathf.Sin(p * Mathf.Max(vibrato, 1) * Mathf.PI) * (1 - p);
                return s + c * (f < 0 ? f * elasticity : f);
            };
            return tw;
        }

        // jitters localPosition, fading out, and ends where it started
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Tweener tw = Make(t, () => t.localPosition, v => t.localPosition = v, Vector3.zero, duration).SetRelative();
            tw.shape = (s, c, p) =>
            {
                if (p >= 1) return s;
                // A fixed-seed random angle is drawn every frame, so the randomness and vibrato
                // arguments are ignored and each run shakes the same way. DOTween, by contrast,
                // uses vibrato for how often it shakes and randomness for how much the direction
                // varies.
                double a = rnd.NextDouble() * Math.PI * 2;
                float r = strength * (fadeOut ? 1 - p : 1);
                return s + new Vector3((float)Math.Cos(a) * r, (float)Math.Sin(a) * r, 0);
            };
            return tw;
        }

        // arcs up numJumps times on the way and lands on the end point
        public static Sequence DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Sequence sq = DOTween.Add(new Sequence(), t, () => t.position, v => t.position = v, endValue, duration);
            int n = Mathf.Max(numJumps, 1);
            sq.shape = (s, c, p) =>
            {
                float q = p * n - Mathf.Floor(p * n);
                return s + c * p + new Vector3(0, jumpPower * 4 * q * (1 - q), 0);
            };
            return sq;
        }

        static Tweener AnchorPos(RectTransform t, Vector3 end, int axis, float duration)
        {
            return Make(t, () =>
            {
                Vector2 a = t.anchoredPosition;
                return axis < 0 ? new Vector3(a.x, a.y, 0) : new Vector3(axis == 0 ? a.x : a.y, 0, 0);
            }, v =>
            {
                Vector2 a = t.anchoredPosition;
                if (axis < 0) a = new Vector2(v.x, v.y);
                else if (axis == 0) a.x = v.x;
                else a.y = v.x;
                t.anchoredPosition = a;
            }, end, duration);
        }
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) { return AnchorPos(t, new Vector3(endValue.x, endValue.y, 0), -1, duration); }
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) { return AnchorPos(t, new Vector3(endValue, 0, 0), 0, duration); }
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) { return AnchorPos(t, new Vector3(endValue, 0, 0), 1, duration); }

        static Tweener Fade(object target, Func<Color> get, Action<Color> set, float endValue, float duration)
        {
            return Make(target, () => new Vector3(get().a, 0, 0), v =>
            {
                Color c = get();
                c.a = v.x;
                set(c);
            }, new Vector3(endValue, 0, 0), duration);
        }
        public static Tweener DOFade(this Material m, float endValue, float duration) { return Fade(m, () => m.color, c => m.color = c, endValue, duration); }
        public static Tweener DOFade(this Graphic g, float endValue, float duration) { return Fade(g, () => g.color, c => g.color = c, endValue, duration); }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}
