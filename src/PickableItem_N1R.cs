/*
 * A draggable item that idles through random Animator states until it is picked up. When released,
 * it moves to a fixed target, parents itself there and broadcasts Put. Its collider turns on 4 s
 * after Start and turns off again when dragging stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class PickableItem_N1R : PickableItem
{
    public Animator anim;

    public float showTime;
    public float hideTime;

    public Transform target;

    public List<int> showStateList = new List<int>();

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponentInChildren<Animator>();
        col = GetComponentInChildren<Collider2D>();
        meshRenderer = GetComponentInChildren<MeshRenderer>();
        cNormal = StartCoroutine(NormalState());

        col.enabled = false;
        StartCoroutine(Setup());
    }

    IEnumerator Setup()
    {
        yield return new WaitForSeconds(4f);
        col.enabled = true;
    }

    public void OnDragStart(GameObject obj)
    {
        if (cNormal != null)
        {
            StopCoroutine(cNormal);
            cNormal = null;
        }
        anim.SetInteger("Drag",1);
        // Raises the draw order by 60 while the item is dragged. The target's sprite is shown
        // until the drag stops.
        meshRenderer.sortingOrder = meshRenderer.sortingOrder + 60;
        target.GetComponentInChildren<SpriteRenderer>().enabled = true;
        Messenger<string>.Broadcast("PlaySound","ui_click");
    }

    public void OnDragStop(GameObject obj)
    {
        anim.SetInteger("Drag",0);
        anim.SetInteger("State",0);
        target.GetComponentInChildren<SpriteRenderer>().enabled = false;
        // Stopping a drag always sends the item to target, wherever it was released. The parenting
        // and the Put broadcast wait for the 0.4 s tween to finish.
        transform.DOMove(target.position,0.4f).OnComplete(()=>{
            transform.parent = target;
            Messenger.Broadcast("Put");
        });
        col.enabled = false;
        Messenger<string>.Broadcast("PlayLangSound","count_1");
    }

    public void OnDrop(GameObject obj)
    {
        anim.SetInteger("Drag",0);
    }

    IEnumerator NormalState()
    {
        while(true)
        {
            // Float Random.Range includes both ends, so each cycle hides for 1 to hideTime seconds
            // and shows for 1 to showTime seconds. The int overload below excludes its upper
            // bound, so any entry of showStateList can be picked.
            yield return new WaitForSeconds(UnityEngine.Random.Range(1f,hideTime));

            anim.SetInteger("State",showStateList[UnityEngine.Random.Range(0,showStateList.Count)]);

            yield return new WaitForSeconds(UnityEngine.Random.Range(1f,showTime));

            yield return null;
            anim.SetInteger("State",0);
        }
    }
}
