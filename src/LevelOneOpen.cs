/*
 * Plays the level opening in one coroutine. A Spine monkey jumps along the vines, and each vine
 * sways after the monkey lands on it. The last vine then carries the monkey to the camera target
 * before the camera zooms in and the cut-scene and first timeline asset are requested. rattan and
 * rattnPos are paired by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class LevelOneOpen : MonoBehaviour
{
    public List<SkeletonAnimation> rattan;
    public List<Transform> rattnPos;

    public SkeletonAnimation climMonkey;
    public Transform handL, handR;
    Vector3 handPosL, handOffsetL;
    Vector3 handPosR, handOffsetR;
    int next = 0;

    public Transform opCameraTarget;
    public Camera opCam;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(SceneOpen());
    }

    void OnDestroy()
    {
        // Between vines the monkey sits at the scene root, where it would outlive this object.
        // While it is parented here or under a vine point, it goes with that hierarchy.
        if (climMonkey.gameObject.transform.parent == null)
        {
            Destroy(climMonkey.gameObject);
        }
    }

    IEnumerator SceneOpen()
    {
        yield return null;

        int i = 0;
        next = 0;


        climMonkey.AnimationState.SetAnimation(0, "climb1", false);

        yield return new WaitForSeconds(0.4f);

        // Offset of the left hand from the monkey root after the first climb pose. Each jump
        // subtracts it, so the left hand, not the root, lands on the vine point.
        handOffsetL = handL.position - climMonkey.transform.position;

        while (i < rattan.Count)
        {
            Transform targetPos = rattnPos[i];
            float monkeyJumpTime = 0.6f;
            Sequence s = climMonkey.transform.DOJump(targetPos.position - handOffsetL, 1, 1, monkeyJumpTime).Insert(0f, climMonkey.transform.DORotate(Vector3.one, monkeyJumpTime, RotateMode.Fast));
            // Even steps play climb1 and odd steps play climb2.
            climMonkey.AnimationState.SetAnimation(0, (i & 1) != 1 ? "climb1" : "climb2", false);
            while (s.IsActive() && !s.IsComplete())
            {
                yield return null;
            }
            // The final vine gets no sway. After the loop it is moved together with the monkey
            // instead.
            if (i == rattan.Count - 1)
            {
                break;
            }
            // While its vine sways, the monkey is parented to the landing point, so it follows
            // that transform.
            climMonkey.gameObject.transform.parent = rattnPos[i];
            var sa = rattan[i];
            sa.AnimationState.SetAnimation(0, "swayed1", false);
            // When swayed1 completes, swayed2 plays and next becomes 1, which releases the wait
            // below. When swayed2 completes, the vine returns to stand.
            sa.AnimationState.Tracks.Items[0].Complete += (Spine.TrackEntry t) =>
            {
                sa.AnimationState.SetAnimation(0, "swayed2", false);
                sa.AnimationState.ClearListenerNotifications();
                sa.AnimationState.Tracks.Items[0].Complete += (Spine.TrackEntry tt) =>
                {
                    sa.AnimationState.ClearListenerNotifications();
                    sa.AnimationState.SetAnimation(0, "stand", false);
                };
                next = 1;
            };
            sa.AnimationState.ClearListenerNotifications();

            while (next == 0)
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.16f);
            climMonkey.gameObject.transform.parent = null;
            next = 0;
            i++;
        }
        // The last vine and the monkey move by the same vector over 1 s, so the monkey keeps its
        // place on the vine while both slide to the camera target.
        var target = rattan[rattan.Count - 1].transform;
        target.transform.DOMove(opCameraTarget.position, 1f);
        var vec = opCameraTarget.position - target.position;
        climMonkey.AnimationState.SetAnimation(0, "hang-up", true);
        climMonkey.transform.DOMove(climMonkey.transform.position + vec, 1f);
        yield return new WaitForSeconds(1.0f);

        var camTargetpos = opCameraTarget.position;
        // Keeps the camera's own z, so only x and y follow the target. The orthographic size eases
        // to 2.6 at the same time.
        camTargetpos.z = opCam.transform.position.z;
        opCam.transform.DOMove(camTargetpos, 1f).OnComplete(() =>
        {
            Messenger<string>.Broadcast("PlayLangSound", "1_R_O_01");
        });
        opCam.DOOrthoSize(1f * 2.6f, 1f);
        climMonkey.gameObject.transform.parent = transform;
        yield return new WaitForSeconds(2.6f);
        // The cut-scene is requested 2.6 s after the zoom starts. Timeline asset 0 is requested
        // 2.6 s after that, and then this opener deactivates itself.
        Messenger<string>.Broadcast("CutScene", "0");
        yield return new WaitForSeconds(2.6f);
        Messenger<int>.Broadcast("SetPlayableAsset", 0);

        gameObject.SetActive(false);
    }
}
