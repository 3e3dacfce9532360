using UnityEngine;

/// <summary>
/// Moves the object at speed (units a second); SetSpeed eases to a new speed over a time.
/// </summary>
public class FlyScrolling : MonoBehaviour
{
    public Vector2 speed = new Vector2(1, 0);

    private Vector2 startSpeed;
    private Vector2 endSpeed;
    private float easeTime;
    private float elapsed;

    public void SetSpeed(Vector2 newSpeed, float time)
    {
        startSpeed = speed;
        endSpeed = newSpeed;
        easeTime = time;
        elapsed = 0;
        if (time <= 0)
            speed = newSpeed;
    }

    void Update()
    {
        if (elapsed < easeTime)
        {
            elapsed += Time.deltaTime;
            speed = Vector2.Lerp(startSpeed, endSpeed, elapsed / easeTime);
        }
        transform.position += (Vector3)(speed * Time.deltaTime);
    }
}
