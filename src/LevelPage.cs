/*
 * Sizes the cells of this object's GridLayoutGroup to a third of the screen width by half the
 * screen height, scaled to a screen height of 1080 units.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelPage : MonoBehaviour
{
    void Start()
    {
        glg = transform.GetComponent<GridLayoutGroup>();
        Layout();
    }

    private GridLayoutGroup glg;

    public void Layout()
    {
        // Example: on 2560x1440 the ratio is 0.75, so cells of 853x720 (integer division) become
        // about 640x540.
        float ratio = (float) 1080 / Screen.height;
        int width = Screen.width / 3;
        int height = Screen.height / 2;
        glg.cellSize = new Vector2(width, height) * ratio;
    }
}
