/*
 * Keeps per-map task id lists and per-map target city and trigger maps in the saved TaskData.
 * Every Update polls the current map's tasks with IEventManager.FastTryCondition and calls
 * ForceEvent only when a condition turns true. _metTasks and _checkedMap are runtime-only state
 * and are reset whenever the current map changes. Removing a task also drops its targets on that
 * map. The DelTask methods can show a completion dialog that names the template.
 */
using System.Collections.Generic;
using System.Linq;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;

/// <summary>
/// 任务管理（ModuleEnum.TaskManager）。任务是事件模板，由事件的AddTask等功能加在某张地图上；
/// 每帧检查当前地图上任务的条件（“生成并判断到达…”类条件在检查时定下任务的目标城市或目标区域），
/// 条件变为满足时触发该任务事件，事件用DelTask结束任务
/// </summary>
public class TaskManager : LogicModuleBase, ITaskManager
{
    private TaskData _data;

    /// <summary>
    /// 条件满足并已触发过事件的任务：条件不再满足后移出，再次满足时才再触发
    /// </summary>
    private readonly HashSet<int> _metTasks = new HashSet<int>();

    /// <summary>
    /// _metTasks所属的地图
    /// </summary>
    private int _checkedMap = -1;

    private static int CurrentMap
    {
        get { return MonoSingleton<Data>.Instance.CurrentMap; }
    }

    public override void Init()
    {
        base.Init();
        // _data is null until Init runs, and every method below dereferences it.
        RegisterData(out _data);
    }

    public override void Update()
    {
        base.Update();
        CheckTasks();
    }

    #region 任务

    public void AddTask(int tid)
    {
        AddTask(tid, CurrentMap);
    }

    public void AddTask(int tid, int mapId)
    {
        List<int> tasks = GetTaskList(mapId, true);
        // Duplicate adds are ignored, so a task id appears at most once per map.
        if (!tasks.Contains(tid))
        {
            tasks.Add(tid);
        }
    }

    public void DelTask(int tid, bool showDialog = true)
    {
        if (RemoveTask(tid, CurrentMap) && showDialog)
        {
            ShowTaskEnd(tid);
        }
    }

    public void DelTaskInAllMap(int tid, bool showDialog = true)
    {
        bool removed = false;
        foreach (int mapId in _data.Tasks.Keys.ToList())
        {
            // |= rather than || keeps removing from the remaining maps after the first hit, and
            // the dialog still shows only once.
            removed |= RemoveTask(tid, mapId);
        }
        if (removed && showDialog)
        {
            ShowTaskEnd(tid);
        }
    }

    public Dictionary<int, List<int>> GetTasksInAllMapDic()
    {
        // Maps with empty lists are skipped and the lists are copied, so callers cannot change
        // saved data through the result.
        return _data.Tasks.Where(p => p.Value.Count > 0).ToDictionary(p => p.Key, p => new List<int>(p.Value));
    }

    public bool ExistTask(int tid)
    {
        return GetTaskList(CurrentMap, false).Contains(tid);
    }

    public bool ExistTaskInAllMap(int tid)
    {
        return _data.Tasks.Values.Any(tasks => tasks.Contains(tid));
    }

    private List<int> GetTaskList(int mapId, bool create)
    {
        // With create false, an unknown map gets a throwaway empty list, so reads never add
        // entries to the saved data.
        if (!_data.Tasks.TryGetValue(mapId, out List<int> tasks))
        {
            tasks = new List<int>();
            if (create)
            {
                _data.Tasks[mapId] = tasks;
            }
        }
        return tasks;
    }

    /// <summary>
    /// 从地图上去掉任务与它的目标（目标区域的触发器见任务不在后自行移除）
    /// </summary>
    private bool RemoveTask(int tid, int mapId)
    {
        // GetTargets creates empty target maps for this mapId as a side effect.
        GetTargets(_data.TargetCities, mapId).Remove(tid);
        GetTargets(_data.TargetTriggers, mapId).Remove(tid);
        return GetTaskList(mapId, false).Remove(tid);
    }

    private static void ShowTaskEnd(int tid)
    {
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
            Singleton<Localization>.Instance.Format("TaskManager_TaskEnd", GameMgr.Get<IEventManager>().GetTemplateName(tid)), null, "Common_Confirm", () => { }));
    }

    /// <summary>
    /// 检查当前地图上的任务，条件由不满足变为满足时触发任务事件
    /// </summary>
    private void CheckTasks()
    {
        int mapId = CurrentMap;
        // Entering another map forgets which tasks were met, so a condition that is still true
        // fires its event again on return.
        if (mapId != _checkedMap)
        {
            _metTasks.Clear();
            _checkedMap = mapId;
        }
        List<int> tasks = GetTaskList(mapId, false);
        // Iterates a copy because a fired event can change this list.
        foreach (int tid in tasks.ToArray())
        {
            if (!tasks.Contains(tid))
            {
                // 先触发的任务事件结束了它
                continue;
            }
            // Example: a condition that is false, true, true, false, true over five frames fires
            // the event on frames 2 and 5.
            if (!GameMgr.Get<IEventManager>().FastTryCondition(tid))
            {
                _metTasks.Remove(tid);
            }
            else if (_metTasks.Add(tid))
            {
                GameMgr.Get<IEventManager>().ForceEvent(tid);
            }
        }
    }

    #endregion

    #region 目标

    public void SetTaskTargetCity(int tid, int cityId)
    {
        SetTaskTargetCity(tid, CurrentMap, cityId);
    }

    public void SetTaskTargetCity(int tid, int mapId, int cityId)
    {
        GetTargets(_data.TargetCities, mapId)[tid] = cityId;
    }

    public void SetTaskTargetTrigger(int tid, int triggerID)
    {
        SetTaskTargetTrigger(tid, CurrentMap, triggerID);
    }

    public void SetTaskTargetTrigger(int tid, int mapId, int triggerID)
    {
        GetTargets(_data.TargetTriggers, mapId)[tid] = triggerID;
    }

    public bool TryGetTaskTrigger(int tid, int mapId, out int triggerId)
    {
        return GetTargets(_data.TargetTriggers, mapId).TryGetValue(tid, out triggerId);
    }

    public bool TryGetTaskCity(int tid, out int cityId)
    {
        return TryGetTaskCity(tid, CurrentMap, out cityId);
    }

    public bool TryGetTaskCity(int taskId, int mapId, out int cityId)
    {
        return GetTargets(_data.TargetCities, mapId).TryGetValue(taskId, out cityId);
    }

    /// <summary>
    /// Unlike GetTaskList, reads here also create and store an empty map for an unseen mapId.
    /// </summary>
    private static Dictionary<int, int> GetTargets(Dictionary<int, Dictionary<int, int>> targets, int mapId)
    {
        if (!targets.TryGetValue(mapId, out Dictionary<int, int> map))
        {
            map = new Dictionary<int, int>();
            targets[mapId] = map;
        }
        return map;
    }

    #endregion
}
