/*
 * Counts water hits on a target. Each trigger entry from a layer 10 collider adds one while
 * working, and when the count passes waterCount the stored action runs and the count resets.
 */
using UnityEngine;
using UnityEngine.Events;

public class TakeShower : MonoBehaviour
{
    [SerializeField]
    private int waterCount = 10;

    private int count;

    /// <summary>
    /// Turns counting on. With justOnce the action runs a single time and counting then stops until
    /// SetAction is called again; the hit count is not reset here.
    /// </summary>
    public void SetAction(UnityAction action, bool justOnce = true)
    {
        work = true;
        ua = action;
        once = justOnce;
    }

    public void StopWork()
    {
        work = false;
    }

    private bool work;

    private bool once;
    UnityAction ua;

    private void OnTriggerEnter(Collider other)
    {
        if (!work)
        {
            return;
        }

        if (other.gameObject.layer == 10)
        {
            count++;
            // The test is strictly greater, so with waterCount 10 the action runs on the 11th hit.
            if (count > waterCount)
            {
                count = 0;
                if (ua != null)
                {
                    ua();
                }

                if (once)
                {
                    ua = null;
                    work = false;
                }
            }
        }
    }
}
