/*
 * Swaps the texture drawn by one Spine slot at runtime. Three seconds after Start, it clones the
 * slot's mesh attachment and points the clone at an atlas region built around the whole texture.
 * That region gets a copy of the inspector material showing the texture, and the clone is assigned
 * back to the slot.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class SpineChangeSkin : MonoBehaviour {
    public string slot = "Lleg";
    public Material material;
    public Texture2D texture;
    public Sprite sprite;
    private Material m;

    void Awake () {
    }

    void Start () {
        SkeletonAnimation _skeletonAnimation = GetComponent<SkeletonAnimation>();
        DoTw.DelayCall(3, () => {
            m = CreateMeshAttachmentByTexture(_skeletonAnimation.skeleton.FindSlot(slot), texture);
        });
    }

    // Update is called once per frame
    void Update () {
    }

    void SetSkin () {
    }

    /// <summary>
    /// Builds a region covering the full texture on a fresh page with no rotation and clamped
    /// wrapping, so UVs span the entire image rather than a packed sub-rectangle.
    /// </summary>
    private AtlasRegion CreateRegion (Texture2D texture) {
        var region = new AtlasRegion();
        region.width = texture.width;
        region.height = texture.height;
        region.originalWidth = texture.width;
        region.originalHeight = texture.height;
        region.rotate = false;
        region.page = new AtlasPage();
        region.page.name = texture.name;
        region.page.width = texture.width;
        region.page.height = texture.height;
        region.page.uWrap = TextureWrap.ClampToEdge;
        region.page.vWrap = TextureWrap.ClampToEdge;
        return region;
    }

    /// <summary>
    /// Changes the slot's existing region attachment in place rather than cloning it. It sets UVs
    /// to the full 0..1 range and uses a new material built from the Spine/Skeleton shader.
    /// </summary>
    private Material CreateRegionAttachmentByTexture (Slot slot, Texture2D texture) {
        if (slot == null)
            return null;
        if (texture == null)
            return null;
        var attachmentExists = slot.Attachment as RegionAttachment;
        if (attachmentExists == null)
            return null;
        attachmentExists.RendererObject = CreateRegion(texture);
        attachmentExists.SetUVs(0, 1, 1, 0, false);
        var materialClone = new Material(Shader.Find("Spine/Skeleton"));
        materialClone.mainTexture = texture;
        (attachmentExists.RendererObject as AtlasRegion).page.rendererObject = materialClone;
        slot.Attachment = attachmentExists;
        return materialClone;
    }

    // 替换mesh attachment,但mesh顶点uv需手动调制
    private Material CreateMeshAttachmentByTexture (Slot slot, Texture2D texture) {
        if (slot == null)
            return null;
        var attachmentExists = slot.Attachment as MeshAttachment;
        if (attachmentExists == null || texture == null)
            return null;
        // Cloning leaves the original attachment untouched, and UpdateUVs recomputes the clone's
        // UVs from the new full-texture region.
        var attachmentClone = attachmentExists.Clone();
        attachmentClone.RendererObject = CreateRegion(texture);
        attachmentClone.UpdateUVs();
        var materialClone = new Material(material);
        materialClone.mainTexture = texture;
        (attachmentClone.RendererObject as AtlasRegion).page.rendererObject = materialClone;
        slot.Attachment = attachmentClone;
        return materialClone;
    }
}
