using UnityEngine;

/// <summary>
/// Holds no state or logic; both lifecycle methods are empty.
/// </summary>
public class AngryBirds00Control : MonoBehaviour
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
