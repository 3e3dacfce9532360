/*
 * Loops a Spine skeleton between a close and an open animation on track 0, switching every 2 s. At
 * each open, it makes the slot named nodeName fully visible or fully transparent, with even odds.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class RandomShowSpineNode : MonoBehaviour
{
    public string nodeName = "";
    public string aniNameClose = "";
    public string aniNameOpen = "";

    SkeletonAnimation spineAnim;
    Slot slot;
    Color curColor;

    void Awake()
    {
        spineAnim = GetComponent<SkeletonAnimation>();
        // FindSlot looks the slot up by name once. Its colour is cached so that later changes
        // touch only alpha.
        slot = spineAnim.Skeleton.FindSlot(nodeName);
        curColor = slot.GetColor();
    }

    void Start()
    {
        DoClose();
    }

    void DoClose()
    {
        spineAnim.AnimationState.SetAnimation(0, aniNameClose, false);
        Invoke("DoOpen", 2f);
    }

    void DoOpen()
    {
        // Alpha becomes 0 or 1 with equal chance. The RGB values read in Awake are kept.
        if (new System.Random().NextDouble() < 0.5)
            curColor.a = 0;
        else
            curColor.a = 1;
        slot.SetColor(curColor);
        spineAnim.AnimationState.SetAnimation(0, aniNameOpen, false);
        Invoke("DoClose", 2f);
    }
}
