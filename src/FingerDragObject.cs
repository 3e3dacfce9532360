/*
 * Lets a 2D object be dragged by touch through Lean Touch events. A finger down on this object,
 * found by a 3D raycast or else a 2D point test on the z = 0 plane, starts a drag and subscribes
 * to finger updates. Updates move the object by the finger's screen delta. Finger up ends the
 * drag, then reports what the object was dropped on. The state field decides whether the update
 * handler is subscribed.
 */
using UnityEngine;
using UnityEngine.Events;
using Lean.Touch;

[RequireComponent(typeof(SpriteRenderer))]
public class FingerDragObject : MonoBehaviour
{
    /// <summary>
    /// Both buffers are static, so every instance shares them; at most 16 raycast hits and 10
    /// overlaps are seen per query.
    /// </summary>
    protected static RaycastHit[] raycastHits = new RaycastHit[16];
    private static Collider2D[] colliders = new Collider2D[10];

    [System.Serializable]
    public class DragEvent : UnityEvent<GameObject> { }
    public enum DragState
    {
        None,
        Drag
    }

    public Camera currentCamera;
    private Collider2D coll;
    public DragEvent onDragStart;
    public DragEvent onDragEnd;

    public LayerMask targetLayer;
    public DragEvent onDrop;


    public DragState state;

    protected Vector3 oldPos;
 


    void OnEnable()
    {
        LeanTouch.OnFingerDown += OnFingerDown;
        LeanTouch.OnFingerUp   += OnFingerUp;
        state = DragState.None;
        coll = GetComponent<Collider2D>();
    }
    
    void OnDisable()
    {
        LeanTouch.OnFingerDown -= OnFingerDown;
        LeanTouch.OnFingerUp   -= OnFingerUp;
        
        if (state == DragState.Drag)
        {
            LeanTouch.OnFingerUpdate -= OnFingerUpdate;           
        }
        state = DragState.None;
    }

    private void OnFingerDown(LeanFinger finger)
    {
        // The camera found here is written back to currentCamera, which OnFingerUpdate later uses
        // to convert positions.
        if ((currentCamera = LeanTouch.GetCamera(currentCamera, null)) != null)
        {
            Ray ray = currentCamera.ScreenPointToRay(finger.ScreenPosition);
            // The mask 1 << gameObject.layer limits hits to colliders on this object's own layer.
            int count = Physics.RaycastNonAlloc(ray, raycastHits, Mathf.Infinity, (1 << gameObject.layer));

            if (count > 0)
            {
                for (var i = 0; i < count; i++)
                {
                    if (raycastHits[i].collider.gameObject == gameObject)
                    {
                        StartDrag();
                        return;
                    }
                }
            }
            
            ray = currentCamera.ScreenPointToRay(finger.ScreenPosition);
            // The ray meets the z = 0 plane at t = origin.z / -direction.z; for example, origin z
            // -10 and direction z 1 give distance -1 and t 10, a point at z 0. A zero distance is
            // a ray parallel to that plane and is skipped.
            float distance = -ray.direction.z;               

            if (distance != 0)
            {
                var col = Physics2D.OverlapPoint(ray.GetPoint(ray.origin.z / distance), (1 << gameObject.layer));
                if (col != null && col.gameObject == gameObject)
                {
                    StartDrag();
                }
            }
        }
    }

    void StartDrag()
    {
        // The early return keeps OnFingerUpdate from being subscribed twice.
        if (state == DragState.Drag)
            return;
        oldPos = gameObject.transform.position;
        state = DragState.Drag;
        LeanTouch.OnFingerUpdate += OnFingerUpdate;
        onDragStart?.Invoke(gameObject);
    }

    void OnFingerUpdate(LeanFinger finger)
    {
        if (state == DragState.Drag)
        {
            // Round-tripping through screen space keeps the object's depth from the camera while
            // shifting it by the finger's pixel movement.
            var tp = currentCamera.WorldToScreenPoint(transform.position);
            tp += (Vector3)finger.ScreenDelta;
            transform.position = currentCamera.ScreenToWorldPoint(tp);
        }
    }
    
    
    private void OnFingerUp(LeanFinger finger)
    {
        // The drag ends on a finger-up event only while a drag is active.
        if (state == DragState.Drag)
        {
            state = DragState.None;
            LeanTouch.OnFingerUpdate -= OnFingerUpdate;
            onDragEnd?.Invoke(gameObject);
            
            OverlapCheck();
        }
    }
    
    public void OverlapCheck()
    {
        // Without a Collider2D there is no overlap test and onDrop is not raised.
        if (coll == null)
            return;
        var c = new ContactFilter2D();
        c.SetLayerMask(targetLayer);
        // Only the first overlapping collider on targetLayer is reported; with none, onDrop
        // receives null.
        if (coll.OverlapCollider(c, colliders) > 0)
        {
            onDrop?.Invoke(colliders[0].gameObject);
        }
        else
        {
            onDrop?.Invoke(null);
        }
    }
}
