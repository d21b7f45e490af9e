// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: what is attached to a GameObject.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public override string name
        {
            get => gameObject != null ? gameObject.name : base.name;
            set
            {
                base.name = value;
                if (gameObject != null)
                {
                    gameObject.name = value;
                }
            }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public bool TryGetComponent<T>(out T component)
        {
            return gameObject.TryGetComponent(out component);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return gameObject.GetComponentsInChildren<Component>().FirstOrDefault(type.IsInstanceOfType) ?? (gameObject.grows ? gameObject.GetComponent(type) : null);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            gameObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            gameObject.SendMessage(methodName, value);
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            // Destroying a Transform here destroys its whole object; Unity refuses and logs an
            // error saying to destroy the game object instead.
            if (this is Transform)
            {
                gameObject.DestroyNow();
                return;
            }
            if (this is Behaviour b && b.enabled && gameObject.activeInHierarchy)
            {
                b.BecomeDisabled();
            }
            (this as MonoBehaviour)?.SendDestroy();
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledField = true;

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value)
                {
                    return;
                }
                enabledField = value;
                if (gameObject == null || !gameObject.activeInHierarchy)
                {
                    return;
                }
                if (value)
                {
                    (this as MonoBehaviour)?.Awaken();
                    BecomeEnabled();
                }
                else
                {
                    BecomeDisabled();
                }
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject != null && gameObject.activeInHierarchy;

        internal virtual void BecomeEnabled()
        {
        }

        internal virtual void BecomeDisabled()
        {
        }
    }
}
