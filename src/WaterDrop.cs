/*
 * Single pooled water drop with hand-stepped motion. Spray launches it with a velocity, gravity
 * and camera. Update moves and scales it, growing it until it enters a trigger tagged
 * "TakeShower"; after that it bounces off in a random direction and shrinks. End deactivates it
 * and marks it Ready once it shrinks to 0.1 or drops 20% of the viewport below the bottom edge.
 */
using UnityEngine;

public class WaterDrop : MonoBehaviour
{
    public bool Ready
    {
        get { return m_ready; }
    }

    private bool m_ready = true;

    private bool m_working;
    private bool m_afterTrigger;

    private Vector3 m_V;
    private float m_G;

    private Camera m_camera;

    private Collider m_collider;

    private Transform m_trans;

    private void Awake()
    {
        m_trans = transform;
        m_collider = m_trans.GetComponent<Collider>();
    }

    public void Spray(Vector3 V, float G, Camera cam)
    {
        // Activating first makes Awake run for a drop created inactive, so m_trans and m_collider
        // are set before they are used below.
        gameObject.SetActive(true);
        m_working = true;
        m_ready = false;
        m_V = V;
        m_G = G;
        m_camera = cam;
        m_afterTrigger = false;
        m_trans.localScale = Vector3.one * 0.5f;
        if (m_collider)
        {
            m_collider.enabled = true;
        }
    }

    private void End()
    {
        m_trans.gameObject.SetActive(false);
        m_afterTrigger = true;
        m_working = false;
        m_ready = true;
        m_trans.localScale = Vector3.one * 0.5f;
    }

    private void Update()
    {
        if (!m_working)
        {
            return;
        }

        if (m_camera == null)
        {
            return;
        }

        // Explicit Euler step on unscaled time, so drops keep moving when Time.timeScale is 0.
        m_trans.position += m_V * Time.unscaledDeltaTime;
        m_V += Vector3.down * m_G * Time.unscaledDeltaTime;

        if (!m_afterTrigger)
        {
            // Before a hit the drop grows by 1 per second from its starting scale of 0.5.
            m_trans.localScale += Vector3.one * Time.unscaledDeltaTime;
        }
        else
        {
            // After a hit the drop shrinks by 2.5 per second: from scale 1 it reaches 0.1 in about
            // 0.36 seconds.
            m_trans.localScale -= Vector3.one * 2.5f * Time.unscaledDeltaTime;
        }

        if (m_trans.localScale.x <= 0.1f)
        {
            End();
        }

        if (m_camera.WorldToViewportPoint(m_trans.position).y < -0.2f)
        {
            End();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (m_afterTrigger)
        {
            return;
        }

        if (other.transform.CompareTag("TakeShower"))
        {
            // Setting the flag and disabling the collider keep this drop from triggering again
            // after its first hit.
            m_afterTrigger = true;
            if (m_collider)
            {
                m_collider.enabled = false;
            }

            // The int overload of Random.Range excludes its max, so x is a whole number from -5 to
            // 4 and y from 3 to 6.
            m_V = new Vector3(Random.Range(-5, 5), Random.Range(3, 7), 0);
        }
    }
}
