/*
 * Prepares the title screen: game data checks DLC and sets up its table agent, and achievements
 * are initialized. Start_UI then opens and gets a VersionUI attached beneath it, and Luncher opens
 * last.
 */
using IxraTor.Core;
using IxraTor.Utilities;

public class Titlemodule : Submodule {
    #region 核心生命周期

    #region 模块初始化
    protected override void OnInit() {
        base.OnInit();
        //App.Common.Data数据部分
        MonoSingleton<App.Common.Data>.Instance.CheckDLC();
        MonoSingleton<App.Common.Data>.Instance.SetTableAgent();
        MonoSingleton<ArchivementMono>.Instance.Init();
        //开启UI
        OpenUI("Start_UI", "");
        Singleton<ResourceManager>.Instance.Instantiate("UI/VersionUI", MonoSingleton<UIManager>.Instance.GetUI("Start_UI").transform).AddComponent<VersionUI>();
        OpenUI("Luncher", "");
    }
    #endregion
    #endregion
}
