using UnityEngine;
using UnityEngine.SceneManagement;

public class level1 : MonoBehaviour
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
    /// SceneIndex is a build-settings index; the load runs asynchronously.
    /// </summary>
    void OnMouseUp(){
        SceneManager.LoadSceneAsync(SceneIndex);
    }
}
