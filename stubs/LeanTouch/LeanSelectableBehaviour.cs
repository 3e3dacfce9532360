// Stand-in for Lean Touch (Lean.Touch): components selected by a tap on their object's 2D collider. Not the makers' code.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public abstract class LeanSelectableBehaviour : MonoBehaviour
    {
        private static readonly Collider2D[] hits = new Collider2D[16];
        private bool selected;

        protected virtual void OnSelect(LeanFinger finger)
        {
        }

        protected virtual void OnDeselect()
        {
        }

        // A tap selects the behaviours on the first object hit (at the z = 0 plane under the finger) that
        // has any, and deselects every other selected one.
        internal static void Tap(LeanFinger finger)
        {
            var all = new List<LeanSelectableBehaviour>(FindObjectsOfType<LeanSelectableBehaviour>());
            GameObject target = null;
            Camera cam = LeanTouch.GetCamera(null);
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(finger.ScreenPosition);
                if (ray.direction.z != 0)
                {
                    int n = Physics2D.OverlapPointNonAlloc(ray.GetPoint(-ray.origin.z / ray.direction.z), hits);
                    for (int i = 0; i < n && target == null; i++)
                    {
                        if (all.Exists(b => b.gameObject == hits[i].gameObject))
                        {
                            target = hits[i].gameObject;
                        }
                    }
                }
            }
            foreach (LeanSelectableBehaviour b in all)
            {
                bool hit = target != null && b.gameObject == target && b.isActiveAndEnabled;
                if (hit && !b.selected)
                {
                    b.selected = true;
                    b.OnSelect(finger);
                }
                else if (!hit && b.selected)
                {
                    b.selected = false;
                    b.OnDeselect();
                }
            }
        }
    }
}
