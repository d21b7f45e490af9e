/// <summary>
/// Declares state-scene message kinds and the City/Trigger target type.
/// </summary>
public enum StateSceneMsg
{
    Non,
    CommandState,
    EnterCity,
    ExitCity
}

public enum TargetType
{
    City, Trigger
}
