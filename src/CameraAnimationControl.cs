using UnityEngine;
using LitJson;

public class CameraAnimationControl : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCameraAnimation();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Only an explicit false in the saved file stops the intro. A missing file leaves the Animator
    /// running.
    /// </summary>
    void StartCameraAnimation(){
        string str = FileUtils.LoadFile(Application.persistentDataPath, "AnimatonSwitchFile");
        if (str != null)
        {
            JsonData load = JsonMapper.ToObject(str);
            if (!(bool)load["AnimSwitch"])
            {
                DestroyAnim();
            }
        }
    }

    /// <summary>
    /// Disables rather than removes, so the component stays on the object.
    /// </summary>
    void DestroyAnim(){
        GetComponent<Animator>().enabled = false;
    }
}
