/*
 * Makes a UI element draggable inside its canvas and forwards pointer events to callbacks
 * registered by name. Drag position is the rest anchoredPosition plus how far the pointer has
 * moved in canvas space since the drag began. On release, the element either fires the first
 * trigger area that contains the pointer or tweens back to rest. isActive gates most handlers, and
 * isDragEnable also gates the drag handlers. A reusable shrink tween plays on press and reverses
 * on release.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using XLua;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening.Core;
[LuaCallCSharp(GenFlag.No)]
public class DragBhv : MonoBehaviour, IBeginDragHandler,
	 IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// Handlers look up these keys: BeginDrag, EndDrag, PointClick, PointEnter, PointExit and
	/// PointDown. Registering a name again replaces its callback, and a null action only removes
	/// it.
	/// </summary>
	Dictionary<string, CallBackFun> optEvents = new Dictionary<string, CallBackFun>();
	private Dictionary<RectTransform, UnityEngine.Events.UnityAction> triggerEvents;
	public void SetTriggerArea(RectTransform trans, UnityEngine.Events.UnityAction act)
	{
		if (false == isActive)
			return;
		if (null == triggerEvents)
		{
			triggerEvents = new Dictionary<RectTransform, UnityEngine.Events.UnityAction>();
		}
		// Dictionary.Add throws if the same RectTransform is registered twice.
		triggerEvents.Add(trans, act);
	}

	public void SetOptEvent(string name, UnityEngine.Events.UnityAction act, bool once = false)
	{
		if (false == isActive)
			return;
		if (optEvents.ContainsKey(name))
		{
			optEvents.Remove(name);
		}
		if (null != act)
		{
			CallBackFun m = new CallBackFun(act, once);
			optEvents.Add(name, m);
		}
	}

	Vector2 orgPos;
	RectTransform rtrans;
	Canvas canvas;
	private void Start()
	{
		rtrans = transform as RectTransform;
		// orgPos is the rest position that drags are measured from and that OnEndDrag returns to.
		// RefreshPos and SetActive(true) sample it again after layout changes.
		orgPos = rtrans.anchoredPosition;
		Debug.Log(string.Format("Drag {0} Org Pos ; {1}", gameObject.name, orgPos));
		SetCanvas(rtrans);
		orgScale = rtrans.localScale;
	}

	/// <summary>
	/// Walks up the parents until it finds a Canvas, so the element must sit under one.
	/// </summary>
	private void SetCanvas(Transform trans)
	{
		canvas = trans.GetComponent<Canvas>();
		if (null == canvas)
			SetCanvas(trans.parent);
	}
	public void RefreshPos()
	{
		if (rtrans)
			orgPos = rtrans.anchoredPosition;
	}

	bool isActive = true;
	bool dragActived = false;
	bool isDragEnable = false;
	public void SetActive(bool act)
	{
		isActive = act;
		if (act && rtrans)
			orgPos = rtrans.anchoredPosition;
	}

	public void SetDragEnable(bool act)
	{
		// Enabling drag also reactivates the component, but disabling drag leaves isActive
		// unchanged.
		isDragEnable = act;
		if (act)
			isActive = true;
	}
	private Vector2 offPos;

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (false == isActive)
			return;
		if (false == isDragEnable)
			return;
		dragActived = true;
		offPos = Input.mousePosition;
		// The out argument replaces the screen position set just above, so offPos holds the drag
		// start in the canvas's local space.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), Input.mousePosition, eventData.enterEventCamera, out offPos);

		if (optEvents.ContainsKey("BeginDrag"))
			optEvents["BeginDrag"].Call(null);
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (false == isActive)
			return;
		if (false == isDragEnable)
			return;
		Vector2 _pos;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), Input.mousePosition, eventData.enterEventCamera, out _pos);
		// Example: with orgPos (100,0), drag start at local (10,10) and the pointer now at (40,5),
		// the result is (130,-5).
		Vector2 dpos = orgPos + (_pos - offPos);
		{
			rtrans.anchoredPosition = dpos;
		}
		Debug.Log(string.Format("{2}OnDrag>> _pos:{0} dpos:{1}  MousePos {3}", _pos, dpos, Time.time, Input.mousePosition));
	}


	public void OnEndDrag(PointerEventData eventData)
	{
		if (false == isActive)
			return;
		if (false == isDragEnable)
			return;

		if (EnterScale)
			rtrans.DOScale(1f, 0.2f);
		dragActived = false;
		if (null != triggerEvents)
		{
			// Only the first trigger area that contains the pointer fires. Returning skips both
			// the snap-back tween and the EndDrag callback, so the element stays where it was
			// dropped.
			foreach (RectTransform key in triggerEvents.Keys)
			{
				if (RectTransformUtility.RectangleContainsScreenPoint(key, Input.mousePosition, eventData.enterEventCamera))
				{
					Debug.Log("Drag End in ; " + key.gameObject.name);
					triggerEvents[key]?.Invoke();

					return;
				}
			}
		}

		rtrans.DOAnchorPos(orgPos, 0.2f).SetEase(Ease.OutBack);

		if (optEvents.ContainsKey("EndDrag"))
			optEvents["EndDrag"].Call(null);
	}

	private void OnDestroy()
	{
		if (null != triggerEvents)
		{
			triggerEvents.Clear();
			triggerEvents = null;
		}
		optEvents.Clear();
		optEvents = null;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (false == isActive)
			return;
		if (optEvents.ContainsKey("PointClick"))
			optEvents["PointClick"].Call(null);
	}
	bool EnterScale = false;
	Vector3 orgScale;
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (false == isActive)
			return;
		if (EnterScale)
			rtrans.DOScale(1.5f, 0.2f);
		if (optEvents.ContainsKey("PointEnter"))
			optEvents["PointEnter"].Call(null);
	}
	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		if (false == isActive)
			return;
		// While a drag is active, leaving the element keeps the hover scale; OnEndDrag resets it
		// instead.
		if (false == dragActived && EnterScale)
			rtrans.DOScale(1f, 0.2f);
		if (optEvents.ContainsKey("PointExit"))
			optEvents["PointExit"].Call(null);
	}
	Tween DownUpAct;
	public void OnPointerDown(PointerEventData eventData)
	{
		if (false == isActive)
			return;
		if (optEvents.ContainsKey("PointDown"))
			optEvents["PointDown"].Call(null);

		// The tween is created once with autokill off, so it survives completion and later presses
		// restart it. Its target is 0.9 times the scale at the first press.
		if (null == DownUpAct)
		{
			DownUpAct = rtrans.DOScale(rtrans.localScale * 0.9f, 0.1f);
			DownUpAct.SetAutoKill(false);
		}
		else
			DownUpAct.Restart(true);
	}



	public void OnPointerUp(PointerEventData eventData)
	{
		// Runs without the isActive check, so any existing press tween reverses on release.
		if (null != DownUpAct)
			DownUpAct.PlayBackwards();
	}
}
