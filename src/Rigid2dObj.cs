/*
 * Moves a Rigidbody2D kinematically. In each physics step it adds RotateSpeed to the rotation,
 * applies constant acceleration to its own velocity and calls MovePosition. SetLifeTime schedules
 * destruction.
 */
using UnityEngine;

public class Rigid2dObj : MonoBehaviour
{
    private Vector2 Speed;
    private float RotateSpeed;
    private Vector2 Acc;
    private Rigidbody2D Rigidbody2D;
    bool IsActive;

    private void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        // The body is fetched in Start, which runs before the first FixedUpdate reads it.
        Rigidbody2D = this.transform.GetComponent<Rigidbody2D>();
    }

    public void SetAcc(Vector2 acc)
    {
        Acc = acc;
    }

    public void SetLifeTime(float time)
    {
        Destroy(gameObject, time);
    }

    public void SetSpeed(Vector3 speed, float rotateSpeed)
    {
        Speed = speed;
        RotateSpeed = rotateSpeed;
        IsActive = true;
    }


    // Update is called once per frame
    void Update()
    {

    }

    private void FixedUpdate()
    {
        Rigidbody2D.rotation += RotateSpeed * Time.fixedDeltaTime;
        Speed += Acc * Time.fixedDeltaTime;
        // The step uses the updated speed plus one more Acc·dt. For example, a speed of (0,1200),
        // Acc of (0,-300) and a 0.02 s step move the body by 23.76.
        Vector2 add = (Speed + Acc * Time.fixedDeltaTime) * Time.fixedDeltaTime;
        Rigidbody2D.MovePosition(Rigidbody2D.position + add);
    }
}
