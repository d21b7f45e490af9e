/*
 * Shows the mission list in a panel. One child row under ItemContent is filled per mission from
 * IMissionManager, showing the goods image, destination city, required goods, time left and
 * faction name. Each row's button opens MissionWindow for that mission. The close button is bound
 * to a delegate set in OnRegisterHandler.
 */
using System;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 任务管理界面
/// </summary>
public class MissionPanelUI : UIBase
{
    #region 添加事件

    /// <summary>
    /// Bound to CloseButton's onClick through the attribute and assigned in OnRegisterHandler. It
    /// is NonSerialized, so Unity does not save it.
    /// </summary>
    [NonSerialized]
    [ChildValueBind("CloseButton", "onClick")]
    private Action _exitClickAction;

    /// <summary>
    /// The parent whose children become mission rows.
    /// </summary>
    [ChildComponentBind("ItemContent")]
    private Transform _itemContent;

    #endregion
    #region 打开关闭UI

    /// <summary>
    /// UI打开时
    /// </summary>
    /// <param name="args">从外部传入的参数对象</param>
    public override void OnDisplay(object args = null)
    {
        // The list is rebuilt on every display, so it reflects the missions at the moment the
        // panel opens.
        CollectObject();
        UpdateList();
    }
    #endregion

    #region 处理逻辑

    /// <summary>
    /// Assigned here so the delegate is set before the binding uses it.
    /// </summary>
    protected override void OnRegisterHandler()
    {
        //在完成组件工作前注册事件
        _exitClickAction = OnExitClick;
    }
    
    private void OnExitClick()
    {
        //关闭此UI
        MonoSingleton<UIManager>.Instance.Close(this);
    }

    /// <summary>
    /// 更新任务列表
    /// </summary>
    private void UpdateList()
    {
        // The mission count sets how many child rows are used. The row callback indexes the same
        // list by index.
        Utils.IteratorChild(_itemContent, GameMgr.Get<IMissionManager>().GetMissionList().Count,
            (index, item) =>
            {
                var mission = GameMgr.Get<IMissionManager>().GetMissionList()[index];
                // Remaining time is the mission's FinalTime minus now, later formatted with
                // ToDurationString.
                var limitTime = mission.FinalTime - GameMgr.Get<IGameTimer>().GetNow();
                var finalReward = mission.FinalReward;   //完成任务获得的钱数量
                var rewardType = mission.RewardType;     //完成任务获得的东西种类
                // Only the first entry of CityId is looked up, and its CityName is shown as the
                // destination.
                GameMgr.Get<ICityManager>().FindCity(mission.CityId[0],mission.mapId,out var targetCity);
                var goodsName = MonoSingleton<Data>.Instance.TableAgent.GetString("Objects", mission.Goods.ToString(), "Name");
                var goodsCount = mission.GoodsCount;
                // The goods image is loaded from "Pic/property/" followed by the goods ID.
                item.transform.Find("Image").GetComponent<Image>().sprite =                                                      //物品图片
                    Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + mission.Goods.ToString()); 
                item.Find("Destination").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("MissionPanelUIScript_TargetCity", targetCity.CityName);
                item.Find("Need").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("MissionPanelUIScript_RequireGoods", goodsName, goodsCount.ToString());
                item.Find("TimeLeft").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("MissionPanelUIScript_RemainTime", limitTime.ToDurationString());
                item.Find("Faction").GetComponent<Text>().text = "(" + GameMgr.Get<IFractionManager>().GetFractionName(mission.FractionID) + ")";
                Utils.SetListener(
                    item.Find("Button").GetComponent<Button>().onClick,
                    () =>
                    {
                        // The window argument is "{index}_1_{FractionID}". For example, row 2 with
                        // faction 7 sends "2_1_7".
                        MonoSingleton<UIManager>.Instance.Open("MissionWindow", 0, "MissionWindow", $"{index}_1_{mission.FractionID}");
                    }
                );
            });
    }

    #endregion
}
