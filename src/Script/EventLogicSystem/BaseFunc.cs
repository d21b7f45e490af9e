/*
 * Base for event conditions and actions. Subclasses declare their parameters once, MakeParams
 * turns stored template values into ParamInfo objects by those definitions, and Run receives that
 * list. TryCreate builds a function from its class name, using a name-to-type table filled on the
 * first call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EventLogicSystem
{
    /// <summary>
    /// 事件功能基类：事件的条件和行为都是它的子类，事件模板按类名引用
    /// </summary>
    public abstract class BaseFunc
    {
        /// <summary>
        /// 参数定义无错误
        /// </summary>
        public const int ERROR_NONE = 0;

        /// <summary>
        /// Maps short class name to type; ToDictionary throws if two subclasses share a name.
        /// </summary>
        private static Dictionary<string, Type> _funcTypes;

        private List<ParamDefinition> _definitions;

        #region 子类实现

        /// <summary>
        /// 获得参数定义
        /// </summary>
        /// <param name="list">参数定义，按顺序对应事件模板中保存的参数</param>
        /// <returns>错误码，小于ERROR_NONE为错误</returns>
        protected abstract int GetParams(out List<ParamDefinition> list);

        /// <summary>
        /// 功能具体处理部分
        /// </summary>
        /// <returns>是否运行结果为真</returns>
        public abstract bool Run(EventContext context, List<ParamInfo> list);

        /// <summary>
        /// 获得条目名（"分类/名字"）
        /// </summary>
        public abstract string GetItemName();

        /// <summary>
        /// 获得描述
        /// </summary>
        public abstract string GetDescription(EventContext context, List<ParamInfo> list);

        #endregion

        #region 参数

        /// <summary>
        /// 参数定义（只取一次）
        /// </summary>
        public List<ParamDefinition> Definitions
        {
            get
            {
                if (_definitions == null)
                {
                    // An error code is only logged, and whatever list came back is still used. A
                    // null list becomes empty, so GetParams runs at most once per instance.
                    int error = GetParams(out List<ParamDefinition> list);
                    if (error < ERROR_NONE)
                    {
                        Debug.LogError($"[BaseFunc] {GetType().Name} 参数定义错误 {error}");
                    }
                    _definitions = list ?? new List<ParamDefinition>();
                }
                return _definitions;
            }
        }

        /// <summary>
        /// 把模板中保存的参数值按定义转成参数表；缺少的参数取默认值。
        /// 多于定义的参数按定义重复成组（如 物品,数量,物品,数量），最后一组缺少的也取默认值
        /// </summary>
        public List<ParamInfo> MakeParams(IList<object> values)
        {
            var list = new List<ParamInfo>();
            int count = Definitions.Count;
            // The count > 0 test avoids dividing by zero; with no definitions, the result is
            // always empty.
            if (count > 0 && values != null && values.Count > count)
            {
                // Rounds up to whole groups: 2 definitions and 5 values give (5 + 1) / 2 * 2 = 6
                // parameters, the sixth built from null.
                count = (values.Count + count - 1) / count * count;
            }
            for (int i = 0; i < count; i++)
            {
                object raw = values != null && i < values.Count ? values[i] : null;
                // The index modulo the definition count picks the definition, so index 4 in a
                // two-definition list reuses definition 0.
                list.Add(new ParamInfo(Definitions[i % Definitions.Count].ToValue(raw)));
            }
            return list;
        }

        #endregion

        #region 按类名创建

        /// <summary>
        /// 按类名创建事件功能
        /// </summary>
        public static bool TryCreate(string name, out BaseFunc func)
        {
            if (_funcTypes == null)
            {
                _funcTypes = TypeUtilities.GetChildrenType(typeof(BaseFunc)).ToDictionary(t => t.Name);
            }
            func = null;
            if (string.IsNullOrEmpty(name) || !_funcTypes.TryGetValue(name, out Type type))
            {
                return false;
            }
            // The type needs a public parameterless constructor, or CreateInstance throws.
            func = (BaseFunc)Activator.CreateInstance(type);
            return true;
        }

        #endregion
    }
}
