using UnityEngine;
using UnityEngine.SceneManagement;

public class ReloadBtn : MonoBehaviour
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
    /// Reloads the given scene after clearing the static finish flag first.
    /// </summary>
    void OnMouseUp(){
        FinishUi.isFinish = false;
        SceneManager.LoadScene(SceneIndex);
    }
}
