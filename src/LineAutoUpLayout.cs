/*
 * Stacks the children in a single column going down from this object, and re-tweens every child
 * whenever the child count changes.
 */
using DG.Tweening;
using UnityEngine;

public class LineAutoUpLayout : MonoBehaviour
{
    public Vector2 CellSize = new Vector2(360, 360);
    private int PreCount;

    void Start()
    {

    }

    void Update()
    {
        if (PreCount != transform.childCount)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                // Child i goes to (-CellSize.x/2, -(i + 0.5) * CellSize.y). With 360 cells, the
                // third child lands at (-180, -900), and its DragBhv is refreshed when it arrives.
                child.DOLocalMove(new Vector3(-CellSize.x/2,-i*CellSize.y - CellSize.y/2),0.3f).OnComplete(()=>{

                    var dragBhv = child.GetComponent<DragBhv>();
                    if(dragBhv){
                        dragBhv.RefreshPos();
                    }
                });
            }
            PreCount = transform.childCount;
        }
    }
}
