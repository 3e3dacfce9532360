/*
 * Invokes the callback given to SetClickCB when this object's collider is clicked; with no
 * callback set, clicks do nothing.
 */
using System;
using UnityEngine;

public class CloseSub : MonoBehaviour
{
    public void SetClickCB(Action cb)
    {
        m_clickCallback = cb;
    }

    private Action m_clickCallback;

    private void OnMouseDown()
    {
        m_clickCallback?.Invoke();
    }
}
