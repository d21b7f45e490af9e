/// <summary>
/// 人物信息界面：与招募界面相同的信息，不能招募
/// </summary>
public class PeopleInfoWindows : EmployeeWindow1
{
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        // The only difference from the base window is hiding the recruit button.
        _gos["RecruitBtn"].SetActive(false);
    }
}
