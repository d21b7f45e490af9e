using IxraTor.Core;
using IxraTor.Utilities;

public class GameControlModule : Submodule {
    #region 核心生命周期
    #region 模块初始化
    protected override void OnInit() {
        base.OnInit();
        OpenUI("Main_UI", "Main_UI");
        OpenUI("AniControl", "");
        OpenUI("WaitTimeTool", "");
        OpenUI("CommandUI", "");

    }
    #endregion
    #endregion
}
