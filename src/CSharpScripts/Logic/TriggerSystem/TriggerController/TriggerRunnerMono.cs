/// <summary>
/// An editor component whose data is a MapRunner, with no behaviour of its own.
/// </summary>
[EditorName("Runner区域")]
public class TriggerRunnerMono : TypeMono<MapRunner>
{
}
