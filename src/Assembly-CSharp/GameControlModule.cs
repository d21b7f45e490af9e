using IxraTor.Core;
using IxraTor.Utilities;

public class GameControlModule : Submodule {
    #region 核心生命周期
    #region 模块初始化
    protected override void OnInit() {
        base.OnInit();
        OpenUI("Main_UI", "Main_UI");
        OpenUI("AniControl", "");
        OpenUI("CommandUI", "");
        StandAtStartCity();

    }
    #endregion

    /// <summary>
    /// 开局停在起始城市的范围内：可以进城
    /// </summary>
    private void StandAtStartCity()
    {
        IMapSystem map = GameMgr.Get<IMapSystem>();
        foreach (MapTrigger trigger in map.GetTriggersFromPoint(map.MainRunner.Position))
        {
            if (trigger.TriggerController is TriggerCity city)
            {
                GameMgr.Get<IStateSceneManager>().SetCityId(city.CityId);
            }
        }
    }
    #endregion
}
