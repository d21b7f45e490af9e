// Stand-in for UnityEngine.GameObject: a named object in the scene with a Transform and components.
// Objects made from a placeholder prefab "grow": Find creates a missing child, GetComponent adds a missing component.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>The roots of the running scene, in the order they were made.</summary>
        internal static readonly List<GameObject> roots = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool grows;
        internal bool dontDestroyOnLoad;
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool rect, bool grows, bool asset = false, bool active = true)
        {
            this.name = name;
            this.grows = grows;
            isAsset = asset;
            _activeSelf = active;
            AttachComponent(rect ? new RectTransform() : new Transform());
            if (!asset)
            {
                roots.Add(this);
            }
        }

        /// <summary>A placeholder prefab: not in the scene; its instances grow what the code asks of them.</summary>
        internal static GameObject Prefab(string name)
        {
            return new GameObject(name, true, true, true);
        }

        internal bool isAsset;

        public Transform transform { get; internal set; }

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted; Unity rejects a tag that is not defined in the Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any number is accepted; Unity allows only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get => _activeSelf;
            internal set => _activeSelf = value;
        }

        public bool activeInHierarchy => _activeSelf && (transform.parent == null ? !isAsset : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            if (!value && before)
            {
                Deactivate();
            }
            _activeSelf = value;
            if (value && activeInHierarchy)
            {
                Activate();
            }
        }

        /// <summary>Sends Awake and OnEnable to this now active hierarchy.</summary>
        internal void Activate()
        {
            foreach (GameObject go in SelfAndDescendants().Where(g => g.activeInHierarchy).ToList())
            {
                foreach (Component c in go.components.ToArray())
                {
                    (c as MonoBehaviour)?.Awaken();
                }
            }
            foreach (GameObject go in SelfAndDescendants().Where(g => g.activeInHierarchy).ToList())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && b.enabled && go.activeInHierarchy)
                    {
                        b.BecomeEnabled();
                    }
                }
            }
        }

        /// <summary>Sends OnDisable to this hierarchy, which is about to become inactive.</summary>
        internal void Deactivate()
        {
            foreach (GameObject go in SelfAndDescendants().Where(g => g.activeInHierarchy).ToList())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && b.enabled)
                    {
                        b.BecomeDisabled();
                    }
                }
            }
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
            {
                foreach (GameObject go in child.gameObject.SelfAndDescendants())
                {
                    yield return go;
                }
            }
        }

        #region Components

        internal void AttachComponent(Component component)
        {
            component.gameObject = this;
            component.name = name;
            if (component is Transform t)
            {
                if (transform != null)
                {
                    transform.MoveTo(t);
                    components.Remove(transform);
                }
                transform = t;
                components.Insert(0, t);
                return;
            }
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform) || (componentType == typeof(RectTransform) && transform is RectTransform))
            {
                return transform;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1 })
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            // There is no DisallowMultipleComponent check here, so a second such component is
            // added; Unity refuses it.
            var component = (Component)Activator.CreateInstance(componentType, true);
            InitSerializedFields(component);
            AttachComponent(component);
            if (activeInHierarchy && component is MonoBehaviour mb)
            {
                mb.Awaken();
                if (mb.enabled && activeInHierarchy)
                {
                    mb.BecomeEnabled();
                }
            }
            else if (activeInHierarchy && component is Behaviour b && b.enabled)
            {
                b.BecomeEnabled();
            }
            return component;
        }

        /// <summary>
        /// Unity's serializer leaves no serialized field of a script null: strings are empty, arrays and lists empty,
        /// UnityEvents and [Serializable] classes new.
        /// </summary>
        private static void InitSerializedFields(Component component)
        {
            foreach (FieldInfo field in SerializedFields(component.GetType()).Where(f => f.DeclaringType.Assembly != typeof(GameObject).Assembly))
            {
                Type type = field.FieldType;
                if (field.GetValue(component) != null || typeof(Object).IsAssignableFrom(type))
                {
                    continue;
                }
                if (type == typeof(string))
                {
                    field.SetValue(component, "");
                }
                else if (type.IsArray)
                {
                    field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.GetConstructor(Type.EmptyTypes) != null && !type.IsAbstract)
                {
                    field.SetValue(component, Activator.CreateInstance(type));
                }
            }
        }

        /// <summary>The component of that type, or, on an object that grows, a new one where the type can be made.</summary>
        internal Component FindOrGrow(Type type)
        {
            Component found = components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
            if (found != null)
            {
                return found;
            }
            if (type == typeof(RectTransform))
            {
                return grows ? AddComponent(type) : null;
            }
            if (grows && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                return AddComponent(type);
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)FindOrGrow(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return FindOrGrow(type);
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => c.GetType().Name == type);
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in SelfAndDescendants())
            {
                if (includeInactive || go.activeInHierarchy)
                {
                    T found = go.components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return grows ? GetComponent<T>() : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants().Where(go => includeInactive || go.activeInHierarchy)
                .SelectMany(go => go.components.Where(c => !c.destroyed).OfType<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                // Inactive objects are searched too; Unity's GetComponentInParent without
                // includeInactive skips them.
                T found = t.gameObject.components.OfType<T>().FirstOrDefault();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        #endregion

        /// <summary>Calls the method of that name on every MonoBehaviour of this object, as Unity's SendMessage.</summary>
        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        public void SendMessage(string methodName, object value)
        {
            // A message no method receives is dropped silently; Unity's default RequireReceiver
            // option logs an error.
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo method = MonoBehaviour.FindMessage(mb.GetType(), methodName);
                if (method != null)
                {
                    method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { value });
                }
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        #region Finding in the scene

        /// <summary>The active object of that name, or of that path from a root ("Canvas/Panel").</summary>
        public static GameObject Find(string name)
        {
            // Trimming drops a leading slash, so "/Canvas" also finds a Canvas below other
            // objects, where Unity searches only the roots; the path is matched upward from the
            // named object, so its first part need not be a root.
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject root in roots.ToArray())
            {
                foreach (GameObject go in root.SelfAndDescendants())
                {
                    if (go.name == parts[parts.Length - 1] && go.activeInHierarchy && MatchesPath(go, parts))
                    {
                        return go;
                    }
                }
            }
            return null;
        }

        private static bool MatchesPath(GameObject go, string[] parts)
        {
            Transform t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.name != parts[i])
                {
                    return false;
                }
            }
            return true;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return roots.ToArray().SelectMany(r => r.SelfAndDescendants()).Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }

        #endregion

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            if (activeInHierarchy)
            {
                Deactivate();
            }
            foreach (GameObject go in SelfAndDescendants().ToList())
            {
                foreach (Component c in go.components.ToArray())
                {
                    (c as MonoBehaviour)?.SendDestroy();
                    c.destroyed = true;
                }
                go.destroyed = true;
            }
            transform.SetParent(null, false);
            roots.Remove(this);
        }
    }
}
