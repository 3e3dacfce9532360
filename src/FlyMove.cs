/*
 * Moves the object at a constant velocity each frame while AcitveMove is set, without using
 * physics.
 */
using UnityEngine;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class FlyMove : MonoBehaviour {
    public Vector3 SpeedConst = new Vector3(2f, 0f, 0f);
    public Vector3 SpeedDir = new Vector3(1f, 0, 0f);
    Vector3 Movement;
    Rigidbody2D RigidBody;
    public bool AcitveMove = true;

    void Start () {
        RigidBody = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        if (!AcitveMove)  return;

        // Speed and direction multiply per axis, so the default (2,0,0) times (1,0,0) moves the
        // object 2 units a second along x.
        Movement = new Vector3(SpeedConst.x * SpeedDir.x,
                               SpeedConst.y * SpeedDir.y,
                               SpeedConst.z * SpeedDir.z) * Time.deltaTime;

        transform.position += Movement;
    }


	void FixedUpdate () {

    }
}
