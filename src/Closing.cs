using UnityEngine;

public class Closing : MonoBehaviour
{
    public GameObject MainUi;
    public GameObject SettingUi;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Fires on release after a press that began on this collider; reverses what Setting turns on.
    /// </summary>
    void OnMouseUp(){
        MainUi.SetActive(true);
        SettingUi.SetActive(false);
    }
}
