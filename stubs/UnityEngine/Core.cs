// Stand-in for the Unity engine's object model (Object, GameObject, Component, MonoBehaviour, Transform, ScriptableObject):
// destroyed objects equal null, Awake/OnEnable/Start/Update/OnDisable/OnDestroy messages as the engine sends them, and
// Instantiate cloning a hierarchy. The frame loop that plays the engine's part is in Engine.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        static bool Alive(Object o) => (object)o != null && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.sceneRef = Engine.ddolScene;
        }

        public static T Instantiate<T>(T original, Transform parent = null) where T : Object => Engine.Clone(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var clone = Engine.Clone(original, null);
            var t = clone as Transform ?? (clone as GameObject)?.transform ?? (clone as Component).transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true, asset;
        internal Scene? sceneRef;
        internal event Action onDisable, onDestroy;
        public int layer;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            sceneRef = Engine.activeScene;
            Engine.objects.Add(this);
            transform = (Transform)AddComponent(typeof(RectTransform));
        }

        public Scene scene => transform.root.gameObject.sceneRef ?? default;
        public bool activeSelf => self;
        public bool activeInHierarchy => !destroyed && self && (transform.parent ? transform.parent.gameObject.activeInHierarchy : !asset);

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool before = activeInHierarchy;
            self = value;
            Engine.ActivationChanged(this, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            Engine.Fill(c, 0);
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy && !Engine.loading) Engine.Activate(mb);
            return c;
        }

        public GameObject gameObject => this;
        public T GetComponent<T>() => components.Where(c => c).OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() =>
            Engine.Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T[] GetComponents<T>() => components.Where(c => c).OfType<T>().ToArray();

        // A name with '/' is a path: the object and then its parents, back to front, bear those names.
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.activeInHierarchy && Named(g.transform, name.Split('/')));
        static bool Named(Transform t, string[] path) =>
            t && t.name == path[^1] && (path.Length == 1 || Named(t.parent, path[..^1]));

        internal void RaiseDisable() => onDisable?.Invoke();
        internal void RaiseDestroy() => onDestroy?.Invoke();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && !Engine.loading)
                {
                    if (value) Engine.Activate(mb); else Engine.Deactivate(mb);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, isOn;
        internal event Action onDisable, onDestroy;
        internal void RaiseDisable() => onDisable?.Invoke();
        internal void RaiseDestroy() => onDestroy?.Invoke();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T));
            so.name = typeof(T).Name;
            Engine.Fill(so, 0);
            Engine.assets.Add(so);
            return so;
        }
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition, localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get => parentT; set => SetParent(value); }
        public Transform root => parentT ? parentT.root : this;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetAsLastSibling()
        {
            if (!parentT) return;
            parentT.children.Remove(this);
            parentT.children.Add(this);
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var (pos, rot, scale) = (position, rotation, lossyScale);
            bool before = gameObject.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p ? p.lossyScale : Vector3.one;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            Engine.ActivationChanged(gameObject, before);
        }

        public Vector3 lossyScale => parentT ? Vector3.Scale(parentT.lossyScale, localScale) : localScale;
        public Vector3 position
        {
            get => parentT ? parentT.TransformPoint(localPosition) : localPosition;
            set => localPosition = parentT ? parentT.InverseTransformPoint(value) : value;
        }
        public Quaternion rotation
        {
            get => parentT ? parentT.rotation * localRotation : localRotation;
            set => localRotation = parentT ? Quaternion.Inverse(parentT.rotation) * value : value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
        }

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
    }

    // Anchors and pivot sit at the centre: the anchored position is the local position, the rect is sizeDelta around it.
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            Engine.objects.SelectMany(g => g.components).Concat(Engine.assets).Where(o => o).OfType<T>().ToArray();

        public static T Load<T>(string path) where T : Object
        {
            var file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + ".wav");
            if (typeof(T) != typeof(AudioClip) || !System.IO.File.Exists(file)) return null;
            var wav = System.IO.File.ReadAllBytes(file);
            float bytesPerSecond = BitConverter.ToInt32(wav, 28);
            return new AudioClip { name = System.IO.Path.GetFileName(path), length = BitConverter.ToInt32(wav, 40) / bytesPerSecond } as T;
        }
    }
}
