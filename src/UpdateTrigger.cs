/*
 * Each frame, compares this object's 2D collider bounds with those of every registered transform
 * and calls the matching callback for each overlap. Call is invoked on every frame the overlap
 * lasts. Registration is ignored while inactive, but deactivating does not stop checks on existing
 * entries.
 */
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using XLua;
using Object = UnityEngine.Object;

[LuaCallCSharp]
public class UpdateTrigger : MonoBehaviour
{
    public Camera SCamera;
    private Dictionary<Transform, CallBackFun> triggerEvents;
    private bool isActive = true;

    private Transform colTrans;
    // Use this for initialization
    void Start()
    {

    }

    Camera GetCamera()
    {
        if (SCamera == null)
            SCamera = RunEnv.SceneCamera;
        if (SCamera == null)
            SCamera = Camera.main;
        return SCamera;
    }

    public void SetActive(bool act)
    {
        this.isActive = act;
    }


    public void SetTriggerArea(Transform trans, UnityEngine.Events.UnityAction act, bool once = true)
    {
        if (!isActive)
            return;
        if (this.triggerEvents == null)
            triggerEvents = new Dictionary<Transform, CallBackFun>();
        CallBackFun cb = new CallBackFun(act, once);
        // Dictionary.Add throws if the same transform is registered twice.
        triggerEvents.Add(trans, cb);
    }

    private void Update()
    {
        if (triggerEvents == null)
            return;
        Bounds bounds = gameObject.GetComponent<Collider2D>().bounds;
        foreach (var key in triggerEvents.Keys)
        {
            Bounds boundsTrigger = key.GetComponent<Collider2D>().bounds;
            // The test uses axis-aligned bounds, so rotated or non-box shapes can report overlap
            // before their outlines touch.
            if (bounds.Intersects(boundsTrigger))
            {
                triggerEvents[key].Call(null);
            }
        }

    }
}
