/// <summary>
/// DebugEventList表（调试事件列表）的列名，主键为事件ID
/// </summary>
public class DebugEventListTable
{
    /// <summary>
    /// 分类标签
    /// </summary>
    public string Tag;

    /// <summary>
    /// 事件名
    /// </summary>
    public string EventName;
}
