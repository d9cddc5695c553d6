// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle, FontStyle). Nothing is
// drawn here: the calls are accepted, the styles keep their settings and a window runs its contents.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
    }

    public class GUIStyle
    {
        public GUIStyle() { }

        /// <summary>A copy of <paramref name="other"/>'s settings.</summary>
        public GUIStyle(GUIStyle other) => fontStyle = other?.fontStyle ?? FontStyle.Normal;

        public FontStyle fontStyle { get; set; }
    }

    public sealed class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();

        public delegate void WindowFunction(int id);

        /// <summary>Would let the window be dragged by its title; there is no pointer here.</summary>
        public static void DragWindow() { }
    }

    public static class GUILayout
    {
        /// <summary>Would draw a label in the current layout; the stand-in has no screen to draw on.</summary>
        public static void Label(string text, GUIStyle style) { }

        /// <summary>Runs the window's contents, as each GUI pass does, and keeps its place.</summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text)
        {
            func(id);
            return screenRect;
        }
    }
}
