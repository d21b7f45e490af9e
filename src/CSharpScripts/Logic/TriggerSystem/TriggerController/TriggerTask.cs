/*
 * A task area whose name and description come from TaskEvent's template. On every Update it
 * removes its own trigger from the map once the task manager no longer reports that task.
 */
using System;
using UnityEngine;
using XLua;

[System.Serializable]
[EditorName("任务区域")]
public class TriggerTask : MapTriggerController
{
    [Header("任务事件")] [SerializeField] public int TaskEvent;

    /// <summary>
    /// This is set from the trigger in OnInit and is the id passed to RemoveTrigger.
    /// </summary>
    [SerializeField] public int _triggerId;

    public override Type GetViewType()
    {
        return typeof(EventRangeView);
    }

    public override void Update()
    {
        if (!GameMgr.Get<ITaskManager>().ExistTask(TaskEvent))
        {
            GameMgr.Get<IMapSystem>().RemoveTrigger(_triggerId, -1);
        }
    }

    public override void OnInit(MapSystem.MapCentext context, MapTrigger trigger)
    {
        base.OnInit(context, trigger);
        _triggerId = trigger.Id;
    }

    public override string GetName(string oriName)
    {
        return GameMgr.Get<IEventManager>().GetTemplateName(TaskEvent);
    }

    public override string GetDescription()
    {
        return GameMgr.Get<IEventManager>().GetTemplateText(TaskEvent);
    }
}
