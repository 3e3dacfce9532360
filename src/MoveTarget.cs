/*
 * Shifts this object by the Vector3 in each EvtCtrMove event while enabled; reverse makes it move
 * opposite to the input.
 */
using UnityEngine;

public class MoveTarget : MonoBehaviour {

	[Tooltip("速度")]
	public float speed = 1f;
	[Tooltip("是否反方向")]
	public bool reverse;

	void OnEnable(){
		DDOLSingleton<EventMgr>.Instance.Reg ("EvtCtrMove", OnMoveEvt, this);
	}

	void OnDisable(){
		DDOLSingleton<EventMgr>.Instance.UnRegAll (this);
	}

	void OnDestroy(){
		DDOLSingleton<EventMgr>.Instance.UnRegAll (this);
	}

	public void OnMoveEvt(EvtParam param){
		if (reverse) {
			transform.position -= (Vector3)param.data;
		} else {
			transform.position += (Vector3)param.data;
		}
	}
}
