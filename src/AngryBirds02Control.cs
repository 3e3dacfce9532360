/*
 * Scores a level once no Pig1 or no Bird1 remains. GameOver runs six seconds later, only once, and
 * writes the result into FinishUi's static score and finish flag.
 */
using UnityEngine;

public class AngryBirds02Control : MonoBehaviour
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
        // Any pig left scores 0. With the pigs cleared, one bird left scores 3 and any other
        // count, zero included, scores 2.
        if (Pig1s.Length != 0)
        {
            FinishUi.MyScore = 0;
        }
        else
        {
            if (Bird1s.Length == 1)
            {
                FinishUi.MyScore = 3;
            }
            else
            {
                FinishUi.MyScore = 2;
            }
        }
        FinishUi.isFinish = true;
    }
}
