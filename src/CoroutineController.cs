/*
 * Holds a single stored coroutine on the persistent singleton object so it can be stopped by
 * reference.
 */
using UnityEngine;

public class CoroutineController : DDOLSingleton<CoroutineController>
{
    private Coroutine aliveCor;

    public void StopAliveCor()
    {
        if (aliveCor != null)
        {
            StopCoroutine(aliveCor);
            // Clearing the reference makes a second call a no-op.
            aliveCor = null;
        }
    }

    public void StartAliveCor()
    {
    }
}
