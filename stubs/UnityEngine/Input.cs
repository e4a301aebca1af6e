// Engine stand-in: input that the player or a test feeds (taps, held touches, keys, tilt). Each
// fed event takes effect at the start of the next Engine.Frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Replays queued taps and key presses one frame at a time in BeginFrame, alongside the fingers
    /// set by Hold. Unlike Unity, only mouse button 0 ever reads as pressed, and at most one key
    /// goes down or up per frame.
    /// </summary>
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Menu = 319, Mouse0 = 323, Mouse1 = 324
    }

    public static class Input
    {
        class FrameInput
        {
            public Vector2? press;
            public bool release;
            public KeyCode keyDown;
            public KeyCode keyUp;
        }

        static readonly Queue<FrameInput> _queue = new Queue<FrameInput>();
        static readonly HashSet<KeyCode> _keysHeld = new HashSet<KeyCode>();
        static KeyCode _keyDown, _keyUp;
        static bool _mouseHeld, _mouseDown, _mouseUp;
        static Vector2 _pressPosition;
        static Touch[] _touches = new Touch[0];
        static Vector2[] _held = new Vector2[0];

        /// <summary>
        /// This property is settable here so a test can feed tilt, whereas Unity's
        /// Input.acceleration is read-only.
        /// </summary>
        public static Vector3 acceleration { get; set; }
        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled = true;

        public static int touchCount { get { return _touches.Length; } }
        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
        public static Touch GetTouch(int index) { return _touches[index]; }

        public static bool GetMouseButton(int button) { return button == 0 && _mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && _mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _mouseUp; }

        public static bool GetKey(KeyCode key) { return _keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && _keyDown == key; }
        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && _keyUp == key; }
        public static bool anyKeyDown { get { return _keyDown != KeyCode.None || _mouseDown; } }
        public static bool anyKey { get { return _keysHeld.Count > 0 || _mouseHeld; } }

        /// <summary>
        /// A finger (and the mouse) pressing at a screen point, resting there for a frame, then lifting.
        /// </summary>
        public static void Tap(Vector2 screenPosition)
        {
            _queue.Enqueue(new FrameInput { press = screenPosition });
            _queue.Enqueue(new FrameInput());
            _queue.Enqueue(new FrameInput { release = true });
        }

        /// <summary>
        /// A key pressed for one frame, then released.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            _queue.Enqueue(new FrameInput { keyDown = key });
            _queue.Enqueue(new FrameInput { keyUp = key });
        }

        /// <summary>
        /// Fingers resting on the screen until Hold is called again (with none to lift them).
        /// </summary>
        public static void Hold(params Vector2[] points) { _held = points; }

        internal static void BeginFrame()
        {
            _mouseDown = _mouseUp = false;
            if (_keyUp != KeyCode.None) _keysHeld.Remove(_keyUp);
            _keyDown = _keyUp = KeyCode.None;
            List<Touch> touches = new List<Touch>();
            FrameInput f = _queue.Count > 0 ? _queue.Dequeue() : null;
            if (f != null && f.press.HasValue)
            {
                _pressPosition = f.press.Value;
                mousePosition = new Vector3(_pressPosition.x, _pressPosition.y, 0f);
                _mouseDown = _mouseHeld = true;
                touches.Add(new Touch { fingerId = 0, position = _pressPosition, phase = TouchPhase.Began, tapCount = 1 });
            }
            else if (f != null && f.release)
            {
                _mouseUp = true;
                _mouseHeld = false;
                touches.Add(new Touch { fingerId = 0, position = _pressPosition, phase = TouchPhase.Ended, tapCount = 1 });
            }
            else if (_mouseHeld)
            {
                touches.Add(new Touch { fingerId = 0, position = _pressPosition, phase = TouchPhase.Stationary, tapCount = 1 });
            }
            if (f != null && f.keyDown != KeyCode.None)
            {
                _keyDown = f.keyDown;
                _keysHeld.Add(f.keyDown);
            }
            if (f != null && f.keyUp != KeyCode.None) _keyUp = f.keyUp;
            for (int i = 0; i < _held.Length; i++)
                touches.Add(new Touch { fingerId = i + 1, position = _held[i], phase = TouchPhase.Stationary, tapCount = 1 });
            _touches = touches.ToArray();
        }

        internal static void Reset()
        {
            _queue.Clear();
            _keysHeld.Clear();
            _keyDown = _keyUp = KeyCode.None;
            _mouseHeld = _mouseDown = _mouseUp = false;
            _touches = new Touch[0];
            _held = new Vector2[0];
            acceleration = Vector3.zero;
            mousePosition = Vector3.zero;
        }
    }
}
