/*
 * Scrolls a row of river segments to the left at speed while Go is set. When any segment reaches
 * leftMax, every segment is laid out again.
 */
using System.Collections.Generic;
using UnityEngine;

[XLua.LuaCallCSharp(XLua.GenFlag.No)]
public class RiverMove : MonoBehaviour
{
	public List<Transform> rivers;
	public bool Go = true;
	public float length = 11.4f;
	public float speed = 1f;
	private float leftMax;
	// Use this for initialization
	void Start()
	{
		// leftMax is the total row length, negated. For example, 3 segments of 11.4 give -34.2.
		leftMax = -length * rivers.Count;
	}

	// Update is called once per frame
	void Update()
	{
		if (!Go)
			return;
		for (int i = 0; i < rivers.Count; i++)
		{
			rivers[i].localPosition += Vector3.left * Time.deltaTime * speed;
			if (rivers[i].localPosition.x <= leftMax)
				Change(i);
		}
	}

	void Change(int index)
	{
		for (int i = 0; i < rivers.Count; i++)
		{
			int id = index + i;
			if (id >= rivers.Count)
				id = id - rivers.Count;
			// Each id is visited once, so segment k goes back to x = -k·length whatever the index.
			// With 3 segments, the positions are 0, -11.4 and -22.8.
			rivers[id].localPosition = new Vector3(-id * length, rivers[id].localPosition.y, rivers[id].localPosition.z);
		}
	}
}
