/*
 * Runs a stroke-tracing game. Each child of Ways is a stroke, and its children are points that
 * must be reached in order within a pixel radius on screen, by mouse or by touch. ActiveDraw
 * starts at stroke 0 and stores the callbacks. Finishing a stroke moves to the next through
 * ActiveWay, and lifting early hides the stroke's images, restarts it and calls the fail callback.
 * Passing the last stroke calls StartWinFly. CreateDrawImage shows progress images, and ShowTip
 * points an arrow along the current stroke.
 */
using DG.Tweening;
using UnityEngine;
using XLua;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening.Core;
[LuaCallCSharp(GenFlag.No)]
public class DrawPanel : MonoBehaviour
{

    public Camera TargetCamera;
    public bool IsUGUI = false;
    public Transform Tip;
    public bool IsDrawLine;

    GameObject draw;
    Vector3 offPos, arragedPos;
    /// <summary>
    /// Screen-pixel radii: CheckRangeInit is used for a stroke's first point, and CheckRange for
    /// every later point.
    /// </summary>
    public float CheckRangeInit = 200;
    public float CheckRange = 60;
    Transform WinFly;
    UnityEngine.Events.UnityAction WinCallBack;
    UnityEngine.Events.UnityAction FailCallBack;
    UnityActionEx StepCallBack;
    UnityEngine.Events.UnityAction PreWinCallBack;
    private void Awake()
    {

    }

    public Transform DrawImg;

    Transform Ways;
    private int WaysCount;
    bool Inited = false;

    private void Start()
    {
        Init();
    }

    /// <summary>
    /// Inited keeps this to one run. ActiveDraw also calls it, so drawing can start before Start
    /// runs. References set in the inspector are kept, and only missing ones are looked up by child
    /// name.
    /// </summary>
    private void Init()
    {
        if (false == Inited)
        {
            if (null == Ways)
                Ways = transform.Find("Ways");
            if (null == Tip)
                Tip = transform.Find("Tip");
            if (null == DrawImg)
                DrawImg = transform.Find("DrawImg");
            WaysCount = Ways.childCount;

            Inited = true;
        }
    }

    /// <summary>
    /// Prefers the inspector camera, then RunEnv.SceneCamera, then Camera.main. The first one found
    /// is cached in TargetCamera.
    /// </summary>
    private Camera GetCamera()
    {
        if (null == TargetCamera)
            TargetCamera = RunEnv.SceneCamera;
        if (null == TargetCamera)
            TargetCamera = Camera.main;
        return TargetCamera;
    }

    Transform CurWay;
    int CurWayId, CurPonitId;



    public void SetDrawLineMode(bool useLine)
    {
        IsDrawLine = useLine;
    }
    bool DrawActived = false;
    public void ActiveDraw(Transform winFly, UnityEngine.Events.UnityAction win = null, UnityActionEx step = null, UnityEngine.Events.UnityAction fail = null, UnityEngine.Events.UnityAction preWin = null, float flyTime = 0.2f)
    {
        Init();
        DrawActived = true;
        WinFly = winFly;
        WinCallBack = win;
        FailCallBack = fail;
        StepCallBack = step;
        PreWinCallBack = preWin;
        ActiveWay(0);
        FlyTime = flyTime;
    }

    public void StartWinFly()
    {
        DrawActived = false;
        // Without a WinFly object, the win callback fires at once and PreWinCallBack is skipped.
        if (null == WinFly)
        {
            WinCallBack?.Invoke();
            return;
        }

        PreWinCallBack?.Invoke();

        // WinFly takes one second to reach stroke 0's first point, then visits every point of
        // every stroke for FlyTime each before the win callback. For example, two strokes of three
        // points take 1 + 6×0.2 = 2.2 seconds.
        Sequence seq = DOTween.Sequence();
        seq.Append(WinFly.DOMove(Ways.GetChild(0).GetChild(0).position, 1));

        for (int i = 0; i < Ways.childCount; i++)
        {
            Transform way = Ways.GetChild(i);
            for (int j = 0; j < way.childCount; j++)
            {
                seq.Append(WinFly.DOMove(way.GetChild(j).position, FlyTime));
            }
        }
        seq.AppendCallback(() =>
        {

            WinCallBack?.Invoke();
        });
    }

