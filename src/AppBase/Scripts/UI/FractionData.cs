using System.Collections.Generic;

/// <summary>
/// 派系数据：玩家与各派系的友好度
/// </summary>
public class FractionData : GameDataBase
{
    public List<int> AllFractionFriendly = new List<int>();
}
