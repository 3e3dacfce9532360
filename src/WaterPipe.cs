/*
 * Each frame, moves every listed FollowNode that still exists and has a parent toward that parent,
 * at followSpeed.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterPipe : MonoBehaviour
{

    public List<FollowNode> followObj;
    public int followSpeed = 20;
    // Update is called once per frame
    void Update()
    {
        foreach (var obj in followObj)
        {
            if (obj && obj.transform.parent != null)
                obj.FollowParent(followSpeed);
        }
    }
}
