/*
 * Each frame, turns the head to face the target, nudged by 0.01 along EndLookDir.
 */
using UnityEngine;

public class SnakeHead : MonoBehaviour
{
    public Vector3 EndLookDir = Vector3.left;
    public Transform target;

    void Update()
    {
        Vector3 dir = target.position + EndLookDir.normalized * 0.01f;
        transform.LookAt(dir);
    }
}
