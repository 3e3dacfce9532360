/*
 * Lets a touch drag an object along the polyline of a PathManager's waypoints. A finger down that
 * hits this object starts a drag, which subscribes to finger updates until the drag ends. Each
 * update moves a free drag point by the finger's screen delta and places the object at that
 * point's projection onto the nearest segment. The drag ends when the free point strays too far
 * from the path, when the object nears the last waypoint, or when a finger lifts; onDrop then
 * reports what the object overlaps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SWS;
using UnityEngine.Events;
using Lean.Touch;
using DG.Tweening;
using UnityEngine.EventSystems;
public class PathTouchMove : MonoBehaviour
{
    public enum DragState
    {
        None,
        Drag,
    }

    [Serializable]
    public class DragEvent : UnityEvent<GameObject> { }

    public Camera currentCamera;
    private Collider2D coll;

    public DragEvent onDragStart;
    public DragEvent onDragEnd;
    public DragEvent onReachFinalPos;
    public LayerMask targetLayer;
    public DragEvent onDrop;

    public Transform initPos;
    public PathManager targetPath;

    /// <summary>
    /// Distance from the last waypoint within which the drag ends and onReachFinalPos fires.
    /// </summary>
    public float finalPosThreshold = 0.1f;
    /// <summary>
    /// Largest allowed gap between the free drag point and its snapped position; beyond it the drag
    /// is dropped.
    /// </summary>
    public float attachToPathThreshold = 0.6f;

    private Vector3 origPos;

    public DragState state = DragState.None;
    private Vector3 oldPos;

    private Vector3[] gizmoPoints;
    private Vector3[] subdivPoints;
    private Vector3[] pathPoints;

    void Start()
    {
        Setup();
        // Setup has already moved the object to the first waypoint, so without initPos that
        // waypoint becomes the start position.
        origPos = initPos != null ? initPos.position : transform.position;
        Reset();
    }

    public void Reset()
    {
        transform.position = origPos;
    }

    void OnEnable()
    {
        LeanTouch.OnFingerDown += OnFingerDown;
        LeanTouch.OnFingerUp += OnFingerUp;

        state = DragState.None;
        // OverlapCheck tests this collider; without one, a drop reports nothing.
        coll = GetComponent<Collider2D>();
    }

    void OnDisable()
    {
        LeanTouch.OnFingerDown -= OnFingerDown;
        LeanTouch.OnFingerUp -= OnFingerUp;
        // The update handler is attached only while dragging, so it is removed only in that state.
        if(state == DragState.Drag)
        {
            LeanTouch.OnFingerUpdate -= OnFingerUpdate;
        }
        state = DragState.None;
    }

    /// <summary>
    /// Reads waypoints[0] and pathPoints[1], so the PathManager needs at least two waypoints.
    /// </summary>
    void Setup() 
    {
        //Get path points
        pathPoints = new Vector3[targetPath.waypoints.Length];

        for (int i = 0; i < targetPath.waypoints.Length; i++)
        {
            pathPoints[i] = targetPath.waypoints[i].position;
        }

        //Path Gizmo points
        gizmoPoints = new Vector3[pathPoints.Length + 2];
        pathPoints.CopyTo(gizmoPoints, 1);
        //add first spline point at the beginning
        gizmoPoints[0] = pathPoints[1];
        gizmoPoints[gizmoPoints.Length - 1] = gizmoPoints[gizmoPoints.Length - 2];

        transform.position = targetPath.waypoints[0].position;
    }

    /// <summary>
    /// Snaps pos onto the line from the nearest waypoint toward the neighbour on pos's side of it.
    /// Example: nearest (0,0,0), neighbour (2,0,0), pos (0.5,1,0) gives (0.5,0,0).
    /// </summary>
    Vector3 FindPos(Vector3 pos)
    {
        float nearestPointDist2 = float.MaxValue;
        int nearestPointIndex = 0;
        int anotherNearestPointIndex = 0;
        Vector3 nearestPoint = Vector3.zero;
        Vector3 anotherNearestPoint = Vector3.zero;

        for (int i = 0; i < pathPoints.Length; i++)
        {
            float sqrDist = (pos - pathPoints[i]).sqrMagnitude;
            // The strict comparison keeps the lower index when two waypoints are equally near.
            if (sqrDist < nearestPointDist2)
            {
                nearestPointDist2 = sqrDist;
                nearestPointIndex = i;
                nearestPoint = pathPoints[i];
            }
        }

        // The default neighbour is the previous waypoint; for the last waypoint it is the only
        // candidate.
        if (nearestPointIndex > 0)
        {
            anotherNearestPointIndex = nearestPointIndex - 1;
            anotherNearestPoint = pathPoints[anotherNearestPointIndex];
        }

        // At index 0 only the next waypoint can be the neighbour.
        if (nearestPointIndex < pathPoints.Length - 1)
        {
            float towardNext = Vector3.Dot(pathPoints[nearestPointIndex + 1] - nearestPoint, pos - nearestPoint);
            // Example: waypoints (0,0,0), (2,0,0), (4,0,0) and pos (2.5,1,0). Index 1 is nearest,
            // the dot with (2,0,0) is 1, so index 2 becomes the neighbour and the result is
            // (2.5,0,0).
            if (nearestPointIndex == 0 || towardNext > 0)
            {
                anotherNearestPointIndex = nearestPointIndex + 1;
                anotherNearestPoint = pathPoints[anotherNearestPointIndex];
            }
        }

        var direction = (anotherNearestPoint - nearestPoint).normalized;
        var proj = Vector3.Dot(direction, pos - nearestPoint);
        // The clamp keeps the result on the segment. If both points coincide, direction is zero
        // and the waypoint itself is returned.
        return nearestPoint + direction * Mathf.Clamp(proj, 0, (anotherNearestPoint - nearestPoint).magnitude);
    }

    public void OverlapCheck()
    {
        if (coll == null) return;

        ContactFilter2D filter = new ContactFilter2D();
        filter.SetLayerMask(targetLayer);

        // Uses the shared static buffer, so at most ten overlaps are seen and only the first is
        // reported.
        int count = coll.OverlapCollider(filter, colliders);
        if(count > 0)
        {
            onDrop?.Invoke(colliders[0].gameObject);
        }
        else
        {
            onDrop?.Invoke(null);
        }
    }

    /// <summary>
    /// Last free, unsnapped drag point in world space.
    /// </summary>
    Vector3 targetPos;

    void OnFingerDown(LeanFinger finger)
    {
        // Resolves the camera through LeanTouch and keeps it in currentCamera for the drag
        // updates.
        if ((currentCamera = LeanTouch.GetCamera(currentCamera, null)) != null)
        {
            var ray = currentCamera.ScreenPointToRay(finger.ScreenPosition);
            // 3D hit test limited to this object's own layer; only the first 16 hits are examined.
            var hitCount = Physics.RaycastNonAlloc(ray, raycastHits, float.PositiveInfinity, 1 << gameObject.layer);
            if (hitCount > 0)
            {
                for(int i = 0; i < hitCount; ++i)
                {
                    if (raycastHits[i].collider.gameObject == gameObject)
                    {
                        StartDrag();
                        return;
                    }
                }
            }

            ray = currentCamera.ScreenPointToRay(finger.ScreenPosition);
            // Fallback for 2D colliders: the ray is intersected with the z = 0 plane. For example,
            // origin z -10 and direction z 1 give rayPoint -1 and distance 10. Zero means the ray
            // is parallel to the plane.
            float rayPoint = -ray.direction.z;
            if (rayPoint != 0.0f)
            {
                var pt = ray.GetPoint(ray.origin.z / rayPoint);
                var collider = Physics2D.OverlapPoint(pt, 1 << gameObject.layer);
                if (collider != null && collider.gameObject == gameObject)
                {
                    StartDrag();
                }
            }
        }
    }

    /// <summary>
    /// Buffers shared by every instance and reused so that hit tests don't allocate.
    /// </summary>
    static RaycastHit[] raycastHits = new RaycastHit[16];
    static Collider2D[] colliders = new Collider2D[10];

    void StartDrag()
    {
        // Prevents a second subscription when several fingers hit the object.
        if (state == DragState.Drag) return;
        oldPos = gameObject.transform.position;
        state = DragState.Drag;
        LeanTouch.OnFingerUpdate += OnFingerUpdate;

        onDragStart?.Invoke(gameObject);
        startDragPos = gameObject.transform.position;
    }

    Vector3 startDragPos;
    void OnFingerUpdate(LeanFinger finger)
    {
        if (state == DragState.Drag)
        {
            // The round trip through screen space keeps the point's camera depth. The delta comes
            // from whichever finger updates, since no finger is filtered.
            var screenPos = currentCamera.WorldToScreenPoint(startDragPos);
            screenPos += (Vector3)finger.ScreenDelta;
            targetPos = currentCamera.ScreenToWorldPoint(screenPos);
            Vector3 pos = FindPos(targetPos);
            // The free point carries over, not the snapped one, so the finger can pull away from
            // the path and trip the threshold below.
            startDragPos = targetPos;
            
            gameObject.transform.position = pos;
            if((gameObject.transform.position - targetPos).magnitude > attachToPathThreshold)
            {
                Debug.Log("thres - " + (gameObject.transform.position - targetPos).magnitude);
                OnFingerUp(null);
                return;
            }
        }
        // OnFingerUp fires onDragEnd and onDrop before onReachFinalPos.
        Vector3 targetP = pathPoints[pathPoints.Length - 1];
        if ((gameObject.transform.position - targetP).magnitude < finalPosThreshold)
        {
            Debug.Log("Reach Final - ");
            OnFingerUp(null);
            onReachFinalPos?.Invoke(gameObject);
        }
    }

    /// <summary>
    /// Ignores its argument, which is why internal callers pass null; any finger lifting ends the
    /// drag.
    /// </summary>
    void OnFingerUp(LeanFinger finger)
    {
        if (state == DragState.Drag)
        {
            state = DragState.None;
            LeanTouch.OnFingerUpdate -= OnFingerUpdate;

            onDragEnd?.Invoke(gameObject);
            OverlapCheck();
        }
    }

    void OnDrawGizmos()
    {
        // pathPoints stays null until Setup runs, so nothing is drawn outside play mode.
        if (Application.isPlaying && pathPoints != null) 
        {
            Gizmos.DrawWireSphere(FindPos(targetPos), 0.6f);
        }
    }
}
