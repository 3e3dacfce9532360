// Stand-in for Unity's Timeline package (UnityEngine.Timeline): tracks, their attributes and signals. Not the package's code.
using System;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;
        public TrackClipTypeAttribute(Type clipClass) { inspectedType = clipClass; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public readonly Type type;
        public TrackBindingTypeAttribute(Type type) { this.type = type; }
    }

    // Tracks are not played here; a track makes no playable of its own.
    public abstract class TrackAsset : PlayableAsset
    {
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go) { return default(Playable); }
    }

    public class SignalAsset : ScriptableObject
    {
    }

    public class SignalEmitter : ScriptableObject, INotification
    {
        public SignalAsset asset { get; set; }
    }

    // Reactions to plain signals are not kept here; subclasses handle notifications themselves.
    public class SignalReceiver : MonoBehaviour, INotificationReceiver
    {
        public void OnNotify(Playable origin, INotification notification, object context)
        {
        }
    }
}
