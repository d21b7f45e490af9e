/*
 * Debug window that opens or closes the UI whose name is typed into UIName, then reports whether
 * that worked.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine.UI;

/// <summary>
/// 界面测试（测试物体TTTTT打开）：输入界面名打开或关闭那个界面
/// </summary>
public class TestUI : UIBase
{
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        // Open counts as done when UIManager returns a non-null result; Close's bool result is
        // used directly.
        Utils.SetListener(Get<Button>("Open").onClick, () => Show(MonoSingleton<UIManager>.Instance.Open(Get<InputField>("UIName").text) != null));
        Utils.SetListener(Get<Button>("Close").onClick, () => Show(MonoSingleton<UIManager>.Instance.Close(Get<InputField>("UIName").text)));
    }

    private void Show(bool done)
    {
        Get<Text>("Result").text = Singleton<Localization>.Instance.Format(done ? "TestUI_Done" : "TestUI_NoUI", Get<InputField>("UIName").text);
    }
}
