// Stand-in for the Unity engine: immediate-mode GUI and GUIText (nothing is drawn; controls answer their defaults).
namespace UnityEngine
{
    public sealed class GUILayoutOption { }

    public static class GUI
    {
        /// <summary>
        /// No input here: Button always gives false and the slider returns value unchanged.
        /// </summary>
        public static bool Button(Rect position, string text) => false;
        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => value;
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
    }

    public sealed class GUISkin : ScriptableObject { }

    public sealed class GUIText : Behaviour
    {
        Material mat;
        public string text { get; set; } = "";
        public Material material { get => mat ??= new Material((Shader)null) { name = "Font Material" }; set => mat = value; }
    }
}
