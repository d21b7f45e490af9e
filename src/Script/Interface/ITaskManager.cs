/*
 * Declares task tracking by task id, either for the current context or per map id, with target
 * city or trigger ids attached to each task.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ITaskManager
{
    void AddTask(int tid);
    void AddTask(int tid, int mapId);

    /// <summary>
    /// showDialog defaults to true in both delete methods.
    /// </summary>
    void DelTask(int tid, bool showDialog = true);
    void DelTaskInAllMap(int tid, bool showDialog = true);
    /// <summary>
    /// Maps one int key to a list of int ids.
    /// </summary>
    Dictionary<int, List<int>> GetTasksInAllMapDic();

    bool ExistTask(int tid);
    bool ExistTaskInAllMap(int tid);

    void SetTaskTargetCity(int tid, int cityId);
    void SetTaskTargetCity(int tid, int mapId, int cityId);
    void SetTaskTargetTrigger(int tid, int triggerID);
    void SetTaskTargetTrigger(int tid, int mapId, int triggerID);
    /// <summary>
    /// These getters report through a bool whether a target exists, and give the id through out.
    /// </summary>
    bool TryGetTaskTrigger(int tid, int mapId, out int triggerId);
    bool TryGetTaskCity(int tid, out int cityId);
    bool TryGetTaskCity(int taskId, int mapId, out int cityId);
}
