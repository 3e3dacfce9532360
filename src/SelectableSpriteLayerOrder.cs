/*
 * While Lean Touch has this object selected, its sprite draws at selectedOrder; deselecting
 * restores the sorting order cached in Awake.
 */
using Lean.Touch;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SelectableSpriteLayerOrder : LeanSelectableBehaviour
{
    public int selectedOrder = 0;
    private int order;
    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Cached only once, so a deselect undoes any order change made after Awake.
        order = spriteRenderer.sortingOrder;
    }
    protected override void OnSelect(LeanFinger finger)
    {
        base.OnSelect(finger);
        spriteRenderer.sortingOrder = selectedOrder;
    }

    protected override void OnDeselect()
    {
        base.OnDeselect();

        spriteRenderer.sortingOrder = order;
    }
}
