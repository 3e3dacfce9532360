/*
 * Moves the object toward the last clicked point at SpeedConst, only along the axes that
 * ControlDir lets through, and keeps it inside the camera view. The camera comes from
 * RunEnv.SceneCamera, or else from Camera.main, and is cached after the first lookup.
 */
using UnityEngine;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class RollMoveCtrol : MonoBehaviour
{
    Vector3 Speed;
    Vector3 Movement;
    public float SpeedConst = 2;
    public Vector3 ControlDir = new Vector3(0, 1, 0);
    public Vector3 ControlPos = Vector3.zero;
    Vector3 TargetPos = Vector3.zero;
    public Vector2 RangeY = Vector2.zero;
    Rigidbody2D RigidBody;
	public	Camera SCamera=null;

	public Camera GetCamera()
	{
		if (SCamera == null)
		{
			SCamera = RunEnv.SceneCamera;
		}
		if (SCamera == null)
		{
			SCamera = Camera.main;
		}
		return SCamera;
	}
	void Start () {
        RigidBody = GetComponent<Rigidbody2D>();
    }

    void Update()
    {

        Vector2 v = GetCamera().WorldToScreenPoint(this.transform.position);

        if (Input.GetMouseButton(0)) 
        {
            var screenPos = GetCamera().WorldToScreenPoint(this.transform.position);
			// The click is turned into a world point at the object's own depth from the camera.
			ControlPos = GetCamera().ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPos.z));
            TargetPos = Vector3.zero;
            TargetPos = ControlPos;
        }
        Movement = new Vector3(0, 0, 0) * SpeedConst * Time.deltaTime;


        // Vector3.zero means no target, so a click that lands exactly on the origin is ignored.
        if (TargetPos != Vector3.zero)
        {
            var dir = (TargetPos - transform.position).normalized;
            var speed = dir * SpeedConst * Time.deltaTime;

            // Masking after normalising slows the object for off-axis targets: a direction of
            // (0.6,0.8,0) with SpeedConst 2 and a 0.02 s frame gives (0.024,0.032,0), which the
            // mask (0,1,0) reduces to (0,0.032,0).
            speed = new Vector3(
        ControlDir.x * speed.x,
        ControlDir.y * speed.y,
        ControlDir.z * speed.z);
            Movement = speed;

            float dis = Vector3.Distance(TargetPos, this.transform.position);
            // Within 0.2 units of the target, the target is cleared and movement stops.
            if (dis <= 0.2f)
            {
                TargetPos = Vector3.zero;
            }
        }

        transform.position += Movement;

        float distanceZ = (transform.position - GetCamera().transform.position).z;
        float leftBorder = GetCamera().ViewportToWorldPoint(new Vector3(0, 0, distanceZ)).x;
        float rightBorder = GetCamera().ViewportToWorldPoint(new Vector3(1, 0, distanceZ)).x;
        // Vertically the object may go up to 2 units beyond the edges of the view.
        float BottomBorder = GetCamera().ViewportToWorldPoint(new Vector3(0, 0, distanceZ)).y - 2;
        float TopBorder = GetCamera().ViewportToWorldPoint(new Vector3(0, 1, distanceZ)).y + 2;

        transform.position = new Vector3(
            Mathf.Clamp(transform.position.x, leftBorder, rightBorder),
            Mathf.Clamp(transform.position.y, BottomBorder, TopBorder),
            transform.position.z);
    }

	void FixedUpdate ()
	{

	}

    void OnCollisionEnter2D(Collision2D collision)
    {
    }
}
