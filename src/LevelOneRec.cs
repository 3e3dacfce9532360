/*
 * Runs a scripted story beat. Clicking an icon hides it and starts a coroutine that raises one
 * Animator and triggers the monkey. It then pops a monster up from below, triggers it, and slides
 * it off to the right before hiding it. Start asks the timeline to play when the opening object is
 * already inactive.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class LevelOneRec : MonoBehaviour
{
    public SkeletonAnimation skeletonAnimation;
    public SkeletonMecanim skeletonMecMonkey;
    public Animator animMonkey;
    public SkeletonAnimation saMonkeyIcon;
    public Animator animMonster;

    public Animator animW;

    public GameObject sceneOpen;

    // Start is called before the first frame update
    void Start()
    {
        if (!sceneOpen.activeSelf)
        {
            Messenger.Broadcast("Play");
        }
    }

    void OnDestroy()
    {
       
    }

    #region 调试
    public void Test()
    {
        Debug.Log("Test");
    }

    public void Test(string str)
    {
        Debug.Log("Test - "+str);
    }
    #endregion

    public void OnSup(GameObject icon)
    {
        icon.SetActive(false);
        icon.GetComponent<MeshRenderer>().enabled = false;
        icon.GetComponent<Collider2D>().enabled = false;
        // cSup stays set only until the monster starts leaving, about 5.1 s in. Continue uses it
        // to tell whether the sequence is still early.
        cSup = StartCoroutine(Sup());
    }

    Coroutine cSup = null;
    bool continueRequested = false;

    IEnumerator Sup()
    {
        animW.SetInteger("Up",1);
        yield return new WaitForSeconds(0.6f);

        animMonkey.SetTrigger("Sup");
        Debug.Log("t");

        yield return new WaitForSeconds(1.9f);
        animMonster.gameObject.SetActive(true);
        var jumpTarget = animMonster.transform.position;
        // The monster is placed 6 units below its scene position. One frame later it is tweened
        // back up over 0.1 s, so it appears to jump in.
        var t = new Vector3(0,-6,0);
        t = jumpTarget + t;
        animMonster.transform.position = t;
        yield return null;
        animMonster.transform.DOMove(jumpTarget,0.1f);

        animMonster.SetTrigger("Sup");

        yield return new WaitForSeconds(2.6f);
        var endPos = animMonster.gameObject.transform.position;
        endPos.x = endPos.x+6f;
        animMonster.gameObject.transform.DOMove(endPos,1f).OnComplete(delegate
        {
            animMonster.gameObject.SetActive(false);
        });

        cSup = null;

        // Continue sets continueRequested only while cSup is set, so this wait ends only if
        // Continue came before cSup was cleared.
        while(!continueRequested)
        {
            yield return new WaitForSeconds(1);
        }

        yield return null;
    }

    public void Continue()
    {
        Debug.Log("Continue");
        // With no sequence in that window, Continue deactivates the object named sicon instead.
        // GameObject.Find only finds active objects.
        if (cSup == null)
        {
            GameObject.Find("sicon").SetActive(false);
            return;
        }
        continueRequested = true;
    }
}
