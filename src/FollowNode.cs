/*
 * Makes an object lag behind its parent. Each FollowParent call first cancels the movement the
 * parent carried it through since the last call, then eases it toward the parent's position plus
 * the offset recorded in Start. Start must run first, with a parent present.
 */
using DG.Tweening;
using UnityEngine;
/// <summary>
/// 跟随节点脚本
/// </summary>
public class FollowNode : MonoBehaviour
{
    private Vector3 parentCurPos;
    private Vector3 parentLastPos;
    private Vector3 orgOffset;
    public bool FreezeX;//锁XYZ跟随节点父物体这个方向不跟随移动
    public bool FreezeY;
    public bool FreezeZ;
    // Use this for initialization
    void Start()
    {
        parentLastPos = transform.parent.position;
        orgOffset = transform.position - transform.parent.position;
    }
    public void FollowParent(int speed = 10)
    {
        parentCurPos = transform.parent.position;
        transform.position -= parentCurPos - parentLastPos;
        
        var target = parentCurPos + orgOffset;
        // A frozen axis keeps the value left after the cancel, so on that axis the object stays
        // put in world space.
        var followTarget = new Vector3(
            FreezeX ? transform.position.x : target.x, 
            FreezeY ? transform.position.y : target.y, 
            FreezeZ ? transform.position.z : target.z);
        
        // Factor is deltaTime*speed: at speed 10 and 0.02 s the object covers 20% of the gap, and
        // factors of 1 or more snap because Lerp clamps.
        transform.position = Vector3.Lerp(transform.position, followTarget, Time.deltaTime * speed);

        parentLastPos = parentCurPos;
    }
}
