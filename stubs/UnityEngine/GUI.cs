// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI buttons, GUI content, clipboard. Not the engine's code.

namespace UnityEngine
{
    public static class GUI
    {
        // The host's part: a click at this GUI point (pixels, origin at the top left), set before a frame,
        // is taken by the first GUI.Button whose rect holds it during OnGUI.
        public static Vector2? HostClick;

        public static bool Button(Rect position, string text)
        {
            if (HostClick == null || !position.Contains(HostClick.Value)) return false;
            HostClick = null;
            return true;
        }
    }

    public class GUIContent
    {
        public string text { get; set; }

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class TextEditor
    {
        bool selected;

        public string text { get; set; } = "";

        public void SelectAll() { selected = true; }

        public void Copy()
        {
            if (selected) GUIUtility.systemCopyBuffer = text;
        }
    }
}
