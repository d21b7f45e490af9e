/*
 * Generic event argument carrying one read-only value fixed at construction.
 */
namespace IxraTor.Core
{
    /// <summary>
    /// 带一个值的消息参数
    /// </summary>
    public class EventArgs<T> : System.EventArgs
    {
        public T Value { get; }

        public EventArgs(T value)
        {
            Value = value;
        }
    }
}
