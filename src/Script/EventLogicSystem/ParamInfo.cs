/*
 * Wraps one converted parameter value; Value stays settable after construction.
 */
namespace EventLogicSystem
{
    /// <summary>
    /// 事件功能的一个参数值，类型与其定义一致
    /// </summary>
    public class ParamInfo
    {
        public object Value { get; set; }

        public ParamInfo(object value)
        {
            Value = value;
        }
    }
}
