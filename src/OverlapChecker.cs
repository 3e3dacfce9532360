/*
 * On each call to Check, collects the colliders that overlap this object's Collider2D on
 * layerMask, sends the raw buffer through overlapCollider, then reports targets through
 * overlapTarget. With no filters, every overlap is reported. With filters, only the first match by
 * reference or by name is reported. When nothing overlaps, overlapTarget receives null. Start must
 * run before Check, because it assigns coll.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class OverlapChecker : MonoBehaviour
{
    private Collider2D coll;
    
    [System.Serializable]
    public class OverlapColliderEvent : UnityEvent<Collider2D, Collider2D[]> { }

    [System.Serializable]
    public class OverlapTargetEvent : UnityEvent<GameObject> { }
    
    [System.Serializable]
    public class OverlapTargetNameEvent : UnityEvent<string> { }

    public LayerMask layerMask;
    public OverlapColliderEvent overlapCollider;
    
    public OverlapTargetEvent overlapTarget;

    public List<Collider2D> targetFilter = new List<Collider2D>();
    public List<string> targetNameFilter = new List<string>();

    void Start()
    {
        coll = GetComponent<Collider2D>();
        // Empty inspector slots are dropped from both filter lists.
        targetFilter.RemoveAll(i => i == null);
        targetNameFilter.RemoveAll(i => i == null);

    }
   
    void OnDestroy()
    {
    }

    /// <summary>
    /// Static, so every OverlapChecker shares this single buffer of capacity 10.
    /// </summary>
    private static Collider2D[] colliders = new Collider2D[10];

    public void Check()
    {
        var c = new ContactFilter2D();
        c.SetLayerMask(layerMask);
        var len = coll.OverlapCollider(c, colliders);
        if (len > 0)
        {
            Debug.Log("colliders " + len);
            // Listeners receive the whole array, not the count len.
            overlapCollider.Invoke(coll, colliders);

            for (var i = 0; i < len; i++)
            {
                var col = colliders[i];
                // A null entry ends the scan.
                if (col == null)
                {
                    return;
                }

                // With no filters, overlapTarget is raised once per overlapping collider.
                if (targetFilter.Count == 0 && targetNameFilter.Count == 0)
                {
                    overlapTarget.Invoke(col.gameObject);
                }
                else
                {
                    // A reference match is checked before a name match, and the first hit ends
                    // Check. For example, with overlaps A and B where only B's name is listed,
                    // overlapTarget(B) fires once. If nothing matches, overlapTarget is not raised
                    // at all.
                    if (targetFilter.IndexOf(col) >= 0)
                    {
                        overlapTarget.Invoke(col.gameObject);
                        return;
                    }

                    var idx = targetNameFilter.FindIndex(n => col.gameObject.name == n); 
                    if (idx >= 0)
                    {
                        overlapTarget.Invoke(col.gameObject);
                        return;
                    }
                }

            }
        }
        else
        {
            overlapTarget.Invoke(null);
        } 
    }
}
