using UnityEngine;

public class Smoke1 : MonoBehaviour
{
    public float smokeTime = 5f;
    // Start is called before the first frame update
    void Start()
    {
        // Each puff removes itself after smokeTime seconds, 5 by default.
        Invoke("DestroySelf",smokeTime);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    void DestroySelf(){
        Destroy(gameObject);
    }
}
