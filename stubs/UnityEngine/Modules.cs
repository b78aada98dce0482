// Stand-in for the Unity engine's modules that the game calls: time, input, screen, application, PlayerPrefs (in memory),
// Debug, audio (prints what is played), sprites and renderers (render nothing), particles, 2D colliders and queries (no
// simulation: the host reports contacts), camera, scenes and the editor attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        /// <summary>
        /// Time moves only when Advance is called, by Engine.FrameTime per call rather than by the
        /// wall clock as in Unity; a timeScale of 0 freezes time but not unscaledTime.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Engine.FrameTime;
            deltaTime = Engine.FrameTime * timeScale;
            time += deltaTime;
            unscaledTime += Engine.FrameTime;
        }

        internal static void Reset()
        {
            timeScale = 1;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
        }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static bool mouse;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouse;
        // Host events: a key or mouse button 0 is down during the next frame.
        public static void Key(KeyCode key)
        {
            keys.Add(key);
            Engine.Frame();
        }
        public static void Click(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            mouse = true;
            Engine.Frame();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed portrait size and dpi, and writable, where Unity reports the device's values as
        /// read-only.
        /// </summary>
        public static int width = 1080, height = 1920;
        public static float dpi { get; set; } = 420;
        public static int sleepTimeout { get; set; }
    }

    public enum SystemLanguage { English, Russian, Unknown }

    public static class Application
    {
        /// <summary>
        /// Only English or Russian, taken from the current UI culture, while Unity reports the
        /// device language and has many more values.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.Name.StartsWith("ru") ? SystemLanguage.Russian : SystemLanguage.English;
        public static void OpenURL(string url) => Engine.Log("url: " + url);
        public static void Quit()
        {
            Engine.Log("quit");
            Engine.Quit();
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log("log: " + message);
        public static void LogWarning(object message) => Engine.Log("warning: " + message);
        public static void LogError(object message) => Engine.Log("error: " + message);
    }

    public sealed class AudioClip : Object
    {
        public float length;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute, playOnAwake = true;
        public float volume = 1, pitch = 1;
        bool playing;
        float startTime;
        public bool isPlaying => playing && (loop || Time.unscaledTime - startTime < clip.length);
        public void Play()
        {
            playing = true;
            startTime = Time.unscaledTime;
            Engine.Log("sound: " + clip?.name + (mute ? " (muted)" : ""));
        }
        public void Stop() => playing = false;
        /// <summary>
        /// Pause only clears the flag, as Stop does, and this stub has no UnPause.
        /// </summary>
        public void Pause() => playing = false;
    }

    public sealed class Sprite : Object { }

    public class Renderer : Component { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection;
    }

    public sealed class ParticleSystem : Component
    {
        readonly List<ParticleCollisionEvent> events = new List<ParticleCollisionEvent>();
        /// <summary>
        /// The go argument is ignored: every call returns the single event from the last Collide,
        /// while Unity returns the events for that object.
        /// </summary>
        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            collisionEvents.AddRange(events);
            return events.Count;
        }
        // Host event: the particles hit other at the given point.
        public void Collide(GameObject other, Vector3 at)
        {
            events.Clear();
            events.Add(new ParticleCollisionEvent { intersection = at });
            Engine.Message(gameObject, "OnParticleCollision", other);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public sealed class CapsuleCollider2D : Collider2D { }

    public enum ForceMode2D { Force, Impulse }

    public sealed class Rigidbody2D : Component
    {
        public bool simulated = true;
        /// <summary>
        /// Empty here, so no force is applied, unlike Unity, which applies it to the body.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) { }
    }

    public struct ContactPoint2D
    {
        public Vector2 point, normal;
        public float normalImpulse;
    }

    public sealed class Collision2D
    {
        public GameObject gameObject;
        public Collider2D collider;
        public ContactPoint2D[] contacts;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        // The project's layers are defined on first use, from index 8 on.
        public static int NameToLayer(string layerName)
        {
            // An unknown name is given the next free index here instead of -1 as in Unity.
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }
    }

    public static class Physics2D
    {
        // Contacts come from the host: a contact between two objects is sent as trigger or collision messages to both.
        public static void Contact(GameObject a, GameObject b)
        {
            Collider2D ca = a.GetComponent<Collider2D>(), cb = b.GetComponent<Collider2D>();
            if (!ca || !cb || !ca.enabled || !cb.enabled || !a.activeInHierarchy || !b.activeInHierarchy
                || a.GetComponent<Rigidbody2D>()?.simulated == false || b.GetComponent<Rigidbody2D>()?.simulated == false) return;
            if (ca.isTrigger || cb.isTrigger)
            {
                Engine.Message(a, "OnTriggerEnter2D", cb);
                Engine.Message(b, "OnTriggerEnter2D", ca);
                return;
            }
            Vector2 pa = a.transform.position, pb = b.transform.position;
            Engine.Message(a, "OnCollisionEnter2D", Hit(b, cb, (pa + pb) / 2, (pa - pb).normalized));
            Engine.Message(b, "OnCollisionEnter2D", Hit(a, ca, (pa + pb) / 2, (pb - pa).normalized));
        }

        /// <summary>
        /// The contact point is the midpoint of the two positions, the normal points from the other
        /// object towards the receiver, and the impulse is always 5, where Unity takes all three
        /// from the simulation.
        /// </summary>
        static Collision2D Hit(GameObject other, Collider2D c, Vector2 point, Vector2 normal) => new Collision2D
        {
            gameObject = other, collider = c,
            contacts = new[] { new ContactPoint2D { point = point, normal = normal, normalImpulse = 5 } }
        };

        /// <summary>
        /// Both queries see only enabled circle colliders on layers in the mask, with the radius
        /// scaled by the larger lossy scale axis; Unity also hits other collider shapes.
        /// </summary>
        static IEnumerable<(CircleCollider2D c, Vector2 centre, float r)> Circles(int layerMask) =>
            Object.FindObjectsOfType<CircleCollider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                .Select(c => (c, (Vector2)c.transform.position, c.radius * Math.Max(Math.Abs(c.transform.lossyScale.x), Math.Abs(c.transform.lossyScale.y))));

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D { distance = float.MaxValue };
            var d = direction.normalized;
            foreach (var (c, centre, r) in Circles(layerMask))
            {
                var oc = origin - centre;
                float b = oc.x * d.x + oc.y * d.y, disc = b * b - (oc.x * oc.x + oc.y * oc.y - r * r);
                if (disc < 0 || -b + MathF.Sqrt(disc) < 0) continue;
                float t = Math.Max(0, -b - MathF.Sqrt(disc));
                if (t <= distance && t < best.distance) best = new RaycastHit2D { collider = c, point = origin + d * t, distance = t };
            }
            return best;
        }

        public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask)
        {
            var best = new RaycastHit2D { distance = float.MaxValue };
            foreach (var (c, centre, r) in Circles(layerMask))
            {
                float t = ray.direction.z != 0 ? (c.transform.position.z - ray.origin.z) / ray.direction.z : 0;
                var p = ray.origin + ray.direction * t;
                if (t >= 0 && t <= distance && t < best.distance && ((Vector2)p - centre).magnitude <= r)
                    best = new RaycastHit2D { collider = c, point = p, distance = t };
            }
            return best;
        }
    }

    // Orthographic, looking along +z.
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;
        /// <summary>
        /// Takes the first enabled camera found, not the one tagged MainCamera as Unity does.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = orthographicSize / (Screen.height / 2f);
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
    }

    public class AsyncOperation
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

namespace UnityEngine.Serialization
{
    public sealed class FormerlySerializedAsAttribute : System.Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name, int buildIndex, int handle) { this.name = name; this.buildIndex = buildIndex; this.handle = handle; }
        internal readonly int handle;
        public string name { get; }
        public int buildIndex { get; }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Engine.activeScene;
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.LoadLater(sceneBuildIndex);
    }
}
