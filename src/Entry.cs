/*
 * Shows three immediate-mode buttons stacked 200 pixels apart and, when one is clicked, loads the
 * AnalyticsEntry, PushDemo or SocialDemo scene.
 */
using UnityEngine;

/// <summary>
/// Main entry for sample
/// </summary>
public class Entry : MonoBehaviour
{

    void OnGUI()
    {
        if (GUI.Button(new Rect(150, 100, 500, 100), "AnalyticsEntry"))
        {
            Application.LoadLevel("AnalyticsEntry");
        }

        if (GUI.Button(new Rect(150, 300, 500, 100), "Push"))
        {
            Application.LoadLevel("PushDemo");
        }

        if (GUI.Button(new Rect(150, 500, 500, 100), "Social"))
        {
            Application.LoadLevel("SocialDemo");
        }
    }
}
