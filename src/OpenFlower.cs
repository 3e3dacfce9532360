/*
 * Reveal effect. Start shrinks the mask to zero and hides every flower. StartOpenFlower then
 * scales the mask up to maskEndScale over spriteOpenTime with DOTween and shows each flower after
 * its own random delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class OpenFlower : MonoBehaviour
{
    [SerializeField]
    private float maskEndScale = 30;

    [SerializeField]
    private float spriteOpenTime = 1;

    [SerializeField]
    private Transform mask;

    [SerializeField]
    private List<Transform> flowers;

    public void Start()
    {
        if (mask != null)
        {
            mask.transform.localScale = Vector3.zero;
        }

        if (flowers != null && flowers.Count > 0)
        {
            foreach (var f in flowers)
            {
                f.gameObject.SetActive(false);
            }
        }
    }

    public void StartOpenFlower()
    {
        if (mask != null)
        {
            mask.DOScale(Vector3.one * maskEndScale, spriteOpenTime);
        }

        if (flowers != null && flowers.Count > 0)
        {
            foreach (var f in flowers)
            {
                // Each delay falls between spriteOpenTime and spriteOpenTime + 1 seconds, so
                // flowers appear in random order once the mask has finished growing.
                StartCoroutine(DellayToDo(Random.Range(spriteOpenTime, spriteOpenTime + 1), () =>
                {
                    // Unity's overloaded bool test skips showing the flower once this component
                    // has been destroyed.
                    if (this)
                    {
                        f.gameObject.SetActive(true);
                    }
                }));
            }
        }
    }

    private IEnumerator DellayToDo(float time, Action cb)
    {
        // A realtime wait, so the delay ignores Time.timeScale.
        yield return new WaitForSecondsRealtime(time);
        if (cb != null)
        {
            cb();
        }
    }
}
