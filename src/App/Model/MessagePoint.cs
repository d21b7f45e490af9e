using System;

/// <summary>
/// 探索资料点：地下城探索获得，地下修路等花费
/// </summary>
[Serializable]
public class MessagePoint : GameDataBase
{
    public int CurrentMessagePoint;
}
