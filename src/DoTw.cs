/*
 * Static helpers let scripts, including Lua through the XLua attribute, start DOTween animations
 * on transforms, UI and Spine skeletons with one call. Most methods start a tween at once and run
 * an optional callback from OnComplete, so the caller only learns when the animation ends through
 * that callback. Some methods set the start value on the object before tweening, and some read
 * positions once, at call time. The file also has coordinate conversions from world space to
 * canvas or screen space, and a finger-hint animation for tutorials.
 */
using UnityEngine;

using XLua;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using  Spine.Unity;


[LuaCallCSharp(GenFlag.No)]
public static class DoTw
{
 
    /// <summary>
    /// Serves only as a dummy value for the delay tweens below; every DelayCall and LoopCall tweens
    /// this one shared field toward 1.
    /// </summary>
    public static float timeCount;
    public  static void DelayCall(float time,UnityEngine.Events.UnityAction act)
    {
#pragma warning disable
        // The tween's value is not used; the tween only provides a timer that runs act after time
        // seconds.
        var tween = DOTween.To(() => timeCount, a => timeCount = a, 1f, time).OnComplete( () => 
        {
            if(act!=null)
                act?.Invoke();
        });
#pragma warning restore
    }

    public static void LoopCall(float time,UnityEngine.Events.UnityAction act,int loops)
    {
#pragma warning disable
        // OnStepComplete fires at the end of each loop, so with time 0.5 and loops 3 act runs at
        // 0.5, 1.0 and 1.5 seconds.
        var tween = DOTween.To(() => timeCount, a => timeCount = a, 1f, time).OnStepComplete( () => 
        {
            if(act!=null)
                act?.Invoke();
        }).SetLoops(loops);
#pragma warning restore
    }

    public static void TweenForward(Transform trans,Vector3 forwad,float distance,float duration,UnityActionExWithTar act = null,object target = null)
    {
        // The destination is fixed when the method is called, and forwad is not normalized: forwad
        // (0,0,2) with distance 3 moves the transform 6 units.
        Vector3 dest = trans.position + forwad * distance;
#pragma warning disable
        var tween = trans.DOMove(dest, duration).OnComplete(() =>
        {
            if(act!=null)
            act?.Invoke(target, trans);

        } );
#pragma warning restore
    }

    public static void DoFadeWithChildren(Transform trans,float start,float end,float time,UnityActionEx act = null,object target = null)
    {
        // Unity includes trans itself in this result, so the root fades along with its children.
        var allc = trans.GetComponentsInChildren<Transform>();
        foreach(var item in allc)
        {
            DoTw.DoFade(item,start,end,time);
        }
        // The callback comes from the Timer singleton after the same duration, not from any of the
        // fade tweens.
        Timer st = DDOLSingleton<Timer>.Instance;
        st.AddTimerTask(time, act, target, 1);

    }
    /// <summary>
    /// Only the first supported component found, in this order, is faded; the start alpha is
    /// applied at once. Returns null when nothing matched, and also on the FadeModel path.
    /// </summary>
    public static Tweener  DoFade(Transform trans,float start,float end,float time,UnityAction act = null)
    {
        CanvasGroup cg = trans.GetComponent<CanvasGroup>();
        if(cg!=null)
        {
            cg.alpha = start;
            return cg.DOFade(end,time).SetEase(Ease.InQuart).OnComplete(()=>{if(act != null) act?.Invoke();});
        }
        Image im = trans.GetComponent<Image>();
        if(im!=null)
        {
            im.color = new Color(im.color.r, im.color.g, im.color.b, start);
            return im.DOColor(new Color(im.color.r, im.color.g, im.color.b,end),time).SetEase(Ease.InQuart).OnComplete(()=>{if(act != null) act?.Invoke();});
        }
        SpriteRenderer sp = trans.GetComponent<SpriteRenderer>();
        if (sp != null)
        {
            sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, start);
            return sp.DOColor(new Color(sp.color.r, sp.color.g, sp.color.b, end), time).SetEase(Ease.InQuart).OnComplete(()=>{if(act != null) act?.Invoke();});
        }
        Text txt = trans.GetComponent<Text>();
        if (txt != null)
        {
            txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, start);

