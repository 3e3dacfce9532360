/*
 * Ends the level once no Pig1 or no Bird1 object remains: Update rescans both tags every frame
 * and, one time only, calls GameOver six seconds later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AngryBirds01Control : MonoBehaviour
{
    private GameObject[] Pig1s;
    private GameObject[] Bird1s;
    private bool isFinish = true;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Pig1s = GameObject.FindGameObjectsWithTag("Pig1");
        Bird1s = GameObject.FindGameObjectsWithTag("Bird1");
        if (Pig1s.Length == 0 || Bird1s.Length == 0)
        {
            if (isFinish)
            {
                isFinish = false;
                Invoke("GameOver", 6);
            }
        }
    }

    void GameOver(){
        // Pig1s holds the scan from the last frame. Exactly one Pig1 left scores 0, and any other
        // count scores 3.
        if (Pig1s.Length == 1)
        {
            FinishUi.MyScore = 0;
        }
        else
        {
            FinishUi.MyScore = 3;
        }
        FinishUi.isFinish = true;
    }
}
