/// <summary>
/// Exposes one method that returns the daily record log as text.
/// </summary>
public interface IDailyRecordManager
{
    string GetLog();
}
