using IxraTor.Core;
using IxraTor.Utilities;

public class GameControlModule : Submodule {
    #region 核心生命周期
    #region 模块初始化
    protected override void OnInit() {
        base.OnInit();
        OpenUI("Main_UI", "Main_UI");
        OpenUI("CommandUI", "");
        EnterStartCity();

    }
    #endregion

    /// <summary>
    /// 开局停在起始城市（新游戏）：与驶入城市范围时一样进入该城市
    /// </summary>
    private void EnterStartCity()
    {
        IMapSystem map = GameMgr.Get<IMapSystem>();
        foreach (MapTrigger trigger in map.GetTriggersFromPoint(map.MainRunner.Position))
        {
            if (trigger.TriggerController is TriggerCity && !map.GetCurrentMap().RunnerIsInTrigger(map.MainRunner.Id, trigger.Id))
            {
                trigger.TriggerController.TryRunAction(MapTriggerController.TriggerAction.OnEnter, new MapSystem.MapCentext(), map.MainRunner);
                map.GetCurrentMap().RecordRunnerInTrigger(map.MainRunner.Id, trigger.Id);
            }
        }
    }
    #endregion
}
