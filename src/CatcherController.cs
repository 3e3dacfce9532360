/*
 * Animates a hook-like pair of transforms: while idle and without a target, the Head swings as a
 * pendulum below the Tail, and the Tail is stretched and rotated to join them. SetTarget starts a
 * two-phase fetch. The Head moves to the target and parents it under one of the Attaches points.
 * It then moves back to its own parent and fires the stored callback. Start must run before Update
 * or ClearAttack, because it resolves Head and Tail and fills Attaches from the Head's "Attaches"
 * child.
 */
using UnityEngine;
using System;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class CatcherController : MonoBehaviour
{
    [Header("Target Trans")] public Transform Target;

    /// <summary>
    /// Filled in Start from the children of Head/"Attaches" in child-index order, so an attach id
    /// is a sibling index there.
    /// </summary>
    public Transform[] Attaches;

    /// <summary>
    /// Index into Attaches that the fetched target is parented under; SetTarget sets it and nothing
    /// here checks its range.
    /// </summary>
    public int TargetAttachId = 0;

    public Transform Head;
    public Transform Tail;

    float SwingSpeed = 5;
    float SwingAcc = 0.5f;
    /// <summary>
    /// Current pendulum angle in degrees around the Z axis, changed by SwingSpeedDir once per idle
    /// frame.
    /// </summary>
    float SwingAngle = 0f;
    float SwingAngleMax = 20;
    /// <summary>
    /// Distance from Tail to Head while swinging idle.
    /// </summary>
    float SwingLen = 120;
    float SwingSpeedDir = -0.2f;

    UnityEngine.Events.UnityAction ReachCallBack;

    public bool IsSwing = false;

    /// <summary>
    /// Head and Tail fall back to child lookups by name only when nothing was assigned beforehand.
    /// </summary>
    void Start()
    {
        if (Head == null)
        {
            Head = transform.Find("Head");
        }

        if (Tail == null)
        {
            Tail = transform.Find("Tail");
        }
        Transform attaches = Head.Find("Attaches");
        Attaches = new Transform[attaches.childCount];
         for(int i = 0; i < attaches.childCount; i++)
        {
            Attaches[i] = attaches.GetChild(i);
        }
    }

    /// <summary>
    /// An id inside Attaches clears that single attach point; any other id, including the default
    /// -1, clears every attach point.
    /// </summary>
    public void ClearAttack(int id = -1)
    {
        if (id >= 0 && id < Attaches.Length)
        {
            LuaCall.DestroyAllChildren(Attaches[id]);

            return;
        }

        for(int i = 0; i < Attaches.Length; i++)
        {
            LuaCall.DestroyAllChildren(Attaches[i]);
        }
    }

    /// <summary>
    /// Assigning a new target restarts the fetch from its first phase, since Target is not yet the
    /// Head's parent.
    /// </summary>
    public void SetTarget(Transform trans, UnityEngine.Events.UnityAction act, int addId = 0)
    {
        ReachCallBack = act;
        Target = trans;
        IsSwing = false;
        TargetAttachId = addId;
    }

    public void StartSwing()
    {

    }

    void Update()
    {
        if(IsSwing == false && Target == null)
        {
            // With a step of 0.2 per frame and a limit of 20, the angle passes the limit by one
            // step (for example -20.2) before the direction flips, so it oscillates between about
            // -20.2 and 20.2.
            SwingAngle += SwingSpeedDir;
            if(SwingAngle > SwingAngleMax)
            {
                SwingSpeedDir *= -1f;
            }
            if(SwingAngle < -SwingAngleMax)
            {
                SwingSpeedDir *= -1f;
            }
            // At angle 0 this rotates (0, -120, 0) by nothing, which puts the Head 120 units
            // straight below the Tail.
            Vector3 AddPos = Quaternion.AngleAxis(SwingAngle, new Vector3(0, 0, 1)) * new Vector3(0, -SwingLen, 0);
            Head.position = AddPos + Tail.position;
        }

        Vector3 headPos = Head.position;
        Vector3 tailPos = Tail.position;

        float len = (headPos - tailPos).magnitude;

        RectTransform tailRectTran = Tail as RectTransform;
        if (tailRectTran)
            tailRectTran.sizeDelta = new Vector2(tailRectTran.sizeDelta.x, len + 30);
        Vector3 forceVec = headPos - tailPos;
        // Tail and Head both point down along the Tail-to-Head line, which keeps the rope visually
        // aligned at any swing angle.
        var rotation = Quaternion.FromToRotation(Vector3.down, forceVec);
        Tail.rotation = rotation;
        Head.rotation = rotation;

        if (Target != null)
        {
            Vector3 forceVec2 = Target.position - headPos;
            Quaternion rotation2 = Quaternion.FromToRotation(Vector3.down, forceVec2);
            // While fetching, the Head faces its target instead of following the rope direction.
            Head.rotation = rotation2;
        }

        if (Target != null)
        {
            // Moves at most 1000 units per second, so the step scales with frame time.
            Head.position = Vector3.MoveTowards(Head.position, Target.position, 1000 * Time.deltaTime);
            float dis = 5;
            if(Target != Head.parent)
            {
                // A wide radius of 120 when grabbing the target and a tight radius of 5 when
                // returning to the parent.
                dis = 120;
            }
            if(Math.Abs((Head.position - Target.position).magnitude) < dis)
            {
                if(Target != Head.parent)
                {
                    Target.SetParent(Attaches[TargetAttachId]);
                    Target.localPosition = new Vector3(0, 0, 0);
                    // The grab ends the first phase: the target rides on the attach point, and the
                    // Head now heads back to its own parent.
                    Target = Head.parent;
                }
                else
                {
                    // Target is cleared before the callback runs, so a callback that calls
                    // SetTarget starts a fresh fetch.
                    Target = null;
                    if (ReachCallBack != null)
                    {
                        ReachCallBack();
                    }
                }
            }

            if (Target == Head.parent)
            {
                // Rotating down onto down gives the identity rotation, so the Head is kept upright
                // on the way back.
                Quaternion rotation3 = Quaternion.FromToRotation(Vector3.down, new Vector3(0, -1, 0));
                Head.rotation = rotation3;
            }
        }
    }
}
