// Stand-in for Unity's Input: keys and touches (one finger or two) that the host sets for a single frame
// (Engine.PressKey, Engine.SetTouch); a frame's touches stay readable until the next frame begins, when the
// host delivers UICamera's messages for them. There is no mouse: buttons are up and mousePosition is zero.
// Not done: axes, finger ids, touches simulating the mouse.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> sPendingKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> sKeys = new HashSet<KeyCode>();
        internal static Touch[] sPendingTouches, sTouches = new Touch[0];

        public static bool GetKeyDown(KeyCode key) { return sKeys.Contains(key); }
        public static bool GetKey(KeyCode key) { return sKeys.Contains(key); }
        public static int touchCount { get { return sTouches.Length; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= sTouches.Length)
                throw new System.ArgumentException("Index out of bounds.");
            return sTouches[index];
        }

        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }

        internal static void BeginFrame()
        {
            sKeys.UnionWith(sPendingKeys);
            sPendingKeys.Clear();
            sTouches = sPendingTouches ?? new Touch[0];
            sPendingTouches = null;
        }

        internal static void EndFrame()
        {
            sKeys.Clear();
        }

        internal static void Clear()
        {
            sPendingKeys.Clear();
            sPendingTouches = null;
            sTouches = new Touch[0];
            EndFrame();
        }
    }

    public struct Touch
    {
        readonly Vector2 mPosition;
        readonly TouchPhase mPhase;

        internal Touch(Vector2 position, TouchPhase phase)
        {
            mPosition = position;
            mPhase = phase;
        }

        public Vector2 position { get { return mPosition; } }
        public TouchPhase phase { get { return mPhase; } }
    }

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
        Escape = 27,
        Space = 32
    }
}
