/*
 * Raises onTap with this object when a Lean Touch tap lands on it, as long as the component is
 * enabled and a camera is found. The tap is hit-tested with a 2D point query where the camera ray
 * crosses the z = 0 plane, limited to this object's layer.
 */
using UnityEngine;
using UnityEngine.Events;
using Lean.Touch;

public class FingerTapObject : MonoBehaviour
{

    private static RaycastHit[] raycastHits = new RaycastHit[16];
    
    [System.Serializable]
    public class OnTapEvent : UnityEvent<GameObject>
    {
        
    }
    
    /// <summary>
    /// Per-instance buffer; if more than 10 colliders overlap the point, only the first 10 are
    /// checked.
    /// </summary>
    private Collider2D[] clist = new Collider2D[10];

    public Camera currentCamera;
    
    public OnTapEvent onTap;
  
    void OnEnable()
    {
        LeanTouch.OnFingerTap += OnFingerTap;
    }

    void OnDisable()
    {
        LeanTouch.OnFingerTap -= OnFingerTap;
    }
    
    void OnFingerTap(LeanFinger finger)
    {
        if ((currentCamera = LeanTouch.GetCamera(currentCamera, null)) != null)
        {
            if (enabled)
            {
                OverlapPoint(finger);
            }
        }
    }

    /// <summary>
    /// 3D variant: casts against this object's layer and raises onTap on the first hit belonging to
    /// this object.
    /// </summary>
    void Raycast(LeanFinger finger)
    {
        Ray ray = currentCamera.ScreenPointToRay(finger.ScreenPosition);
        int count = Physics.RaycastNonAlloc(ray, raycastHits, Mathf.Infinity, (1 << gameObject.layer));
        Debug.Log("count - " + count);
        if (count > 0)
        {
            for (var i = 0; i < count; i++)
            {
                if (raycastHits[i].collider.gameObject == gameObject)
                {
                    onTap?.Invoke(gameObject);
                    return;
                }
            }
        }
    }
    
    void OverlapPoint(LeanFinger finger)
    {
        Ray ray = currentCamera.ScreenPointToRay(finger.ScreenPosition);
        // The point is ray.GetPoint(origin.z / -direction.z), which lies on z = 0; a ray with no z
        // component never reaches that plane and is skipped.
        float distance = -ray.direction.z;               

        if (distance != 0)
        {
            int len = Physics2D.OverlapPointNonAlloc(ray.GetPoint(ray.origin.z / distance), clist, (1 << gameObject.layer));
            
            for (int i = 0; i < len; i++)
            {
                Collider2D col = clist[i];
                // onTap fires at most once per tap, even if the object has several colliders at
                // the point.
                if (col != null && col.gameObject == gameObject)
                {
                    onTap?.Invoke(gameObject);
                    return;
                }
            }
        }
    }
}
