/*
 * Drives an on-screen code keypad in which each button writes its label into the first empty
 * display slot and backspace clears the last filled slot. Filling the final slot joins all slot
 * texts and passes the code to the callback set through SetAction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FigureInput : MonoBehaviour
{
    public List<Button> InputBtns;
    public List<Text> ShowTexts;

    public Button backSpace;

    public CallBackFun m_callBack;
    public void SetAction(CallBackFun callBack)
    {
        this.m_callBack = callBack;
    }
    // Use this for initialization
    void Start()
    {
        foreach (var t in ShowTexts)
        {
            t.text = string.Empty;
        }
        backSpace.onClick.RemoveAllListeners();
        backSpace.onClick.AddListener(BackSpace);
        foreach (var item in InputBtns)
        {
            item.onClick.RemoveAllListeners();
            item.onClick.AddListener(delegate
            {
                Show(item.GetComponentInChildren<Text>().text);
            });
        }
    }

    void Show(string content)
    {
        for (int i = 0; i < ShowTexts.Count; i++)
        {
            // With every slot full, the keypress is ignored; an empty label leaves the slot empty.
            if (string.IsNullOrEmpty(ShowTexts[i].text))
            {
                ShowTexts[i].text = content;
                // Only filling the last slot submits, so with four slots, pressing 1, 2, 3, 4
                // sends "1234".
                if (i == ShowTexts.Count - 1)
                {
                    GoCheck();
                }
                break;
            }
        }
    }

    void BackSpace()
    {
        for (int i = ShowTexts.Count - 1; i >= 0; i--)
        {
            if (!string.IsNullOrEmpty(ShowTexts[i].text))
            {
                ShowTexts[i].text = string.Empty;
                break;
            }
        }
    }

    void GoCheck()
    {
        // Without a callback, the completed code is dropped.
        if (m_callBack != null)
        {
            string code = "";
            foreach (var text in ShowTexts)
            {
                code += text.text;
            }
            m_callBack.Call(code);
        }
    }
}
