/*
 * Fills the title and credits text from localization each time the panel opens, and binds the
 * Close button to close it through UIManager.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine.UI;

/// <summary>
/// 致谢（标题界面的“致谢”按钮）：制作与鸣谢名单
/// </summary>
public class ThanksUI : UIBase
{
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        Get<Text>("Title").text = Singleton<Localization>.Instance.GetText("ThanksUI_Title");
        Get<Text>("Content").text = Singleton<Localization>.Instance.GetText("ThanksUI_Content");
        Utils.SetListener(Get<Button>("Close").onClick, () => UIManager.Instance.Close(this));
    }
}
