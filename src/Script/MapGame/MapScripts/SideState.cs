/// <summary>
/// Declares side states None, From, To, Both, plus road enter/exit messages.
/// </summary>
public enum SideState
{
    None,
    From,
    To,
    Both
}

public enum RoadRegionMessageType
{
    Enter,
    Exit
}
