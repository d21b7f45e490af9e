/*
 * Lists the player's current missions; each row shows the destination city, the goods and count
 * needed, and the time left before the mission's deadline, and a placeholder shows when there are
 * none. The list is built in OnDisplay, which is the only caller of UpdateList here.
 */
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine.UI;

/// <summary>
/// 地图上的任务清单（Q键）：当前接下的任务，各自的目的城市、所需货物和剩余时间
/// </summary>
public class MissionListUI : UIBase
{
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        Utils.SetListener(Get<Button>("Close").onClick, () => MonoSingleton<UIManager>.Instance.Close(this));
        UpdateList();
    }

    private void UpdateList()
    {
        var missions = GameMgr.Get<IMissionManager>().GetMissionList();
        // The placeholder is shown only when the mission list is empty.
        _gos["NoMission"].SetActive(missions.Count == 0);
        Get<Text>("NoMission").text = Singleton<Localization>.Instance.GetText("MissionListUI_NoMission");
        BuildMultipleItem(Get<UnityEngine.Transform>("Content"), missions, (item, mission) =>
        {
            // Only the first CityId is used; if no city is found, the raw ID is shown instead of a
            // name.
            GameMgr.Get<ICityManager>().FindCity(mission.CityId[0], mission.mapId, out CityData targetCity);
            string goodsName = MonoSingleton<Data>.Instance.TableAgent.GetString("Objects", mission.Goods.ToString(), "Name");
            item.transform.Find("Destination").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("MissionPanelUIScript_TargetCity", targetCity != null ? targetCity.CityName : mission.CityId[0].ToString());
            item.transform.Find("Need").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("MissionPanelUIScript_RequireGoods", goodsName, mission.GoodsCount.ToString());
            // Time left is FinalTime minus the game clock's current time, formatted as a duration.
            item.transform.Find("TimeLeft").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("MissionPanelUIScript_RemainTime", (mission.FinalTime - GameMgr.Get<IGameTimer>().GetNow()).ToDurationString());
        });
    }
}
