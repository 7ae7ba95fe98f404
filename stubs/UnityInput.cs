// Stand-in for the Unity engine's input (UnityEngine.Input): the host sets the keys and touches
// between frames; a key pressed is down for one frame and reported up in the next.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The numbers of this enum differ from Unity's KeyCode. Unity's Mouse1 onward follow Mouse0,
    /// but only Mouse0 is named here, so GetMouseButton(1) checks a value with no name.
    /// </summary>
    public enum KeyCode { None, Space, P, T, Escape, UpArrow, DownArrow, RightArrow, LeftArrow, PageUp, PageDown, LeftShift, Mouse0 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// This has public fields where Unity has properties, and only three of Unity's touch members,
    /// so deltaPosition, tapCount and the like are absent.
    /// </summary>
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> ms_held = new HashSet<KeyCode>(), ms_down = new HashSet<KeyCode>(),
            ms_up = new HashSet<KeyCode>(), ms_pressed = new HashSet<KeyCode>();
        static readonly List<Touch> ms_touches = new List<Touch>();

        public static bool GetKey(KeyCode key) => ms_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => ms_down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => ms_up.Contains(key);
        /// <summary>Mouse buttons count, as in Unity.</summary>
        public static bool anyKey => ms_held.Count > 0;
        public static bool anyKeyDown => ms_down.Count > 0;
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static int touchCount => ms_touches.Count;
        public static Touch GetTouch(int index) => ms_touches[index];

        public static void Hold(KeyCode key)
        {
            if (ms_held.Add(key)) ms_down.Add(key);
        }

        public static void Release(KeyCode key)
        {
            if (ms_held.Remove(key)) ms_up.Add(key);
        }

        /// <summary>Down for the next frame only.</summary>
        public static void Press(KeyCode key)
        {
            Hold(key);
            ms_pressed.Add(key);
        }

        /// <summary>The finger touches, or moves to, the screen point.</summary>
        public static void SetTouch(int fingerId, Vector2 position)
        {
            int i = ms_touches.FindIndex(t => t.fingerId == fingerId);
            var touch = new Touch { fingerId = fingerId, position = position, phase = i < 0 ? TouchPhase.Began : TouchPhase.Moved };
            if (i < 0) ms_touches.Add(touch);
            else ms_touches[i] = touch;
        }

        /// <summary>The finger leaves the screen: Ended for one frame, then gone.</summary>
        public static void Lift(int fingerId)
        {
            int i = ms_touches.FindIndex(t => t.fingerId == fingerId);
            if (i >= 0) ms_touches[i] = new Touch { fingerId = fingerId, position = ms_touches[i].position, phase = TouchPhase.Ended };
        }

        internal static void EndFrame()
        {
            ms_down.Clear();
            ms_up.Clear();
            foreach (var key in ms_pressed) Release(key);
            ms_pressed.Clear();
            ms_touches.RemoveAll(t => t.phase == TouchPhase.Ended);
            for (int i = 0; i < ms_touches.Count; i++)
                ms_touches[i] = new Touch { fingerId = ms_touches[i].fingerId, position = ms_touches[i].position, phase = TouchPhase.Stationary };
        }

        internal static void Clear()
        {
            ms_held.Clear();
            ms_down.Clear();
            ms_up.Clear();
            ms_pressed.Clear();
            ms_touches.Clear();
        }
    }
}
