/*
 * Fades the alpha of one renderer kind on this GameObject toward a target at a constant rate. The
 * renderer is a Spine skeleton, a UI Image or a SpriteRenderer, chosen by changeType. Awake caches
 * only the component that matches changeType. ChangeAlpha sets the start alpha and works out the
 * rate, and Update then steps the alpha each frame while changing is set. With fadeInOnEnable,
 * every enable restarts a fade from 0 to 1 over time seconds.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public enum ChangeObjType
{
    Spine,
    Image,
    SpriteRender
}

public class AlphaChanger : MonoBehaviour
{
    private Image img;
    private SpriteRenderer sr;
    private SkeletonAnimation sa;
    public bool fadeInOnEnable = true;
    public float time = 1;
    public ChangeObjType changeType = ChangeObjType.Spine;

    /// <summary>
    /// Only the component for the current changeType is looked up, so changeType must be set before
    /// Awake and the matching component must exist on this object.
    /// </summary>
    void Awake()
    {
        switch (changeType)
        {
            case ChangeObjType.Spine:
                sa = transform.GetComponent<SkeletonAnimation>();
                break;
            case ChangeObjType.Image:
                img = transform.GetComponent<Image>();
                break;
            case ChangeObjType.SpriteRender:
                sr = transform.GetComponent<SpriteRenderer>();
                break;
        }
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
            switch (changeType)
            {
                case ChangeObjType.Spine:
                    // MoveTowards never overshoots, so once the alpha equals targetAlpha it stays
                    // there on later frames.
                    sa.skeleton.A = Mathf.MoveTowards(sa.skeleton.A, targetAlpha, (speed * Time.deltaTime));
                    break;
                case ChangeObjType.Image:
                    // Color is a struct, so the RGB channels are copied and the whole color is
                    // assigned back with only the alpha changed.
                    var ic = new Color(img.color.r, img.color.g, img.color.b,
                        Mathf.MoveTowards(img.color.a, targetAlpha, speed * Time.deltaTime));
                    img.color = ic;
                    break;
                case ChangeObjType.SpriteRender:
                    Color color = new Color(sr.color.r, sr.color.g, sr.color.b,
                        Mathf.MoveTowards(sr.color.a, targetAlpha, speed * Time.deltaTime));
                    sr.color = color;
                    break;
            }
        }
    }

    public void ChangeAlpha(float from, float to, float time)
    {
        changing = true;
        switch (changeType)
        {
            case ChangeObjType.Spine:
                sa.skeleton.A = from;
                break;
            case ChangeObjType.Image:
                img.color = new Color(img.color.r, img.color.g, img.color.b, from);
                break;
            case ChangeObjType.SpriteRender:
                sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, from);
                break;
        }

        targetAlpha = to;
        // The rate makes the fade last time seconds whatever the distance: 0 to 1 over 1 gives 1
        // per second, and 1 to 0.5 over 2 gives 0.25 per second.
        speed = Mathf.Abs(to - from) / time;
    }
}
