/*
 * Keeps a fixed pool of bubble clones under this object. At random intervals between CreatTimeMin
 * and CreatTimeMax seconds, it reactivates the first inactive clone at a random horizontal spot.
 * Clones deactivate themselves after popping, which returns them to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class BubbleCreator : MonoBehaviour
{
	public float CreatTimeMin;
	public float CreatTimeMax = 1f;
    public Transform Bubble;

    public int bubbleMaxCount = 5;
    private List<Transform> bubblePool;

    private float timer;
    private float creatTime;
    void Start ()
	{
		creatTime = Random.Range (CreatTimeMin, CreatTimeMax);
        bubblePool = new List<Transform>();
        for(int i =0;i< bubbleMaxCount;i++)
        {
            var bubble = Instantiate(Bubble, transform);
            bubblePool.Add(bubble);
        }
	}

	// Update is called once per frame
	void Update ()
	{
		timer += Time.deltaTime;
		if (timer > creatTime) {
			timer = 0;
			creatTime = Random.Range (CreatTimeMin, CreatTimeMax);
			CreateABubble ();
		}
	}

	void CreateABubble ()
	{
        if(bubblePool ==null || bubblePool.Count<1)
        {
            Debug.LogError("bubblePool == null || bubblePool.Count < 1");
            return;
        }
        // When every pooled bubble is active, no bubble is launched this interval.
        foreach(var bubble in bubblePool)
        {
            if(!bubble.gameObject.activeSelf)
            {
                BubbleGo(bubble);
                return;
            }
        }
	}

    void BubbleGo(Transform bubble)
    {
        // The random x falls within ±4.5 local units, at this object's height.
        bubble.localPosition = new Vector3(Random.Range(-4.5f, 4.5f), 0f, 0f);
        bubble.gameObject.SetActive(true);
    }


}
