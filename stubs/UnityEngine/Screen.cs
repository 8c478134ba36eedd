// Stands in for Unity's engine: the window, cameras, input and the mouse cursor. No display: the host reads them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; private set; }

        // the monitor's size; set: host's part
        public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080 };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    // An orthographic camera, looking along +z, drawing into its viewport rect of the window.
    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_Depth;
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] float m_OrthographicSize = 5f;

        public float depth { get => m_Depth; set => m_Depth = value; }
        public Rect rect { get => m_Rect; set => m_Rect = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        Rect PixelRect => new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height);
        float HalfWidth => m_OrthographicSize * PixelRect.width / PixelRect.height;

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = PixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position), c = transform.position;
            return new Vector3(c.x + (v.x * 2f - 1f) * HalfWidth, c.y + (v.y * 2f - 1f) * m_OrthographicSize, c.z + position.z);
        }

        // host's part: where a world point shows in the window
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect r = PixelRect;
            Vector3 c = transform.position;
            return new Vector3(r.x + ((position.x - c.x) / HalfWidth + 1f) / 2f * r.width,
                r.y + ((position.y - c.y) / m_OrthographicSize + 1f) / 2f * r.height, position.z - c.z);
        }
    }

    public enum KeyCode { RightShift = 303, LeftShift = 304 }

    // The host sets the mouse and keys; a button's press shows in GetMouseButtonDown for the next frame only.
    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetKey(KeyCode key) => keys.Contains(key);

        // host's part
        public static void SetMouseButton(int button, bool pressed)
        {
            down[button] |= pressed && !held[button];
            held[button] = pressed;
        }

        // host's part
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) keys.Add(key);
            else keys.Remove(key);
        }

        internal static void EndFrame() => Array.Clear(down);

        internal static void Reset()
        {
            Array.Clear(held);
            Array.Clear(down);
            keys.Clear();
            mousePosition = new Vector3();
        }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        // host's part: the texture last set, null for the system's own
        public static Texture2D current { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => current = texture;
    }
}
