using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuBtn : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Scene 0 is the menu; clearing the static flag keeps it from carrying over.
    /// </summary>
    void OnMouseUp(){
        FinishUi.isFinish = false;
        SceneManager.LoadScene(0);
    }
}
