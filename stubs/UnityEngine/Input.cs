// Stand-in for the Unity engine: Input (mouse, a single touch, keys) and TouchScreenKeyboard, both fed by the host
// between frames; as on a phone, the touch also drives the mouse (Input.simulateMouseWithTouches).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        // what the host gave since the last frame, and what the current frame sees
        static bool nextDown, nextUp, down, up, held;
        static Touch? nextTouch;
        static Touch[] current = new Touch[0];
        static readonly List<KeyCode> nextKeys = new List<KeyCode>();
        static KeyCode[] keys = new KeyCode[0];

        static Input() => EngineHost.BeforeUpdate += NewFrame;

        static void NewFrame()
        {
            down = nextDown; up = nextUp; nextDown = nextUp = false;
            current = nextTouch.HasValue ? new[] { nextTouch.Value } : new Touch[0];
            nextTouch = null;
            keys = nextKeys.ToArray();
            nextKeys.Clear();
        }

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        public static Touch[] touches => (Touch[])current.Clone();
        public static Touch GetTouch(int index) => current[index];

        public static bool GetKeyUp(KeyCode key) => Array.IndexOf(keys, key) >= 0;
        public static string inputString => "";

        /// <summary>Host: moves the mouse and presses (down) or releases it; seen from the next frame.</summary>
        public static void HostSetMouse(Vector3 pos, bool pressed)
        {
            mousePosition = pos;
            if (pressed && !held) nextDown = true;
            if (!pressed && held) nextUp = true;
            held = pressed;
        }

        /// <summary>Host: one finger on the screen during the next frame (the mouse follows it).</summary>
        public static void HostTouch(Vector2 pos, TouchPhase phase)
        {
            nextTouch = new Touch { position = pos, phase = phase };
            HostSetMouse(pos, phase != TouchPhase.Ended && phase != TouchPhase.Canceled);
        }

        /// <summary>Host: a key pressed and released during the next frame (Escape is the phone's Back key).</summary>
        public static void HostPressKey(KeyCode key) => nextKeys.Add(key);
    }

    public enum TouchScreenKeyboardType { Default, NumbersAndPunctuation, NumberPad }

    public class TouchScreenKeyboard
    {
        /// <summary>Host: the keyboard opened last, to type into.</summary>
        public static TouchScreenKeyboard Current { get; private set; }

        public string text { get; set; }
        public bool active { get; set; } = true;
        public bool done { get; private set; }

        public static bool visible => Current != null && Current.active && !Current.done;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            if (Current != null) Current.active = false;
            return Current = new TouchScreenKeyboard { text = text ?? "" };
        }

        /// <summary>Host: keys typed on the keyboard.</summary>
        public void HostType(string typed) => text += typed;

        /// <summary>Host: the keyboard's Done key.</summary>
        public void HostDone() { done = true; active = false; }
    }
}
