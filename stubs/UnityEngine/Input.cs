// Stand-in for the game engine's Input: one finger, the mouse and keys, fed by the host (SetTouch, SetMouse, PressKey).
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    public static class Input
    {
        static bool sHostTouch, sTouchDown;
        static Vector2 sHostTouchPosition;
        static Touch sTouch;
        static bool sHostMouse, sMouse, sMouseDown;
        static Vector3 sMousePosition;
        static KeyCode sHostKey, sKey;

        /// <summary>Host: the finger is on the screen at a point (bottom-left origin), or lifted.</summary>
        public static void SetTouch(bool down, Vector2 position) { sHostTouch = down; if (down) sHostTouchPosition = position; }
        /// <summary>Host: the left mouse button is held at a point, or released.</summary>
        public static void SetMouse(bool down, Vector2 position) { sHostMouse = down; sMousePosition = position; }
        /// <summary>Host: the key goes down on the next frame.</summary>
        public static void PressKey(KeyCode key) { sHostKey = key; }

        internal static void Reset()
        {
            sHostTouch = sTouchDown = sHostMouse = sMouse = sMouseDown = false;
            sHostKey = sKey = KeyCode.None;
        }

        /// <summary>A held finger is Began, then Moved or Stationary; the frame after it lifts, Ended.</summary>
        internal static void BeginFrame()
        {
            bool lHeld = sTouchDown && sTouch.phase != TouchPhase.Ended;
            if (sHostTouch)
            {
                Vector2 lDelta = lHeld ? sHostTouchPosition - sTouch.position : Vector2.zero;
                sTouch.phase = !lHeld ? TouchPhase.Began : lDelta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
                sTouch.deltaPosition = lDelta;
                sTouch.position = sHostTouchPosition;
                sTouch.tapCount = 1;
                sTouchDown = true;
            }
            else if (lHeld)
            {
                sTouch.phase = TouchPhase.Ended;
                sTouch.deltaPosition = Vector2.zero;
            }
            else sTouchDown = false;
            // As on the phone, the finger also drives the mouse.
            bool lMouse = sHostMouse || sHostTouch;
            if (sHostTouch) sMousePosition = sHostTouchPosition;
            sMouseDown = lMouse && !sMouse;
            sMouse = lMouse;
            sKey = sHostKey;
            sHostKey = KeyCode.None;
        }

        public static int touchCount { get { return sTouchDown ? 1 : 0; } }
        public static Touch GetTouch(int index) { return sTouch; }
        public static Vector3 mousePosition { get { return sMousePosition; } }
        public static bool GetMouseButton(int button) { return button == 0 && sMouse; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && sMouseDown; }
        public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && sKey == key; }
    }
}
