/*
 * Shifts or turns a transform toward the held mouse cursor or toward a target transform, like a
 * simpler follower. It has no Spine mode switching. The anchor is one world position, captured in
 * Awake, and is not relative to the parent. On release, only the Rotate type tweens back; a
 * TransXY drag stays at its last offset.
 */
using DG.Tweening;
using UnityEngine;

public class FollowingBhv : MonoBehaviour
{
    public Camera MainCamera;
    public BoneFollowType FollowingType;
    public float DistanceMax = 0.1f;//跟随距离
    public float Degree = 1f;//跟随角度
    public bool FollowActived = true;//可拖动
    public Vector2 RotateRange = new Vector2(0f, 0f);//旋转范围，不超出角度
    [SerializeField]
    private Transform followTarget;
    private Vector3 OrgPos;
    //跟随追逐对象
    public void SetTargetObj(Transform obj = null)
    {
        // Only the first target, when none was set, is placed at once. Every call then stores obj,
        // and null stops following.
        if (obj && followTarget == null)
        {
            followTarget = obj;
            EyeFollowObj();
        }
        followTarget = obj;
    }
    private Camera GetCamera()
    {
        if (MainCamera == null)
        {
            MainCamera = RunEnv.SceneCamera;
        }
        if (MainCamera == null)
            MainCamera = Camera.main;
        return MainCamera;
    }
    // Use this for initialization
    void Awake()
    {
        // This is a world position captured once, so a later move of the parent does not shift the
        // anchor.
        OrgPos = transform.position;
    }

    public void SetFollowActive(bool active)
    {
        FollowActived = active;
    }

    // Update is called once per frame
    void Update()
    {
        if (!FollowActived)
            return;
        if (followTarget == null)
        {
            if(Input.GetMouseButton(0))
            {
                Vector3 rolePos = GetCamera().WorldToScreenPoint(transform.position);
                Vector3 dir = Input.mousePosition - rolePos;
                // Zeroing depth makes the normalized direction use screen x and y only, so the
                // split between axes reflects just the cursor offset.
                dir.z = 0;
                if (FollowingType == BoneFollowType.TransXY)
                {
                    float xValue = Mathf.Abs(dir.x * 2 / Screen.width);
                    float yValue = Mathf.Abs(dir.y * 2 / Screen.height);

                    // The offset is the normalized component times the clamped half-screen
                    // fraction times DistanceMax. For example, dy = 270 on a 1080-high screen
                    // gives 0.5 × DistanceMax × the y component.
                    transform.position = OrgPos + new Vector3(dir.normalized.x * (xValue > 1 ? 1 : xValue) * DistanceMax, dir.normalized.y * (yValue > 1 ? 1 : yValue) * DistanceMax, 0);
                }
                if (FollowingType == BoneFollowType.Rotate)
                {
                    Quaternion target = Quaternion.FromToRotation(new Vector3(0f, 1f, 0f), dir);
                    transform.rotation = target;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (FollowingType == BoneFollowType.Rotate)
                {
                    Quaternion target = Quaternion.FromToRotation(new Vector3(0f, 1f, 0f), new Vector3(0f, 0f, 0f));
                    transform.DORotateQuaternion(target, 0.2f);
                }
            }
        }
        else
            EyeFollowObj();
    }

    private void EyeFollowObj()
    {
        Vector3 rolePos = GetCamera().WorldToScreenPoint(transform.position);
        Vector3 bodyDir = GetCamera().WorldToScreenPoint(followTarget.position) - rolePos;
        float xValue = Mathf.Abs(bodyDir.x * 2 / Screen.width) * Degree;
        // Degree scales each fraction before the clamp at 1.
        float yValue = Mathf.Abs(bodyDir.y * 2 / Screen.height) * Degree;
        transform.position = OrgPos + new Vector3(bodyDir.normalized.x * (xValue > 1 ? 1 : xValue) * DistanceMax, bodyDir.normalized.y * (yValue > 1 ? 1 : yValue) * DistanceMax, 0);
    }
}
