// Stand-in for DOTween (DG.Tweening): the DO* shortcut extensions on engine components. Not the library's code.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static Vector3 LerpVector3(Vector3 a, Vector3 b, float k)
        {
            return a + (b - a) * k;
        }

        static Func<Vector3, Vector3, float, Vector3> SnappingLerp(bool snapping)
        {
            if (!snapping)
                return LerpVector3;
            return (a, b, k) =>
            {
                var v = LerpVector3(a, b, k);
                return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            };
        }

        static float LerpFloat(float a, float b, float k)
        {
            return a + (b - a) * k;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, () => target.position, x => target.position = x, endValue, duration, SnappingLerp(snapping));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, SnappingLerp(snapping));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.localScale, x => target.localScale = x, endValue, duration, LerpVector3);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Fast: each Euler angle takes the shortest way round.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            Vector3 start = default(Vector3), delta = default(Vector3);
            var t = DOTween.Make(target, () => 0f, k => target.rotation = Quaternion.Euler(LerpVector3(start, start + delta, k)), 1f, duration, LerpFloat);
            t.startup += () =>
            {
                start = target.rotation.eulerAngles;
                delta = new Vector3(Turn(endValue.x - start.x), Turn(endValue.y - start.y), Turn(endValue.z - start.z));
            };
            return t;
        }

        static float Turn(float d)
        {
            return ((d % 360) + 540) % 360 - 180;
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return DOTween.Make(target, () => target.rotation, x => target.rotation = x, endValue, duration, Quaternion.Slerp);
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return DOTween.Make(target, () => target.localRotation, x => target.localRotation = x, endValue, duration, Quaternion.Slerp);
        }

        // A sequence (targeted at the transform, OutQuad over its length) moving straight to the end
        // while hopping numJumps times jumpPower high.
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 start = default(Vector3);
            int jumps = Math.Max(1, numJumps);
            var t = DOTween.Make(target, () => 0f, k =>
            {
                var p = LerpVector3(start, endValue, k);
                float s = k * jumps - (float)Math.Floor(k * jumps);
                p.y += jumpPower * 4 * s * (1 - s);
                target.position = p;
            }, 1f, duration, LerpFloat).SetEase(Ease.Linear);
            t.startup += () => start = target.position;
            var seq = DOTween.Sequence().Append(t);
            seq.target = target;
            seq.ease = Ease.OutQuad;
            return seq;
        }

        // Shakes the local rotation by vibrato random turns a second (strength degrees, fading out if asked),
        // ending where it began.
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            Quaternion start = Quaternion.identity;
            Vector3[] pts = null;
            var t = DOTween.Make(target, () => 0f, k =>
            {
                float x = k * (pts.Length - 1);
                int i = Math.Min((int)x, pts.Length - 2);
                target.localRotation = start * Quaternion.Euler(LerpVector3(pts[i], pts[i + 1], x - i));
            }, 1f, duration, LerpFloat).SetEase(Ease.Linear);
            t.startup += () =>
            {
                start = target.localRotation;
                int n = Math.Max(2, (int)(vibrato * duration));
                pts = new Vector3[n + 1];
                for (int i = 1; i < n; i++)
                {
                    // randomness is never read in this stub, so every direction is fully random;
                    // in DOTween it sets how random the shake is, with 0 shaking along a single
                    // direction.
                    var dir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
                    pts[i] = dir.normalized * strength * (fadeOut ? 1 - (float)i / n : 1);
                }
            };
            return t;
        }

        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode)
        {
            return PathTween(target, path, duration, pathType, () => target.position, x => target.position = x);
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode)
        {
            return PathTween(target, path, duration, pathType, () => target.localPosition, x => target.localPosition = x);
        }

        // Moves at constant speed along the waypoints from the current position (not repeated when the first
        // waypoint is already there), firing OnWaypointChange for each waypoint index reached.
        static Tweener PathTween(Transform target, Vector3[] wps, float duration, PathType type, Func<Vector3> get, Action<Vector3> set)
        {
            const int SamplesPerSegment = 10;
            Vector3[] pts = null;
            float[] lens = null;
            int lastWp = -1;
            Tweener t = null;
            t = DOTween.Make(target, () => 0f, k =>
            {
                int j = 0;
                float d = k * lens[lens.Length - 1];
                while (j < lens.Length - 2 && lens[j + 1] <= d)
                    j++;
                float seg = lens[j + 1] - lens[j];
                set(seg > 0 ? LerpVector3(pts[j], pts[j + 1], (d - lens[j]) / seg) : pts[j + 1]);
                int wp = k >= 1 ? (lens.Length - 1) / SamplesPerSegment : j / SamplesPerSegment;
                for (; lastWp < wp; lastWp++)
                {
                    if (t.onWaypointChange != null && t.active)
                    {
                        int w = lastWp + 1;
                        Tween.Call(() => t.onWaypointChange(w));
                    }
                }
            }, 1f, duration, LerpFloat);
            t.startup += () =>
            {
                var way = new List<Vector3>(wps);
                var cur = get();
                if (way.Count == 0 || (way[0] - cur).sqrMagnitude > 1e-8f)
                    way.Insert(0, cur);
                if (way.Count == 1)
                    way.Add(cur);
                int segs = way.Count - 1;
                pts = new Vector3[segs * SamplesPerSegment + 1];
                lens = new float[pts.Length];
                for (int i = 0; i < pts.Length; i++)
                {
                    int s = Math.Min(i / SamplesPerSegment, segs - 1);
                    float u = (i - s * SamplesPerSegment) / (float)SamplesPerSegment;
                    Vector3 p1 = way[s], p2 = way[s + 1];
                    if (type == PathType.Linear)
                        pts[i] = LerpVector3(p1, p2, u);
                    else
                    {
                        Vector3 p0 = way[Math.Max(s - 1, 0)], p3 = way[Math.Min(s + 2, segs)];
                        pts[i] = 0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u) + (3 * p1 - p0 - 3 * p2 + p3) * (u * u * u));
                    }
                    lens[i] = i == 0 ? 0 : lens[i - 1] + (pts[i] - pts[i - 1]).magnitude;
                }
                lastWp = -1;
            };
            return t;
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.orthographicSize, x => target.orthographicSize = x, endValue, duration, LerpFloat);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.alpha, x => target.alpha = x, endValue, duration, LerpFloat);
        }

        static Color LerpColor(Color a, Color b, float k)
        {
            return a + (b - a) * k;
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Make(target, () => target.color, x => target.color = x, endValue, duration, LerpColor);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return DOTween.Make(target, () => target.color, x => target.color = x, endValue, duration, LerpColor);
        }

        static Vector2 LerpVector2(Vector2 a, Vector2 b, float k)
        {
            return a + (b - a) * k;
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Make(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, LerpVector2);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration, LerpFloat);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Make(target, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration, LerpVector2);
        }
    }
}
