// Stand-in for TextMesh Pro (TMPro): the world-space text component. Not TextMesh Pro's code.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshPro : MaskableGraphic
    {
        public string text { get; set; } = "";
    }
}
