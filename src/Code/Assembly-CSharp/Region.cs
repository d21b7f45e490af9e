using UnityEngine;

public class Region:RegionBase
{
    public int ShowInfectedLevel;//显示感染等级
    public int MaterialGrade;//物资等级
    public int AreaType;//地区类型
}
