/// <summary>
/// Declares no members, so holders of this type can call nothing on it.
/// </summary>
public interface IGameInputManager
{
}
