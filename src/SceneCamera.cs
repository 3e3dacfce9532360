/*
 * Stores this object's Camera in RunEnv.SceneCamera on Awake.
 */
using UnityEngine;

public class SceneCamera : MonoBehaviour {

    private void Awake()
    {
		RunEnv.SceneCamera = GetComponent<Camera>();
    }
}
