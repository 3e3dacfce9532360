/*
 * Spawns bursts of flying images. It copies random children of a "Sample" node into a "Pool" node,
 * one every RateTime seconds, and gives each ImgObj a random velocity, spin, angle, position and
 * scale, plus a lifetime and an optional touch callback. With LoopRun, Update starts a new burst
 * every GenTime seconds and reuses the last callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GenImgMgr : MonoBehaviour
{
    public Vector2 Range = new Vector2(1200, 600);
    public Vector2 SpeedXRange = new Vector2(-300, 300);
    public Vector2 SpeedYRange = new Vector2(1200, 1200);
    public Vector2 Acc = new Vector2(0, -300);
    public Vector2 RotateSpeedRange = new Vector2(30, 90);
    public Vector2 RandomAngle = new Vector2(0, 180);
    public Vector2 ScaleRange = new Vector2(0.8f, 1.2f);
    public float LifeTime = 2;
    public float FadeTime = 1;
    public float RateTime = 0.05f;
    public int Amout = 20;
    public float GenTime = 4;

    private float Speed;
    private Transform Sample;
    private Transform Pool;
    public bool AutoActive;
    public bool LoopRun;
    private float RunTimer;

    private UnityEngine.Events.UnityAction TouchEvent;

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        // Sample is assigned before GenStart runs. The Init that GenStart calls therefore sees
        // Sample set and returns, so setup happens once.
        if (Sample == null)
        {
            Sample = transform.Find("Sample");
            Pool = transform.Find("Pool");
            if (AutoActive)
                GenStart(null);
            RunTimer = Time.time;
        }
    }

    public void GenStart(UnityEngine.Events.UnityAction act)
    {
        TouchEvent = act;
        Init();
        StartCoroutine(Spring());
    }

    IEnumerator Spring()
    {
        // Num is read once, so changing Amout during a burst does not change its size.
        for (int i = 0, Num = this.Amout; i < Num; ++i)
        {
            Transform trans = Instantiate(Sample.GetChild(Random.Range(0, Sample.childCount)), this.Pool);
            trans.gameObject.SetActive(true);
            ImgObj timg = trans.GetComponent<ImgObj>();
            if (TouchEvent != null)
                timg.SetTouchAct(TouchEvent);
            timg.SetAcc(Acc);
            timg.SetSpeed(new Vector3(Random.Range(SpeedXRange.x, SpeedXRange.y), Random.Range(SpeedYRange.x, SpeedYRange.y), 0), Random.Range(RotateSpeedRange.x, RotateSpeedRange.y));
            timg.SetLifeTime(LifeTime, FadeTime);
            trans.rotation = Quaternion.Euler(0f, 0f, Random.Range(RandomAngle.x, RandomAngle.y));
            // Range is the full width and height, centred on the Pool. With the defaults, x falls
            // in -600..600 and y in -300..300.
            trans.localPosition = new Vector3(Random.Range(-Range.x / 2, Range.x / 2), Random.Range(-Range.y / 2, Range.y / 2), 0);
            float size = Random.Range(ScaleRange.x, ScaleRange.y);
            trans.localScale = new Vector3(1, 1, 1) * size;
            yield return new WaitForSeconds(RateTime);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // With the defaults, a burst of 20 at 0.05 s takes about 1 s and repeats every 4 s. If
        // GenTime is shorter than a burst, bursts overlap.
        if(LoopRun && Time.time - RunTimer > GenTime)
        {
            RunTimer = Time.time;
            GenStart(TouchEvent);
        }
    }

    private void FixedUpdate()
    {

    }
}
