using System.Collections.Generic;

/// <summary>
/// 烹饪数据
/// </summary>
public class CookData : GameDataBase
{
    /// <summary>
    /// 配方ID
    /// </summary>
    public HashSet<int> recipe = new HashSet<int>();
}
