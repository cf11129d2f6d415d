// Stand-in for the Unity engine's immediate-mode GUI and gizmos (UnityEngine), for running the game's scripts without Unity.
namespace UnityEngine
{
    // Draws nothing: label and button texts go to EngineHost.GuiLabels, and a button reports the
    // click that the host asked for with EngineHost.ClickGuiButton.
    public static class GUI
    {
        public static int depth;
        public static Color color = Color.white;

        public static void DrawTexture(Rect position, Texture image) { }

        public static bool Button(Rect position, string text) { return EngineHost.GuiButton(text); }
    }

    public static class GUILayout
    {
        public static void Label(string text) { EngineHost.GuiLabels.Add(text); }
    }

    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
