/*
 * Finds concrete types in the base type's own assembly that derive from or implement it, leaving
 * out the base itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 类型工具
/// </summary>
public static class TypeUtilities
{
    /// <summary>
    /// 游戏程序集中继承或实现了该类型的非抽象类型
    /// </summary>
    public static List<Type> GetChildrenType(Type baseType)
    {
        return baseType.Assembly.GetTypes().Where(t => t != baseType && !t.IsAbstract && baseType.IsAssignableFrom(t)).ToList();
    }
}
