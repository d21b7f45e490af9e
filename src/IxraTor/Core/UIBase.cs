/*
 * Base class for UI panels. It keeps a name-to-GameObject table of its children and fills
 * attribute-marked fields by reflection. It also builds repeated list items from a template and
 * has lifecycle hooks. CollectObject must run before CommitValue or Get can rely on the table. The
 * UIObjects indexer also searches the hierarchy for names that are not yet in the table, and
 * caches what it finds. CommitValue pushes ChildValueBind fields into children: it sets active
 * state, attaches button listeners, or writes a component property. BuildMultipleItem reuses and
 * clones child objects to match a data sequence. Created and Closed are the internal entry points
 * that call the overridable OnRegisterHandler and OnClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IxraTor.Core
{
    /// <summary>
    /// 界面基类：界面子物体表、子物体绑定、列表生成与打开/关闭回调
    /// </summary>
    public class UIBase : MonoBehaviour
    {
        /// <summary>
        /// 界面子物体表：名字→物体
        /// </summary>
        public readonly UIObjects _gos;

        public UIBase()
        {
            // Built in the constructor, so the table exists before any Unity callback runs.
            _gos = new UIObjects(this);
        }

        /// <summary>
        /// 界面所在层
        /// </summary>
        public virtual int UILayer
        {
            get { return 0; }
        }

        /// <summary>
        /// 打开时的名字和标签（由UIManager设置）
        /// </summary>
        public string UIName { get; internal set; }

        public string UITag { get; internal set; }

        #region 子物体

        /// <summary>
        /// 收集界面下所有子物体，并填充标记了ChildComponentBind的字段
        /// </summary>
        public void CollectObject()
        {
            foreach (Transform child in transform.GetComponentsInChildren<Transform>(true))
            {
                // Inactive children are included and the panel itself is skipped. When names
                // repeat, the first one found is kept, and later children with the same name
                // cannot be reached through _gos.
                if (child != transform && !_gos.ContainsKey(child.name))
                {
                    _gos.Add(child.name, child.gameObject);
                }
            }
            foreach (FieldInfo field in BindFields<ChildComponentBind>())
            {
                ChildComponentBind bind = field.GetCustomAttribute<ChildComponentBind>();
                // Throws KeyNotFoundException if no child has that name.
                GameObject go = _gos[bind.ChildName];
                // Any other field type gets GetComponent, which may be null when the child lacks
                // that component.
                field.SetValue(this, field.FieldType == typeof(GameObject) ? go : (object)go.GetComponent(field.FieldType));
            }
        }

        /// <summary>
        /// 取子物体上的组件
        /// </summary>
        public T Get<T>(string name)
        {
            GameObject go = _gos[name];
            // GameObject is not a component, so it is returned directly instead of through
            // GetComponent.
            if (typeof(T) == typeof(GameObject))
            {
                return (T)(object)go;
            }
            return go.GetComponent<T>();
        }

        /// <summary>
        /// 把标记了ChildValueBind的字段值提交到对应子物体上
        /// </summary>
        public void CommitValue()
        {
            foreach (FieldInfo field in BindFields<ChildValueBind>())
            {
                ChildValueBind bind = field.GetCustomAttribute<ChildValueBind>();
                GameObject go = _gos[bind.ChildName];
                object value = field.GetValue(this);
                switch (bind.MemberName)
                {
                    case "activeSelf":
                        // The field must hold a bool, or the cast throws.
                        go.SetActive((bool)value);
                        break;
                    case "onClick":
                        FieldInfo bound = field;
                        // The listener reads the field at click time, so a later assignment of a
                        // new Action takes effect without another CommitValue; a null field does
                        // nothing.
                        Utils.SetListener(go.GetComponent<Button>().onClick, () => (bound.GetValue(this) as Action)?.Invoke());
                        break;
                    default:
                        SetMember(go, bind.MemberName, value);
                        break;
                }
            }
        }

        /// <summary>
        /// 设置子物体上某组件的成员；text默认写到Text组件上
        /// </summary>
        private static void SetMember(GameObject go, string member, object value)
        {
            // Components are tried in GetComponents order, and the first with a writable property
            // of that name gets the value.
            foreach (Component component in go.GetComponents<Component>())
            {
                PropertyInfo property = component.GetType().GetProperty(member);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(component, value);
                    return;
                }
            }
            if (member == "text")
            {
                go.GetComponent<Text>().text = (string)value;
                return;
            }
            throw new MissingMemberException(go.name, member);
        }

        private IEnumerable<FieldInfo> BindFields<TAttribute>() where TAttribute : System.Attribute
        {
            // Walks from the concrete type up to, but not including, UIBase; DeclaredOnly makes
            // each class give only its own fields, private ones included. For PanelA : PanelBase :
            // UIBase, this yields PanelA's fields, then PanelBase's.
            for (Type type = GetType(); type != typeof(UIBase); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(TAttribute), false))
                    {
                        yield return field;
                    }
                }
            }
        }

        /// <summary>
        /// 按数据生成列表：第一个子物体（except中的除外）为模板，数量不够时复制，多余的隐藏
        /// </summary>
        public void BuildMultipleItem<T>(Transform parent, IEnumerable<T> items, Action<GameObject, T> onItem, string[] except = null)
        {
            //占位预制体上长出的模板"Item"只作模板：隐藏，不当作列表项（列表项总是它的复制品）
            List<Transform> children = parent.Cast<Transform>().Where(c => (except == null || !except.Contains(c.name)) && c.name != "Item").ToList();
            // The parent needs a child that is not excluded or a child named "Item"; with neither,
            // template is null and the next line throws.
            Transform template = children.Count > 0 ? children[0] : parent.Find("Item");
            // Clones get Unity's "(Clone)" suffix, so on later calls they count as reusable
            // children, not as the template.
            if (template.name == "Item")
            {
                template.gameObject.SetActive(false);
            }
            int index = 0;
            foreach (T item in items)
            {
                // For example, 3 items and 2 children reuse both children and clone one more; 1
                // item and 2 children hide the second child below.
                Transform child = index < children.Count ? children[index] : Instantiate(template.gameObject, parent).transform;
                child.gameObject.SetActive(true);
                onItem(child.gameObject, item);
                index++;
            }
            for (; index < children.Count; index++)
            {
                children[index].gameObject.SetActive(false);
            }
        }

        #endregion

        #region 生命周期

        /// <summary>
        /// 注册消息（UIManager创建界面时调用）
        /// </summary>
        protected virtual void OnRegisterHandler()
        {
        }

        /// <summary>
        /// 界面打开时回调
        /// </summary>
        public virtual void OnDisplay(object args)
        {
            // An override that skips base.OnDisplay leaves the panel's active state to the
            // override.
            gameObject.SetActive(true);
        }

        /// <summary>
        /// 界面关闭时回调
        /// </summary>
        protected virtual void OnClose()
        {
        }

        internal void Created()
        {
            OnRegisterHandler();
        }

        internal void Closed()
        {
            OnClose();
        }

        #endregion
    }

    /// <summary>
    /// 界面子物体表。表里没有的名字到界面下查找；占位预制体上会长出这个子物体
    /// </summary>
    public class UIObjects : Dictionary<string, GameObject>
    {
        private readonly UIBase _owner;

        public UIObjects(UIBase owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Hides the Dictionary indexer, so the search fallback only applies when the table is
        /// reached through the UIObjects type.
        /// </summary>
        public new GameObject this[string name]
        {
            get
            {
                // An entry whose object was destroyed compares equal to null and is looked up
                // again.
                if (TryGetValue(name, out GameObject go) && go != null)
                {
                    return go;
                }
                // The descendant search matches by exact name, including inactive children;
                // Transform.Find then covers slash-separated paths.
                go = FindChild(_owner.transform, name) ?? _owner.transform.Find(name)?.gameObject;
                if (go == null)
                {
                    throw new KeyNotFoundException("UI object not found: " + name);
                }
                // The found object is cached under the requested name.
                base[name] = go;
                return go;
            }
            set => base[name] = value;
        }

        private static GameObject FindChild(Transform parent, string name)
        {
            // Returns the first match in GetComponentsInChildren order, skipping the parent
            // itself.
            foreach (Transform child in parent.GetComponentsInChildren<Transform>(true))
            {
                if (child != parent && child.name == name)
                {
                    return child.gameObject;
                }
            }
            return null;
        }
    }
}
