/*
 * Timeline clip asset that builds an AnimatorStateControlBehaviour for each playable it creates
 * and copies into it the animator and the parameter type, name and values set on the asset.
 */
using UnityEngine;
using UnityEngine.Playables;

public class AnimatorStateControlAsset : PlayableAsset
{
    public ExposedReference<Animator> animator;
    public ParamType paramType;
    public string paramName;
    public float paramFloat;
    public int paramInt;
    public bool paramBool;
    protected int nameId;

    public enum ParamType
    {
        Float,
        Int,
        Trigger,
        Bool
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<AnimatorStateControlBehaviour>.Create(graph);
        var behaviour = playable.GetBehaviour();
        // The Animator is an exposed reference, so it is resolved through the playing graph's
        // resolver, which binds it to a scene object.
        behaviour.animator = animator.Resolve(graph.GetResolver());
        behaviour.name = paramName;
        behaviour.paramType = paramType;
        behaviour.paramFloat = paramFloat;
        behaviour.paramInt = paramInt;
        behaviour.paramBool = paramBool;
        return playable;
    }
}
