/*
 * Controls a list of sprite renderers as a group: shows one of them by index, hides them all, or
 * limits them all to drawing inside a sprite mask.
 */
using System.Collections.Generic;
using UnityEngine;

public class SSTexDraw : MonoBehaviour
{
    public List<SpriteRenderer> spriteList = new List<SpriteRenderer>();
    public enum State
    {
        Normal,
        Run,
    }

    void Start()
    {
        // Null entries are dropped once so the loops below don't hit them.
        spriteList.RemoveAll(s => s == null);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowSprite(int idx)
    {
        for(int i = 0; i < spriteList.Count; ++i)
        {
            // An index outside the list, such as -1, leaves every sprite hidden.
            spriteList[i].enabled = i == idx;
        }
    }

    public void Hide()
    {
        spriteList.ForEach(s => s.enabled = false);
    }

    public void EnableMask()
    {
        spriteList.ForEach(s => s.maskInteraction = SpriteMaskInteraction.VisibleInsideMask);
    }
    public void DisableMask()
    {
        spriteList.ForEach(s => s.maskInteraction = SpriteMaskInteraction.None);
    }
}
