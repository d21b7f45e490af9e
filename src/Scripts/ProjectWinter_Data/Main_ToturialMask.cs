/*
 * Fills the hint text from localization and binds the full-screen Mask button to close this panel
 * each time the panel is displayed.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine.UI;

/// <summary>
/// 主界面的新手引导遮罩：第一张地图的引导任务还在时盖在主界面上，说明下一步做什么，点击后关闭
/// </summary>
public class Main_ToturialMask : UIBase
{
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        Get<Text>("Hint").text = Singleton<Localization>.Instance.GetText("Main_ToturialMask_Hint");
        Utils.SetListener(Get<Button>("Mask").onClick, () => MonoSingleton<UIManager>.Instance.Close(this));
    }
}
