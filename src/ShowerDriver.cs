/*
 * Drives a draggable shower head. While it is working and the mouse is held over the head, the
 * head follows the pointer, the SprayWater fires a drop every 0.05 seconds and a watering loop
 * plays. StartShower switches this on or off and must be called first; ForDemoTest calls it at
 * Start with the main camera and tears everything down on destroy. Release destroys the spray
 * pool, the object root, the shower and this object.
 */
using UnityEngine;

public class ShowerDriver : MonoBehaviour
{
    public bool ForDemoTest;
    public float speed;
    public float G;
    public WaterDrop water;
    public Transform shower;
    public SprayWater sprayWaterPoint;
    public Transform ojbRoot;

    /// <summary>
    /// 浇水音效包
    /// </summary>
    [SerializeField] private string soundPack;
    /// <summary>
    /// 浇水音效名
    /// </summary>
    [SerializeField] private string soundName;
    private bool playing;
    
    private void Start()
    {
        if (ForDemoTest)
        {
            StartShower(Camera.main, true);
        }

        // Empty serialized names fall back to the default watering loop and pack.
        if (string.IsNullOrEmpty(soundName))
        {
            soundName = "water_plant_watering_loop";
        }
        
        if (string.IsNullOrEmpty(soundPack))
        {
            soundPack = "Hall/Sound/Com";
        }
    }

    private void OnDestroy()
    {
        if (ForDemoTest)
        {
            Release();
        }
    }

    private Camera m_camera;
    private bool working;
    private float timer;

    public void StartShower(Camera cam, bool start)
    {
        
        // A null camera falls back to Camera.main, which the raycast and the height cap then use.
        m_camera = cam == null ? Camera.main : cam;
        working = start;
        if (working)
        {
            // Each start sets up the spray with this driver's speed, gravity and drop template.
            sprayWaterPoint.Init(speed, G, water);
        }
        else
        {
            // Stopping uses the pack and name joined as one key, while playing passes them
            // separately.
            DDOLSingleton<AudioManager>.Instance.StopSoundEff($"{soundPack}{soundName}");
            playing = false;
        }
    }

    private void FixedUpdate()
    {
        if (!working)
        {
            return;
        }

        if (Input.GetMouseButton(0))
        {
            RaycastHit hit;
            // The ray starts at the pointer's world point and runs along world +Z, and counts only
            // when its hit is the shower itself, so the pointer must be over the shower's
            // collider.
            Vector3 startPoint = m_camera.ScreenToWorldPoint(Input.mousePosition);
            Vector3 dir = Vector3.forward;
            if (Physics.Raycast(new Ray(startPoint, dir), out hit) && hit.transform == shower)
            {
                if (!playing)
                {
                    DDOLSingleton<AudioManager>.Instance.PlaySoundEff2D(soundPack, soundName);
                    playing = true;
                }
                
                
                // The shower's height is capped at 85% of the viewport height; x follows the hit
                // point and z stays the same.
                float screenTop = m_camera.ViewportToWorldPoint(Vector3.up * 0.85f).y;
                float showerY = hit.point.y > screenTop ? screenTop : hit.point.y;
                Vector3 pos = new Vector3(hit.point.x, showerY, shower.position.z);
                shower.position = pos;

                // A drop fires once the timer reaches 0.05 seconds of unscaled time; any leftover
                // time is dropped when the timer resets.
                timer += Time.unscaledDeltaTime;
                if (timer >= 0.05f)
                {
                    sprayWaterPoint.Spray(m_camera);
                    timer = 0;
                }
            }
        }
        else
        {
            // The sound stops only when the button is released; moving off the shower while
            // holding the button leaves it playing.
            if (playing)
            {
                 DDOLSingleton<AudioManager>.Instance.StopSoundEff($"{soundPack}{soundName}");
                playing = false;
            }
        }
    }

    public void Release()
    {
        sprayWaterPoint.Release();
        if (ojbRoot != null)
        {
            Destroy(ojbRoot.gameObject);
        }

        if (shower != null)
        {
            Destroy(shower.gameObject);
        }

        Destroy(gameObject);
    }
}
