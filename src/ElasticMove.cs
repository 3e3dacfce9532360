/*
 * Moves this transform from o to t with an elastic motion. It first backs away from t, then
 * accelerates toward t, overshoots past t, and springs back before snapping onto t. GoGoGo sets up
 * the start, target, direction, velocity and callback, and Update then steps through four states
 * each frame. A is changed for the rebound phase and restored from OrgA at the end. Calls made
 * while a move is running are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

//目前只用了ele的部分
public class ElasticMove : MonoBehaviour
{
    public float OrgV = 10.0f;
    public float VMax = 15.0f;
    public float A = 50.0f;

    [SerializeField]
    private bool test = false;
    [SerializeField]
    private Transform testT;
    [SerializeField]
    private Transform testO;
    
    private Vector3 m_T;
    private Vector3 m_O;
    private float OrgA;
    
    private UnityAction m_ua;

    private bool m_work = false;
    private Vector3 m_dir = Vector3.zero;
    private Vector3 m_currentV;
    private float m_distance;

    enum State
    {
        step1,
        step2,
        step3,
        step4,
    }
    private State m_state;

    void Start()
    {
        if(test)
        {
            GoGoGo(testO,testT, null);
        }
    }
    

    /// <summary>
    /// 移动,球拍从o移动到t
    /// </summary>
    public void GoGoGo(Transform o, Transform t, UnityAction ua = null)
    {
        GoGoGo(o.position, t.position, ua);    
    }

    /// <summary>
    /// The start velocity of magnitude OrgV points away from t, and acceleration A pulls toward t.
    /// </summary>
    public void GoGoGo(Vector3 o, Vector3 t, UnityAction ua = null)
    {
        if(m_work)
            return;
        OrgA = A;
        transform.position = o;
        m_O = o;
        m_T = t;
        m_dir = (t - o).normalized;
        m_distance = Vector3.Magnitude(t - o);
        m_currentV = -m_dir*OrgV;
        m_ua = ua;
        m_state = State.step1;
        m_work = true;
    }

    void Update()
    {
        if(!m_work)
            return;
        switch(m_state)
        {
            case State.step1:
                m_currentV += A * m_dir * Time.deltaTime;
                transform.position += m_currentV * Time.deltaTime;
                // Step1 ends once the x or y component of the velocity points along the direction
                // to t, meaning the backward drift has been reversed.
                if( m_currentV.x * m_dir.x > 0 || m_currentV.y * m_dir.y >0)
                    {
                        m_state = State.step2;
                    }
                break;
            case State.step2:
                transform.position += m_currentV * Time.deltaTime;
                // Speed is added only while below VMax, so it stops growing near that cap.
                if(m_currentV.magnitude < VMax)
                {
                    m_currentV += A * m_dir * Time.deltaTime;
                }
                
                // Step2 ends when the position has come back past the start point o along x or y.
                if((transform.position.x - m_O.x) * m_dir.x > 0 || (transform.position.y - m_O.y) * m_dir.y > 0)
                {
                        m_state = State.step3;
                }                    
                break;
            case State.step3:
                
                transform.position += m_currentV * Time.deltaTime;
                if(m_currentV.magnitude < VMax)
                {
                    m_currentV += A * m_dir * Time.deltaTime;
                }
                
                // Step3 ends once the distance from o exceeds the o-to-t distance, meaning the
                // object has overshot t.
                if(Vector3.Magnitude(transform.position - m_O) > m_distance)
                {
                    // Reverses and scales the acceleration for the rebound. For example, speed 15,
                    // OrgV 10 and A 50 give A = -50 * 15 / 10 * 2 = -150.
                    A = -A * m_currentV.magnitude / OrgV * 2;
                    m_state = State.step4;
                }
                break;
            case State.step4:
                m_currentV += A * m_dir * Time.deltaTime;
                transform.position += m_currentV * Time.deltaTime;
                // Once the object is back within the o-to-t distance, it runs the callback once,
                // snaps to t and restores A.
                if(Vector3.Magnitude(transform.position - m_O) < m_distance)
                {
                    if(m_ua != null)
                    {
                        m_ua();
                        m_ua = null;
                    }
                    transform.position = m_T;
                    A = OrgA;
                    m_work = false;
                }
                break;
        }
    }
}
