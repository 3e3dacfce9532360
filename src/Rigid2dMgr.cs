/*
 * Spawns Amout copies of random children of "Sample" into "Pool", 0.05 s apart, when the object
 * starts. Each copy is turned to a random z angle, placed at random within Range around the Pool,
 * and given a force of Vector2.one through its RigidBodyBhv.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Rigid2dMgr : MonoBehaviour
{
    public Vector2 Range = new Vector2(1200, 600);
    public Vector2 SpeedXRange = new Vector2(-300, 300);
    public Vector2 SpeedYRange = new Vector2(1200, 1200);
    public Vector2 Acc = new Vector2(0, -300);
    public Vector2 RotateSpeedRange = new Vector2(30, 90);
    public float LifeTime = 5;
    public int Amout = 20;

    private float Speed;
    private Transform Sample;
    private Transform Pool;

    // Start is called before the first frame update
    void Start()
    {
        Sample = transform.Find("Sample");
        Pool = transform.Find("Pool");
        StartCoroutine(Spring());
    }

    IEnumerator Spring()
    {
        for (int i = 0, Num = this.Amout; i < Num; ++i)
        {
            // The integer Random.Range excludes its upper bound, so each child index from 0 to
            // childCount-1 can be picked.
            Transform trans = Instantiate(Sample.GetChild(Random.Range(0, Sample.childCount)), this.Pool);
            trans.gameObject.SetActive(true);
            RigidBodyBhv body = trans.GetComponent<RigidBodyBhv>();
            body.AddForce(Vector2.one);
            // Integer arguments pick the integer overload, so angles are whole degrees from 0 to
            // 179.
            trans.rotation = Quaternion.Euler(0f, 0f, Random.Range(0, 180));
            // Range is the full size, centred: with the defaults, x falls in -600..600 and y in
            // -300..300.
            trans.localPosition = new Vector3(Random.Range(-Range.x / 2, Range.x / 2), Random.Range(-Range.y / 2, Range.y / 2), 0);
            yield return new WaitForSeconds(0.05f);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void FixedUpdate()
    {

    }
}
