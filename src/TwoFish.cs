/*
 * Moves a fish through a state machine driven by EventMgr events and clicks. EvtFishStart makes it
 * enter at the right edge. After that it wanders between random points, or, with no
 * SkeletonAnimation child, plays a legacy Animation in place. A click either catches it, holding
 * it until EvtOpenNetBag sends it shrinking toward tarTrans, or makes it flee. Each move kills the
 * previous tween through ResetTween.
 */
using System;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using Spine.Unity;
using UnityEngine;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class TwoFish : MonoBehaviour
{
    [Tooltip("移动的y轴最小值")]
    public float moveMinY = -4.5f;

    [Tooltip("移动的y轴最大值")]
    public float moveMaxY = -0.5f;

    [Tooltip("移动的x最大值，x轴堆成，无需最小x")]
    public float moveMaxX = 17;

    [Tooltip("目标位置，如鱼桶")]
    public Transform tarTrans;

    [Tooltip("游泳动画名")]
    public string swinAnimName = "swim";

    [Tooltip("被抓动画名")]
    public string catcheAnimName = "fish_caught";

    [Tooltip("有用时的速度")]
    public float swimSpeed = 1f;

    [Tooltip("逃跑速度")]
    public float escapeSpeed = 3f;

    [Tooltip("是否可抓")]
    public bool canCatch;

    [Tooltip("是否会逃跑")]
    public bool canEscape;

    Vector3 tarPos = Vector3.zero;

    Vector3 startPos;

    Vector3 startScale;

    Vector3 moveDelta;

    float minSqrDis = 0.1f;

    float localRotation = 0;

    Spine.Unity.SkeletonAnimation spineAnim;

    EFishState curState;

    Tweener tween;

    Tweener tweenScale;

    Transform netbag;

    /// <summary>
    /// Static, so all fish draw their random targets from one generator.
    /// </summary>
    static System.Random random = new System.Random();

    private void Awake()
    {
        // The scene placement is the home position. ResetPos returns to it whenever the object is
        // disabled, and EvtFishOut swims back to it.
        startPos = transform.localPosition;
        startScale = transform.localScale;
        transform.localEulerAngles = Vector3.zero;
        ResetPos();
    }

    private void Start()
    {
        netbag = RunEnv.ScriptLuaEnv.Global.Get<Transform>("NetBag");
        // If no SkeletonAnimation is found, spineAnim stays null and the fish takes the Flow path
        // instead of swimming randomly.
        spineAnim = transform.GetComponentInChildren<SkeletonAnimation>();
    }

    private void OnEnable()
    {
        DDOLSingleton<EventMgr>.Instance.Reg("EvtFishStart", OnFishStart, this);
        DDOLSingleton<EventMgr>.Instance.Reg("EvtOpenNetBag", OnOpenNetBag, this);
        DDOLSingleton<EventMgr>.Instance.Reg("EvtFishOut", OnFishOutStart, this);
    }

    private void OnFishStart(EvtParam param)
    {
        ChangeState(EFishState.Enter);
    }

    private void OnDisable()
    {
        ResetPos();
        DDOLSingleton<EventMgr>.Instance.UnReg("EvtFishStart", this);
        DDOLSingleton<EventMgr>.Instance.UnReg("EvtOpenNetBag", this);
        DDOLSingleton<EventMgr>.Instance.UnReg("EvtFishOut", this);
    }

    public void OnMouseDown()
    {

    }
    public void OnMouseEnter()
    {
    }

    private void OnMouseUpAsButton()
    {
    }

    public void OnMouseUp()
    {
        // The previous state is kept so that a fish leaving Flow also stops its legacy Animation.
        // catchSuc tells listeners whether this click caught the fish.
        EFishState lastState = curState;
        if(canCatch)
        ChangeState(EFishState.Catching);
        else ChangeState(EFishState.Escape);

        if (lastState == EFishState.Flow)
        {
            transform.GetComponentInChildren<Animation>().Stop();
        }
        DDOLSingleton<EventMgr>.Instance.Send(DDOLSingleton<EventMgr>.Instance.GetEvtKey("EvtOnClickFish"), new CatchInfo { fish = transform, catchSuc = canCatch });
    }

    void ChangeState(EFishState newState)
    {
        curState = newState;
        switch (newState)
        {
            case EFishState.Enter:
                StartEnter();
                break;
            case EFishState.Swiming:
                StartSwim();
                break;
            case EFishState.Flow:
                StartFlow();
                break;
            case EFishState.Catching:
                StartCatch();
                break;
            case EFishState.Escape:
                StartEscape();
                break;
        }
    }

    void StartCatch()
    {
        // The catch target is set, but the fish stays in place: the running tween is killed and
        // the fish waits for EvtOpenNetBag.
        DoCatchAnim();
        SetCatchTarPos();
        tween.Kill();
    }

    void OnOpenNetBag(EvtParam param)
    {
        if (curState == EFishState.Catching)
        {
            CatchToNextPos();
        }
    }

    void CatchToNextPos()
    {
        // ResetTween returns distance divided by swimSpeed. Dividing that by 10 makes the trip
        // fast: 8 units at swimSpeed 1 take 0.8 s while the scale shrinks to 0.2.
        float time = ResetTween() / 10;

        tweenScale = transform.DOScale(0.2f, time);
        tween = transform.DOLocalMove(tarPos, time).OnComplete(() =>
        {
            // SetActive(false) runs OnDisable before the event is sent. That resets position and
            // scale and unregisters the handlers.
            gameObject.SetActive(false);
            ChangeState(EFishState.Over);
            if (tweenScale != null)
            {
                tweenScale.Kill();
                tweenScale = null;
            }
            DDOLSingleton<EventMgr>.Instance.Send(DDOLSingleton<EventMgr>.Instance.GetEvtKey("EventOnCatchFish"), transform);
        });
    }

    float ResetTween()
    {
        // Only x and y count toward the distance. A target 3 right and 4 up is 5 units away, which
        // takes 5 s at swimSpeed 1.
        float totalTime = ((new Vector2(tarPos.x - transform.localPosition.x, tarPos.y - transform.localPosition.y))).magnitude / swimSpeed;
        if (tween != null)
        {
            tween.Kill();
            tween = null;
        }
        if (tweenScale != null)
        {
            tweenScale.Kill();
        }
        return totalTime;
    }

    void StartEnter()
    {
        DoSwimAnim();
        SetRandomPos();
        // Entry target is a random y with x pinned to moveMaxX. The ResetTween result is unused
        // here; the call only stops earlier tweens.
        tarPos.Set(moveMaxX, tarPos.y, 0);
        ResetTween();

        // Entry speed is escapeSpeed/2, so with the defaults a 6-unit entry takes 6 / 1.5 = 4 s.
        // The fish then goes to Swiming if it has a Spine skeleton, otherwise to Flow.
        SwimToNextPos(escapeSpeed/2, () =>
        {
            if (spineAnim != null)
                ChangeState(EFishState.Swiming);
            else ChangeState(EFishState.Flow);
        });
    }

    void StartFlow()
    {
        DoSwimAnim();
        transform.GetComponentInChildren<Animation>().Play(swinAnimName);
    }

    void StartSwim()
    {
        DoSwimAnim();
        SetRandomPos();
        SwimToNextPos();
    }

    void StartEscape()
    {
        if (canEscape)
        {
            // The fleeing fish sends EvtOnFishEscape and heads to x = -30 at escapeSpeed. No
            // callback is passed, so arriving there restarts wandering through StartSwim. With a
            // Spine skeleton, this action is handed to LuaCall.PlayAnimAppend with catcheAnimName.
            UnityActionEx escape = (p) => {
                DDOLSingleton<EventMgr>.Instance.Send(DDOLSingleton<EventMgr>.Instance.GetEvtKey("EvtOnFishEscape"), transform);
                tarPos.Set(-30, transform.localPosition.y, transform.localPosition.z);
                SwimToNextPos(escapeSpeed);
            };
            if (spineAnim != null)
                LuaCall.PlayAnimAppend(spineAnim.transform, catcheAnimName, 0, 1, escape, true);
            else escape(transform);
        }
        else
        {
            // A fish that cannot escape darts to a random point at escapeSpeed, then returns to
            // Swiming.
            DoSwimAnim();
            SetRandomPos();
            DoEscape();
        }
    }

    void OnFishOutStart(EvtParam param)
    {
        if (curState == EFishState.Swiming)
        {
            DoSwimAnim();
            tarPos.Set(startPos.x, startPos.y, startPos.z);
            UpdateAngleAndMoveDelta();
            // Swims home at escapeSpeed. The tween has no completion callback, so the fish stays
            // at startPos with its state still Swiming.
            float time = ResetTween() / escapeSpeed;
            tween = transform.DOLocalMove(tarPos, time);
        }
    }

    void DoEscape()
    {
        if (canEscape)
            return;
        SwimToNextPos(escapeSpeed, () =>
        {
            DDOLSingleton<EventMgr>.Instance.Send(DDOLSingleton<EventMgr>.Instance.GetEvtKey("EvtOnFishEscape"), transform);
            ChangeState(EFishState.Swiming);
        });
    }

    void SwimToNextPos(float speed = 1, Action callback = null)
    {
        float time = ResetTween() / speed;

        UpdateAngleAndMoveDelta();
        tween = transform.DOLocalMove(tarPos, time).OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
                return;
            }
            // A swim with no callback chains into another random swim, so wandering continues
            // until another state kills the tween.
            StartSwim();
        }
        );
    }

    void SetCatchTarPos()
    {
        tarPos.Set(tarTrans.localPosition.x, tarTrans.localPosition.y, transform.localPosition.z);
        // The target is tarTrans's local position plus its parent's local position, at the fish's
        // current z.
        tarPos += tarTrans.parent.localPosition;
        UpdateAngleAndMoveDelta();
    }

    void ResetPos()
    {
        transform.localScale = startScale;
        transform.localPosition = startPos;
    }

    void SetRandomPos()
    {
        double rx = random.NextDouble();
        // NextDouble lies in [0, 1), so x falls in [-moveMaxX, moveMaxX) and y in [moveMinY,
        // moveMaxY). For example, rx = 0.25 gives 34 * 0.25 - 17 = -8.5.
        double x = ((moveMaxX) * 2) * rx - moveMaxX;

        double ry = random.NextDouble();
        double y = (moveMaxY - moveMinY) * ry + moveMinY;
        tarPos.Set((float)x, (float)y, 0);
    }

    /// <summary>
    /// Only sets facing. Moving right turns the Spine child 180 degrees about y, or the whole fish
    /// when there is no Spine child. Moving left or straight resets the rotation.
    /// </summary>
    void UpdateAngleAndMoveDelta()
    {
        //transform 是左右翻转，spineAnim是自身翻转
        if (tarPos.x > transform.localPosition.x)
        {
            if (spineAnim != null)
            {
                spineAnim.transform.localEulerAngles = new Vector3(0, 180, 0);
                transform.localEulerAngles = Vector3.zero;
            }
            else
            {
                transform.localEulerAngles = new Vector3(0, 180, 0);
            }
        }
        else
        {
            if (spineAnim != null)
            {
                spineAnim.transform.localEulerAngles = Vector3.zero;
                transform.localEulerAngles = Vector3.zero;
            }
            else
            {
                transform.localEulerAngles = Vector3.zero;
            }
        }
    }   

    private void DoSwimAnim()
    {
        if (spineAnim != null && !string.IsNullOrEmpty(swinAnimName))
            spineAnim.AnimationState.SetAnimation(0, swinAnimName, true);
    }
    private void DoCatchAnim()
    {
        if (spineAnim != null && !string.IsNullOrEmpty(catcheAnimName))
            spineAnim.AnimationState.SetAnimation(0, catcheAnimName, true);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
