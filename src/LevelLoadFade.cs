using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A full-screen overlay kept across scene loads: it fades in to the colour, runs act (which
/// usually loads a level), fades out and is destroyed, taking time seconds of real time in all.
/// </summary>
public class LevelLoadFade : MonoBehaviour
{
    public static void FadeAndLoadLevel(UnityAction act, Color color, float time)
    {
        var go = new GameObject("LevelLoadFade");
        DontDestroyOnLoad(go);
        var canvas = go.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.sortingOrder = short.MaxValue;
        var image = go.AddComponent<Image>();
        go.AddComponent<LevelLoadFade>().StartCoroutine(Fade(go, image, act, color, time / 2));
    }

    private static IEnumerator Fade(GameObject go, Image image, UnityAction act, Color color, float half)
    {
        for (float t = 0; t < half; t += Time.unscaledDeltaTime)
        {
            image.color = new Color(color.r, color.g, color.b, color.a * t / half);
            yield return null;
        }
        image.color = color;
        act?.Invoke();
        for (float t = 0; t < half; t += Time.unscaledDeltaTime)
        {
            image.color = new Color(color.r, color.g, color.b, color.a * (1 - t / half));
            yield return null;
        }
        Destroy(go);
    }
}
