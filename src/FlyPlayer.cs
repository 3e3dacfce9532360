/*
 * Flies the player: holding the mouse button sets a vertical boost that decays once the button is
 * released, and Update stores the resulting velocity for FixedUpdate to hand to the Rigidbody2D.
 * Update also clamps the position inside the camera view, and ramming an enemy kills it and costs
 * the player one hit point.
 */
using UnityEngine;

public class FlyPlayer : MonoBehaviour {

    public Vector2 SpeedConst = new Vector2(8, 0);
    public Vector2 SpeedDir = new Vector2(1f, 1);
    public Vector2 SpeedForce = new Vector2(0, 8);
    public Vector2 SpeedAcc = new Vector2(0, -2);
    public Vector2 Speed = new Vector2(0, 0);
    public Camera SCamera=null;

    Vector2 Movement;

    /// <summary>
    /// Falls back to Camera.main the first time a camera is needed and caches it.
    /// </summary>
    public Camera GetCamera()
    {
        if (SCamera == null)
        {
            SCamera = Camera.main;
        }
        return SCamera;
    }
    void Update () {

        if (Input.GetMouseButton(0))
        {
            Speed = SpeedForce;
        }
        else
        {
            // The boost decays by SpeedAcc per frame, not per second, and never goes below zero:
            // starting from (0,8) with (0,-2), it reaches zero after four frames.
            Speed += SpeedAcc;
            if (Speed.x < 0)
                Speed.x = 0;
            if (Speed.y < 0)
                Speed.y = 0;
        }

        // Multiplied per axis: while boosting this gives (8+0, 0+8) times (1,1), so (8,8).
        Movement = (SpeedConst+ Speed)* SpeedDir;
        float distanceZ = (transform.position - GetCamera().transform.position).z;
        float leftBorder = GetCamera().ViewportToWorldPoint(new Vector3(0, 0, distanceZ)).x;
        float rightBorder = GetCamera().ViewportToWorldPoint(new Vector3(1, 0, distanceZ)).x;
        float BottomBorder = GetCamera().ViewportToWorldPoint(new Vector3(0, 0, distanceZ)).y;
        float TopBorder = GetCamera().ViewportToWorldPoint(new Vector3(0, 1, distanceZ)).y;

        transform.position = new Vector3(
            Mathf.Clamp(transform.position.x, leftBorder, rightBorder),
            Mathf.Clamp(transform.position.y, BottomBorder, TopBorder),
            transform.position.z);
    }

    void FixedUpdate()
    {
		GetComponent<Rigidbody2D>().velocity = Movement;
    }
    void OnCollisionEnter2D(Collision2D collision)
    {
        // Only objects whose name contains Poulpi and that carry FlyEnemy count; the enemy takes
        // damage equal to its full hp.
        if (collision.gameObject.ToString().IndexOf("Poulpi") >= 0)
        {
            bool hitEnemy = false;
            var enemy = collision.gameObject.GetComponent<FlyEnemy>();
            if (enemy != null)
            {
                var enemyHealth = enemy.GetComponent<FlyHealth>();
                if (enemyHealth != null)
                {
                    enemyHealth.Damage(enemyHealth.hp);
                }
                hitEnemy = true;
            }
            if (hitEnemy)
            { 
                var health = GetComponent<FlyHealth>();
                if (health != null)
                { 
                    health.Damage(1);
                }
            }
        }
    }
}