            return txt.DOColor(new Color(txt.color.r, txt.color.g, txt.color.b,end),time).SetEase(Ease.InQuart).OnComplete(()=>{if(act != null) act?.Invoke();});
        }
        SkeletonAnimation skeletonAnimation = trans.GetComponent<SkeletonAnimation>();
        if(skeletonAnimation != null)
        {
            skeletonAnimation.skeleton.A = start;
            // Unlike the other branches, the Spine alpha tween keeps DOTween's default ease.
            return DOTween.To(()=> skeletonAnimation.skeleton.A,
                        x=> skeletonAnimation.skeleton.A = x,  end,time).OnComplete(()=>{if(act != null) act?.Invoke();}); ;

        }
        var fad = trans.GetComponent<FadeModel>();
        if(fad!=null)
        {
            fad.DoFade(start,end,time,act);
        }
        return null;
        

    }

    public static void DoMoveAttach(Transform ts,Transform dst,float time,bool attach = true,UnityAction act = null)
    {
        RectTransform rect_t =  ts as RectTransform;
        RectTransform to = dst as RectTransform;
        if(rect_t != null && to != null)
        {
            // With attach, the transform is reparented first while keeping its world position,
            // then tweened to the parent's local origin with snapping.
            if(attach)
            {
                rect_t.SetParent(to,true);
                rect_t.localEulerAngles  = Vector3.zero;
                rect_t.DOLocalMove(Vector3.zero,time,true).OnComplete(()=>{if(act != null) act?.Invoke();});
            }
            else{
                rect_t.DOMove(dst.position,time,true).OnComplete(()=>{if(act != null) act?.Invoke();});

            }
        }
        else{

            // For non-UI transforms the target position is read at call time, and reparenting
            // waits until the move completes.
            ts.DOMove(dst.position,time).OnComplete(()=>{if(attach) ts.SetParent(dst);if(act != null) act?.Invoke();});

        }
    }

    public static void DoJumpAttach(Transform ts,Transform dst,float height,float time,bool attach = true,UnityAction act = null)
    {
        // Example: from (0,0,0) to (4,0,0) with height 2, the curve passes through (2,2,0).
        Vector3 mid = (dst.position + ts.position) / 2.0f;
        Vector3 peak = new Vector3(mid.x,mid.y + height,mid.z);
        var tws = ts.DOPath(
            new [] { ts.position, peak,dst.position},
            time,PathType.CatmullRom, PathMode.Full3D
        ).OnComplete(()=>{if(attach) ts.SetParent(dst); if(act != null) act?.Invoke();}).SetEase(Ease.InCubic);
        
    }

    public static void DoLocalPath(Transform ts,List<Vector3> path,float time,bool withCurves = true,UnityAction act = null)
    {
        // The current local position is put at the front so the path starts where the object is;
        // path needs at least one point, because npath[1] is read below.
        Vector3[] npath = new Vector3[path.Count + 1];
        npath[0] = ts.localPosition;
        for(var i=0;i<path.Count;i++)
        {
            npath[i+1] = path[i];
        }
        // id is the index of the waypoint the object is heading to; each waypoint change moves it
        // forward one step.
        int id = 1;
        var tw = ts.DOLocalPath(
            npath,
            time, withCurves  ? PathType.CatmullRom : PathType.Linear,
            PathMode.Full3D).OnWaypointChange(p => {
            ++id;
            if(id  >= npath.Length)
            {
                // Once past the last waypoint the rotation eases back to identity.
                Quaternion quat = Quaternion.Euler(0,0,0);
                ts.DORotateQuaternion(quat, 0.1f);
            }
            else
            {
                var endv = npath[id] - ts.localPosition;
                // Turns the object so its local +X axis points along the next segment.
                Quaternion quat = Quaternion.FromToRotation(Vector3.right,endv);

                ts.DOLocalRotateQuaternion(quat, 0.1f);
            }
        });

        // Reading the position here still gives npath[0], because the path tween has not moved
        // yet; this turns the object toward the first target right away.
        var val = npath[1] - ts.localPosition;
        Quaternion startRotation = Quaternion.FromToRotation(Vector3.right,val);

        ts.DOLocalRotateQuaternion(startRotation, 0.1f);

        tw.OnComplete(()=>{
        if(act!=null)
            act?.Invoke();});
        // Linear easing keeps the speed constant along the whole path.
        tw.SetEase(Ease.Linear);
    }
    public static void DoPath(Transform ts,List<Vector3> path,float time,bool withCurves = true,UnityAction act = null)
    {
        Vector3[] npath = new Vector3[path.Count + 1];
        npath[0] = ts.position;
        for(var i=0;i<path.Count;i++)
        {
            npath[i+1] = path[i];
        }
        var tw = ts.DOPath(
            npath,
            time,withCurves ? PathType.CatmullRom : PathType.Linear,
            PathMode.Full3D)
             .OnWaypointChange(p => {
        });
        tw.OnComplete(()=>{
        if(act!=null)
            act?.Invoke();});
        tw.SetEase(Ease.Linear);
    }

    public static void DoLocalMove(Transform ts,Vector3 dst,float time,UnityAction act)
    {
        ts.DOLocalMove(dst,time).OnComplete(()=>{if(act != null) act?.Invoke();});
    }
    public static void DoMove(Transform ts,Vector3 dst,float time,UnityAction act)
    {
        ts.DOMove(dst,time).OnComplete(()=>{if(act != null) act?.Invoke();});
    }

    public static void DoMoveClone(Transform ts,Transform dst,float time,UnityAction act)
    {
        // Scale, world rotation and position all take the same duration; only the move tween runs
        // the callback.
        ts.DOScale(dst.localScale,time);
        ts.DORotateQuaternion(dst.rotation,time);
        ts.DOMove(dst.position,time).OnComplete(()=>{if(act != null) act?.Invoke();});
    }
    public static void DoKillAll(Transform ts)
    {
        // Passing true completes the tweens before killing them, so the targets jump to their end
        // values.
        ts.DOKill(true);
    }
    public static void DoScale(Transform ts,float start,float end,float time,UnityAction act)
    {
        if(ts != null)
        {
            // Both factors scale the current scale: at (2,2,2) with start 0.5 and end 1.5, the
            // scale is set to (1,1,1) and tweened to (3,3,3).
            var destScale = ts.localScale * end;
            ts.localScale = ts.localScale * start;
            ts.DOScale(destScale,time).OnComplete(()=>{if(act != null) act?.Invoke();});
        }
    }

    public static void DoMoveBy(Transform ts,Vector3 off,float time,UnityAction act)
    {
        RectTransform rect_t =  ts as RectTransform;
        if(rect_t != null)
        {
            // UI elements move in anchored space and off.z is ignored; other transforms move in
            // world space.
            rect_t.DOAnchorPos(rect_t.anchoredPosition + new Vector2(off.x,off.y),time).OnComplete(()=>{if(act != null) act?.Invoke();});
        
        }
        else{
            ts.DOMove(ts.position + off,time).OnComplete(()=>{if(act != null) act?.Invoke();});
        }
    }
    public static Vector2 WorldToUGUIPosition(RectTransform canvasRectTransform, Camera camera, Vector3 worldPosition)
    {
        Vector2 viewportPosition = camera.WorldToViewportPoint(worldPosition);
        // Viewport coordinates run from 0 to 1 from the bottom-left, so viewport (0.5,0.25) on a
        // 1920x1080 canvas gives (960,270).
        return new Vector2(canvasRectTransform.rect.width * viewportPosition.x, canvasRectTransform.rect.height * viewportPosition.y);
    }

    public static Vector2 World2UI(Vector3 worldPos)
    {
        // Despite the variable name this holds screen pixels; the depth is dropped when converting
        // to Vector2.
        Vector2 viewportPosition = Camera.main.WorldToScreenPoint(worldPos);
    
        return viewportPosition;
    }

    public static void DoFinger(Transform finger,Transform startp,Transform endp,Object cam,Vector2 off)
    {
        if(finger == null) return;
        if(startp == null) return;

        // cam may be a Transform carrying a Camera or a Camera itself; otherwise the main camera
        // is used.
        Camera mcam = null;
        Transform trans = cam as Transform;
        if(trans!=null)
        {
            mcam = trans.GetComponent<Camera>();
        }
        if(mcam==null)
        {
            mcam = cam as Camera;
        }

        if(mcam == null)
        {
            mcam = Camera.main;
        }

        var canvasRectTransform =  LuaCall.GetRootUiRecTransform(finger);
        // finger is expected to be a RectTransform, because the anchored position is set through
        // this cast.
        var recttrans  = finger as RectTransform;
        var cd = finger.GetComponent<CanvasGroup>();
        // Completing any running finger tween first keeps an old animation from overlapping the
        // new one.
        finger.DOKill(true);
        finger.gameObject.SetActive(true);
        
        var pos =mcam.WorldToScreenPoint(startp.position);
        Vector2 vecStart;
        // A null camera fits a Screen Space Overlay canvas; off is then added in canvas units.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTransform, pos, null,out  vecStart);
        vecStart +=off;

        // Without an end point the finger plays a tap pulse in place: fade in 0.3s, then scale
        // 1.1, 0.9 and 1.0 over 1.0s, then hides after 0.1s.
        if(endp == null)
        {
            recttrans.anchoredPosition = vecStart;
            Sequence seq2 = DOTween.Sequence();

            if(cd!=null)
             seq2.Append(cd.DOFade(1, 0.3f));
            seq2.Append(finger.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f));
            seq2.Append(finger.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.5f));
            seq2.Append(finger.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.2f));
            seq2.AppendInterval(0.1f);
            seq2.AppendCallback(()=>{
                finger.gameObject.SetActive(false);
            });

            return;
        }

        var posdst =mcam.WorldToScreenPoint(endp.position);

        
        Vector2 vecEnd;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTransform, posdst, null,out  vecEnd);
        vecEnd += off;

                
        Debug.Log(string.Format("Do Finger  spos={0} epos={1} finger={2}",vecStart,vecEnd,finger.position));
        Sequence seq = DOTween.Sequence();

        recttrans.anchoredPosition = vecStart;
        // One pass: fade in 0.1s, slide for 1s, fade out 0.1s, wait 0.5s, then hide.
        for(var i=0;i<1;i++)
        {
            if(cd!=null)
            seq.Append(cd.DOFade(1, 0.1f));
            seq.Append(recttrans.DOAnchorPos(vecEnd, 1));
            if(cd!=null)
            seq.Append(cd.DOFade(0, 0.1f));
            seq.AppendInterval(0.5f);
        }
        seq.AppendCallback(()=>{
                finger.gameObject.SetActive(false);
            });
    }

    public static void DoBreath(Transform  nd,int loop = 2)
    {
        // The original scale is captured once, so each pulse returns to the same size; the default
        // of 2 loops lasts 1 second.
        Vector3 oldsc = nd.localScale;
        Sequence seq = DOTween.Sequence();
        for(var i=0;i<loop;i++)
        {
            seq.Append(nd.DOScale(oldsc*1.2f, 0.2f));
            seq.Append(nd.DOScale(oldsc, 0.3f));
        }
    }


    public static void DoProressY(Transform nd,float val,float time = 0.2f)
    {
        var spr = nd.GetComponent<SpriteRenderer>();
        if(spr)
        {
            // Only the height changes and the width is kept; Unity shows a SpriteRenderer's size
            // only in Sliced or Tiled draw mode.
            var targetSize = new Vector2(spr.size.x,val);
            DOTween.To(() => spr.size, x => spr.size = x, targetSize, time);
        }
    }
    public static void DoProressX(Transform nd,float val,float time = 0.2f)
    {
        var spr = nd.GetComponent<SpriteRenderer>();
        if(spr)
        {
            // Only the width changes; a transform without a SpriteRenderer is ignored.
            var targetSize = new Vector2(val,spr.size.y);
            DOTween.To(() => spr.size, x => spr.size = x, targetSize, time);
        }
    }

    public static void DrawLine(Transform parent, Transform line,Vector3 p1,Vector3 p2,float time,UnityAction act = null)
    {
        // A copy of line is drawn, so the template is not changed.
        var ls = GameObject.Instantiate(line.gameObject);
        ls.SetActive(true);
        ls.transform.SetParent(parent);
        ls.transform.position = p1;
        float dis = (p2 - p1).magnitude;

        var rect = ls.transform as RectTransform;
        var dir = p2 - p1;

        // The clone's local down axis is turned toward p2, and its height grows from its pivot.
        Quaternion dstq = Quaternion.FromToRotation(Vector3.down,dir);
        if(rect)
        {
            // Adds 10 units to the length; only RectTransform clones are rotated and resized, and
            // only they run the callback.
            Vector2 vec2Size = new Vector2(rect.sizeDelta.x,dis + 10.0f);
            rect.rotation = dstq;
            rect.DOSizeDelta(vec2Size, time).OnComplete(()=>{if(act != null) act?.Invoke();});
        }
    }

    public static void RotateTo(Transform ts,Transform dest,float time,Vector3 face)
    {
        var dir = dest.position - ts.position;

        // The result is an absolute world rotation that maps face onto the direction to dest, not
        // a turn relative to the current rotation.
        Quaternion dstq = Quaternion.FromToRotation(face,dir);
        ts.DORotateQuaternion(dstq,time);

    }
     public static void RotateToVec(Transform ts,Vector3 v,float time)
    {
 

        // v holds Euler angles in degrees, applied as a world rotation.
        Quaternion dstq = Quaternion.Euler(v.x,v.y,v.z);
        ts.DORotateQuaternion(dstq,time);

    }
}
