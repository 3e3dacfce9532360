/*
 * Scales the sprite every frame so it covers the canvas by multiplying its scale by the larger
 * width or height ratio. For example, a 20x10 canvas and a 10x4 sprite give 2.5, and after that
 * the ratio stays at 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundAutoAdapt : MonoBehaviour
{
	bool isAdapt = false;

	void Awake ()
	{
	}

	void OnDestroy ()
	{
	}

	void Update()
	{
		resize ();
	}

	private void onOpenOrCloseInnerGame (Message msg)
	{
		resize ();
	}

	private void resize ()
	{
		if (RunEnv.Instance == null) {
			return;
		}
		RectTransform rect = RunEnv.CanvasRect;
		Vector2 size = this.transform.GetComponent<SpriteRenderer> ().bounds.size;
		if ((rect == null)) {
			return;
		}
		Vector2 cover = Vector2.Scale (rect.rect.size, rect.lossyScale);
		this.transform.localScale *= Mathf.Max (cover.x / size.x, cover.y / size.y);
	}
}
