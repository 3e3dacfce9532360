/*
 * Spine-only fade. ChangeAlpha sets the skeleton's alpha and a constant rate, and Update moves the
 * alpha toward the target each frame. With fadeInOnEnable, each enable fades from 0 to 1 over time
 * seconds.
 */
using Spine.Unity;
using UnityEngine;

public class SpineAlphaChanger : MonoBehaviour
{
    public bool fadeInOnEnable = true;

    public float time = 1;

    public SkeletonAnimation sa;

    void Awake()
    {
        // Any Inspector value of sa is replaced by the SkeletonAnimation on this object.
        sa = transform.GetComponent<SkeletonAnimation>();
    }

    void OnEnable()
    {
        if (fadeInOnEnable)
        {
            ChangeAlpha(0, 1, time);
        }
    }

    private float targetAlpha, speed;
    private bool changing;

    void Update()
    {
        if (changing)
        {
            sa.skeleton.A = Mathf.MoveTowards(sa.skeleton.A, targetAlpha, (speed * Time.deltaTime));
        }
    }

    public void ChangeAlpha(float from, float to, float time)
    {
        changing = true;
        sa.skeleton.A = from;
        targetAlpha = to;
        // Example: from 1 to 0 over 0.5 seconds gives a rate of 2 per second.
        speed = Mathf.Abs(to - from) / time;
    }
}
