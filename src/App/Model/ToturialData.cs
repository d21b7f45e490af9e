using System;
using System.Collections.Generic;

/// <summary>
/// 教程提示数据
/// </summary>
[Serializable]
public class ToturialData : GameDataBase
{
    /// <summary>
    /// 正在显示的提示（ToturialHint表的键），没有为空
    /// </summary>
    public string CurHintID = "";

    /// <summary>
    /// 各提示是否还显示，false为玩家选了不再显示
    /// </summary>
    public Dictionary<string, bool> BanHints = new Dictionary<string, bool>();

    /// <summary>
    /// 是否显示教程提示
    /// </summary>
    public bool CanToturial = true;
}
