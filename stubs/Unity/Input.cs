// Stand-in for the engine's input: the host feeds touches and keys (by name) frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> touches = new List<Touch>();
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> down = new HashSet<string>();
        static readonly HashSet<string> up = new HashSet<string>();

        public static int touchCount { get { return touches.Count; } }

        // The device's tilt in g; lying flat, face up.
        public static Vector3 acceleration { get; private set; } = new Vector3(0f, 0f, -1f);

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return GetKeyDown(key.ToString());
        }

        public static bool GetKeyDown(string name)
        {
            return down.Contains(name);
        }

        public static bool GetKeyUp(string name)
        {
            return up.Contains(name);
        }

        // The host's side: a touch of one finger in this frame, in screen pixels.
        public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            int i = touches.FindIndex(t => t.fingerId == fingerId);
            Vector2 delta = i < 0 ? Vector2.zero : position - touches[i].position;
            Touch touch = new Touch { fingerId = fingerId, position = position, deltaPosition = delta, phase = phase };
            if (i < 0)
                touches.Add(touch);
            else
                touches[i] = touch;
        }

        // The host's side: the accelerometer's reading from this frame on.
        public static void SetAcceleration(Vector3 value)
        {
            acceleration = value;
        }

        public static void PressKey(string name)
        {
            if (held.Add(name))
                down.Add(name);
        }

        public static void ReleaseKey(string name)
        {
            if (held.Remove(name))
                up.Add(name);
        }

        // After a frame: a touch that began or moved stays still; one that ended is gone.
        internal static void NextFrame()
        {
            touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touches.Count; i++)
            {
                Touch t = touches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                touches[i] = t;
            }
            down.Clear();
            up.Clear();
        }

        internal static void Clear()
        {
            touches.Clear();
            acceleration = new Vector3(0f, 0f, -1f);
            held.Clear();
            down.Clear();
            up.Clear();
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default
    }

    // The on-screen keyboard: the one opened last is visible while it is active.
    public class TouchScreenKeyboard
    {
        static TouchScreenKeyboard shown;

        public bool active { get; set; }
        public string text { get; set; }

        public static bool visible { get { return shown != null && shown.active; } }

        // The host's side: the player types into the open keyboard and closes it.
        public static void Type(string text)
        {
            if (shown != null)
            {
                shown.text = text;
                shown.active = false;
            }
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection = true)
        {
            shown = new TouchScreenKeyboard { active = true, text = text };
            return shown;
        }
    }
}
