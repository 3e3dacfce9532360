/*
 * Moves a bubble upward at upSpeed until a random time between boomTimeMin and boomTimeMax. It
 * then plays the pop animation and deactivates half a second later, and OnEnable resets all of
 * this when the bubble is reused.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;

public class BubbleUp : MonoBehaviour
{
	public float boomTimeMax = 3f;
	public float boomTimeMin = 2f;
	public float upSpeed = 1f;
	private float timer = 0;
	private float boomTime;
	void OnEnable ()
	{
		timer = 0f;
		boomTime = Random.Range (boomTimeMin, boomTimeMax);
		transform.GetComponent<SkeletonAnimation> ().state.SetAnimation (1, "stand", true);
		StopAllCoroutines ();
	}

	// Update is called once per frame
	void Update ()
	{
		timer += Time.deltaTime;
		transform.position += Vector3.up * Time.deltaTime * upSpeed;
		if (timer > boomTime)
			Boom ();
	}

	void Boom ()
	{
		// Pushing the deadline to float.MaxValue keeps Update from calling Boom again while the
		// pop plays.
		boomTime = float.MaxValue;
		transform.GetComponent<SkeletonAnimation> ().state.SetAnimation (1, "click", false);
		StartCoroutine (CloseDellay ());
	}

	IEnumerator CloseDellay ()
	{
		yield return new WaitForSeconds (0.5f);
		gameObject.SetActive (false);
	}
}
