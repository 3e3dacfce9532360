using UnityEngine;
using UnityEngine.SceneManagement;

public class ForwardBtn : MonoBehaviour
{
    public int SceneIndex;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Cleared first; otherwise the next scene's FinishUi would open already finished.
    /// </summary>
    void OnMouseUp(){
        FinishUi.isFinish = false;
        SceneManager.LoadScene(SceneIndex);
    }
}
