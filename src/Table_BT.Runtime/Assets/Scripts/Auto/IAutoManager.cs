/// <summary>
/// Declares car setup, tire and crew checks, and durability and engine operations.
/// </summary>
public interface IAutoManager
{
    void InitializationAuto();
    void CheckTire();
    void CheckPeopleNum();
    AutoData GetAuto();
    void Durable();
    void Tire();
    void Engine(int EngineDurable);
}
