// Stand-in for the Unity engine (UnityEngine, UnityEngine.Playables): playable assets, behaviours, the director and exposed references. Not the engine's code.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine
{
    public struct PropertyName : IEquatable<PropertyName>
    {
        public int id;

        public PropertyName(string name)
        {
            id = string.IsNullOrEmpty(name) ? 0 : name.GetHashCode();
        }

        public static implicit operator PropertyName(string name) { return new PropertyName(name); }
        public bool Equals(PropertyName other) { return id == other.id; }
        public override bool Equals(object other) { return other is PropertyName p && Equals(p); }
        public override int GetHashCode() { return id; }
    }

    public interface IExposedPropertyTable
    {
        void SetReferenceValue(PropertyName id, Object value);
        Object GetReferenceValue(PropertyName id, out bool idValid);
    }

    // The table's value for exposedName wins; defaultValue is used when the table has none.
    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public PropertyName exposedName;
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null)
            {
                bool valid;
                Object value = resolver.GetReferenceValue(exposedName, out valid);
                if (valid)
                {
                    return value as T;
                }
            }
            return defaultValue as T;
        }
    }
}

namespace UnityEngine.Playables
{
    /// <summary>
    /// This struct is empty in this stub, unlike Unity's FrameData, which carries per-frame values
    /// such as deltaTime and weight.
    /// </summary>
    public struct FrameData
    {
    }

    public struct PlayableGraph
    {
        internal IExposedPropertyTable resolver;

        public IExposedPropertyTable GetResolver() { return resolver; }
    }

    public struct Playable
    {
        internal PlayableBehaviour behaviour;
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        T behaviour;

        public static ScriptPlayable<T> Create(PlayableGraph graph)
        {
            // The graph argument is ignored in this stub, unlike Unity, which creates the playable
            // inside the given graph so that it can be connected and evaluated there.
            return new ScriptPlayable<T> { behaviour = new T() };
        }

        public T GetBehaviour() { return behaviour; }
        public static implicit operator Playable(ScriptPlayable<T> playable) { return new Playable { behaviour = playable.behaviour }; }
    }

    public abstract class PlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void PrepareFrame(Playable playable, FrameData info) { }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public interface INotification { }

    public interface INotificationReceiver
    {
        void OnNotify(Playable origin, INotification notification, object context);
    }

    // Play builds a graph resolving through this director and starts the asset's playable:
    // OnGraphStart, then OnBehaviourPlay. Time does not advance here.
    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        readonly Dictionary<PropertyName, Object> references = new Dictionary<PropertyName, Object>();

        public PlayableAsset playableAsset { get; set; }

        public void Play()
        {
            if (playableAsset == null)
            {
                return;
            }
            Playable playable = playableAsset.CreatePlayable(new PlayableGraph { resolver = this }, gameObject);
            if (playable.behaviour != null)
            {
                playable.behaviour.OnGraphStart(playable);
                playable.behaviour.OnBehaviourPlay(playable, new FrameData());
            }
        }

        public void SetReferenceValue(PropertyName id, Object value) { references[id] = value; }

        public Object GetReferenceValue(PropertyName id, out bool idValid)
        {
            Object value;
            idValid = references.TryGetValue(id, out value);
            return value;
        }
    }
}
