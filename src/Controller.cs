/*
 * Makes an object clickable and draggable, dispatching callbacks that are registered by pointer
 * event name, by target transform or by target tag. The first OnMouseDrag turns the colliders into
 * triggers so OnTriggerEnter and OnTriggerExit can collect overlapping transforms in triggerList,
 * and later drag frames move the object under the cursor. OnMouseUp fires the matching area
 * callbacks, restores the colliders through ClearDrag, and tweens the object back to orgPos when
 * nothing handled the drop. isActive gates registration and most mouse handling.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using XLua;
using Key = System.String;

[LuaCallCSharp]
public class Controller : MonoBehaviour
{
    public Camera MainCamera;
    /// <summary>
    /// Callbacks are keyed by pointer event name: PointClick, PointDown, PointUp, PointEnter,
    /// BeginDrag or EndDrag.
    /// </summary>
    private Dictionary<string, CallBackFun> optEvents;
    /// <summary>
    /// 检测物的碰撞，
    /// </summary>
    private Dictionary<Transform, CallBackFun> triggerEvents;
    /// <summary>
    /// Drop callbacks are keyed by tag; on release, each is called with every overlapping transform
    /// whose tag matches.
    /// </summary>
    private Dictionary<string, CallBackFun> triggerTagEvents;

    /// <summary>
    /// 碰撞列表
    /// </summary>
    private List<Transform> triggerList;



    /// <summary>
    /// 锁定拖拽坐标轴
    /// </summary>
    public Vector3 LockAxle = Vector3.zero;
    public Vector3 DragOffset = Vector3.zero;
    /// <summary>
    /// 对象原始位置
    /// </summary>
    private Vector3 orgPos;
    /// <summary>
    /// 可拖拽
    /// </summary>
    public bool isDragEnable = false;
    /// <summary>
    /// 开启点击时放大效果
    /// </summary>
    public bool ActEnterScale;
    /// <summary>
    /// 不管是否放到碰撞体，都回回原位
    /// </summary>
    [Tooltip("拖拽后必定回回原位")]
    public bool awaysResetPosition;
    private bool isActive = true;
    private Collider2D box;
    private BoxCollider box3d;
    private Tween DownUpAct;

    /// <summary>
    /// Colliders start solid; OnMouseDrag makes them triggers only while a drag lasts.
    /// </summary>
    void Start()
    {
        box = GetComponent<Collider2D>();
        if (box != null)
            box.isTrigger = false;
        box3d = GetComponent<BoxCollider>();
        if (box3d != null)
            box3d.isTrigger = false;
    }

    /// <summary>
    /// Resolves the camera lazily, falling back from the assigned field to RunEnv.SceneCamera and
    /// then Camera.main, and caches the result in MainCamera.
    /// </summary>
    private Camera GetCamera()
    {
        if (MainCamera == null)
            MainCamera = RunEnv.SceneCamera;
        if (MainCamera == null)
            MainCamera = Camera.main;
        return MainCamera;
    }

    /// <summary>
    /// Activating also records the current position as the return point for a failed drop.
    /// </summary>
    public void SetActive(bool act)
    {
        this.isActive = act;
        if (act)
            orgPos = transform.position;
    }
    /// <summary>
    /// Enabling drag also activates the controller; disabling drag leaves isActive as it was.
    /// </summary>
    public void SetDragEnable(bool act)
    {
        this.isDragEnable = act;
        if (act)
        {
            isActive = true;
        }
    }


    /// <summary>
    /// Replaces any callback for the tag, and a null act only removes it. Unlike the other setters,
    /// this one works while inactive.
    /// </summary>
    public void SetTriggerAreaWithTag(string tagName, UnityActionEx act, bool once)
    {
        if (triggerTagEvents == null)
            triggerTagEvents = new Dictionary<string, CallBackFun>();

        if (triggerTagEvents.Keys.Contains(tagName))
        {
            triggerTagEvents.Remove(tagName);
        }

        if (act != null)
        {
            CallBackFun cb = new CallBackFun(act, once);
            triggerTagEvents.Add(tagName, cb);
        }
    }

    /// <summary>
    /// Replaces any callback for the transform, or removes it when act is null; the call is ignored
    /// while inactive.
    /// </summary>
    public void SetTriggerArea(Transform trans, UnityAction act, bool once)
    {
        if (!isActive)
            return;
        if (this.triggerEvents == null)
            triggerEvents = new Dictionary<Transform, CallBackFun>();
        if (triggerEvents.Keys.Contains(trans))
        {
            triggerEvents.Remove(trans);
        }

        if (act != null)
        {
            CallBackFun cb = new CallBackFun(act, once);
            triggerEvents.Add(trans, cb);
        }
    }
    /// <summary>
    /// 设置 点击/按下/松开/开始拖  事件
    /// </summary>
    /// <param name="name">PointClick/PointDown/PointUp/PointEnter/BeginDrag/EndDrag</param>
    public void SetOptEvent(Key name, UnityEngine.Events.UnityAction act, bool once)
    {
        if (!isActive)
            return;
        if (optEvents == null)
            optEvents = new Dictionary<string, CallBackFun>();
        if (optEvents.Keys.Contains(name))
        {
            optEvents.Remove(name);
        }

        if (act != null)
        {
            CallBackFun cb = new CallBackFun(act, once);
            optEvents.Add(name, cb);
        }
    }

    public void ClearDrag()
    {
        EndScale();
        dragInited = false;
        if (box != null)
            box.isTrigger = false;
        if (box3d != null)
            box3d.isTrigger = false;
        if (triggerList != null)
            triggerList.Clear();
    }

    public void OnMouseUpAsButton()
    {
        if (!isActive)
            return;
        if (optEvents == null)
            return;
        if (optEvents.ContainsKey("PointClick"))
        {
            optEvents["PointClick"].Call(null);
        }
    }

    /// <summary>
    /// PointUp fires even while inactive; the drop handling below needs both isActive and
    /// isDragEnable.
    /// </summary>
    public void OnMouseUp()
    {
        if (optEvents != null)
        {
            if (optEvents.ContainsKey("PointUp"))
            {
                optEvents["PointUp"].Call(null);
            }
        }
        if (!isActive)
            return;


        if (!isDragEnable)
            return;
        // flag records whether some callback handled the drop; if it stays false, the object
        // tweens back.
        bool flag = false;
        // Area callbacks run only after a real drag, since triggerList fills only once the
        // colliders have become triggers.
        if (dragInited == true)
        {
            if (triggerEvents != null && triggerList != null)
            {
                foreach (var key in triggerEvents.Keys)
                {
                    if (triggerList.Contains(key))
                    {
                        flag = true;
                        if (triggerEvents[key] != null)
                        {
                            triggerEvents[key].Call(null);
                        }
                    }
                }
            }

            if (triggerTagEvents != null && triggerList != null)
            {
                foreach (var key in triggerTagEvents.Keys)
                {
                    foreach (var t in triggerList)
                    {
                        if (t.tag == key)
                        {
                            flag = true;
                            // The overlapping transform is passed in so the callback knows which
                            // tagged object received the drop.
                            triggerTagEvents[key].Call(t);
                        }
                    }
                }
            }
        }

        // ClearDrag runs before EndDrag, so the EndDrag handler sees solid colliders and an empty
        // triggerList.
        ClearDrag();
        if (optEvents != null)
        {
            if (optEvents.ContainsKey("EndDrag"))
            {
                optEvents["EndDrag"].Call(null);
                // Having an EndDrag handler counts as handling the drop, so the object is not sent
                // back unless awaysResetPosition is set.
                flag = true;
            }
        }

        // flag， 没有碰撞到触发区域， 回回原位
        if (!flag || awaysResetPosition)
            transform.DOMove(orgPos, 0.2f).SetEase(Ease.OutBack);
    }

    public void OnMouseOver()
    {
    }

    public void OnMouseExit()
    {
        if (ActEnterScale) EndScale();
    }

    /// <summary>
    /// Reverses the scale-up tween if one exists; before the first StartScale, this does nothing.
    /// </summary>
    public void EndScale()
    {
        if (DownUpAct != null)
        {
            DownUpAct.PlayBackwards();
        }
    }

    /// <summary>
    /// 开始放大点击对象 以适应拖拽时的比例
    /// </summary>
    public void StartScale()
    {
        // The tween targets 1.2 times the scale at creation (1 becomes 1.2 over 0.1 s).
        // SetAutoKill(false) keeps it alive so later calls can Restart it and EndScale can play it
        // backwards.
        if (DownUpAct == null)
        {
            DownUpAct = transform.DOScale(transform.localScale * 1.2F, 0.1F);
            DownUpAct.SetAutoKill(false);
        }
        else
            DownUpAct.Restart();
    }

    /// <summary>
    /// 进入碰撞体时的逻辑
    /// </summary>
    public void OnMouseEnter()
    {
        if (!isActive)
            return;
        if (optEvents == null)
            return;


        if (optEvents.ContainsKey("PointEnter"))
        {
            optEvents["PointEnter"].Call(null);
        }

        if (ActEnterScale) StartScale();

    }

    private bool dragInited = false;
    private Vector3 screenSpace;
    private Vector3 offset;

    public void OnMouseDrag()
    {
        if (!isActive)
            return;

        if (!isDragEnable)
            return;

        // On the first drag frame, the drag is set up instead of the object being moved.
        if (!dragInited)
        {
            orgPos = transform.position;
            if (triggerList != null)
            {
                triggerList.Clear();
            }
            //触摸后查找碰撞体时，需要先设置触发为true
            if (box != null)
                box.isTrigger = true;
            if (box3d != null)
                box3d.isTrigger = true;
            orgPos = transform.position;
            // screenSpace keeps the object's depth from the camera so the mouse can be projected
            // back to that same depth.
            screenSpace = GetCamera().WorldToScreenPoint(transform.position);
            // offset keeps the grab point under the cursor. An object at x 2 and a mouse at x 1.5
            // give an offset of 0.5, so a mouse later at x 3 puts the object at x 3.5 plus
            // DragOffset.
            offset = transform.position - GetCamera().ScreenToWorldPoint(
                new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z));

            dragInited = true;

            StartScale();

            if (optEvents == null)
                return;

            if (optEvents.ContainsKey("BeginDrag"))
            {
                optEvents["BeginDrag"].Call(null);
            }
        }
        else
        {
            Vector3 curScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z);

            Vector3 curPosition = GetCamera().ScreenToWorldPoint(curScreenSpace) + offset;
            // An axis component equal to exactly 1 pins that coordinate to its current value; any
            // other value leaves it free.
            if (LockAxle.x == 1)
                curPosition.x = transform.position.x;
            if (LockAxle.y == 1)
                curPosition.y = transform.position.y;
            if (LockAxle.z == 1)
                curPosition.z = transform.position.z;
            transform.position = curPosition + DragOffset;
        }
    }

    public void OnMouseDown()
    {
        LuaCall.PlaySound("Hall/Sound/Com", "ui_click");
        // Pressing records the return point, even when the controller is inactive.
        orgPos = transform.position;
        if (optEvents == null)
            return;
        if (optEvents.ContainsKey("PointDown"))
        {
            optEvents["PointDown"].Call(null);
        }
    }

    /// <summary>
    /// Only 3D trigger contacts are collected here; 2D colliders switched to triggers send no
    /// messages to this method.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("Trigger Enter  " + other.gameObject.name);
        if (triggerList == null)
            triggerList = new List<Transform>();
        triggerList.Add(other.transform);
    }
    private void OnTriggerExit(Collider other)
    {
        Debug.Log("Trigger Exit  " + other.gameObject.name);
        triggerList.Remove(other.transform);
    }

    void OnDestroy()
    {
        ClearAllEvents();
    }

    /// <summary>
    /// Once the dictionaries are nulled, the setters must recreate them, and the mouse handlers
    /// treat null as having no callbacks.
    /// </summary>
    private void ClearAllEvents()
    {
        if (triggerEvents != null)
        {
            triggerEvents.Clear();
            triggerEvents = null;
        }
        if (optEvents != null)
        {
            optEvents.Clear();
            optEvents = null;
        }
        
        if (triggerTagEvents != null)
        {
            triggerTagEvents.Clear();
            triggerTagEvents = null;
        }
    }

    /// <summary>
    /// Clears every registration, the same as OnDestroy does.
    /// </summary>
    public void OnUnspawn()
    {
        ClearAllEvents();
    }

}
