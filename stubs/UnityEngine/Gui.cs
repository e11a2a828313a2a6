// Stands in for the Unity engine's immediate-mode GUI: nothing is drawn, so controls return the values they were given; TextEditor's copy and paste use an in-process clipboard.
namespace UnityEngine
{
    public class GUIContent
    {
        public GUIContent(string text) { this.text = text; }
        public string text { get; set; }
    }

    public class GUILayout
    {
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static void Label(string text) { }
        public static bool Button(string text) { return false; }
        public static string TextField(string text) { return text; }
        public static bool Toggle(bool value, string text) { return value; }
        public static int Toolbar(int selected, string[] texts) { return selected; }
    }

    public class TextEditor
    {
        static string clipboard = "";
        int pos, selectPos;
        public GUIContent content { get; set; } = new GUIContent("");
        public void SelectAll() { selectPos = 0; pos = content.text == null ? 0 : content.text.Length; }
        public void Copy()
        {
            var t = content.text ?? "";
            int a = System.Math.Min(pos, selectPos), b = System.Math.Max(pos, selectPos);
            if (b > a && b <= t.Length) clipboard = t.Substring(a, b - a);
        }
        public bool Paste() { content.text = clipboard; pos = selectPos = clipboard.Length; return clipboard.Length > 0; }
    }
}