    public void ShowTip(bool show = true)
    {
        if (null == Tip)
            return;
        if (false == show)
        {
            Tip.gameObject.SetActive(false);
            return;
        }
        if (CurWay != null)
        {
            Tip.gameObject.SetActive(true);

            if (CurWay.childCount > 1)
            {
                // Turns the arrow so its local down axis points from the stroke's first point to
                // its second, showing the drawing direction.
                Vector3 offVec = CurWay.GetChild(1).position - CurWay.GetChild(0).position;
                Quaternion rot = Quaternion.FromToRotation(Vector3.down, offVec);
                Tip.rotation = rot;
            }
            Tip.DOMove(CurWay.GetChild(0).position, 0);
            LuaCall.PlayAnim(Tip, "ArrowTip");
            // Hides the arrow after two seconds. Unity's overloaded null check on this means the
            // Tip of a destroyed panel is left untouched.
            LuaCall.DelayCall(2, () =>
             {
                 if (null != this)
                     Tip.gameObject.SetActive(false);
             });
        }
    }

    public void ActiveWay(int wid)
    {
        // An index past the last stroke triggers the win. Otherwise progress restarts at point 0
        // of that stroke and the tip is shown again.
        if (wid >= WaysCount)
        {
            StartWinFly();
        }
        else
        {
            CurWayId = wid;
            CurPonitId = 0;
            CurWay = Ways.GetChild(wid);
            ShowTip();
        }
    }

    public Transform GetWayPoint(int wid, int pid)
    {
        // Only a too-large stroke index is checked; pid goes straight to GetChild.
        if (wid >= Ways.childCount)
            return null;
        return Ways.GetChild(wid).GetChild(pid);
    }

    public int GetWayPointCount(int wid)
    {
        if (wid >= Ways.childCount)
            return 0;
        return Ways.GetChild(wid).childCount;
    }
    public Transform GetWayPointEnd(int wid)
    {
        if (wid >= Ways.childCount)
            return null;
        Transform way = Ways.GetChild(wid);
        return way.GetChild(way.childCount - 1);
    }

    public void CreateDrawImage(Transform parent)
    {
        // In line mode, one image is reused as the child of the stroke's first point. It is
        // instantiated hidden when that point is first reached. Each later point rotates it from
        // the first point toward the reached point and stretches it to their distance. For
        // example, a first point at (0,0) and a reached point at (3,4) give length 5, or 25 in
        // UGUI, where 20 is added and the image is offset -20.
        if (IsDrawLine)
        {

            Transform draw = null;
            Transform way = CurWay.GetChild(0);
            if (way.childCount > 0)
            {
                draw = way.GetChild(0);
                draw.gameObject.SetActive(true);
            }
            else
            {
                GameObject tmp = GameObject.Instantiate(DrawImg.gameObject, parent);
                tmp.SetActive(true);
                draw = tmp.transform;
                if (IsUGUI)
                {
                    draw.localPosition = new Vector3(-20, 0, 0);

                }
                else
                    draw.localPosition = new Vector3(0, 0, 0);
            }

            if (parent == way)
                draw.gameObject.SetActive(false);
            else
                draw.gameObject.SetActive(true);

            Vector2 p = parent.position;
            Vector2 w = way.position;
            // Positions are cast to Vector2, so z is ignored when measuring the segment.
            float dis = (p - w).magnitude;
            Vector3 off = p - w;
            Quaternion rot = Quaternion.FromToRotation(Vector3.right, off);
            if (draw)
            {
                draw.rotation = rot;

                if (IsUGUI)
                {
                    RectTransform drawT = draw as RectTransform;
                    Vector2 size = new Vector2(dis + 20, drawT.sizeDelta.y);
                    drawT.DOSizeDelta(size, 0);
                }
                else
                {
                    SpriteRenderer r = draw.GetComponent<SpriteRenderer>();
                    r.drawMode = SpriteDrawMode.Sliced;
                    r.size = new Vector2(dis, r.size.y);
                }
            }
        }
        else
        {
            // Outside line mode, each reached point shows its own first child, and a copy of
            // DrawImg is instantiated there the first time.
            if (parent.childCount > 0)
            {
                parent.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                GameObject draw = GameObject.Instantiate(DrawImg.gameObject, parent);
                draw.SetActive(true);
                draw.transform.localPosition = new Vector3(0, 0, 0);
            }
        }
    }

