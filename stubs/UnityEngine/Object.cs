// Stand-in for UnityEngine.Object: Unity's base of all engine objects, with its null-equality for destroyed objects,
// Instantiate, Destroy and FindObjectOfType over the objects of the running scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        DontSave = 52
    }

    public class Object
    {
        private static int _nextId;
        private readonly int _instanceId = ++_nextId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        #region Instantiate

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent);
        }

        /// <summary>
        /// instantiateInWorldSpace is ignored here, so the clone always keeps the original's local
        /// position, rotation and scale under parent. Unity, when it is true, keeps the original's
        /// world placement instead.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Clone(original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = (T)Clone(original, null);
            GameObjectOf(clone).transform.position = position;
            GameObjectOf(clone).transform.rotation = rotation;
            return clone;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = (T)Clone(original, parent);
            GameObjectOf(clone).transform.position = position;
            GameObjectOf(clone).transform.rotation = rotation;
            return clone;
        }

        private static GameObject GameObjectOf(Object o)
        {
            return o as GameObject ?? ((Component)o).gameObject;
        }

        private static Object Clone(Object original, Transform parent)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (!(original is GameObject) && !(original is Component))
            {
                // Objects that are neither GameObjects nor components are copied field by field,
                // all fields and shallowly. Unity copies only a script object's serialized fields,
                // whereas here non-serialized fields carry over and arrays and lists stay shared
                // with the original.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = GameObjectOf(original);
            var map = new Dictionary<Object, Object>();
            var active = new List<(GameObject, bool)>();
            GameObject clone = CloneHierarchy(source, map, active);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopySerializedFields(from, (Component)pair.Value, map);
                }
            }
            clone.transform.SetParent(parent, false);
            foreach ((GameObject go, bool on) in active)
            {
                go.activeSelf = on;
            }
            if (clone.activeInHierarchy)
            {
                clone.Activate();
            }
            return map[original];
        }

        /// <summary>Copies the hierarchy inactive, so that no message is sent before it is whole.</summary>
        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map, List<(GameObject, bool)> active)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform, source.grows, false, false);
            active.Add((clone, source.activeSelf));
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            map[source.transform] = clone.transform;
            Transform t = source.transform, ct = clone.transform;
            ct.localPosition = t.localPosition;
            ct.placeholderSlot = t.placeholderSlot;
            ct.localRotation = t.localRotation;
            ct.localScale = t.localScale;
            if (t is RectTransform rt && ct is RectTransform crt)
            {
                crt.CopyLayout(rt);
            }
            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                if (component is Behaviour b)
                {
                    ((Behaviour)copy).enabledField = b.enabledField;
                }
                clone.AttachComponent(copy);
                map[component] = copy;
            }
            foreach (Transform child in t.children.ToArray())
            {
                GameObject childClone = CloneHierarchy(child.gameObject, map, active);
                childClone.transform.SetParent(ct, false);
            }
            return clone;
        }

        /// <summary>The fields of a script that Unity serializes: public or [SerializeField], of a serializable type.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type scriptType)
        {
            return FieldsOf(scriptType).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        /// <summary>The fields of a type and its bases up to Component that may hold serialized state.</summary>
        private static IEnumerable<FieldInfo> FieldsOf(Type scriptType)
        {
            for (Type type = scriptType; type != null && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsDefined(typeof(NonSerializedAttribute), false) && !field.IsInitOnly && IsSerializable(field.FieldType))
                    {
                        yield return field;
                    }
                }
            }
        }

        /// <summary>Copies the fields Unity serializes (and all the state of the engine's own components), pointing references
        /// inside the cloned hierarchy at their copies. UnityEvents start empty: listeners added at run time are not serialized.</summary>
        private static void CopySerializedFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in FieldsOf(from.GetType()))
            {
                if (field.DeclaringType.Assembly != typeof(Object).Assembly && !field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
                {
                    continue;
                }
                field.SetValue(to, typeof(Events.UnityEventBase).IsAssignableFrom(field.FieldType)
                    ? Activator.CreateInstance(field.FieldType)
                    : Remap(field.GetValue(from), map));
            }
        }

        private static bool IsSerializable(Type type)
        {
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface)
            {
                return false;
            }
            if (type.IsArray)
            {
                return IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                return type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(type.GetGenericArguments()[0]);
            }
            // Every struct passes here, and so do nested and multidimensional containers such as
            // int[][], int[,] or List<int[]>. Unity serializes none of those containers, and
            // serializes a user struct only when it is [Serializable].
            return type.IsPrimitive || type.IsEnum || type.IsValueType || type == typeof(string)
                || typeof(Object).IsAssignableFrom(type) || type.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o when map.TryGetValue(o, out Object mapped):
                    return mapped;
                case Array array:
                    Array newArray = (Array)array.Clone();
                    for (int i = 0; i < newArray.Length; i++)
                    {
                        newArray.SetValue(Remap(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(Remap(item, map));
                    }
                    return newList;
                // An instance of a [Serializable] class is shared by the original and the clone
                // here, while Unity's serialization gives the clone its own copy. Arrays and lists
                // are copied, but their elements are not.
                default:
                    return value;
            }
        }

        #endregion

        #region Destroy

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                obj.DestroyNow();
            }
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // The root of a child's hierarchy is marked here. Unity applies DontDestroyOnLoad only
            // to root objects and warns for others.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.dontDestroyOnLoad = true;
            }
        }

        #endregion

        #region Find

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            return FindObjects<T>(includeInactive).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjects<T>(false).ToArray();
        }

        private static IEnumerable<T> FindObjects<T>(bool includeInactive) where T : Object
        {
            foreach (GameObject root in GameObject.roots.ToArray())
            {
                foreach (GameObject go in root.SelfAndDescendants())
                {
                    if (!includeInactive && !go.activeInHierarchy)
                    {
                        continue;
                    }
                    if (go is T t)
                    {
                        yield return t;
                    }
                    foreach (Component c in go.components)
                    {
                        if (c is T tc && (includeInactive || !(c is Behaviour b) || b.enabled))
                        {
                            yield return tc;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
