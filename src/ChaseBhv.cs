/*
 * Moves this object toward Target at a constant Speed while turning it at most RotSpeed degrees
 * per second. Once it comes within 0.2 units, it stops chasing and can parent itself to the
 * target. SetInitSpeed adds an extra velocity that changes through Acc until a delayed call clears
 * Acc two seconds later. Start applies this using the inspector's CurSpeed, and SetTarget starts
 * or changes the chase.
 */
using DG.Tweening;
using UnityEngine;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class ChaseBhv : MonoBehaviour
{
	private Transform MyTransform;
	public Transform Target;
	public Vector3 CurSpeed = Vector3.zero;
	public float Speed = 2;
	public Vector3 Acc = Vector3.zero;
	public float RotSpeed = 120;
	public bool NeedAttachAfterReach = true;
	private void Start()
	{
		MyTransform = transform;
		SetInitSpeed(CurSpeed);
	}

	public void SetInitSpeed(Vector3 speed)
	{
		CurSpeed = speed;
		// Acc is the negative of the start velocity: for speed (4,0,0), CurSpeed is (0,0,0) after
		// one second and about (-4,0,0) when the delayed reset lands. Once Acc is zero, Follow
		// stops adding CurSpeed at all.
		Acc = -1 * CurSpeed;
		LuaCall.DelayCall(2, () =>
		{
			Acc = Vector3.zero;
		});
	}

	public void SetTarget(Transform trans)
	{
		Target = trans;
	}

	void Update()
	{
		if (null == Target) return;
		Follow();
	}

	private void Follow()
	{
		Vector3 pos = MyTransform.position;

		Vector3 vec = ((Target.position) - pos).normalized * Speed;
		if (Acc != Vector3.zero)
		{
			CurSpeed += Acc * Time.deltaTime;
			vec += CurSpeed;
		}

		Vector3 rot = MyTransform.eulerAngles;
		// LookAt applies the full facing so its angles can be read back. The next lines then limit
		// the turn from the saved angles and force roll to zero.
		MyTransform.LookAt(MyTransform.position + vec);
		float rotX = Mathf.MoveTowardsAngle(rot.x, MyTransform.eulerAngles.x, RotSpeed * Time.deltaTime);
		float rotY = Mathf.MoveTowardsAngle(rot.y, MyTransform.eulerAngles.y, RotSpeed * Time.deltaTime);
		MyTransform.eulerAngles = new Vector3(rotX, rotY, 0);

		MyTransform.position = pos + vec * Time.deltaTime;

		if (Vector3.Distance(MyTransform.position, Target.position) < 0.2f)
		{
			if (NeedAttachAfterReach)
				MyTransform.parent = Target;
			Target = null;
		}
	}

	private void LookAt()
	{
		Vector3 rot = MyTransform.eulerAngles;
		MyTransform.LookAt(Target.transform);
		float rotX = Mathf.MoveTowardsAngle(rot.x, MyTransform.eulerAngles.x, RotSpeed * Time.deltaTime);
		float rotY = Mathf.MoveTowardsAngle(rot.y, MyTransform.eulerAngles.y, RotSpeed * Time.deltaTime);
		MyTransform.eulerAngles = new Vector3(rotX, rotY, 0);
	}
}
