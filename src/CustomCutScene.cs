/*
 * Plays a circular-mask transition in which a dedicated camera renders into a screen-sized
 * temporary RenderTexture shown by a RawImage. StartScene sets the durations and starts Cut. Cut
 * shows the chosen skeleton, grows the normal mask radius over animTime and holds for showTime. It
 * then grows the inverted mask over animTime and turns the camera off.
 */
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomCutScene : MonoBehaviour
{
	public Material cutSceneMat;
	public List<SkeletonMecanim> skelMecList = new List<SkeletonMecanim> ();
	public float animTime = 1.6f;
	public float showTime = 1.9f;
	public UnityEngine.UI.RawImage rawImg;
	public Camera cutSceneCam;
	private RenderTexture rtCutScene;

	public Color sceneBackgourndColor;

	private void Awake()
	{
		if (rtCutScene == null)
		{
			rtCutScene = RenderTexture.GetTemporary (Screen.width, Screen.height);
		}
		cutSceneCam.targetTexture = rtCutScene;
		

		rawImg.texture = rtCutScene;
		skelMecList.ForEach (s => {
			s.gameObject.SetActive (false);
		});
	}

	private void Start()
	{
		rawImg.enabled = false;
		// The camera is unparented here, so OnDestroy destroys its GameObject explicitly.
		cutSceneCam.transform.parent = null;
		cutSceneCam.transform.localScale = Vector3.one;
	}

	public void StartScene (int type, float atime, float stime)
	{
		animTime = atime;
		showTime = stime;
		StartCoroutine (Cut (type));
	}

	private void OnDestroy()
	{
		if (rtCutScene != null)
		{
				RenderTexture.ReleaseTemporary (rtCutScene);
		}
		Destroy(cutSceneCam.gameObject);
	}

	IEnumerator Cut(int type)
	{
		yield return null;
		rawImg.enabled = true;
		cutSceneCam.gameObject.SetActive (true);
		cutSceneCam.backgroundColor = sceneBackgourndColor;
		// A type at or past the list's count shows no skeleton, but the mask still plays.
		if (type < skelMecList.Count)
		{
				skelMecList [type].gameObject.SetActive (true);
				skelMecList [type].enabled = true;
			}
		
			// len below is the screen diagonal times 1.1; a 1920x1080 screen gives about 2203 ×
			// 1.1 ≈ 2423.
			float elapsedTime = 0.0f;
			//计算对角线长度,使圆能够完全包住平面
			float len = Mathf.Sqrt (Screen.width * Screen.width + Screen.height * Screen.height) * 1.1f;
			cutSceneMat.DisableKeyword ("_CIRCLE_MASK_INV");
			cutSceneMat.EnableKeyword ("_CIRCLE_MASK_NORMAL");
			while (elapsedTime < animTime)
			{
				
				// The third component runs from 0 toward len as elapsed time nears animTime; the
				// first two components are swapped in the second phase.
				Vector4 t = new Vector4 (0, 1, Mathf.Lerp (0, len, elapsedTime / animTime), 0);
				cutSceneMat.SetVector ("_CutSceneParams", t);

				elapsedTime += Time.deltaTime;

				yield return null;
			}
			yield return new WaitForSeconds (showTime);
			elapsedTime = 0.0f;
			cutSceneMat.DisableKeyword ("_CIRCLE_MASK_NORMAL");
			cutSceneMat.EnableKeyword ("_CIRCLE_MASK_INV");
			while (elapsedTime < animTime)
			{

				Vector4 t = new Vector4 (1, 0, Mathf.Lerp (0, len, elapsedTime / animTime), 0);
				cutSceneMat.SetVector ("_CutSceneParams", t);

				elapsedTime += Time.deltaTime;

				yield return null;
			}
		
			yield return null;
			cutSceneCam.gameObject.SetActive (false);
	}
}
