/*
 * Field attributes that UIBase reads by reflection to link a field to a named child object.
 * ChildComponentBind fills the field from the child in CollectObject. ChildValueBind pushes the
 * field's value to the child in CommitValue.
 */
using System;

namespace IxraTor.Core
{
    /// <summary>
    /// 字段值提交到子物体的成员上（text、onClick、activeSelf），见UIBase.CommitValue
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ChildValueBind : System.Attribute
    {
        public string ChildName { get; }

        /// <summary>
        /// "activeSelf", "onClick", or the name of a writable property on one of the child's
        /// components.
        /// </summary>
        public string MemberName { get; }

        public ChildValueBind(string childName, string memberName)
        {
            ChildName = childName;
            MemberName = memberName;
        }
    }

    /// <summary>
    /// 字段绑定到子物体上的组件，见UIBase.CollectObject
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ChildComponentBind : System.Attribute
    {
        /// <summary>
        /// A field of type GameObject receives the child itself; any other field type receives
        /// GetComponent of that type.
        /// </summary>
        public string ChildName { get; }

        public ChildComponentBind(string childName)
        {
            ChildName = childName;
        }
    }
}
