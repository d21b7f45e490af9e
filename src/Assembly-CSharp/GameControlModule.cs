/*
 * Opens the main interface and three other UIs when the module initializes, then parents the
 * SoundMain prefab under Main_UI, which is opened first so its transform can be looked up as the
 * parent.
 */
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
        //游戏场景的环境音与音乐，随主界面存在
        Singleton<ResourceManager>.Instance.Instantiate("Prefabs/SoundMain", MonoSingleton<UIManager>.Instance.GetUI("Main_UI").transform).GetComponent<SoundMain>();

    }
    #endregion
    #endregion
}
