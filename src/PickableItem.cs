/*
 * Declares only the fields of a Spine-animated item: the skeleton, collider, original position,
 * show, hide, drag and idle animation name lists, a coroutine handle, the renderer, the sorting
 * order used while shown, and a distance. The class has no methods.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class PickableItem : MonoBehaviour
{
    SkeletonAnimation skeletonAnimation;
    protected Collider2D col;
    protected Vector3 origPos;
    public List<string> animNameShow;
    public List<string> animNameHide;
    public List<string> animNameDrag;
    public List<string> animNameIdle;
    protected Coroutine cNormal;
    protected MeshRenderer meshRenderer;
    public int showSortingOrder = 10;
    int oldOrder;
    public float dist = 0.1f;
}
