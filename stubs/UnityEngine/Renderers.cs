// Stand-in for the Unity engine (UnityEngine): renderers and sprites as data. Not the engine's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class Renderer : Component
    {
        Material mat;
        [NonSerialized] bool matOwned;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        // Reading gives this renderer its own copy of a shared material, as the engine does.
        public Material material
        {
            get
            {
                if (!matOwned && mat != null)
                {
                    mat = new Material(mat) { name = mat.name + " (Instance)" };
                    matOwned = true;
                }
                return mat;
            }
            set { mat = value; matOwned = true; }
        }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // World-space box around a local-space box.
        protected Bounds ToWorld(Bounds local)
        {
            Vector3 mn = local.min, mx = local.max;
            var b = new Bounds(transform.TransformPoint(mn), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
            return b;
        }
    }

    /// <summary>
    /// With no mesh, the bounds stay the zero-size box at the transform position, unlike Unity,
    /// where a MeshRenderer's bounds come from its mesh.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        Sprite spr;
        SpriteDrawMode mode;

        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }

        // In the simple mode the size follows the sprite; the sliced and tiled modes keep their own.
        public Sprite sprite
        {
            get { return spr; }
            set
            {
                spr = value;
                if (mode == SpriteDrawMode.Simple && value != null) size = value.bounds.size;
            }
        }

        public SpriteDrawMode drawMode { get { return mode; } set { mode = value; } }

        public override Bounds bounds
        {
            get
            {
                if (spr == null) return base.bounds;
                var b = spr.bounds;
                if (mode != SpriteDrawMode.Simple)
                {
                    Vector3 s = b.size, c = b.center;
                    b = new Bounds(new Vector3(s.x == 0 ? 0 : c.x * size.x / s.x, s.y == 0 ? 0 : c.y * size.y / s.y, 0), new Vector3(size.x, size.y, 0));
                }
                return ToWorld(b);
            }
        }
    }

    public class LineRenderer : Renderer
    {
        List<Vector3> points = new List<Vector3> { Vector3.zero, new Vector3(0, 0, 1) };

        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;


        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Count)
            {
                Debug.LogError("SetPosition index out of bounds!");
                return;
            }
            points[index] = position;
        }

        public Vector3 GetPosition(int index) { return points[index]; }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }

        public override Bounds bounds
        {
            get
            {
                // The line width is left out of this box, unlike Unity, whose bounds cover the
                // drawn line and its width.
                if (points.Count == 0) return base.bounds;
                var b = new Bounds(World(points[0]), Vector3.zero);
                foreach (var p in points) b.Encapsulate(World(p));
                return b;
            }
        }

        Vector3 World(Vector3 p) { return useWorldSpace ? p : transform.TransformPoint(p); }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        // Local box: the rect in units, placed so the normalized pivot sits at the origin.
        public Bounds bounds { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var s = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pixelsPerUnit = pixelsPerUnit,
                bounds = new Bounds(new Vector3((0.5f - pivot.x) * s.x, (0.5f - pivot.y) * s.y, 0), s),
            };
        }
    }
}
