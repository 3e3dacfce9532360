// Stand-in for FingerGestures (touch gesture library): long press, drag and finger-up events made each
// frame from the engine's input by this component. Not the makers' code.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    // A finger held this long without moving more than MoveTolerance pixels is a long press; moving
    // further begins a drag.
    private const float LongPressTime = 1f;
    private const float MoveTolerance = 5f;

    public static event Action<int, Vector2> OnFingerLongPress;
    public static event Action<int, Vector2, float> OnFingerUp;
    public static event Action<int, Vector2, Vector2> OnFingerDragBegin;
    public static event Action<int, Vector2, Vector2> OnFingerDragMove;

    private class Finger
    {
        public Vector2 start, pos;
        public float held;
        public bool pressed, dragging;
    }

    private readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();

    // Touches are fingers by their id; without touches the held left mouse button is finger 0.
    private void Update()
    {
        var now = new Dictionary<int, Vector2>();
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch t = Input.GetTouch(i);
            if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
            {
                now[t.fingerId] = t.position;
            }
        }
        if (Input.touchCount == 0 && Input.GetMouseButton(0))
        {
            now[0] = Input.mousePosition;
        }
        foreach (var kv in new List<KeyValuePair<int, Finger>>(fingers))
        {
            if (!now.ContainsKey(kv.Key))
            {
                fingers.Remove(kv.Key);
                OnFingerUp?.Invoke(kv.Key, kv.Value.pos, kv.Value.held);
            }
        }
        foreach (var kv in now)
        {
            if (!fingers.TryGetValue(kv.Key, out Finger f))
            {
                fingers[kv.Key] = new Finger { start = kv.Value, pos = kv.Value };
                continue;
            }
            f.held += Time.unscaledDeltaTime;
            Vector2 delta = kv.Value - f.pos;
            f.pos = kv.Value;
            if (!f.dragging && (f.pos - f.start).magnitude > MoveTolerance)
            {
                f.dragging = true;
                OnFingerDragBegin?.Invoke(kv.Key, f.pos, f.start);
            }
            else if (f.dragging && delta != Vector2.zero)
            {
                OnFingerDragMove?.Invoke(kv.Key, f.pos, delta);
            }
            if (!f.pressed && !f.dragging && f.held >= LongPressTime)
            {
                f.pressed = true;
                OnFingerLongPress?.Invoke(kv.Key, f.pos);
            }
        }
    }
}
