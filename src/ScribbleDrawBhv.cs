/*
 * Runs a trace-the-path drawing puzzle over a hierarchy in which each child of Ways is a path and
 * each grandchild is a waypoint to be hit in order. ActiveDraw resets the painter, stores the
 * callbacks and activates path 0. Update then matches the pointer against the next waypoint,
 * paints through StartScribble and advances CurPonitId. Releasing the pointer calls EndScribble,
 * which either fails the attempt or moves on to the next path; running past the last path fires
 * the win callback. StartWinFly replays the waypoints before winning, and FreeScribble paints
 * anywhere with no paths.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using System.Runtime.CompilerServices;

public class ScribbleDrawBhv : MonoBehaviour {
    public Painter painter;
    public Camera _targetCamera;             
    public Texture2D[] _texture;
    bool _mouseIsDown;
    bool DrawActived;
    /// <summary>
    /// Screen-space distance in pixels within which a pointer counts as touching a waypoint.
    /// </summary>
    public float CheckRange = 300.0f;
    public DrawModeType DrawMode = DrawModeType.Scribble;
    /// <summary>
    /// When true, Update paints wherever the mouse is held, and EndScribble ends the stroke without
    /// judging success.
    /// </summary>
    public bool FreeScribble;
    [Tooltip("不自动开始下一步")]
    public bool notAutoActiveNext;

    public Transform StartTip;
    public Transform EndTip;
    public Transform RunnerEft;
    public Transform FingerTip;
    public Transform WayPointNode;
    UnityAction WinCallBack;
    UnityAction FailCallBack;
    UnityActionEx StepCallBack;
    UnityAction PreWinCallBack;
    public Transform Ways;
    /// <summary>
    /// Path count captured in ActiveDraw; ActiveWay treats any id at or beyond it as completion.
    /// </summary>
    int WaysCount;
    Transform CurWay;
    int CurWayId;
    /// <summary>
    /// Index of the next waypoint to hit on CurWay; equals CurWay.childCount once every waypoint
    /// has been hit.
    /// </summary>
    int CurPonitId;
    public Transform CurWayPoint;
    float FlyTime = 0.2f;
    UnityActionEx StartDragCallBack;
    UnityActionEx EndDragCallBack;
    void Start () {
        ChangeTexture(0);
        if (RunnerEft != null)
            RunnerEft.gameObject.SetActive(false);
    }

    public void SetDragCallBack (UnityActionEx begin, UnityActionEx end) {
        StartDragCallBack = begin;
        EndDragCallBack = end;
    }

    /// <summary>
    /// The array includes the path transform itself, because GetComponentsInChildren also returns
    /// the root's own component, so it is one longer than the waypoint count.
    /// </summary>
    public Transform[] GetAllWayPoints (int wid) {
        if (wid >= Ways.childCount)
            return new Transform[0];
        return Ways.GetChild(wid).GetComponentsInChildren<Transform>();
    }

    /// <summary>
    /// Only wid is range-checked, so pid must be below that path's child count.
    /// </summary>
    public Transform GetWayPoint (int wid, int pid) {
        if (wid >= Ways.childCount)
            return null;
        return Ways.GetChild(wid).GetChild(pid);
    }

    public int GetWayPointCount (int wid) {
        if (wid >= Ways.childCount)
            return 0;
        return Ways.GetChild(wid).childCount;
    }

    Camera GetCamera () {
        if (_targetCamera == null)
            _targetCamera = RunEnv.SceneCamera;
        if (_targetCamera == null)
            _targetCamera = Camera.main;
        return _targetCamera;
    }

    /// <summary>
    /// On touch devices -1 means no stroke is in progress; the mouse branch uses 1 for a held
    /// stroke and 0 after release.
    /// </summary>
    int MouseDownFingerId = -1;

    public int GetCurWayId () {
        return CurWayId;
    }

    public int GetCurWayPointId () {
        return CurPonitId;
    }

    /// <summary>
    /// Records the waypoint that was hit and passes the drag-start callback the waypoint index
    /// before it is advanced, then applies the current DrawMode at pos.
    /// </summary>
    void StartScribble (Vector2 pos, Transform wayPoint) {
        CurWayPoint = wayPoint;
        StartDragCallBack?.Invoke(CurPonitId);
        if (FingerTip != null && wayPoint != null) {
            DoTw.DoMove(FingerTip, wayPoint.position, 0.2f, null);
        }
        if (DrawMode == DrawModeType.Scribble) {
            // Scribble mode paints into the second render texture, copies it onto the main one
            // through canvasMat2, then clears the second so the next call starts from an empty
            // buffer.
            painter.Drawing(pos, GetCamera(), painter.renderTexture2, false, false);
            painter.DrawRT2OtherRT(painter.renderTexture2, painter.renderTexture, painter.canvasMat2);
            painter.ClearCanvas(painter.renderTexture2);
        } else if (DrawMode == DrawModeType.ClearWayActor) {
            // ClearWayActor shrinks the waypoint's first child to zero over 0.5 seconds, then
            // clears all of the waypoint's children.
            if (wayPoint != null && wayPoint.childCount > 0) {
                DoTw.DoScale(wayPoint.GetChild(0), 1.0f, 0f, 0.5f, () => {
                    LuaCall.DestroyAllChildren(wayPoint);
                });
            }
        } else if (DrawMode == DrawModeType.Earse) {
            // Earse, and any mode not listed, draws straight onto the main render texture with the
            // same flags.
            painter.Drawing(pos, GetCamera(), painter.renderTexture, true, false);
        } else {
            painter.Drawing(pos, GetCamera(), painter.renderTexture, true, false);
        }
    }

    /// <summary>
    /// Judges the finished stroke. In ClearWayActor mode the path passes only when no waypoint
    /// still has children; in other modes it passes only when CurPonitId has reached the waypoint
    /// count. For example, with 5 waypoints and 3 hit, 3 &lt; 5, so FailCallBack runs.
    /// </summary>
    void EndScribble () {
        if (painter != null)
            painter.EndDraw();
        if (FreeScribble)
            return;
        EndDragCallBack?.Invoke(CurPonitId);
        if (DrawMode == DrawModeType.ClearWayActor) {
            int childActorCount = 0;
            for (int i = 0; i < CurWay.childCount; i++) {
                var point = CurWay.GetChild(i);
                childActorCount += point.childCount;
            }
            if (childActorCount > 0) {
                FailCallBack?.Invoke();
            } else {
                ActiveNextWay();
            }
        } else {
            if (CurPonitId < CurWay.childCount) {
                FailCallBack?.Invoke();
            } else {
                ActiveNextWay();
            }
        }
    }

    /// <summary>
    /// Projects the waypoint to screen space and returns it through opos, so strokes start exactly
    /// on the waypoint. Example: a waypoint at (500,400) and a pointer at (700,400) are 200 apart,
    /// which is inside the default 300.
    /// </summary>
    bool CheckPointRange (Transform trans, Vector2 pos, out Vector2 opos) {
        Vector2 p = GetCamera().WorldToScreenPoint(trans.position);
        opos = p;
        return (p - pos).magnitude < CheckRange;
    }

    void Update () {
        if (FreeScribble) {
            if (Input.GetMouseButtonDown(0)) {
                _mouseIsDown = true;
            }
            // Paints at the mouse position on every frame the button is held.
            if (_mouseIsDown && Input.GetMouseButton(0)) {
                Vector2 inputPos = Input.mousePosition;
                StartScribble(inputPos, null);
            }   
            if (Input.GetMouseButtonUp(0)) {
                _mouseIsDown = false;
                EndScribble();
            }
        } else {
            // Guided mode ignores input until ActiveDraw has run, and after StartWinFly or
            // completion switches drawing off.
            if (!DrawActived) {
                return;
            }
            if (CurWay == null) {
                return;
            }
            // iPhone and Android players read touches; every other platform, including the editor,
            // uses the mouse.
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                    Application.platform == RuntimePlatform.Android ) {
                string info = "";
                info += Input.touchCount + "\n";
                Debug.Log("Touch Count >>> " + Input.touchCount);
                for (int i = 0; i < Input.touchCount; i++) {
                    var t = Input.GetTouch(i);
                    t.phase = TouchPhase.Began;
                    Vector2 tPos = t.position;
                    bool tBegin = t.phase == TouchPhase.Began;
                    bool tMove = t.phase == TouchPhase.Moved;
                    bool tStationary = t.phase == TouchPhase.Stationary;
                    info += "MouseDownFingerId " + MouseDownFingerId + "\n";
                    info += i + " phase = " + t.phase +"  FingerId " + t.fingerId + "\n";
                    info += i + " Hash = " + t.GetHashCode() + "\n";
                    info += i + " Pos " + tPos + "\n";

                    // The first touch near the next waypoint claims the stroke by storing its
                    // fingerId.
                    if (tBegin && MouseDownFingerId == -1) {    
                        // A touch after every waypoint has been hit moves on to the next path
                        // instead of drawing.
                        if (CurPonitId >= CurWay.childCount) {
                            ActiveNextWay();
                            return;
                        }
                        if (CurPonitId >= 0 && CurPonitId < CurWay.childCount) {
                            var trans = CurWay.GetChild(CurPonitId);
                            if (CheckPointRange(trans, tPos, out var p)) {
                                MouseDownFingerId = t.fingerId;
                                StartScribble(p, trans);
                                CurPonitId ++;
                            }
                        }
                    } else if (tBegin && CurPonitId >= 0 && CurPonitId < CurWay.childCount) {
                        var trans = CurWay.GetChild(CurPonitId);
                        if (CheckPointRange(trans, tPos, out var p)) {
                            StartScribble(p, trans);
                            CurPonitId ++;
                        }
                    }
                }
                // The stroke ends only when every finger has lifted, not just the finger that
                // claimed it.
                if (Input.touchCount == 0 && MouseDownFingerId != -1) {
                    MouseDownFingerId = -1;
                    EndScribble();
                }
            } else {
                // A press starts a stroke only when it lands near the next waypoint. A miss leaves
                // MouseDownFingerId unchanged, so dragging onto later waypoints does nothing.
                if (Input.GetMouseButtonDown(0)) {   
                    if (CurPonitId >= CurWay.childCount) {
                        ActiveNextWay();
                        return;
                    }
                    if (CurPonitId >= 0 && CurPonitId < CurWay.childCount) {
                        var trans = CurWay.GetChild(CurPonitId);
                        if (CheckPointRange(trans, Input.mousePosition, out var p)) {
                            MouseDownFingerId = 1;
                            StartScribble(p, trans);
                            CurPonitId ++;
                        }
                    }
                } else if (Input.GetMouseButton(0)) {
                    // While the button is held, each frame tests only the next waypoint, so
                    // waypoints count only when swept in order.
                    if (MouseDownFingerId == 1 && CurPonitId >= 0 && CurPonitId < CurWay.childCount) {
                        var trans = CurWay.GetChild(CurPonitId);
                        if (CheckPointRange(trans, Input.mousePosition, out var p)) {
                            StartScribble(p, trans);
                            CurPonitId ++;
                        }
                    }
                } else {
                    if (Input.GetMouseButtonUp(0) && MouseDownFingerId == 1) {
                        MouseDownFingerId = 0;
                        EndScribble();
                    }
                }
            }
        }
    }

    public void SetBrushScale (float scale) {
        painter.brushScale = scale;
    }

    /// <summary>
    /// id must index into _texture; the length check guards only against an empty array.
    /// </summary>
    public void ChangeTexture (int id) {
        if(_texture == null)
            return;
        if(_texture.Length >= 1)
            painter.sourceTex = _texture[id];
    }

    /// <summary>
    /// Disables input and builds one DOTween sequence: 1 second to the first waypoint of path 0,
    /// then FlyTime to each waypoint of every path in order, painting on each arrival, and finally
    /// WinCallBack. The fly argument replaces RunnerEft; when it is null, the win fires at once.
    /// </summary>
    public void StartWinFly (Transform fly = null, float flyTime = 0.2f) {  
        FlyTime = flyTime;
        RunnerEft = fly;
        DrawActived = false;
        if (RunnerEft == null) {
            WinCallBack?.Invoke();
            return;
        }
        RunnerEft.gameObject.SetActive(true);
        PreWinCallBack?.Invoke();
        Sequence s = DOTween.Sequence();
        // This waypoint is visited twice: here, and again as the first step of the loop.
        Transform lastPoint = Ways.GetChild(0).GetChild(0);
        s.Append(RunnerEft.DOMove(lastPoint.position, 1f));
        s.AppendCallback(delegate()
        {
            // Vector2.zero is passed only to get the waypoint's screen position; the range result
            // is ignored.
            CheckPointRange(lastPoint, Vector2.zero, out var p);
            StartScribble(p, null);
        });
        for (int i = 0; i < Ways.childCount; i++) {
            var way = Ways.GetChild(i);
            for (int j = 0; j < way.childCount; j++) {
                // Declared inside the loop, so each callback captures its own waypoint.
                var point = way.GetChild(j);
                s.Append(RunnerEft.DOMove(way.GetChild(j).position, FlyTime));
                s.AppendCallback(delegate()
                {
                    CheckPointRange(point, Vector2.zero, out var p);
                    StartScribble(p, null);
                });
            }
        }
        s.AppendCallback(delegate()
        {
            WinCallBack?.Invoke();
        });
    }

    /// <summary>
    /// Reports the finished path id to StepCallBack before advancing; with notAutoActiveNext set,
    /// the caller must call GotoNextWay itself.
    /// </summary>
    void ActiveNextWay () {
        StepCallBack?.Invoke(CurWayId);
        if (!notAutoActiveNext) {
            GotoNextWay();
        }
    }

    public void GotoNextWay () {
        CurWayId++;
        ActiveWay(CurWayId);
    }

    /// <summary>
    /// Any id at or past WaysCount ends the puzzle, so ActiveDraw must have set that count first.
    /// Otherwise the path restarts from waypoint 0 and the tip is shown. With 3 paths, finishing
    /// path 2 calls ActiveWay(3), which wins.
    /// </summary>
    public void ActiveWay (int wid) {
        if (wid >= WaysCount) {
            DrawActived = false;
            WinCallBack?.Invoke();
            return;
        }
        CurWayId = wid;
        CurPonitId = 0;
        CurWay = Ways.GetChild(wid);
        ShowTip(true);
    }

    public void SetDrawMode (int mode) {
        DrawMode = (DrawModeType)mode;
    }

    /// <summary>
    /// Must run before the puzzle accepts input, because it sets WaysCount, DrawActived and the
    /// callbacks that ActiveWay and EndScribble rely on.
    /// </summary>
    public void ActiveDraw (Transform winFly, UnityAction win = null, UnityActionEx step = null
        , UnityAction fail = null, UnityAction preWin = null, float flyTime = 0.2f) {
        if (painter != null) {
            painter.EndDraw();
            painter.ClearCanvas();
            painter.ResetCanvas();
        }
        WaysCount = Ways.childCount;
        DrawActived = true;
        WinCallBack = win;
        FailCallBack = fail;
        StepCallBack = step;
        PreWinCallBack = preWin;
        ActiveWay(0);
        // Assigned after ActiveWay; StartWinFly overwrites it again with its own argument.
        FlyTime = flyTime;
    }

    /// <summary>
    /// Shows an arrow at the next waypoint and a marker on the path's last waypoint, each hidden
    /// again after 2 seconds. Nothing is shown when fewer than two waypoints remain.
    /// </summary>
    public void ShowTip (bool show = true) {
        if (StartTip == null)
            return;
        if (show == false) {
            StartTip.gameObject.SetActive(false);
            return;
        }
        StartTip.gameObject.SetActive(false);
        if (CurWay != null && CurPonitId < CurWay.childCount - 1) {
            StartTip.gameObject.SetActive(true);
            var diff = CurWay.GetChild(CurPonitId+1).position - CurWay.GetChild(CurPonitId).position;
            // Rotating from Vector3.down points the arrow's downward axis along the segment to the
            // following waypoint.
            Quaternion rot = Quaternion.FromToRotation(Vector3.down, diff);
            StartTip.rotation = rot;
            StartTip.DOMove(CurWay.GetChild(CurPonitId).position, 0);
            LuaCall.PlayAnim(StartTip, "ArrowTip");
            LuaCall.DelayCall(2.0f, () => {
                // The delayed call can outlive this component, so Unity's destroyed-object check
                // guards the tip access.
                if (this != null) 
                    StartTip.gameObject.SetActive(false);
            });
            if (EndTip != null) {
                EndTip.gameObject.SetActive(true);
                EndTip.DOMove(CurWay.GetChild(CurWay.childCount - 1).position, 0);
                LuaCall.PlayAnim(EndTip, "DotScale");
                LuaCall.DelayCall(2.0f, () => {
                    if (this != null) 
                        EndTip.gameObject.SetActive(false);
                });
            }
        }
    }
}
