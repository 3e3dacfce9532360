/*
 * Pulses a range of guide points one after another as a repeating hint. Each point in the active
 * range grows from orgScale to targetScale and back, and each later point starts spaceTime after
 * the one before. SetStartStopIndex picks the range and shows only those points. StartGuide runs
 * the loop by chaining delayed coroutines, and StopGuide ends it by stopping every coroutine and
 * tween and restoring the scale.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GuideForWrite : MonoBehaviour
{
    [Header("Guide Points Setting")]
    public List<Transform> GuidePoints;
    public bool UseRoot;
    public Transform GuidePointsRoot;

    private int startIndex = 0;

    private void Awake()
    {
        //使用点根节点，将使用根节点中的所有孩子节点作为提示点
        if (UseRoot && GuidePointsRoot.childCount > 0)
        {
            // With UseRoot set, GuidePointsRoot must be assigned. If it has children, they replace
            // the Inspector list in hierarchy order; if it has none, the Inspector list is kept.
            GuidePoints = new List<Transform>();
            for (int i = 0; i < GuidePointsRoot.childCount; i++)
            {
                GuidePoints.Add(GuidePointsRoot.GetChild(i));
            }
        }
    }
    
    //让图片出现，并通过 缩小-放大-缩回 的动画
    public void StartGuide()
    {
        //先停止上一次的guide
        StopGuide();

        //开始下一次的guide动画
        //星星缩放动画为：从 orgScale 到 targetScale 到 orgScale
        if(stopIndex < startIndex)
        {
            Debug.LogError("stopIndex < startIndex ??????????????????????????");
            return;
        }

        // Clamps the end of the range to the list. With stopIndex 10 and five points, only the
        // indices from startIndex to 4 animate.
        var length = Mathf.Min(stopIndex + 1, GuidePoints.Count);
        for (int i = startIndex; i < length; i++)
        {
            var point = GuidePoints[i];
            point.localScale = Vector3.one * orgScale;

            //每个星星的动画，都为 orgScale - targetScale - orgScale
            StartCoroutine(DelayDo(spaceTime*(i-startIndex), () => {

                point.DOScale(Vector3.one * targetScale,lastTime/2);

                StartCoroutine(DelayDo(lastTime/2,()=>{
                    point.DOScale(Vector3.one * orgScale,lastTime/2);

                }));
                
            }));
        }


        //动画结束后的等待时间
        StartCoroutine(DelayDo((spaceTime * (stopIndex - startIndex)) + loopTime, () => {
            
            StartGuide();
         
        }));
    }

    //设置开始星星和结束星星的位置，再StartGuide()，实现只引导部分星星的效果
    public void SetStartStopIndex(int start,int stop)
    {
        startIndex = start;
        stopIndex = stop;
        Init();
    }


    /// <summary>
    /// 停止星星生长
    /// </summary>
    public void StopGuide()
    {   
        // This also cancels the restart that StartGuide scheduled, so the loop ends here. All
        // points are reset, not only the active range.
        StopAllCoroutines();
        foreach (var item in GuidePoints)
        {
            item.DOKill();
            item.localScale = Vector3.one * orgScale;
        }
    }

    
    /// <summary>
    /// Only SetStartStopIndex calls this, so points keep their current active state until a range
    /// is set.
    /// </summary>
    private void Init()
    {
        //遍历所有的星星，将startIndex到stopIndex之间的星星隐藏，只显示startIndex到stopIndex之间的星星
        for (int i = 0; i < GuidePoints.Count; i++)
        {
            if(i > stopIndex || i < startIndex){
                GuidePoints[i].gameObject.SetActive(false);
            }
            else{
                GuidePoints[i].gameObject.SetActive(true);
            }
        }
    }

  
    /// <summary>
    /// Waits t seconds, then runs the action. These coroutines run on this component, so
    /// StopAllCoroutines cancels them.
    /// </summary>
    IEnumerator DelayDo(float t,System.Action a)
    {
        yield return new WaitForSeconds(t);
        a?.Invoke();
    }

    void Update()
    {
        
    }

    [Header("Config")]
    public float loopTime = 2f;
    public float spaceTime = 0.3f;
    public float lastTime = 1;

    public float orgScale = 1;
    public float targetScale = 2;

    private int stopIndex = 10;
}
