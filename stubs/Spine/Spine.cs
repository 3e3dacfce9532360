// Stand-in for the Spine runtime (Spine): skeleton data, skeletons, skins, attachments and animation tracks. Not the makers' code.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T>
    {
        public T[] Items = new T[4];
        public int Count;
    }

    public class Animation
    {
        public string Name { get; }
        public float Duration { get; set; }

        /// <summary>
        /// Takes only a name and a duration. The Spine runtime's Animation also holds timelines
        /// that pose the skeleton when applied; here, playing an animation only moves track time.
        /// </summary>
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }
    }

    public class BoneData
    {
        public string Name { get; }

        public BoneData(string name)
        {
            Name = name;
        }
    }

    public class SlotData
    {
        public string Name { get; }
        public string AttachmentName { get; set; }

        public SlotData(string name)
        {
            Name = name;
        }
    }

    // Skeleton data as the host gives it (the real runtime reads it from exported JSON or binary).
    public class SkeletonData
    {
        public List<BoneData> Bones { get; } = new List<BoneData>();
        public List<SlotData> Slots { get; } = new List<SlotData>();
        public List<Skin> Skins { get; } = new List<Skin>();
        public Skin DefaultSkin { get; set; }
        public List<Animation> Animations { get; } = new List<Animation>();

        public Skin FindSkin(string skinName)
        {
            return Skins.Find(s => s.Name == skinName) ?? (DefaultSkin != null && DefaultSkin.Name == skinName ? DefaultSkin : null);
        }

        public Animation FindAnimation(string animationName)
        {
            return Animations.Find(a => a.Name == animationName);
        }
    }

    public class Skin
    {
        public string Name { get; }
        readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();

        public Skin(string name)
        {
            Name = name;
        }

        public void SetAttachment(int slotIndex, string name, Attachment attachment)
        {
            attachments[(slotIndex, name)] = attachment;
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            attachments.TryGetValue((slotIndex, name), out var a);
            return a;
        }
    }

    public class Bone
    {
        public BoneData Data { get; }
        // Skeleton-space position; the host sets it (no pose is computed here).
        public float WorldX { get; set; }
        public float WorldY { get; set; }

        public Bone(BoneData data)
        {
            Data = data;
        }
    }

    public class Slot
    {
        public SlotData Data { get; }
        public Attachment Attachment { get; set; }
        /// <summary>
        /// Every slot starts opaque white here. The Spine runtime sets a new slot's colour from its
        /// slot data's setup colour.
        /// </summary>
        public float R { get; set; } = 1;
        public float G { get; set; } = 1;
        public float B { get; set; } = 1;
        public float A { get; set; } = 1;

        public Slot(SlotData data)
        {
            Data = data;
        }
    }

    public class Skeleton
    {
        public SkeletonData Data { get; }
        public List<Bone> Bones { get; } = new List<Bone>();
        public List<Slot> Slots { get; } = new List<Slot>();
        public Skin Skin { get; private set; }
        public float R { get; set; } = 1;
        public float G { get; set; } = 1;
        public float B { get; set; } = 1;
        public float A { get; set; } = 1;

        public Skeleton(SkeletonData data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
            foreach (var b in data.Bones)
            {
                Bones.Add(new Bone(b));
            }
            for (int i = 0; i < data.Slots.Count; i++)
            {
                var slot = new Slot(data.Slots[i]);
                string name = data.Slots[i].AttachmentName;
                if (name != null && data.DefaultSkin != null)
                {
                    slot.Attachment = data.DefaultSkin.GetAttachment(i, name);
                }
                Slots.Add(slot);
            }
        }

        public Bone FindBone(string boneName)
        {
            return Bones.Find(b => b.Data.Name == boneName);
        }

        public Slot FindSlot(string slotName)
        {
            return Slots.Find(s => s.Data.Name == slotName);
        }

        public void SetSkin(string skinName)
        {
            var skin = Data.FindSkin(skinName);
            if (skin == null)
            {
                throw new ArgumentException("Skin not found: " + skinName, "skinName");
            }
            SetSkin(skin);
        }

        // Each slot takes the new skin's attachment of the name it shows (or its setup name), when the skin has one.
        public void SetSkin(Skin newSkin)
        {
            if (newSkin != null)
            {
                for (int i = 0; i < Slots.Count; i++)
                {
                    // The Spine runtime uses only setup names when no skin was set, and otherwise
                    // swaps only the attachments that came from the old skin. This stub takes the
                    // name of whatever attachment the slot shows, so an attachment set by hand is
                    // also replaced where the new skin has that name.
                    string name = Slots[i].Attachment?.Name ?? Slots[i].Data.AttachmentName;
                    var a = name == null ? null : newSkin.GetAttachment(i, name);
                    if (a != null)
                    {
                        Slots[i].Attachment = a;
                    }
                }
            }
            Skin = newSkin;
        }

        // Bones carry no pose here (nothing is drawn), so there is nothing to reset.
        public void SetBonesToSetupPose()
        {
        }
    }

    public abstract class Attachment
    {
        public string Name { get; }

        protected Attachment(string name)
        {
            Name = name;
        }
    }

    // UVs are not modelled (nothing is drawn); the renderer object is kept.
    public class RegionAttachment : Attachment
    {
        public object RendererObject { get; set; }

        public RegionAttachment(string name) : base(name)
        {
        }

        public void SetUVs(float u, float v, float u2, float v2, bool rotate)
        {
        }
    }

    public class MeshAttachment : Attachment
    {
        public object RendererObject { get; set; }

        public MeshAttachment(string name) : base(name)
        {
        }

        public MeshAttachment Clone()
        {
            return (MeshAttachment)MemberwiseClone();
        }

        /// <summary>
        /// Empty here. The Spine runtime computes the mesh's UVs from its atlas region.
        /// </summary>
        public void UpdateUVs()
        {
        }
    }

    public enum TextureWrap
    {
        MirroredRepeat,
        ClampToEdge,
        Repeat
    }

    public class AtlasPage
    {
        public string name;
        public int width, height;
        public TextureWrap uWrap, vWrap;
        public object rendererObject;
    }

    public class AtlasRegion
    {
        public AtlasPage page;
        public string name;
        public int width, height, originalWidth, originalHeight;
        public bool rotate;
    }

    public class AnimationStateData
    {
        public SkeletonData SkeletonData { get; }

        public AnimationStateData(SkeletonData skeletonData)
        {
            SkeletonData = skeletonData;
        }
    }

    public class TrackEntry
    {
        public int TrackIndex { get; }
        public Animation Animation { get; }
        public bool Loop { get; set; }
        // Time on the track; Delay is the track time of the previous entry at which this one starts.
        public float TrackTime { get; set; }
        public float Delay { get; set; }
        public float AnimationEnd { get; set; }
        public TrackEntry Next { get; internal set; }
        internal float lastTime = -1;

        public event AnimationState.TrackEntryDelegate Complete;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
            AnimationEnd = animation.Duration;
        }

        internal void OnComplete()
        {
            Complete?.Invoke(this);
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        static readonly Animation EmptyAnimation = new Animation("<empty>", 0);
        readonly AnimationStateData data;
        readonly List<TrackEntry> queue = new List<TrackEntry>();
        bool draining;

        public ExposedList<TrackEntry> Tracks { get; } = new ExposedList<TrackEntry>();

        public event TrackEntryDelegate Complete;

        public AnimationState(AnimationStateData data)
        {
            this.data = data ?? throw new ArgumentNullException(nameof(data));
        }

        Animation Find(string animationName)
        {
            var a = data.SkeletonData.FindAnimation(animationName);
            if (a == null)
            {
                throw new ArgumentException("Animation not found: " + animationName, "animationName");
            }
            return a;
        }

        TrackEntry Expand(int index)
        {
            if (index >= Tracks.Items.Length)
            {
                Array.Resize(ref Tracks.Items, index + 1);
            }
            Tracks.Count = Math.Max(Tracks.Count, index + 1);
            return Tracks.Items[index];
        }

        // Replaces the track's entry and everything queued after it.
        TrackEntry Set(int trackIndex, Animation animation, bool loop)
        {
            Expand(trackIndex);
            var entry = new TrackEntry(trackIndex, animation, loop);
            Tracks.Items[trackIndex] = entry;
            return entry;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return Set(trackIndex, Find(animationName), loop);
        }

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            // mixDuration is ignored. The Spine runtime mixes the old animation out over that
            // time; here the empty entry replaces the track at once.
            return Set(trackIndex, EmptyAnimation, false);
        }

        // Queues after the track's last entry. delay <= 0: when that entry ends (its current loop, if looping),
        // moved earlier by -delay; delay > 0: that long after the last entry starts.
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var animation = Find(animationName);
            var last = Expand(trackIndex);
            if (last == null)
            {
                var first = Set(trackIndex, animation, loop);
                first.Delay = delay;
                return first;
            }
            while (last.Next != null)
            {
                last = last.Next;
            }
            var entry = new TrackEntry(trackIndex, animation, loop);
            last.Next = entry;
            if (delay <= 0)
            {
                float duration = last.AnimationEnd;
                if (duration == 0)
                {
                    delay = last.TrackTime;
                }
                else
                {
                    delay += last.Loop ? duration * (1 + (int)(last.TrackTime / duration)) : Math.Max(duration, last.TrackTime);
                }
            }
            entry.Delay = delay;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < Tracks.Count)
            {
                Tracks.Items[trackIndex] = null;
            }
        }

        // Advances every track; Complete is sent when an entry reaches its end (each loop for looping ones),
        // and a queued entry takes over once the time of the one before reaches its delay.
        public void Update(float delta)
        {
            for (int i = 0; i < Tracks.Count; i++)
            {
                var current = Tracks.Items[i];
                if (current == null)
                {
                    continue;
                }
                float d = delta;
                if (current.Delay > 0)
                {
                    current.Delay -= d;
                    if (current.Delay > 0)
                    {
                        continue;
                    }
                    d = -current.Delay;
                    current.Delay = 0;
                }
                while (true)
                {
                    float last = current.lastTime, end = current.AnimationEnd;
                    current.TrackTime += d;
                    current.lastTime = current.TrackTime;
                    bool complete = current.Loop
                        ? end <= 0 || (int)(current.TrackTime / end) > (int)(Math.Max(last, 0) / end)
                        : last < end && current.TrackTime >= end;
                    if (complete)
                    {
                        // Complete is queued during Update here, so Update alone is enough to get
                        // it. The Spine runtime queues it when Apply(skeleton) runs, and this stub
                        // has no Apply.
                        queue.Add(current);
                    }
                    var next = current.Next;
                    if (next == null || current.TrackTime < next.Delay)
                    {
                        break;
                    }
                    d = current.TrackTime - next.Delay;
                    next.Delay = 0;
                    Tracks.Items[i] = current = next;
                }
            }
            Drain();
        }

        void Drain()
        {
            if (draining)
            {
                return;
            }
            draining = true;
            try
            {
                for (int i = 0; i < queue.Count; i++)
                {
                    var entry = queue[i];
                    entry.OnComplete();
                    Complete?.Invoke(entry);
                }
            }
            finally
            {
                queue.Clear();
                draining = false;
            }
        }

        // Drops the notifications not sent yet (listeners stay).
        public void ClearListenerNotifications()
        {
            queue.Clear();
        }
    }
}
