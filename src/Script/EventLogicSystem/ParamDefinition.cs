/*
 * Describes one parameter of an event function and converts stored values to its Type. JSON tokens
 * are deserialized. Nulls fall back to Default, then to an empty string, a zero value or a new
 * instance. Other values are converted through IConvertible or a JSON round-trip.
 */
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace EventLogicSystem
{
    /// <summary>
    /// 事件功能的参数定义：名字、类型、默认值
    /// </summary>
    public class ParamDefinition
    {
        public string Name { get; }

        public Type Type { get; }

        public object Default { get; }

        public ParamDefinition(string name, Type type, object defaultValue)
        {
            Name = name;
            Type = type;
            Default = defaultValue;
        }

        /// <summary>
        /// 把保存的值（或默认值）转成定义的类型
        /// </summary>
        public object ToValue(object raw)
        {
            if (raw is JToken token)
            {
                // A JSON null becomes a C# null so the default applies. Example: an int parameter
                // with no value and no default ends as 0.
                raw = token.Type == JTokenType.Null ? null : token.ToObject(Type);
            }
            if (raw == null)
            {
                raw = Default;
            }
            if (raw == null)
            {
                if (Type == typeof(string))
                {
                    return string.Empty;
                }
                // 值类型取零值，列表等取空的新对象
                return Type.IsValueType || Type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(Type) : null;
            }
            if (Type.IsInstanceOfType(raw))
            {
                return raw;
            }
            if (raw is IConvertible)
            {
                return Convert.ChangeType(raw, Type, CultureInfo.InvariantCulture);
            }
            return JToken.FromObject(raw).ToObject(Type);
        }
    }
}
