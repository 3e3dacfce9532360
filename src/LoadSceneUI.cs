/*
 * Looping loading animation in which a monkey walks right while a row of lemons disappears one by
 * one. ReStart resets the walk speed, lemon index, timer and monkey position, plays the "stand"
 * animation and shows all lemons. Update moves the monkey and hides the next lemon each time the
 * timer runs out.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Playables;

public class LoadSceneUI : MonoBehaviour
{
    public float lemonTimer = 1;
    public float aniTime = .667f;
    public List<RectTransform> Lemons;
    public RectTransform Monkey;
    public SkeletonGraphic skeletonAnimation;
    private Vector2 monkeyOrgPos;

    private float lemonOrgTimer;

    void Awake()
    {
        // The Inspector delay and the monkey's start position are saved so each restart returns to
        // them.
        lemonOrgTimer = lemonTimer;
        monkeyOrgPos = Monkey.anchoredPosition;
    }

    void OnEnable()
    {
        ReStart();
    }

    void ReStart()
    {

        
        if (Lemons.Count < 2)
        {
            Debug.LogError("Lemons Count < 2 ");
            return;
        }

        // The monkey covers the gap between the first two lemons once per aniTime: lemons at x 0
        // and 200 with aniTime 0.667 give about 300 units per second.
        v = (Lemons[1].anchoredPosition.x - Lemons[0].anchoredPosition.x) / aniTime;
        lemonIndex = 0;
        lemonTimer = lemonOrgTimer;
        Monkey.anchoredPosition = monkeyOrgPos;
        if (skeletonAnimation.AnimationState != null)
        {
            // Loops "stand" on track 1; this step is skipped while the skeleton has no
            // AnimationState.
            skeletonAnimation.AnimationState.SetAnimation(1, "stand", true);
        }

        foreach (var item in Lemons)
        {
            item.gameObject.SetActive(true);
        }
    }

    private int lemonIndex;
    float v;

    // Update is called once per frame
    void Update()
    {
        Monkey.anchoredPosition += Vector2.right * v * Time.deltaTime;
        // The first lemon hides after lemonTimer seconds and each later one aniTime after the
        // previous; once all are hidden, the next expiry restarts the loop.
        lemonTimer -= Time.deltaTime;
        if (lemonTimer < 0)
        {
            if (lemonIndex >= Lemons.Count)
            {
                ReStart();
                return;
            }

            Lemons[lemonIndex].gameObject.SetActive(false);
            lemonIndex++;
            lemonTimer = aniTime;
        }
    }
}
