/*
 * Sets the start alpha at once, then each Update adds deltaTime and lerps by elapsed/duration
 * until duration has passed, writing the end value exactly and calling the callback once. A time
 * of zero or less skips the frames: the end alpha is set and the callback runs inside DoFade.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Fades the material alpha of every renderer under the object, frame by frame.
/// </summary>
public class FadeModel : MonoBehaviour
{
    private float from;
    private float to;
    private float duration;
    private float elapsed;
    private bool fading;
    private UnityAction done;

    public void DoFade(float start, float end, float time, UnityAction act = null)
    {
        done = act;
        from = start;
        to = end;
        duration = time;
        elapsed = 0;
        fading = time > 0;
        SetAlpha(fading ? start : end);
        if (!fading)
            act?.Invoke();
    }

    void Update()
    {
        if (!fading)
            return;
        elapsed += Time.deltaTime;
        fading = elapsed < duration;
        // Example: fading 1 to 0 over 2 s gives alpha 0.75 at elapsed 0.5; on the frame elapsed
        // reaches 2 or more, exactly 0 is written.
        SetAlpha(fading ? Mathf.Lerp(from, to, elapsed / duration) : to);
        if (!fading)
            done?.Invoke();
    }

    private void SetAlpha(float alpha)
    {
        foreach (var r in GetComponentsInChildren<Renderer>())
        {
            // Renderer.material hands each renderer its own material instance, so the fade does
            // not change a shared material.
            var m = r.material;
            if (m == null)
                continue;
            Color c = m.color;
            c.a = alpha;
            m.color = c;
        }
    }
}
