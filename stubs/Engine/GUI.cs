// Stand-in of the Unity engine (not Unity): immediate-mode GUI. Nothing is rendered: what a frame
// draws is written as text lines (GUI.drawnLines), and the host presses a button by its label.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        static List<string> current = new List<string>();
        static readonly HashSet<string> pressed = new HashSet<string>();

        /// <summary>(host) What the last frame's OnGUI calls drew, one line each.</summary>
        public static IReadOnlyList<string> drawnLines { get; private set; } = new List<string>();

        /// <summary>(host) The button with this label returns true once, at its next OnGUI.</summary>
        public static void PressButton(string label)
        {
            pressed.Add(label);
        }

        internal static void BeginFrame()
        {
            current = new List<string>();
        }

        internal static void EndFrame()
        {
            drawnLines = current;
        }

        internal static void Write(string line)
        {
            current.Add(line);
        }

        internal static bool TakePress(string label)
        {
            return pressed.Remove(label);
        }

        /// <summary>A missing texture (null, or destroyed as by AssetBundle.Unload(true)) draws nothing.</summary>
        public static void DrawTexture(Rect position, Texture image)
        {
            if (image != null) Write("Texture " + image.name + " " + position);
        }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUI.Write(text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUI.Write("[" + text + "]");
            return GUI.TakePress(text);
        }

        public static void Space(float pixels)
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }
    }
}
