// Stand-in for the Unity engine: the values, components and engine services that the game's
// scripts call. Each keeps what the scripts set; nothing is drawn, simulated or played aloud.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    // Euler angles in degrees, turned about z, then x, then y, as Unity does.
    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        static Quaternion Axis(float degrees, float ax, float ay, float az)
        {
            var s = (float)Math.Sin(degrees * Math.PI / 360);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(degrees * Math.PI / 360));
        }
        public static Quaternion Euler(Vector3 e) => Axis(e.y, 0, 1, 0) * Axis(e.x, 1, 0, 0) * Axis(e.z, 0, 0, 1);
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        public static Quaternion LookRotation(Vector3 f) =>
            Euler(new Vector3(Degrees(Math.Atan2(-f.y, Math.Sqrt(f.x * f.x + f.z * f.z))), Degrees(Math.Atan2(f.x, f.z)), 0));

        public Vector3 eulerAngles => new Vector3(
            Degrees(Math.Asin(Math.Clamp(-2 * (y * z - w * x), -1, 1))),
            Degrees(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
            Degrees(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));

        static float Degrees(double radians)
        {
            var d = (float)(radians * 180 / Math.PI) % 360;
            return d < 0 ? d + 360 : d;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color black => new Color(0, 0, 0);
        public static Color white => new Color(1, 1, 1);
        // Nearly equal counts as equal, as in Unity.
        public static bool operator ==(Color p, Color q) => Math.Abs(p.r - q.r) + Math.Abs(p.g - q.g) + Math.Abs(p.b - q.b) + Math.Abs(p.a - q.a) < 1e-5f;
        public static bool operator !=(Color p, Color q) => !(p == q);
        public override bool Equals(object o) => o is Color c && this == c;
        public override int GetHashCode() => 0;
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color32(Color c) => new Color32(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
        static byte Byte(float f) => (byte)Math.Round(Math.Clamp(f, 0, 1) * 255);
        public static Color32 Lerp(Color32 p, Color32 q, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Color32((byte)(p.r + (q.r - p.r) * t), (byte)(p.g + (q.g - p.g) * t), (byte)(p.b + (q.b - p.b) * t), (byte)(p.a + (q.a - p.a) * t));
        }
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();
        public static int Range(int min, int max) => generator.Next(min, max);
    }

    // Every frame is one fixed step, so deltaTime is the same inside FixedUpdate and Update.
    public static class Time
    {
        public static float deltaTime => 0.02f;
    }

    public enum KeyCode { None, Escape }

    // Set by the host: the pointer, whether the mouse button is held, the key pressed this frame.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        public static KeyCode keyDown;
        public static bool GetKeyDown(KeyCode key) => key == keyDown;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
        // One world unit to a screen unit.
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + position;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        // The project's own layers, numbered as its layer settings give them.
        public static int NameToLayer(string layerName)
        {
            int i = Array.IndexOf(new[] { "BGCells", "Cells", "Dots" }, layerName);
            return i < 0 ? -1 : 8 + i;
        }
    }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Intersects(Bounds o)
        {
            for (int i = 0; i < 3; i++) if (min[i] > o.max[i] || o.min[i] > max[i]) return false;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // The world box around the turned collider.
        public Bounds bounds
        {
            get
            {
                var r = transform.rotation;
                Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
                var e = Abs(r * new Vector3(size.x / 2, 0, 0)) + Abs(r * new Vector3(0, size.y / 2, 0)) + Abs(r * new Vector3(0, 0, size.z / 2));
                return new Bounds { center = transform.TransformPoint(center), extents = e };
            }
        }
    }

    public static class Physics
    {
        // The nearest box of an active BoxCollider on the mask's layers along the ray.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var box in Object.FindObjectsOfType<BoxCollider>().Where(b => (layerMask & (1 << b.gameObject.layer)) != 0))
            {
                var b = box.bounds;
                float near = 0, far = best;
                for (int i = 0; i < 3; i++)
                {
                    if (direction[i] == 0) { if (origin[i] < b.min[i] || origin[i] > b.max[i]) near = float.PositiveInfinity; continue; }
                    float t1 = (b.min[i] - origin[i]) / direction[i], t2 = (b.max[i] - origin[i]) / direction[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far) { best = near; hitInfo.transform = box.transform; }
            }
            return hitInfo.transform != null;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    // Nothing swings: the joint only keeps what it was given.
    public class HingeJoint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 axis;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    // Keeps the state that was played. A state may carry an event, as a clip does: the message sent
    // to the object once, the given seconds after the state is played.
    public class Animator : Behaviour
    {
        public string state;
        public Dictionary<string, (float time, string message)> events = new Dictionary<string, (float, string)>();
        internal float time;
        internal bool pending;

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            time = 0;
            pending = events.ContainsKey(stateName);
        }
    }

    public class Animation : Behaviour
    {
        public string played;
        public void Play(string animation) => played = animation;
    }

    public class AudioSource : Behaviour
    {
        public bool played;
        public void Play() => played = true;
    }

    // In memory only.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        public static int GetInt(string key) => values.TryGetValue(key, out var v) ? v : 0;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public static class Application
    {
        // The scenes of the build, in order, as the host registers them: each makes its scene's objects.
        public static List<Action> scenes = new List<Action>();
        public static int loadedLevel;
        // Set by Quit; the host's loop ends.
        public static bool quit;
        internal static int? levelToLoad;

        // At the end of the frame the old scene's objects go and the new scene's are made.
        public static void LoadLevel(int index) => levelToLoad = index;
        public static void Quit() => quit = true;
        // No browser: the address is printed.
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    // The handler that the scene wires to the button, as onClick holds it.
    public class Button : Behaviour
    {
        public Action onClick;
    }
}
