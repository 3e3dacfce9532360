/*
 * Timeline behaviour that, when its clip starts playing, writes one Animator parameter chosen by
 * paramType from the matching stored value. The parameter name is hashed once at graph start and
 * reused by the play callback.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class AnimatorStateControlBehaviour : PlayableBehaviour
{
    public Animator animator;
    public AnimatorStateControlAsset.ParamType paramType;
    public string name;
    public float paramFloat;
    public int paramInt;
    public bool paramBool;
    protected int nameId;
    
    public override void PrepareFrame(Playable playable, FrameData info)
    {
    }

    public override void OnGraphStart(Playable playable)
    {
        // Hashing happens here, so name must be set before the graph starts; OnBehaviourPlay then
        // uses only the integer id.
        nameId = Animator.StringToHash(name);
    }
    
    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        
        // Trigger ignores all three value fields, and an unlisted type leaves the Animator
        // untouched.
        switch (paramType)
        {
            case AnimatorStateControlAsset.ParamType.Float:
                animator.SetFloat(nameId, paramFloat);
                break;
            case AnimatorStateControlAsset.ParamType.Int:
                animator.SetInteger(nameId, paramInt);
                break;
            case AnimatorStateControlAsset.ParamType.Trigger:
                animator.SetTrigger(nameId);
                break;
            case AnimatorStateControlAsset.ParamType.Bool:
                animator.SetBool(nameId, paramBool);
                break;
            default:
                break;
        }
    }
}
