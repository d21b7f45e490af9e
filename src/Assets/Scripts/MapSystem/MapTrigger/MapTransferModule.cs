/*
 * Holds the data of a transfer trigger: destination map id, destination trigger id and a pairing
 * label, described by the localized text for key TCity_Transfer.
 */
using System;

/// <summary>
/// 地图传送模块 - 传送触发点核心数据
/// 包含目标地图Id和目标触发点Id，用于地图间传送
/// </summary>
[Serializable]
[EditorName("地图传送")]
public class MapTransferModule : CityModule
{
    [EditorName("目标地图Id")] public int targetMap;
    [EditorName("目标TriggerId")] public int targetTrigger;
    [EditorName("唯一标签，用于地上地下对应")] public int pairUniqueLable;

    public override string GetDescription()
    {
        return Localization.Instance.GetText("TCity_Transfer");
    }
}
