/*
 * Drives a bone transform from the left mouse button or from a target transform. While a target is
 * set, each frame places the transform at its parent's position plus the stored offset, shifted
 * toward the target. Without a target, a press records the rest pose, holding either shifts the
 * transform toward the cursor or turns it to face the cursor, and release restores it. An optional
 * Spine SkeletonUtilityBone is put in Override while this code moves the bone, and a coroutine
 * sets it back to Follow two frames after release.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Following : MonoBehaviour
{
    public Camera MainCamera;
    public BoneFollowType FollowingType;
    /// <summary>
    /// Placeholder rest position; Awake overwrites it with the real local position before it is
    /// used.
    /// </summary>
    private Vector3 LocalOrgPos = Vector3.down * 1000.0f;
    public float DistanceMax = 0.1f;//跟随距离
    public float Degree = 1f;//跟随角度
    public bool FollowActived = true;//可拖动
    public Vector2 RotateRange = new Vector2(0f, 0f);//旋转范围，不超出角度
    [SerializeField]
    private Transform followTarget;
    private Spine.Unity.SkeletonUtilityBone SpineSke;
    /// <summary>
    /// World-space offset from the parent at rest, so following positions stay anchored to the
    /// parent when the parent moves.
    /// </summary>
    private Vector3 OrgPosOffset;
    //跟随追逐对象
    public void SetTargetObj(Transform obj = null)
    {
        // The Unity bool test treats a destroyed object like null. Only the first target, when
        // none was set, resets the rest pose and places the bone at once; later targets just
        // replace the field. Passing null restores the rest pose and schedules the return to
        // Follow.
        if (obj)
        {
            if (SpineSke != null)
                SpineSke.mode = Spine.Unity.SkeletonUtilityBone.Mode.Override;
            if (followTarget == null)
            {
                followTarget = obj;
                transform.localPosition = LocalOrgPos;
                EyeFollowObj();
            }
        }
        else
        {
            transform.localPosition = LocalOrgPos;
            StartCoroutine(ChangeSkeletonBack());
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
        SpineSke = GetComponent<Spine.Unity.SkeletonUtilityBone>();
        LocalOrgPos = transform.localPosition;
        OrgPosOffset = (transform.parent == null) ? Vector3.zero : transform.position - transform.parent.position;
    }

    public void SetFollowActive(bool active)
    {
        FollowActived = active;
        if (FollowActived == false)
            StartCoroutine(ChangeSkeletonBack());
    }

    // Update is called once per frame
    void Update()
    {
        if (!FollowActived)
            return;
        if (followTarget == null)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Re-capturing the rest pose on each press keeps the release reset matched to
                // where the bone was when the drag began.
                LocalOrgPos = transform.localPosition;
                OrgPosOffset = (transform.parent == null) ? Vector3.zero : transform.position - transform.parent.position;
                if (SpineSke != null)
                    SpineSke.mode = Spine.Unity.SkeletonUtilityBone.Mode.Override;
            }
            if (Input.GetMouseButton(0))
            {
                Vector3 rolePos = GetCamera().WorldToScreenPoint(transform.position);
                Vector3 dir = Input.mousePosition - rolePos;
                if (FollowingType == BoneFollowType.TransXY)
                {
                    // Each axis uses the distance as a fraction of half the screen, clamped to 1.
                    // For example, dx = 480 on a 1920-wide screen gives 0.5, so x moves half of
                    // DistanceMax.
                    float xValue = Mathf.Abs(dir.x * 2 / Screen.width);
                    float yValue = Mathf.Abs(dir.y * 2 / Screen.height);

                    transform.position = transform.parent.position + OrgPosOffset + new Vector3(dir.normalized.x * (xValue > 1 ? 1 : xValue) * DistanceMax, dir.normalized.y * (yValue > 1 ? 1 : yValue) * DistanceMax, 0);
                }
                if (FollowingType == BoneFollowType.Rotate)
                {
                    // Turns the local up axis toward the cursor direction.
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
                if (FollowingType == BoneFollowType.TransXY)
                    transform.localPosition = LocalOrgPos;
                // Plain drags hand the bone back to the animation after release. The Rotate type
                // keeps Override, because the coroutine skips it.
                StartCoroutine(ChangeSkeletonBack());
            }
        }
        else
            EyeFollowObj();
    }

    private void EyeFollowObj()
    {
        Vector3 rolePos = GetCamera().WorldToScreenPoint(transform.position);
        Vector3 bodyDir = GetCamera().WorldToScreenPoint(followTarget.position) - rolePos;
        // Degree scales the fraction before the clamp. With Degree 2, the full DistanceMax is
        // reached at a quarter of the screen.
        float xValue = Mathf.Abs(bodyDir.x * 2 / Screen.width) * Degree;
        float yValue = Mathf.Abs(bodyDir.y * 2 / Screen.height) * Degree;
        transform.position = transform.parent.position + OrgPosOffset + new Vector3(bodyDir.normalized.x * (xValue > 1 ? 1 : xValue) * DistanceMax, bodyDir.normalized.y * (yValue > 1 ? 1 : yValue) * DistanceMax, 0);
    }

    IEnumerator ChangeSkeletonBack()
    {
        // The two end-of-frame waits let the bone settle before control goes back to Follow. The
        // 'this' check skips the switch if the component was destroyed while waiting.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame(); //多等一帧，否则变回动画前的位置不正确
        if (this && SpineSke != null && FollowingType != BoneFollowType.Rotate)
            SpineSke.mode = Spine.Unity.SkeletonUtilityBone.Mode.Follow;
    }
}
