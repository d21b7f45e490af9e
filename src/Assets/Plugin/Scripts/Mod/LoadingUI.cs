/*
 * Fills in one localized loading text each time the window opens.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine.UI;

/// <summary>
/// 读取中：开始模组地图前预读创意工坊物品时显示，游戏开始时由ModUI关闭
/// </summary>
public class LoadingUI : UIBase
{
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        Get<Text>("Text").text = Singleton<Localization>.Instance.GetText("ModUIScript_Loading");
    }
}
