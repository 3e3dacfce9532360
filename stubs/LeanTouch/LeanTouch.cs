// Stand-in for Lean Touch (Lean.Touch): finger events made each frame from the engine's input. Not the makers' code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanTouch : MonoBehaviour
    {
        // A release counts as a tap when the finger was down at most this long and moved at most this far.
        private const float TapTime = 0.2f;
        private const float TapMove = 50f;

        public static event Action<LeanFinger> OnFingerDown;
        public static event Action<LeanFinger> OnFingerUpdate;
        public static event Action<LeanFinger> OnFingerUp;
        public static event Action<LeanFinger> OnFingerTap;

        private readonly List<LeanFinger> fingers = new List<LeanFinger>();

        public static Camera GetCamera(Camera currentCamera, GameObject gameObject = null)
        {
            if (currentCamera == null && gameObject != null)
            {
                currentCamera = gameObject.GetComponent<Camera>();
            }
            return currentCamera != null ? currentCamera : Camera.main;
        }

        // Touches are fingers by their id; without touches the held left mouse button is finger 0.
        private void Update()
        {
            var seen = new List<LeanFinger>();
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    UnityEngine.Touch t = Input.GetTouch(i);
                    Track(seen, t.fingerId, t.position, t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
                }
            }
            else if (Input.GetMouseButton(0) || fingers.Exists(f => f.Index == 0))
            {
                Track(seen, 0, Input.mousePosition, Input.GetMouseButton(0));
            }
            foreach (LeanFinger f in fingers)
            {
                if (!seen.Contains(f))
                {
                    f.Set = false;
                }
            }
            foreach (LeanFinger f in fingers.ToArray())
            {
                if (f.Down)
                {
                    OnFingerDown?.Invoke(f);
                }
                OnFingerUpdate?.Invoke(f);
                if (!f.Set)
                {
                    fingers.Remove(f);
                    OnFingerUp?.Invoke(f);
                    if (f.Age <= TapTime && (f.ScreenPosition - f.StartScreenPosition).magnitude <= TapMove)
                    {
                        OnFingerTap?.Invoke(f);
                        LeanSelectableBehaviour.Tap(f);
                    }
                }
                f.Down = false;
            }
        }

        private void Track(List<LeanFinger> seen, int index, Vector2 pos, bool set)
        {
            LeanFinger f = fingers.Find(x => x.Index == index);
            if (f == null)
            {
                if (!set)
                {
                    return;
                }
                f = new LeanFinger { Index = index, Down = true, StartScreenPosition = pos, ScreenPosition = pos };
                fingers.Add(f);
            }
            else
            {
                f.Age += Time.unscaledDeltaTime;
            }
            f.LastScreenPosition = f.ScreenPosition;
            f.ScreenPosition = pos;
            f.Set = set;
            seen.Add(f);
        }
    }

    public class LeanFinger
    {
        public Vector2 ScreenPosition;
        /// <summary>
        /// Index, Set, Age and the start and last positions are internal here, but public fields in
        /// Lean Touch. There, Down is a read-only property worked out from Set and LastSet, not a
        /// field.
        /// </summary>
        internal int Index;
        internal bool Down;
        internal bool Set;
        internal float Age;
        internal Vector2 StartScreenPosition;
        internal Vector2 LastScreenPosition;

        public Vector2 ScreenDelta
        {
            get { return ScreenPosition - LastScreenPosition; }
        }
    }
}
