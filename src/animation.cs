using UnityEngine;

/// <summary>
/// An empty component with no behaviour in Start or Update.
/// </summary>
public class animation : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
