/*
 * Shows a minutes and seconds countdown in two Text fields and invokes a callback once the time
 * runs out. StartCountDown must be called first, because Update does nothing until m_working is
 * set. Time is measured with unscaled delta time, so the countdown keeps running while
 * Time.timeScale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountDown : MonoBehaviour
{
    public Text textMin;
    public Text textSec;

    private int m_curMin;
    private int m_curSec;
    private int m_lastSec;
    private float m_restTime;
    private bool m_working;
    private UnityEngine.Events.UnityAction m_callback;

    /// <summary>
    /// Draws the starting value at once. For example, 90 seconds shows "01" and "30".
    /// </summary>
    public void StartCountDown(int seconds, UnityEngine.Events.UnityAction cb)
    {
        m_curMin = seconds / 60;
        m_curSec = seconds % 60;
        m_lastSec = seconds;
        SetTimeText();
        m_restTime = seconds;
        m_working = true;
        m_callback = cb;
    }

    void SetTimeText()
    {
        m_curMin = m_lastSec / 60;
        m_curSec = m_lastSec % 60;
        // A value below 10 gets a leading zero, so 5 shows as "05"; minutes above 99 are shown in
        // full.
        textMin.text = m_curMin / 10 >= 1 ? m_curMin.ToString() : "0" + m_curMin.ToString();
        textSec.text = m_curSec / 10 >= 1 ? m_curSec.ToString() : "0" + m_curSec.ToString();
    }

    public void Update()
    {
        if(!m_working)
        {
            return;
        }
        m_restTime -= Time.unscaledDeltaTime;
        // The callback fires on the first frame where the remaining time drops below zero, and
        // m_working stops any further updates.
        if(m_restTime < 0)
        {
            m_working = false;
            m_callback?.Invoke();
        }
        else 
        {
            if(m_lastSec - m_restTime < 1)
            {
                // Whole seconds left, truncated, so 89.98 seconds shows 01:29.
                m_lastSec = (int)m_restTime;
                SetTimeText();
            }
        }
    }
}
