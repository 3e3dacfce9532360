using UnityEngine;

public class Exiting : MonoBehaviour
{
    public GameObject MainUi;
    public GameObject ExitingUi;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Application.Quit does nothing in the editor, so the exit panel stays visible there.
    /// </summary>
    void OnMouseUp()
    {
        MainUi.SetActive(false);
        ExitingUi.SetActive(true);
        Application.Quit();
    }
}
