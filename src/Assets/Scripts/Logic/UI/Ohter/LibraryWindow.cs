/*
 * Town library window. It shows how many of item 1008 the player holds, and opens LearningPanel
 * with argument 1 from Recipe or 2 from Skill. Close closes this window.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine.UI;

/// <summary>
/// 城镇图书馆：用书学习新配方或技能（打开学习面板LearningPanel，1为配方，2为技能）
/// </summary>
public class LibraryWindow : UIBase
{
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        Get<Text>("Books").text = Singleton<Localization>.Instance.Format("LibraryWindow_Books", GameMgr.Get<IItemManager>().GetGoodsCout(1008).ToString());
        Utils.SetListener(Get<Button>("Recipe").onClick, () => Learn(1));
        Utils.SetListener(Get<Button>("Skill").onClick, () => Learn(2));
        Utils.SetListener(Get<Button>("Close").onClick, () => MonoSingleton<UIManager>.Instance.Close(this));
    }

    private void Learn(int type)
    {
        // Both buttons open the same LearningPanel, differing only in this argument.
        MonoSingleton<UIManager>.Instance.Open("LearningPanel", 2, "LearningPanel", type);
    }
}
