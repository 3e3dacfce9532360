/*
 * Pool of WaterDrop instances fired from this transform. Init stores the launch speed and gravity,
 * picks the template and parent, and creates ten inactive drops. Spray reuses the first ready
 * drop, or creates another, and launches it along this transform's forward axis. Release destroys
 * every pooled drop and this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class SprayWater : MonoBehaviour
{
    [SerializeField]
    private Transform m_waterRoot;

    [SerializeField]
    private WaterDrop m_waterFather;

    [SerializeField]
    private float m_speed;

    [SerializeField]
    private float m_G;

    private Transform m_trans;

    private List<WaterDrop> m_pool;

    public void Init(float speed, float G, WaterDrop water = null)
    {
        m_trans = transform;
        m_speed = speed;
        m_G = G;
        if (water != null)
        {
            m_waterFather = water;
        }

        // Without a serialized root, new drops are parented alongside the template.
        if (m_waterRoot == null)
        {
            m_waterRoot = m_waterFather.transform.parent;
        }

        if (m_waterFather == null)
        {
            Debug.LogError("There must be an “WaterDrop” or give me a “WaterDrop” !!! ");
        }

        // Each Init call adds ten more drops to the pool; Spray refuses to work until Init has run
        // once.
        for (int i = 0; i < 10; i++)
        {
            if (m_pool == null)
            {
                m_pool = new List<WaterDrop>();
            }

            var drop = Instantiate(m_waterFather, m_waterRoot);
            drop.gameObject.SetActive(false);
            m_pool.Add(drop);
        }
    }

    public void Spray(Camera cam)
    {
        if (m_pool == null)
        {
            Debug.LogError("not Inited ！！！");
            return;
        }

        WaterDrop water = null;
        // Takes the first drop whose Ready is true; a drop becomes ready again after its End.
        foreach (var w in m_pool)
        {
            if (w.Ready)
            {
                water = w;
                break;
            }
        }

        // When every drop is in flight, the pool grows by one so the shot still fires.
        if (water == null)
        {
            water = Instantiate(m_waterFather, m_waterRoot);
            m_pool.Add(water);
        }

        water.transform.position = m_trans.position;
        // The velocity is the unit forward direction times m_speed, and the drop applies m_G as
        // downward acceleration.
        water.Spray(m_trans.forward.normalized * m_speed, m_G, cam);
    }

    public void Release()
    {
        if (m_pool != null)
        {
            // Unity's null test skips drops that were already destroyed.
            for (int i = m_pool.Count - 1; i >= 0; i--)
            {
                if (m_pool[i])
                {
                    Destroy(m_pool[i].gameObject);
                }
            }
        }

        Destroy(gameObject);
    }
}
