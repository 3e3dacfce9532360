/*
 * Same behaviour as SelectableSpriteLayerOrder: a selected sprite sorts at selectedOrder and goes
 * back to its Awake sorting order when deselected.
 */
using Lean.Touch;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class TapEvent : LeanSelectableBehaviour
{
    public int selectedOrder = 0;
    private int order;
    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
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
