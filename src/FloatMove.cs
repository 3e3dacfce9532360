using UnityEngine;

public class FloatMove : MonoBehaviour
{
    public float speed = 1f;
    public float amplitude = 0.5f;
    public float start = 0f;
    private float current = 0f;
    // Use this for initialization
    void Start()
    {
        current = start;
    }

    // Update is called once per frame
    void Update()
    {
        // current is in radians for Mathf.Sin, wrapped by a full turn so it keeps its precision.
        current += Time.deltaTime * speed;
        if (current >= Mathf.PI * 2)
            current -= Mathf.PI * 2;
        float y = Mathf.Sin(current) * amplitude;
        // y is set outright each frame, so any other local y offset is overwritten.
        transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
    }
}
