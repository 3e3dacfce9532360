using UnityEngine;
using UnityEngine.SceneManagement;

public class level2 : MonoBehaviour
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
    void OnMouseDown(){
        
    }
    /// <summary>
    /// Scene is chosen by build index, so this must match build settings order.
    /// </summary>
    void OnMouseUp(){
        SceneManager.LoadSceneAsync(SceneIndex);
    }
}
