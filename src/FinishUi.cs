/*
 * Shows the end-of-level result. Once another script sets the static isFinish, Update pins the
 * camera to (0, 4.5) at size 3.15 every frame and, once per instance, opens the panel with stars
 * for the static MyScore. Both statics outlive scene loads, which is why the buttons clear
 * isFinish before loading.
 */
using UnityEngine;

public class FinishUi : MonoBehaviour
{
    public Camera MainCamera;
    public GameObject Panel;
    public GameObject Star_base1;
    public GameObject Star_base2;
    public GameObject Star_base3;

    public GameObject Star1;
    public GameObject Star2;
    public GameObject Star3;

    public static int MyScore;
    public static bool isFinish;

    /// <summary>
    /// Guards the one-time panel setup. As an instance field it resets whenever the scene loads.
    /// </summary>
    private bool isShow = true;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (isFinish)
        {
            MainCamera.transform.position = new Vector3(0, 4.5f, MainCamera.transform.position.z);
            MainCamera.orthographicSize = 3.15f;
            if (isShow)
            {
                isShow = false;
                Panel.SetActive(true);
                // Score n lights Star1 through Starn and the empty bases for the rest. A score
                // outside 0–3 opens the panel with no stars.
                switch (MyScore)
                {
                    case 0:
                        Star_base1.SetActive(true);
                        Star_base2.SetActive(true);
                        Star_base3.SetActive(true);
                        break;
                    case 1:
                        Star1.SetActive(true);
                        Star_base2.SetActive(true);
                        Star_base3.SetActive(true);
                        break;
                    case 2:
                        Star1.SetActive(true);
                        Star2.SetActive(true);
                        Star_base3.SetActive(true);
                        break;
                    case 3:
                        Star1.SetActive(true);
                        Star2.SetActive(true);
                        Star3.SetActive(true);
                        break;
                }
            }
        }
    }
}
