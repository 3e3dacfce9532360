/*
 * Timeline track and clip that drive a Spine SkeletonAnimation. CreatePlayable copies the clip's
 * settings into a behaviour. When the clip starts, the behaviour activates the skeleton's
 * GameObject, optionally clears the track, starts the named animation on that track index, and
 * applies it at once.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Spine.Unity;

[TrackClipType(typeof(SkeletonAnimationControlAsset))]
[TrackBindingType(typeof(SkeletonAnimation))]
public class SkeletonAnimationControlTrack : TrackAsset
{

}

public class SkeletonAnimationControlAsset : PlayableAsset
{

    public ExposedReference<SkeletonAnimation> skeletonAnimation;
    public int count;
    public int track;
    public string animationName;
    public bool loop;
    public bool clearTrack;
    
    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<SkeletonAnimationControlBehaviour>.Create(graph);
        var behaviour = playable.GetBehaviour();
        // The exposed reference is resolved through the graph's resolver, so the asset itself
        // stores no scene object.
        behaviour.skeletonAnimation = behaviour.skeletonAnimation == null ? skeletonAnimation.Resolve(graph.GetResolver()) : behaviour.skeletonAnimation;
        behaviour.track = track;
        behaviour.animationName = animationName;
        behaviour.loop = loop;
        behaviour.clearTrack = clearTrack;
        return playable;
    }
}

public class SkeletonAnimationControlBehaviour : PlayableBehaviour
{
    public SkeletonAnimation skeletonAnimation;
    public int track;
    public string animationName;
    public bool loop;
    public bool clearTrack;
    
    public override void PrepareFrame(Playable playable, FrameData info)
    {
    }

    public override void OnGraphStart(Playable playable)
    {
    }
    
    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        // Without a resolved SkeletonAnimation, the clip does nothing when it starts.
        if (skeletonAnimation != null)
        {
            skeletonAnimation.gameObject.SetActive(true);
            
            if (clearTrack)
            {
                // Clearing first removes the current and queued entries on that track, so the new
                // animation does not mix from the previous one.
                skeletonAnimation.AnimationState.ClearTrack(track);
            }

            skeletonAnimation.AnimationState.SetAnimation(track, animationName, loop);
            // A zero-delta update lets the new entry take effect without advancing time, and the
            // bones then return to the setup pose.
            skeletonAnimation.AnimationState.Update(0);
            skeletonAnimation.Skeleton.SetBonesToSetupPose();
        }
    }
}
