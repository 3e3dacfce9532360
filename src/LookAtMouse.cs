/*
 * While the mouse button is held, turns the object about z so that forword points from the screen
 * centre toward the cursor.
 */
using UnityEngine;

public class LookAtMouse : MonoBehaviour
{
    [Tooltip("角色正前方向")]
    public Vector3 forword = Vector3.down;
    [Tooltip("旋转轴心方向")]
    public Vector3 axis = Vector3.forward;
    Vector3 tempAngle = Vector3.zero;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            Vector2 dir = new Vector2(
                Input.mousePosition.x - Screen.width / 2,
                Input.mousePosition.y - Screen.height / 2);
            // This is a signed angle around axis; for example, a cursor straight above the centre
            // with forword pointing down gives 180 degrees.
            float angle = Vector3.SignedAngle(forword, dir, axis);
            tempAngle.Set(0, 0, angle);
            transform.localEulerAngles = tempAngle;
        }

    }
}
