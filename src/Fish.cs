/*
 * Starts an endless shake on the "rotate" child, or on the object itself if that child is absent.
 * Every frame, it turns the object to face its parent's "Cube" child while orbiting that point by
 * 0.1 degrees around the world up axis.
 */
using UnityEngine;
using DG.Tweening;

public class Fish : MonoBehaviour
{
    public int FishID { get; set; }
    public int ConfigID { get; set; }
    
    protected Transform thisT;
    protected Transform rotateT;
    Animator anim;
    protected Material[] materials;
    protected float hitAnimTime;
    protected float hitAnimCd = 2f;
    protected bool hitAnimForbid;
    protected bool isFreezing;

    public bool isDead;
    public bool isSuspended;
    protected float idleTime;
    protected bool idled;
    
    
    bool isSpawnTalked;
    ulong lastHitTalkTime;
    float talkingTime;

    void Awake()
    {
        thisT = transform;
        rotateT = thisT.Find("rotate");
        anim = GetComponent<Animator>();
        if (null == rotateT)
        {
            rotateT = thisT;
        }
    }
    void Start()
    {
        rotateT.DOShakeRotation(2f, 15f, 10, 90, true).SetLoops(-1);
    }
    void Update()
    {
        // Needs a parent with a child named Cube, and looks it up again every frame.
        Vector3 faceT = transform.parent.Find("Cube").position;
        transform.LookAt(faceT);
        transform.RotateAround(faceT, new Vector3(0,1,0), 0.1f);
    }

}