    public void ClearDrawImage(Transform parent)
    {
        if (parent.childCount > 0)
        {
            parent.GetChild(0).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the first child of every point in a stroke, which in line mode is where the stretched
    /// image lives.
    /// </summary>
    public void ClearPathAllDrawImage(Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            ClearDrawImage(parent.GetChild(i));
        }
    }

    /// <summary>
    /// Projects the point with GetCamera and compares its screen-pixel distance to pos against
    /// range. opos returns the projected position.
    /// </summary>
    bool CheckPointRange(Transform trans, Vector2 pos, float range, out Vector2 opos)
    {
        Vector2 worldPos = GetCamera().WorldToScreenPoint(trans.position);
        opos = worldPos;
        return (worldPos - pos).magnitude < range;
    }

    /// <summary>
    /// On touch, -1 means no finger owns the stroke; on desktop, 1 marks a stroke begun near the
    /// first point.
    /// </summary>
    int MouseDownFingerId = -1;
    float FlyTime = 0.2f;
    void Update()
    {

        if (false == DrawActived)
            return;
        if (CurWay == null)
            return;

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string tostr = "";
            tostr += Input.touchCount + "\n";
            Debug.Log("Touch Count >>> " + Input.touchCount);

            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touchItem = Input.GetTouch(i);
                touchItem.phase = TouchPhase.Began;
                Vector2 m_Position = touchItem.position;
                bool downDectect = touchItem.phase == TouchPhase.Began;
                bool activeDectect = touchItem.phase == TouchPhase.Moved || touchItem.phase == TouchPhase.Stationary;
                bool endDectect = touchItem.phase == TouchPhase.Ended || touchItem.phase == TouchPhase.Canceled;
                tostr += "MouseDownFingerId " + MouseDownFingerId + "\n";
                tostr += i + " phase = " + touchItem.phase + "  FingerId " + touchItem.fingerId + "\n";
                tostr += i + " Hash = " + touchItem.GetHashCode() + "\n";
                tostr += i + " Pos " + m_Position + "\n";
                if (downDectect && MouseDownFingerId == -1)
                {
                    CurPonitId = 0;
                    Transform wayPoint = CurWay.GetChild(CurPonitId);
                    Vector2 pos;
                    if (CheckPointRange(wayPoint, m_Position, CheckRangeInit, out pos))
                    {
                        MouseDownFingerId = touchItem.fingerId;
                        CurPonitId++;
                        CreateDrawImage(wayPoint);
                    }
                }
                else if (downDectect && CurPonitId >= 0 && CurPonitId < CurWay.childCount)
                {
                    Transform wayPoint = CurWay.GetChild(CurPonitId);
                    Vector2 pos;
                    if (CheckPointRange(wayPoint, m_Position, CheckRange, out pos))
                    {
                        CreateDrawImage(wayPoint);
                        CurPonitId++;
                        // On touch, a stroke completes as soon as its last point is reached,
                        // without waiting for release.
                        if (CurPonitId >= CurWay.childCount)
                        {
                            CurWayId++;
                            ActiveWay(CurWayId);
                            StepCallBack?.Invoke(CurPonitId);
                        }
                    }
                }
            }
            // When all fingers lift after a claim, a partly traced stroke fails. A completed
            // stroke has already been reset to point 0 by ActiveWay, so it does not fail.
            if (Input.touchCount == 0 && MouseDownFingerId != -1)
            {
                if (CurPonitId > 0)
                {
                    ClearPathAllDrawImage(CurWay);
                    ActiveWay(CurWayId);
                    FailCallBack?.Invoke();
                }
                MouseDownFingerId = -1;
                return;
            }

        }
        else if (Input.GetMouseButtonDown(0))
        {
            // Each desktop press restarts the current stroke at point 0. It is armed only if the
            // press lands within CheckRangeInit pixels of the first point.
            CurPonitId = 0;
            Transform wayPoint = CurWay.GetChild(CurPonitId);
            Vector2 pos;
            if (CheckPointRange(wayPoint, Input.mousePosition, CheckRangeInit, out pos))
            {
                MouseDownFingerId = 1;
                CreateDrawImage(wayPoint);
                CurPonitId++;
            }
        }
        else if (Input.GetMouseButton(0))
        {
            if (MouseDownFingerId == 1 && CurPonitId >= 0 && CurPonitId < CurWay.childCount)
            {
                Transform wayPoint = CurWay.GetChild(CurPonitId);
                Vector2 pos;
                if (CheckPointRange(wayPoint, Input.mousePosition, CheckRange, out pos))
                {
                    CreateDrawImage(wayPoint);
                    CurPonitId++;
                }
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // On desktop, a stroke is judged on release. If every point was reached, the next
            // stroke starts and StepCallBack runs; otherwise the images are hidden, the stroke
            // restarts and FailCallBack runs.
            if (MouseDownFingerId == 1)
            {
                if (CurPonitId < CurWay.childCount)
                {
                    ClearPathAllDrawImage(CurWay);
                    ActiveWay(CurWayId);
                    FailCallBack?.Invoke();
                }
                else
                {
                    CurWayId++;
                    ActiveWay(CurWayId);
                    StepCallBack?.Invoke(CurPonitId);
                }
            }
            MouseDownFingerId = 0;
        }
    }

    private void StartCheck()
    {

    }
}
