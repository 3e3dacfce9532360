using UnityEngine;

public class Setting : MonoBehaviour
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
    /// Swaps panels only; Closing flips the same two objects back.
    /// </summary>
    void OnMouseUp() {
        MainUi.SetActive(false);
        SettingUi.SetActive(true);
    }
}
