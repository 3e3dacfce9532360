/*
 * Moves the camera from FingerGestures input. A long press starts a repeating zoom that swings
 * orthographicSize between 5 and 12 until the finger lifts, and a drag pans the camera within
 * fixed bounds. The static SceneScale, which Bird1 clears while its bird is being pulled, blocks
 * panning. The handlers are subscribed in OnEnable and removed in OnDisable.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    private Camera CurrentCamera;
    private Vector3 startDragPosition;
    /// <summary>
    /// Sets the zoom direction: true shrinks orthographicSize and false grows it. It persists
    /// between presses, so a new press resumes the swing where the last one stopped.
    /// </summary>
    private bool isScale=true;

    public static bool SceneScale=true;
    // Start is called before the first frame update
    void Start()
    {
        CurrentCamera = GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    void OnEnable()
    {
        FingerGestures.OnFingerLongPress += OnFingerLongPress;
        FingerGestures.OnFingerUp += OnFingerUp;
        FingerGestures.OnFingerDragBegin += OnFingerDragBegin;
        FingerGestures.OnFingerDragMove += OnFingerDragMove;
    }

    void OnDisable()
    {
        FingerGestures.OnFingerLongPress -= OnFingerLongPress;
        FingerGestures.OnFingerUp -= OnFingerUp;
        FingerGestures.OnFingerDragBegin -= OnFingerDragBegin;
        FingerGestures.OnFingerDragMove -= OnFingerDragMove;
    }

    // Convert some 2D screen position to its corresponding world point
    Vector3 GetWorldPos(Vector2 screenPos)
    {
        Camera cam = Camera.main;
        return cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y,
            Mathf.Abs(transform.position.z - cam.transform.position.z)));
    }

    void OnFingerLongPress(int fingerIndex, Vector2 fingerPos)
    {
        InvokeRepeating("ScaleCamera",0f,0.03f);
    }

    void OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
        CancelInvoke("ScaleCamera");
    }

    /// <summary>
    /// Steps by 0.1 every 0.03 s, so a full swing from 12 down to 5 takes 70 steps, about 2.1 s,
    /// before the direction flips.
    /// </summary>
    void ScaleCamera(){
        
        if (isScale)
        {
            CurrentCamera.orthographicSize -= 0.1f;
            if (CurrentCamera.orthographicSize < 5)
            {
                CurrentCamera.orthographicSize = 5f;
                isScale = false;
            }
        }
        else
        {
            CurrentCamera.orthographicSize += 0.1f;
            if (CurrentCamera.orthographicSize > 12f)
            {
                CurrentCamera.orthographicSize = 12f;
                isScale = true;
            }
        }
    }

    void OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
    {
        startDragPosition = GetWorldPos(fingerPos);
    }

    void OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
        // Adds the offset from the drag's start point to the finger's current world point, so the
        // camera moves opposite to the finger and the scene appears to follow it.
        Vector3 movePosition = startDragPosition - GetWorldPos(fingerPos);

        Vector3 currentPosition = CurrentCamera.transform.position;
        currentPosition.x += movePosition.x; // make the transform follow the drag locations
        // x is clamped to -10..40 and y to -6..6. The result is applied only while SceneScale is
        // true.
        if (currentPosition.x > 40)
        {
            currentPosition.x = 40; // set a limit position for the x of the camera.
        }
        if (currentPosition.x < -10)
        {
            currentPosition.x = -10; // set a limit position for the x of the camera.
        }
        currentPosition.y += movePosition.y;
        if(currentPosition.y>6){
            currentPosition.y = 6;
        }
        if(currentPosition.y<-6){
            currentPosition.y = -6;
        }
        if (SceneScale)
        {
            CurrentCamera.transform.position = currentPosition;
        }
    }
}
