/*
 * Toggles the camera animation setting and stores it as JSON with one AnimSwitch boolean in
 * AnimatonSwitchFile under persistentDataPath. CameraAnimationControl reads the same file to
 * disable its Animator. Start shows the saved state, each click flips it, and every change
 * rewrites the file.
 */
using UnityEngine;
using LitJson;

public class Switch : MonoBehaviour
{
    private bool isOpen = true;
    public GameObject OpenIcon;
    public GameObject CloseIcon;
    // Start is called before the first frame update
    void Start()
    {
        ShowSwitch();
    }
    void Update()
    {
        
    }

    void OnMouseUp(){
        if (isOpen)
        {
            SetClose();
        }
        else
        {
            SetOpen();
        }
    }

    private void ShowSwitch(){
        string str = FileUtils.LoadFile(Application.persistentDataPath, "AnimatonSwitchFile");
        if (str != null)
        {
            JsonData load = JsonMapper.ToObject(str);
            isOpen = (bool)load["AnimSwitch"];
            // The state just loaded is also saved back through SetOpen or SetClose.
            if (isOpen)
            {
                SetOpen();
            }
            else
            {
                SetClose();
            }
        }
        else
        {
            // No file yet counts as on, and SetOpen writes the file so the next load finds it.
            SetOpen();
        }
    }

    private void SetOpen(){
        OpenIcon.SetActive(true);
        CloseIcon.SetActive(false);
        JsonData save = new JsonData();
        save["AnimSwitch"] = true;
        FileUtils.SaveFile(Application.persistentDataPath, "AnimatonSwitchFile", save.ToJson());
        isOpen = true;
    }

    private void SetClose(){
        OpenIcon.SetActive(false);
        CloseIcon.SetActive(true);
        JsonData save = new JsonData();
        save["AnimSwitch"] = false;
        FileUtils.SaveFile(Application.persistentDataPath, "AnimatonSwitchFile", save.ToJson());
        isOpen = false;
    }
}
