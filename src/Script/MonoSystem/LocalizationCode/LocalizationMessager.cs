/// <summary>
/// A single Update message kind for localization listeners.
/// </summary>
public enum LocalizationMsg
{
    Update,
}
