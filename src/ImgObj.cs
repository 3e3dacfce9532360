/*
 * Moves an image with its own velocity and constant acceleration, and spins it about z each frame.
 * It fades out after its lifetime and destroys itself once the fade time has also passed. When
 * TouchActive is set, a click on it fires the callback once, and 0.1 s later the image freezes,
 * hides, plays its particle system and is destroyed 2 s after that.
 */
using UnityEngine;
using UnityEngine.Events;

public class ImgObj : MonoBehaviour
{
    private Vector2 Speed;
    private float RotateSpeed;
    private Vector2 Acc;
    public bool TouchActive;
    public Camera SCamera;
    private UnityEngine.Events.UnityAction Act;

    private void Awake()
    {
 
    }

    private Camera GetCamera()
    {
        if (SCamera == null)
        {
            SCamera = RunEnv.SceneCamera;
        }
        if (SCamera == null)
            SCamera = Camera.main;
        return SCamera;
    }

    // Use this for initialization
    void Start()
    {
      
    }

    public void SetAcc(Vector2 acc)
    {
        Acc = acc;
    }

    public void SetTouchAct(UnityEngine.Events.UnityAction act)
    {
        Act = act;
    }

    public void SetLifeTime(float lifeTime, float fadeTime)
    {
        // With the spawner defaults, lifeTime 2 and fadeTime 1, the object is destroyed at 3 s and
        // the fade from 1 to 0 starts at 2 s.
        Destroy(gameObject, lifeTime + fadeTime);
        if(fadeTime > 0)
        {
            LuaCall.DelayCall(lifeTime, new UnityAction( ()=>
            {
                // The delayed call can fire after the object is gone, so this check skips the fade
                // for a destroyed object.
                if (this != null)
                {
                    DoTw.DoFade(transform, 1, 0, fadeTime);
                }
            }));
        }
    }

    public void SetSpeed(Vector3 speed, float rotateSpeed)
    {
        Speed = speed;
        RotateSpeed = rotateSpeed;
    }


    // Update is called once per frame
    void Update()
    {
        Vector3 euler = transform.rotation.eulerAngles;
        // The rotation is rebuilt from the z angle alone, so any x or y tilt is dropped.
        transform.rotation = Quaternion.Euler(0, 0, euler.z + RotateSpeed * Time.deltaTime);
        Speed += Acc * Time.deltaTime;
        // The step uses the updated speed plus one more Acc·dt. For example, a speed of (0,1200),
        // Acc of (0,-300) and dt of 0.02 give a speed of 1194 and a step of 1188 × 0.02 = 23.76.
        Vector3 add = (Speed + Acc * Time.deltaTime) * Time.deltaTime;
        transform.position += add;

        if(TouchActive && Input.GetMouseButtonDown(0))
        {
            // UI images are hit-tested against their rectangle. Other objects count as hit within
            // 50 pixels of their screen point.
            RectTransform transRect = transform as RectTransform;
            if (transRect != null)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(transRect, Input.mousePosition, GetCamera()))
                {
                    Act?.Invoke();
                    // Clearing the flag limits each image to one callback.
                    TouchActive = false;
                    Invoke("PlayParticle", 0.1f);
                }
            }
            else
            {
                Vector3 screenPos = GetCamera().WorldToScreenPoint(transform.position);
                if ((screenPos - Input.mousePosition).magnitude < 50)
                {
                    Act?.Invoke();
                    TouchActive = false;
                    Invoke("PlayParticle", 0.1f);
                }
            }
        }
    }

    private void FixedUpdate()
    {

    }

    void PlayParticle()
    {
        Speed = Vector2.zero;
        Acc = Vector2.zero;
        GetComponent<Collider2D>().enabled = false;
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite)
        {
            sprite.enabled = false;
        }
        else
        {
            // Without a SpriteRenderer, the image is hidden by removing its children.
            LuaCall.DestroyAllChildren(transform);
        }
        ParticleSystem particle = GetComponent<ParticleSystem>();
        if (particle)
            particle.Play();
        Invoke("DestroySelf", 2);
    }

    void DestroySelf()
    {
        Destroy(gameObject);
    }
}
