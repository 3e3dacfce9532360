/*
 * Animates one tip text in, holds it, then animates it out, and afterwards destroys the tip and
 * calls the given callback.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class UiTip : MonoBehaviour
{
    private Sequence sequence;
    private Action onCompleteCallback;
    private float showTime;
    private void Awake()
    {
    }

    private void OnEnable()
    {

    }

    /// <summary>
    /// 设置提示内容，并开始动画
    /// </summary>
    /// <param name="content"></param>
    /// <param name="completeCallback"></param>
    public void SetHintContent(string content,float time, Action completeCallback = null)
    {
       
        CanvasGroup group = transform.GetComponent<CanvasGroup>();
        RectTransform rt = this.transform as RectTransform;
        rt.anchoredPosition = Vector2.zero;
        LuaCall.SetText(transform, "Txt", content);
        this.onCompleteCallback = completeCallback;
        // A time of zero means automatic timing: 0.1 seconds per character with a one-second
        // floor, e.g. 25 characters give 2.5 seconds and 5 characters give 1.
        if(time ==0)
        {
            time =  content.Length*0.1f;
            if(time<1)
            {
                time = 1;
            }
        }    
        showTime = time;

        Vector2 offset = new Vector2(0, 50);
        sequence = DOTween.Sequence();
        // The 0.4 second scale-in and the fade-in inserted at 0.25 end together. The hold follows,
        // then a 0.3 second rise of 50 units joined with a fade-out, e.g. 3.2 seconds in all for a
        // 2.5 second hold.
        sequence.Append(transform.DOScale(Vector3.zero, 0.4f).From().SetEase(Ease.OutBack));
        sequence.Insert(0.25f, group.DOFade(0, 0.15f).From().SetEase(Ease.Linear));

        print("Show Time>> " + showTime);
        sequence.AppendInterval(showTime);

        sequence.Append(rt.DOAnchorPos(rt.anchoredPosition + offset, 0.3f));
        sequence.Join(group.DOFade(0, 0.3f));
        
        sequence.OnComplete(() =>
        {
            GameObject.Destroy(gameObject);
            if (onCompleteCallback != null)
            {
                onCompleteCallback();
            }
        });
    }

}
