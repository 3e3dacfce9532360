using System;
using UnityEngine;

public class CloseSub : MonoBehaviour
{
    public void SetClickCB(Action cb)
    {
        m_wasClicked = cb;
    }

    private Action m_wasClicked;

    private void OnMouseDown()
    {
        m_wasClicked?.Invoke();
    }
}
