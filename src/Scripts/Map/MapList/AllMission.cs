/// <summary>
/// 任务基类
/// </summary>
public abstract class AllMission
{
}
