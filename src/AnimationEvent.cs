/*
 * Forwards an animation event's name to EventMgr with an empty payload.
 */
using UnityEngine;

public class AnimationEvent : MonoBehaviour {
	
	public void SendEvent (string eventType) {
		DDOLSingleton<EventMgr>.Instance.Send(eventType,"");
	}

}
