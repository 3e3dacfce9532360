/*
 * Runs one pooled cake pickup that is placed relative to the player transform. CreateCake takes it
 * from the object pool and activates it, and OnEnable then clears the shrink, the flee flag and
 * the open-eye state left from its previous use. Update makes uneatable cakes flee when the player
 * comes near and recycles any cake that gets too far away. Touching the player raises EventMgr
 * events, and UnSpwanSelf is the common exit back to the pool.
 */
using System;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

using XLua;

[LuaCallCSharp(GenFlag.No)]
public class Cake : MonoBehaviour
{
    public Transform mainPlayer;
    [Tooltip("飞到碰撞目标的速度")]
    public float flySpeed = 5f;
    [Tooltip("逃跑速度")]
    public float escapeSpeed = 2f;
    [Tooltip("逃跑触发距离")]
    public float escapeDistance = 9f;
    [Tooltip("回收x距离")]
    public float disapearX = 22f;
    [Tooltip("回收y距离")]
    public float disapearY = 15f;
    public bool canEat = true;
    public CakeType cakeType;

    [Tooltip("睁眼动画名")]
    public string openEyeAnimName;
    [Tooltip("闭眼动画名")]

    public string closeEyeAnim;
    [Tooltip("逃跑动画名")]
    public string walkAnim;

    private GameObject circleEff;
    private SkeletonAnimation skAnim;
    private bool escaping;

    /// <summary>
    /// The position is an offset from the spawned cake's own mainPlayer, and the object is
    /// activated only after it has been placed.
    /// </summary>
    public static Cake CreateCake(Transform prefab, Transform parent, Vector3 pos, bool canEat)
    {
        Cake cake = DDOLSingleton<ObjectPoolManager>.Instance.Spawn(prefab, new Vector3(-10000,0,0), Quaternion.identity, parent).GetComponent<Cake>();
        cake.transform.position = cake.mainPlayer.position + pos;
        cake.canEat = canEat;
        cake.gameObject.SetActive(true);
        return cake;
    }

    private void Awake()
    {     
        skAnim = transform.GetComponentInChildren<SkeletonAnimation>();
        // The second child is taken as the ring effect only when there are at least two children;
        // otherwise circleEff stays null and every use of it is skipped.
        if (transform.childCount > 1)
        {
            circleEff = transform.GetChild(1).gameObject;
        }
    }

    void OnEnable()
    {
        if (circleEff != null)
        { 
            circleEff.SetActive(true);
        }
        // Undoes the 0.1 scale left from being eaten, since pooled cakes come back through here
        // when reused.
        this.transform.localScale = Vector3.one;
        escaping = false;
        if (skAnim != null)
        { 
            LuaCall.PlayAnimAppend(skAnim.transform, closeEyeAnim);
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (circleEff!=null)
        {
            circleEff.gameObject.SetActive(true);
        }
        if (canEat && collision.transform == mainPlayer)
        {
            // NotEat cakes only report EvtEat and stay where they are.
            if (cakeType == CakeType.NotEat || !canEat)
            {
                DDOLSingleton<EventMgr>.Instance.Send("EvtEat", Convert.ToInt32(cakeType));
                return;
            }

            // Other cakes become children of the player and shrink into it over 0.5 s, then return
            // to the pool and send EvtAddBody; Surprise cakes are only hidden here. Both cases
            // then send EvtEat.
            if (cakeType != CakeType.Surprise)
            { 
                transform.DOScale(0.1f, 0.5f);
                transform.SetParent(collision.transform);

                transform.DOLocalMove(Vector3.zero, 0.5f).OnComplete(() =>
                {
                    UnSpwanSelf();
                    DDOLSingleton<EventMgr>.Instance.Send("EvtAddBody", Convert.ToInt32(cakeType));
                });
            }
            else {
                this.gameObject.SetActive(false);
            }
           
            DDOLSingleton<EventMgr>.Instance.Send("EvtEat", Convert.ToInt32(cakeType));
        }      
    }
    private void UnSpwanSelf()
    {
        // A negative disapearX marks a cake outside the pool: it is destroyed instead, and Update
        // ignores it.
        if (disapearX < 0)
        {
            Destroy(gameObject);
            return;
        }
        DDOLSingleton<ObjectPoolManager>.Instance.Unspawn(transform);
        DDOLSingleton<EventMgr>.Instance.Send("EvtCakeRestore", this);
    }
    private void Escape(System.Object o)
    {
        if (!string.IsNullOrEmpty(walkAnim))
        {
            LuaCall.PlayAnimAppend(skAnim.transform, walkAnim, 0f, -1, null, true);
        }
       // Aims three times the player-to-cake offset further out. With the cake at (2,0) and the
       // player at the origin, it runs to (8,0); with no parent offset that is 6 units, or 0.6 s
       // at escapeSpeed 2.
       var target = transform.position + (transform.position - mainPlayer.position) * 3;
      var toTarget= new Vector2(target.x - transform.localPosition.x, target.y - transform.localPosition.y);
       var duration= toTarget.magnitude/ escapeSpeed/5;
        // The escape lasts that distance over five times escapeSpeed, so a larger value is faster.
        transform.DOMove(target, duration).OnComplete(() =>
        {
            UnSpwanSelf();
        });
    }
    private void OpenEye()
    {
        if (circleEff != null)
        {
            circleEff.SetActive(false);
        }
        Escape(null);
    }
    private void Update()
    {
        if (!gameObject.activeSelf)
            return;

        if (disapearX < 0)
        {
            return;
        }
        var dist = mainPlayer.position - transform.position;

        var distM = dist.sqrMagnitude;
        // The squared distance is set against escapeDistance, so a value of 9 makes the cake flee
        // within 3 units, and only once per activation.
        if (!canEat)
        {
            if (distM <= escapeDistance && !escaping) // 距离危险接近逃跑
            {
              escaping = true;
              OpenEye();
            }
        }
        // Each axis is tested on its own, so with 22 and 15 the cake is recycled when it is more
        // than 22 units away sideways or more than 15 vertically.
        if (Mathf.Abs(dist.x) > disapearX ||
            Mathf.Abs(dist.y) > disapearY)
        {
            UnSpwanSelf();
        }
    }
}
