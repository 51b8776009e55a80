// Stand-in for the Unity engine: Input (touches injected by the host; no keyboard or mouse device).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Queue<(Vector2 pos, TouchPhase phase)> pending = new Queue<(Vector2, TouchPhase)>();
        static Touch cur;
        static bool down;
        static int frame = -1;
        static Vector2 lastPos;

        // Host API: queue a touch event; each queued event is seen for one frame, in order.
        public static void SimulateTouch(Vector2 position, TouchPhase phase) => pending.Enqueue((position, phase));
        public static void ClearTouches() { pending.Clear(); down = false; }

        static void Refresh()
        {
            if (frame == Time.frameCount) return;
            frame = Time.frameCount;
            if (pending.Count > 0)
            {
                var (pos, phase) = pending.Dequeue();
                bool began = phase == TouchPhase.Began || !down;
                cur = new Touch
                {
                    position = pos, phase = began ? TouchPhase.Began : phase,
                    deltaPosition = began ? Vector2.zero : pos - cur.position
                };
                down = true;
                lastPos = pos;
            }
            else if (down)
            {
                if (cur.phase == TouchPhase.Ended || cur.phase == TouchPhase.Canceled) down = false;
                else { cur.phase = TouchPhase.Stationary; cur.deltaPosition = Vector2.zero; }
            }
        }

        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// At most one touch exists here and multiTouchEnabled changes nothing, unlike Unity, which
        /// reports every finger on the screen.
        /// </summary>
        public static int touchCount { get { Refresh(); return down ? 1 : 0; } }
        public static Touch[] touches { get { Refresh(); return down ? new[] { cur } : new Touch[0]; } }
        public static Touch GetTouch(int index)
        {
            Refresh();
            if (!down || index != 0) throw new System.ArgumentException("Index out of bounds.");
            return cur;
        }

        // The mouse follows the touch, as the engine simulates it on touch screens.
        public static Vector3 mousePosition { get { Refresh(); return lastPos; } }
        public static bool GetMouseButton(int button) { Refresh(); return button == 0 && down && cur.phase != TouchPhase.Ended && cur.phase != TouchPhase.Canceled; }
        public static bool GetMouseButtonDown(int button) { Refresh(); return button == 0 && down && cur.phase == TouchPhase.Began; }
        public static float GetAxis(string axisName)
        {
            Refresh();
            if (!down) return 0f;
            if (axisName == "Mouse X") return cur.deltaPosition.x * 0.1f;
            if (axisName == "Mouse Y") return cur.deltaPosition.y * 0.1f;
            // Unity throws an ArgumentException for an axis that is not set up, while this stub
            // returns 0 for any name but the two mouse axes.
            return 0f;
        }

        /// <summary>
        /// These always return false in this stub, since no keyboard is simulated.
        /// </summary>
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Escape = 27, C = 99, G = 103, R = 114, S = 115,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftShift = 304
    }

    public class TouchScreenKeyboard
    {
        public TouchScreenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            this.text = text ?? "";
            active = true;
        }

        /// <summary>
        /// The keyboard options are ignored and no keyboard appears, and done stays false unless it
        /// is set from inside this assembly.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "") =>
            new TouchScreenKeyboard(text, keyboardType, autocorrection, multiline, secure, alert, textPlaceholder);

        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; internal set; }
    }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
}
