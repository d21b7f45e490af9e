/*
 * Travel screen. Each frame it shows the remaining distance while MapCalculation reports
 * travelling, or a stopped text otherwise. Stop pauses the game timer and swaps this window for
 * StayUI. Map opens the map along with a MapButton window given "RunUI" as its argument.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine.UI;

/// <summary>
/// 行驶中的界面：显示到下一站的剩余距离；可以停车（转到停车界面StayUI）或打开地图
/// </summary>
public class RunUI : UIBase
{
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        Utils.SetListener(Get<Button>("Stop").onClick, Stop);
        Utils.SetListener(Get<Button>("Map").onClick, Map);
        UpdateInformation();
    }

    private void Update()
    {
        UpdateInformation();
    }

    private void UpdateInformation()
    {
        // Rebuilt every frame from Update, so it follows the current state and distance.
        Get<Text>("Information").text = MonoSingleton<MapCalculation>.Instance.GetCurrentState()
            ? Singleton<Localization>.Instance.Format("RunUI_RemainDistance", MonoSingleton<MapCalculation>.Instance.getRemainDistance().ToString())
            : Singleton<Localization>.Instance.GetText("RunUI_Stopped");
    }

    /// <summary>
    /// 停车：时间停下，换成停车界面
    /// </summary>
    private void Stop()
    {
        // The timer is paused before this window closes and StayUI opens.
        GameMgr.Get<IGameTimer>().Pause();
        MonoSingleton<UIManager>.Instance.Close(this);
        MonoSingleton<UIManager>.Instance.Open("StayUI", 4, "StayUI");
    }

    /// <summary>
    /// 打开地图，关闭地图时回到本界面
    /// </summary>
    private void Map()
    {
        MonoSingleton<MapCalculation>.Instance.OpenMap();
        // "RunUI" is passed as the open argument of MapButton.
        MonoSingleton<UIManager>.Instance.Open("MapButton", UIManager.SHOW_NORMAL, "MapButton", "RunUI");
    }
}
