/*
 * Receives Timeline notifications. For string-carrying signal markers, it invokes the string event
 * of every list entry whose signal asset matches the marker's asset, passing the marker's param.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class SignalReceiverWithString : SignalReceiver, INotificationReceiver
{
    [Serializable]
    public class SignalAssetEventPair
    {
        public SignalAsset signalAsset;
        [Serializable]
        public class Event : UnityEvent<string> { }
        
        public Event events;
    }
    public List<SignalAssetEventPair> signalList = new List<SignalAssetEventPair>();
    
    public void OnNotify(Playable origin, INotification notification, object context)
    {
        // Notifications of any other type fail this cast and produce no event here.
        var input = notification as SignalEmitterWithString;
        if (input != null)
        {
            foreach (var it in signalList)
            {
                // Several entries may share an asset; each matching entry fires, in list order.
                if (it.signalAsset == input.asset)
                {
                    it.events.Invoke(input.param);
                }
            }
        }
    }
}
