/*
 * Checks this object's renderer against a camera each frame and fires the registered enter or exit
 * action only when visibility changes. The camera falls back from the inspector field to
 * RunEnv.SceneCamera, then to Camera.main, and is cached once found.
 */
using UnityEngine;
using UnityEngine.Events;

public class ScreenCheck : MonoBehaviour {
    public Camera Scamera;
    
    UnityAction EnterAct;
    UnityAction ExitAct;

    bool IsInScreen;
    Renderer Render;

    void Awake () {
    }

    void Start () {
        Render = GetComponent<Renderer>();
        // Starting as not visible means an object that is already on screen fires the enter action
        // on its first check.
        IsInScreen = false;
    }

    Camera GetCamera () {
        if (Scamera == null)
            Scamera = RunEnv.SceneCamera;
        if (Scamera == null)
            Scamera = Camera.main;
        return Scamera;
    }

    public void RegEvent (UnityAction enter, UnityAction exit) {
        EnterAct = enter;
        ExitAct = exit;
    }

    // Update is called once per frame
    void Update () {
        if (Render == null)
            return;
        var visible = Render.IsVisibleFrom(GetCamera());
        if (visible != IsInScreen) {
            IsInScreen = visible;
            if (IsInScreen) {
                EnterAct?.Invoke();
            } else {
                ExitAct?.Invoke();
            }
        }
    }
}
