/*
 * Labels any member with a display name for the editor; TryGetName returns that label, or the
 * member's own name when it has none.
 */
using System;
using System.Reflection;

/// <summary>
/// 编辑器里显示的名字
/// </summary>
[AttributeUsage(AttributeTargets.All)]
public class EditorNameAttribute : System.Attribute
{
    public string Name { get; }

    public EditorNameAttribute(string name)
    {
        Name = name;
    }

    public static string TryGetName(MemberInfo member)
    {
        return member.GetCustomAttribute<EditorNameAttribute>()?.Name ?? member.Name;
    }
}
