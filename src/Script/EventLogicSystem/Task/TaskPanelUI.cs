/*
 * Builds the task list from ITaskManager.GetTasksInAllMapDic, flattened into one (mapId, task id)
 * pair per row. Each row shows the template's name and text from IEventManager and the map's name.
 * Each row's locate button closes this panel and opens MissionAndTaskMapUI on the task's target
 * city, or else on its target trigger. The button is hidden when the task has neither.
 */
using System.Collections.Generic;
using System.Linq;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 任务界面：列出各地图上的任务（事件名与正文），有目标城市或目标区域的任务可在地图上定位
/// </summary>
public class TaskPanelUI : UIBase
{
    public override void OnDisplay(object args)
    {
        CollectObject();
        Utils.SetListener(Get<Button>("Close").onClick, () => MonoSingleton<UIManager>.Instance.Close(this));
        UpdateList();
        base.OnDisplay(args);
    }

    /// <summary>
    /// 任务列表：地图ID与任务ID
    /// </summary>
    private void UpdateList()
    {
        List<KeyValuePair<int, int>> tasks = GameMgr.Get<ITaskManager>().GetTasksInAllMapDic()
            .SelectMany(p => p.Value.Select(tid => new KeyValuePair<int, int>(p.Key, tid))).ToList();
        _gos["Empty"].SetActive(tasks.Count == 0);
        BuildMultipleItem(Get<Transform>("TaskList"), tasks, (item, task) =>
        {
            int mapId = task.Key;
            int tid = task.Value;
            item.transform.Find("Name").GetComponent<Text>().text = GameMgr.Get<IEventManager>().GetTemplateName(tid);
            item.transform.Find("Description").GetComponent<Text>().text = GameMgr.Get<IEventManager>().GetTemplateText(tid);
            // The map name comes from the loaded map data and falls back to the localized
            // MapName_<id> key when the map is not in AllMapDatas.
            item.transform.Find("Map").GetComponent<Text>().text = GameMgr.Get<IMapSystem>().AllMapDatas().TryGetValue(mapId, out MapData map) ? map.mapName : MapTriggerController.GetLocalizedName($"MapName_{mapId}");
            SetLocate(item.transform.Find("Locate").GetComponent<Button>(), mapId, tid);
        });
    }

    /// <summary>
    /// 定位按钮：在地图界面上标出任务的目标城市或目标区域；没有目标时隐藏
    /// </summary>
    private void SetLocate(Button locate, int mapId, int tid)
    {
        MissionAndTaskUIArgs target = null;
        // The city target takes priority: a task with both a city and a trigger locates only its
        // city.
        if (GameMgr.Get<ITaskManager>().TryGetTaskCity(tid, mapId, out int cityId))
        {
            target = new MissionAndTaskUIArgs(mapId, TargetType.City, cityId);
        }
        else if (GameMgr.Get<ITaskManager>().TryGetTaskTrigger(tid, mapId, out int triggerId))
        {
            // Trigger targets pass -1 in the city slot.
            target = new MissionAndTaskUIArgs(mapId, TargetType.Trigger, -1, triggerId);
        }
        locate.gameObject.SetActive(target != null);
        // The listener is set even on a hidden button; each row's lambda captures its own target.
        Utils.SetListener(locate.onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Close(this);
            MonoSingleton<UIManager>.Instance.Open("MissionAndTaskMapUI", 2, "", target);
        });
    }
}
