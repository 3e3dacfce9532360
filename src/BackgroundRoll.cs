using UnityEngine;

public class BackgroundRoll : MonoBehaviour
{

	/// <summary>
	/// 移动的目标对象transform
	/// </summary>
	private Transform thisT;
	/// <summary>
	/// 缓动时间
	/// </summary>
	public float Speed;
	/// <summary>
	/// 距离
	/// </summary>
	public float RepeatDis;
	/// <summary>
	/// 方向true：横 false:纵
	/// </summary>
	public bool Horizontal;
	/// <summary>
	/// 运动的起始位置
	/// </summary>
	Vector3 startPosition;

	void Start ()
	{

		thisT = transform;
		startPosition = thisT.localPosition;
	}

	void Update ()
	{
		//利用时间插补处理,返回一个实际距离
		float distance = Mathf.Repeat (Time.time * Speed, RepeatDis);
		Vector3 moveDirection = Horizontal ? Vector3.right : Vector3.up;
		//空间坐标位置插值算法
		thisT.localPosition = startPosition + moveDirection * distance;
	}
}
