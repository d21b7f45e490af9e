using System.Collections.Generic;

public class Mission:AllMission
{
    public int Id;
    public int mapId;
    public int Distance;//任务距离
    public int Time;//任务时间

    public int RewardType;//奖励类型，0为金钱，1为物资
    public int RewardCount;//奖励数量，1点代表1000

    public int Goods;//需求物资
    public int GoodsCount;//需求数量
    
    public string Description;//任务描述
    
    public string FractionID;//当前召集势力ID
    
    public bool SelfPrepare;//是否是主角自己准备的

    public List<int> CityId ;

    public GameDateTime FinalTime;//最后期限
    public int FinalReward;//最后获得奖励
}
