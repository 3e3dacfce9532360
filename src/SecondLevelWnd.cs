/*
 * Lays out three buttons: the left one is half the screen width at full height, and the right two
 * are each half width and half height, all scaled to a screen height of 1080 units.
 */
using UnityEngine;
using UnityEngine.UI;

public class SecondLevelWnd : MonoBehaviour
{
    public Button BtnLeft;
    public Button BtnRightUp;
    public Button BtnRightDown;

    void Start()
    {
        Layout();
    }

    void Layout()
    {
        float ratio = (float) 1080 / Screen.height;
        int width = Screen.width / 2;
        int height = Screen.height / 2;
        // On 1920x1080 the ratio is 1, so the left button is 960x1080 and the right ones 960x540.
        BtnLeft.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height * 2) * ratio;
        BtnRightUp.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height) * ratio;
        BtnRightDown.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height) * ratio;
    }
}
