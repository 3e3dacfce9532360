using UnityEngine;
using UnityEngine.SceneManagement;

public class level3 : MonoBehaviour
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
    /// Loads asynchronously by build index set in the inspector.
    /// </summary>
    void OnMouseUp(){
        SceneManager.LoadSceneAsync(SceneIndex);
    }
}
