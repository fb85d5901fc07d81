// Stand-in for UnityEngine.Input: keys "pressed" by a test or the start count as released this frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();

        static Input()
        {
            PlayerLoop.OnReset += () => released.Clear();
        }

        public static bool multiTouchEnabled = true;

        // Host hook: the key goes down and up within the current frame (GetKeyUp true until EndFrame).
        public static void PressKey(KeyCode key)
        {
            released.Add(key);
        }

        // Host hook: called by the player loop at the end of each frame.
        public static void EndFrame()
        {
            released.Clear();
        }

        public static bool GetKeyUp(KeyCode key) => released.Contains(key);
    }
}
