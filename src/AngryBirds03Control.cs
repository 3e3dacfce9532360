using UnityEngine;

public class AngryBirds03Control : MonoBehaviour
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
        // Same end check as level two; 6 seconds let falling pieces settle.
        if (Pig1s.Length == 0 || Bird1s.Length == 0)
        {
            if (isFinish)
            {
                isFinish = false;
                Invoke("GameOver", 6);
            }
        }
    }

    /// <summary>
    /// Any pig left gives 0 stars. Cleared with no bird left gives 1, with one 2, and with two 3.
    /// </summary>
    void GameOver(){
        if (Pig1s.Length != 0)
        {
            FinishUi.MyScore = 0;
        }
        else
        {
            if (Bird1s.Length == 1)
            {
                FinishUi.MyScore = 2;
            }
            else if(Bird1s.Length==2){
                FinishUi.MyScore = 3;
            }
            else if (Bird1s.Length == 0)
            {
                FinishUi.MyScore = 1;
            }
        }
        FinishUi.isFinish = true;
    }
}
