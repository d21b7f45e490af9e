/// <summary>
/// 行驶中系统事件在事件表中的编号
/// </summary>
public enum EventID
{
    PeopleEvent = 201,
    Engine = 202,
    Tire = 203
}

/// <summary>
/// 随机事件列表：固定事件与特殊事件（Logic.RandomEvent的类型）
/// </summary>
public static class EventListType
{
    public const int FixedEvent = 0;
    public const int SpecialEvent = 1;
}

/// <summary>
/// 停车界面触发的系统事件编号
/// </summary>
public static class EventType
{
    public const int 停车与否 = 204;
}
