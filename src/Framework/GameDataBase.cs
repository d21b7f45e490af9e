using System;

/// <summary>
/// 存档数据基类：模块通过LogicModuleBase.RegisterData取得，随存档保存和读取
/// </summary>
[Serializable]
public class GameDataBase
{
}

/// <summary>
/// 存档数据的名字
/// </summary>
public static class DataName
{
    public const string Default = "Default";
}
