// Stand-in for the Spine runtime for Unity (Spine.Unity): skeleton components, data asset, slot colours. Not the makers' code.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        [NonSerialized] SkeletonData skeletonData;

        // Host's part: an asset standing for the given data (the real asset reads exported files).
        public static SkeletonDataAsset CreateRuntimeInstance(SkeletonData data)
        {
            var asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            asset.skeletonData = data;
            return asset;
        }

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData == null && !quiet)
            {
                Debug.LogError("SkeletonDataAsset has no skeleton data: " + name);
            }
            return skeletonData;
        }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        [NonSerialized] public Skeleton skeleton;
        [NonSerialized] public bool valid;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public virtual void Awake()
        {
            Initialize(false);
        }

        // Builds the skeleton from skeletonDataAsset (once, or again when overwrite is set).
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            skeleton = Build(skeletonDataAsset, initialSkinName);
            valid = skeleton != null;
        }

        internal static Skeleton Build(SkeletonDataAsset asset, string skinName)
        {
            var data = asset == null ? null : asset.GetSkeletonData(false);
            if (data == null)
            {
                return null;
            }
            var skeleton = new Skeleton(data);
            if (!string.IsNullOrEmpty(skinName) && skinName != "default")
            {
                skeleton.SetSkin(skinName);
            }
            return skeleton;
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized] public Spine.AnimationState state;
        public string AnimationName;
        public bool loop;
        public float timeScale = 1;

        public Spine.AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            base.Initialize(overwrite);
            state = valid ? new Spine.AnimationState(new AnimationStateData(skeleton.Data)) : null;
            if (valid && !string.IsNullOrEmpty(AnimationName) && skeleton.Data.FindAnimation(AnimationName) != null)
            {
                state.SetAnimation(0, AnimationName, loop);
            }
        }

        void Update()
        {
            if (valid)
            {
                // Only track times advance here. In the Spine runtime this update also applies the
                // state to the skeleton and updates its world transforms.
                state.Update(Time.deltaTime * timeScale);
            }
        }
    }

    // Driven by an Animator in the engine; nothing here is read.
    public class SkeletonMecanim : SkeletonRenderer
    {
    }

    // The UI flavour (a MaskableGraphic in the real runtime), with the same skeleton and state handling.
    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1;
        [NonSerialized] Skeleton skeleton;
        [NonSerialized] Spine.AnimationState state;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public Spine.AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        public void Awake()
        {
            Initialize(false);
        }

        public void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite)
            {
                return;
            }
            skeleton = SkeletonRenderer.Build(skeletonDataAsset, initialSkinName);
            state = skeleton == null ? null : new Spine.AnimationState(new AnimationStateData(skeleton.Data));
            // An unknown startingAnimation throws ArgumentException here, from SetAnimation. The
            // Spine runtime first checks that the animation exists and otherwise starts none, as
            // SkeletonAnimation above does.
            if (state != null && !string.IsNullOrEmpty(startingAnimation))
            {
                state.SetAnimation(0, startingAnimation, startingLoop);
            }
        }

        void Update()
        {
            if (state != null)
            {
                state.Update(Time.deltaTime * timeScale);
            }
        }
    }

    // Follow: the transform follows the bone; Override: the transform drives the bone. Bones carry no pose here.
    public class SkeletonUtilityBone : MonoBehaviour
    {
        public enum Mode
        {
            Follow,
            Override
        }

        public Mode mode;
    }

    public static class SkeletonExtensions
    {
        public static Color GetColor(this Slot s)
        {
            return new Color(s.R, s.G, s.B, s.A);
        }

        public static void SetColor(this Slot slot, Color color)
        {
            slot.R = color.r;
            slot.G = color.g;
            slot.B = color.b;
            slot.A = color.a;
        }
    }
}
