// Stand-in for the Unity engine: Input, fed by the host part before a frame, the main camera, and the
// event system that tells whether a pointer is over a UI element.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Escape,
        Space
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<string> buttonsDown = new HashSet<string>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Touch[] touches { get; private set; } = new Touch[0];

        public static int touchCount { get { return touches.Length; } }

        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        public static bool GetButtonDown(string buttonName)
        {
            return buttonsDown.Contains(buttonName);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = Mathf.Clamp(value, -1f, 1f);
        }

        /// <summary>The button is down during the next frame.</summary>
        public static void PressButton(string buttonName)
        {
            buttonsDown.Add(buttonName);
        }

        /// <summary>The key is down during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        /// <summary>The touches stay until the host sets others.</summary>
        public static void SetTouches(params Touch[] newTouches)
        {
            touches = newTouches.ToArray();
        }

        internal static void EndFrame()
        {
            buttonsDown.Clear();
            keysDown.Clear();
        }

        internal static void Clear()
        {
            axes.Clear();
            EndFrame();
            touches = new Touch[0];
            EventSystems.EventSystem.current.PointersOverUI.Clear();
        }
    }

    /// <summary>An orthographic camera of pixelWidth x pixelHeight pixels that sees orthographicSize units above and below its centre.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int pixelWidth = 800;
        public int pixelHeight = 480;

        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            float unitsPerPixel = 2f * orthographicSize / pixelHeight;
            Vector3 p = transform.position;
            return new Vector3(p.x + (screen.x - pixelWidth / 2f) * unitsPerPixel, p.y + (screen.y - pixelHeight / 2f) * unitsPerPixel, screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            float pixelsPerUnit = pixelHeight / (2f * orthographicSize);
            Vector3 p = transform.position;
            return new Vector3((world.x - p.x) * pixelsPerUnit + pixelWidth / 2f, (world.y - p.y) * pixelsPerUnit + pixelHeight / 2f, 0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>The pointers (finger ids) that the host has put over a UI element.</summary>
        public readonly HashSet<int> PointersOverUI = new HashSet<int>();

        public bool IsPointerOverGameObject(int pointerId)
        {
            return PointersOverUI.Contains(pointerId);
        }
    }
}
