/*
 * Fires event-manager events when the player enters, stays in or leaves this trigger's area, and
 * builds the trigger's name and tooltip. OnInit stores the trigger id and registers one player
 * listener for each of the three actions. Entering is guarded by the scene state's current event
 * id, which OnEnter may set to EnterEvent and OnExit always clears to 0, so the same enter event
 * does not fire again until the player has left. The first value of EnterParams chooses both the
 * view type and the tooltip layout.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using IxraTor.Utilities;
using UnityEngine;

[System.Serializable]
[EditorName("玩家触发事件行为")]
public class TriggerPlayerEvent : MapTriggerController
{
    [Header("预设名")]
    [SerializeField] public string AppearanceName = "EventArea";

    [Header("进入事件")]
    [SerializeField] public int EnterEvent;
    /// <summary>
    /// EnterParams[0] is a mode: 0 means a road build point, where [1] is a road trigger id and [2]
    /// an index into that road's buildPoints; 1 shows the event text; 2 means the rest of the list
    /// is item id and count pairs.
    /// </summary>
    [SerializeField] public List<int> EnterParams;
    [Header("停留事件")]
    [SerializeField] public int StayEvent;
    [SerializeField] public List<int> StayParams;
    [Header("离开事件")]
    [SerializeField] public int ExitEvent;
    [SerializeField] public List<int> ExitParams;
    [SerializeField][Header("如果成功触发进入事件则销毁")] public bool DestoryWhenEnterEnable;
    /// <summary>
    /// When true, entering does not record EnterEvent as the scene's event id, so the same-id guard
    /// in OnEnter will not block a later enter of this or another trigger with the same event.
    /// </summary>
    [SerializeField][Header("进入重设ID（用于多个相同event在场上的情况）")] public bool ResetIDWhenEnter;
    /// <summary>
    /// Copied from the trigger in OnInit; used to check that this trigger is still on the current
    /// map and to remove it.
    /// </summary>
    private int _triggerId;

    public override System.Type GetViewType()
    {
        // Mode 0 in EnterParams marks a road build point and gets the road point view; any other
        // mode, or an empty list, gets the range view.
        if (EnterParams != null && EnterParams.Count > 0 && EnterParams[0] == 0)
        {
            return typeof(RoadPointView);
        }

        return typeof(EventRangeView);
    }

    public override string GetRegionType()
    {
        return AppearanceName;
    }

    public override void OnInit(MapSystem.MapCentext context, MapTrigger trigger)
    {
        base.OnInit(context, trigger);
        _triggerId = trigger.Id;
        AddPlayerListener(TriggerAction.OnEnter, OnEnter);
        AddPlayerListener(TriggerAction.OnStay, OnStay);
        AddPlayerListener(TriggerAction.OnExit, OnExit);
    }

    private void OnEnter(MapSystem.MapCentext centext, MapRunner runner)
    {
        Debug.Log("OnEnter");
        // The id was recorded by an earlier enter and is cleared to 0 on exit. If EnterEvent is 0
        // and the stored id is also 0, this returns at once.
        if (GameMgr.Get<IStateSceneManager>().GetEventId()==EnterEvent)
        {
            return;
        }
        if (!ResetIDWhenEnter)
            GameMgr.Get<IStateSceneManager>().SetEventId(EnterEvent);
        if (EnterEvent != 0)
        {
            // The event fires only while a trigger with this id is in the current map's list; each
            // matching entry calls TryEvent once.
            for (var i = 0; i < GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList.Count; i++)
            {
                if (GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList[i].Id == _triggerId)
                {
                    // Only a successful TryEvent can remove the trigger; if it fails, the trigger
                    // stays and can be entered again.
                    if (GameMgr.Get<IEventManager>().TryEvent(EnterEvent, EnterParams))
                    {
                        if (DestoryWhenEnterEnable)
                            GameMgr.Get<IMapSystem>().RemoveTrigger(_triggerId, -1);
                    }
                }
            }
        }
    }

    private void OnStay(MapSystem.MapCentext centext, MapRunner runner)
    {
        Debug.Log("OnStay");
        if (StayEvent != 0)
        {
            GameMgr.Get<IEventManager>().TryEvent(StayEvent, StayParams);
        }
    }

    private void OnExit(MapSystem.MapCentext centext, MapRunner runner)
    {
        Debug.Log("OnExit");
        // The id is cleared even when ExitEvent is 0, so a later enter is not blocked by the guard
        // in OnEnter.
        GameMgr.Get<IStateSceneManager>().SetEventId(0);
        if (ExitEvent != 0)
        {
            GameMgr.Get<IEventManager>().TryEvent(ExitEvent, ExitParams);
        }
    }

    public override string GetName(string OrinName)
    {
        string name = string.Empty;
        // The name comes from the template of EnterEvent; the passed name is not used.
        return GameMgr.Get<IEventManager>().GetTemplateName(EnterEvent);
    }

    public override string GetDescription()
    {
        // This returns the enter event's template text only when the trigger is set to be
        // destroyed on enter, and an empty string otherwise.
        string DefaultText()
        {
            string text = string.Empty;
            // 是不是摧毁了
            if (DestoryWhenEnterEnable)
            {
                text = GameMgr.Get<IEventManager>().GetTemplateText(EnterEvent);
            }

            return text;
        }

        string tooltip;
        if (EnterParams != null && EnterParams.Count > 0)
        {
            var mapID = EnterParams[0];
            switch (mapID)
            {
                case 0:// 建设区域说明
                    // This needs EnterParams[1] to be the id of a road trigger and EnterParams[2]
                    // to be a valid build point index on that road.
                    var road = GameMgr.Get<IMapSystem>().GetTrigger(EnterParams[1], -1).TriggerController as TriggerRoad;
                    tooltip = "TCity_RoadBuildPointNeed".Local() + "\n";
                    var stock = "";
                    foreach (var item in road.buildPoints[EnterParams[2]].itemNeed.items)
                    {
                        var stockNum = road.buildPoints[EnterParams[2]].stock.GetItemCount(item.ID);
                        var needNum = item.GoodsCout;

                        // Each item line reads name:stock/need. It turns green once the stock
                        // covers the need, for example 5/5 or 6/5.
                        if (stockNum >= needNum)
                        {
                            stock += $"<color=green>{item.Name}:{stockNum}/{needNum}</color>\n";
                        }
                        else
                        {
                            stock += $"{item.Name}:{stockNum}/{needNum}\n";
                        }
                    }

                    tooltip += stock;
                    tooltip += "TCity_RoadBuildPointLeftTime".Local() +
                               (road.buildPoints[EnterParams[2]].duration -
                                road.buildPoints[EnterParams[2]].currentTime)
                               .ToDurationString();
                    // StockInfo's > operator compares what is stocked with what is needed; when
                    // the stock is not greater, a red line about the stopped build is added.
                    if (!(road.buildPoints[EnterParams[2]].stock >
                        road.buildPoints[EnterParams[2]].itemNeed))
                    {
                        tooltip += "\n<color=red>" + "TCity_RoadBuildPointStop".Local() + "</color>";
                    }

                    break;
                case 1://直接显示说明
                    tooltip = DefaultText();
                    break;
                case 2://计算资源//
                    var stockInfo = new StockInfo();
                    // Pairs start at index 1. For example, [2, 101, 5, 102, 3] adds item 101 with
                    // 5 and item 102 with 3. A trailing odd value, as in [2, 101], is dropped by
                    // the check below.
                    for (var i = 1; i < EnterParams.Count; i += 2)
                    {
                        if (i + 1 >= EnterParams.Count)
                        {
                            break;
                        }

                        stockInfo.Add(EnterParams[i], EnterParams[i + 1]);
                    }

                    tooltip = "TCity_RoadBuildPointLeftMat".Local() + stockInfo.ToString("Object");
                    break;
                default:
                    tooltip = DefaultText();
                    break;
            }
        }
        else
        {
            tooltip = DefaultText();
        }

        return tooltip;
    }
}
