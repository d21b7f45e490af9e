/*
 * Runs condition-event templates. An event starts by template id, by a weighted random pick among
 * a tag's templates, or from saved delays polled each game minute. Its conditions are checked and
 * its actions run. If it has a window, its context waits in _waiting for NewEventUI until a
 * selection is chosen. _running is pushed around every condition or action batch, so
 * GetEventContext returns the innermost event and falls back to _lastContext otherwise. Occurrence
 * counts, selection counts and pending delays live in the saved EventManagerData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Common;
using EventLogicSystem;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// 事件管理：读取事件模板，检查条件、运行行为、弹出事件窗口，记录事件历史，按游戏时间触发延时事件
/// </summary>
public class EventManager : LogicModuleBase, IEventManager
{
    /// <summary>
    /// 事件窗口
    /// </summary>
    public const string WindowName = "NewEventUI";

    private const int WindowLayer = 2;

    private EventManagerData _data;
    private EventCreator _creator;

    /// <summary>
    /// 正在运行条件或行为的事件（事件中触发事件时层层压入）
    /// </summary>
    private readonly Stack<EventContext> _running = new Stack<EventContext>();

    /// <summary>
    /// 等待玩家在事件窗口中选择的事件，依次显示
    /// </summary>
    private readonly List<EventContext> _waiting = new List<EventContext>();

    /// <summary>
    /// 最近发生的事件
    /// </summary>
    private EventContext _lastContext;

    public override void Awake()
    {
        base.Awake();
        // 其他模块的Init中就可能触发事件
        RegisterData(out _data);
        _creator = new EventCreator();
    }

    public override void Init()
    {
        base.Init();
        // The timer is registered in Init, after Awake has set _data. CheckDelays' return value
        // goes back to the timer.
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(CheckDelays, GameDateTime.ByMinutes(1), GameTimerFuncTag.Default);
    }

    #region 模板

    /// <summary>
    /// An unknown id logs a warning and returns null; every caller below checks for null before
    /// using the result.
    /// </summary>
    public ConditionEventTemplate GetTemplate(int tid)
    {
        if (!_creator.TryGetTemplate(tid, out ConditionEventTemplate template))
        {
            Debug.LogWarning("[EventManager] 没有事件模板 " + tid);
        }
        return template;
    }

    public string GetTemplateName(int tid)
    {
        return GetTemplate(tid)?.Name ?? string.Empty;
    }

    public string GetTemplateText(int tid)
    {
        return GetTemplate(tid)?.Text ?? string.Empty;
    }

    #endregion

    #region 触发

    public bool TryEvent(int tid, List<int> ps = null)
    {
        ConditionEventTemplate template = GetTemplate(tid);
        if (template == null)
        {
            return false;
        }
        EventContext context = NewContext(template, ps);
        // A failed check leaves no trace: no history entry and no change to _lastContext.
        if (!CheckAll(template.Conditions, context))
        {
            return false;
        }
        StartEvent(context);
        return true;
    }

    public bool ForceEvent(int tid, List<int> ps = null)
    {
        ConditionEventTemplate template = GetTemplate(tid);
        if (template == null)
        {
            return false;
        }
        StartEvent(NewContext(template, ps));
        return true;
    }

    /// <summary>
    /// Calls _creator directly, so an unknown id returns false without GetTemplate's warning;
    /// nothing is recorded or run.
    /// </summary>
    public bool FastTryCondition(int tid)
    {
        if (!_creator.TryGetTemplate(tid, out ConditionEventTemplate template))
        {
            return false;
        }
        return CheckAll(template.Conditions, NewContext(template, null));
    }

    public bool PickRandomEvent(string tag)
    {
        var candidates = new List<EventContext>();
        foreach (ConditionEventTemplate template in _creator.GetAllEventTemplate())
        {
            // Only positive-weight templates enter, so the weight sum is above zero whenever there
            // are candidates.
            if (template.Weight > 0 && template.Tags.Contains(tag))
            {
                EventContext context = NewContext(template, null);
                if (CheckAll(template.Conditions, context))
                {
                    candidates.Add(context);
                }
            }
        }
        if (candidates.Count == 0)
        {
            Debug.Log("[EventManager] 没有可发生的事件：" + tag);
            return false;
        }
        // The integer Range excludes the sum, so one candidate always starts. Example: weights 3,
        // 1, 2 and roll 3 go to 0, then -1, which picks the second.
        int roll = UnityEngine.Random.Range(0, candidates.Sum(c => c.Template.Weight));
        foreach (EventContext context in candidates)
        {
            roll -= context.Template.Weight;
            if (roll < 0)
            {
                StartEvent(context);
                break;
            }
        }
        return true;
    }

    public EventContext GetEventContext()
    {
        // May return null before any event has started.
        return _running.Count > 0 ? _running.Peek() : _lastContext;
    }

    private EventContext NewContext(ConditionEventTemplate template, List<int> ps)
    {
        return new EventContext(template, _creator, MonoSingleton<Data>.Instance.TableAgent, ps);
    }

    /// <summary>
    /// 事件发生：记录历史，运行行为，有文本或选项时排队弹出事件窗口
    /// </summary>
    private void StartEvent(EventContext context)
    {
        Debug.Log($"[EventManager] 事件 {context.TemplateId} {context.Template.Name}");
        // History is counted before the actions run, so an action that checks ContainsEventHistory
        // on this event already sees this occurrence.
        GetHistory(context.TemplateId, true).Count++;
        _lastContext = context;
        // Actions run before this context is queued, so a windowed event started by an action gets
        // ahead of it in _waiting.
        RunAll(context.Template.Actions, context);
        if (context.Template.HasWindow)
        {
            _waiting.Add(context);
            ShowNextWindow();
        }
    }

    #endregion

    #region 选项

    /// <summary>
    /// 选项的条件是否满足
    /// </summary>
    public bool CanChoose(EventContext context, int index)
    {
        List<EventSelection> selections = context.Template.Selections;
        // Index -1, which NewEventUI uses for a plain confirm, is false here; the UI enables that
        // button without asking.
        return index >= 0 && index < selections.Count && CheckAll(selections[index].Conditions, context);
    }

    public void ChooseSelection(EventContext context, int index)
    {
        // The context is removed even for index -1 or an out-of-range index; those only close the
        // event and advance the queue.
        _waiting.Remove(context);
        List<EventSelection> selections = context.Template.Selections;
        if (index >= 0 && index < selections.Count)
        {
            Dictionary<int, int> chosen = GetHistory(context.TemplateId, true).Selections;
            // The first choice stores 1; each later choice adds 1.
            chosen[index] = chosen.TryGetValue(index, out int count) ? count + 1 : 1;
            _lastContext = context;
            RunAll(selections[index].Actions, context);
        }
        ShowNextWindow();
    }

    private void ShowNextWindow()
    {
        // Does nothing while an event window is open. ChooseSelection calls this again after the
        // window closes, so queued events show one at a time, in order.
        if (_waiting.Count > 0 && !MonoSingleton<UIManager>.Instance.FindUI(WindowName))
        {
            MonoSingleton<UIManager>.Instance.Open(WindowName, WindowLayer, "", _waiting[0]);
        }
    }

    #endregion

    #region 运行功能

    /// <summary>
    /// 条件全部为真（出错的条件为假）
    /// </summary>
    private bool CheckAll(List<EventFuncItem> conditions, EventContext context)
    {
        // The context is pushed so that conditions calling GetEventContext see it; the finally
        // block pops it on every early return.
        _running.Push(context);
        try
        {
            foreach (EventFuncItem condition in conditions)
            {
                // A throwing condition is logged and counts as false, ending the check the same
                // way a failed condition does.
                try
                {
                    if (!condition.Check(context))
                    {
                        return false;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError($"[EventManager] 事件 {context.TemplateId} 条件 {condition.Func} 出错");
                    Debug.LogException(e);
                    return false;
                }
            }
            // An empty condition list passes.
            return true;
        }
        finally
        {
            _running.Pop();
        }
    }

    /// <summary>
    /// 依次运行行为，一个出错不影响其余
    /// </summary>
    private void RunAll(List<EventFuncItem> actions, EventContext context)
    {
        _running.Push(context);
        try
        {
            foreach (EventFuncItem action in actions)
            {
                try
                {
                    // Execute's result is ignored; an action that returns false or throws does not
                    // stop the rest.
                    action.Execute(context);
                }
                catch (Exception e)
                {
                    Debug.LogError($"[EventManager] 事件 {context.TemplateId} 行为 {action.Func} 出错");
                    Debug.LogException(e);
                }
            }
        }
        finally
        {
            _running.Pop();
        }
    }

    #endregion

    #region 历史

    private EventManagerData.History GetHistory(int tid, bool create)
    {
        // Linear search. With create set, a zero-count record is appended and saved with the data.
        EventManagerData.History history = _data.Histories.Find(h => h.TemplateId == tid);
        if (history == null && create)
        {
            history = new EventManagerData.History { TemplateId = tid };
            _data.Histories.Add(history);
        }
        return history;
    }

    public bool ContainsEventHistory(int tid, int index, int count)
    {
        EventManagerData.History history = GetHistory(tid, false);
        if (history == null)
        {
            // No record yet means zero occurrences, so only count <= 0 passes.
            return count <= 0;
        }
        // 事件有该选项时看选过几次，否则看发生过几次
        if (_creator.TryGetSelectionName(tid, index, out _))
        {
            // Example: selection 1 chosen twice passes for count 2 and fails for count 3.
            return (history.Selections.TryGetValue(index, out int chosen) ? chosen : 0) >= count;
        }
        return history.Count >= count;
    }

    #endregion

    #region 延时

    public void DelayEvent(int tid, GameDateTime delay, bool ignoreCondition = false, List<int> ps = null)
    {
        // DueMinutes is stored as an absolute minute: now 600 plus a 90-minute delay gives 690. ps
        // is copied into the saved record.
        _data.Delays.Add(new EventManagerData.Delay
        {
            TemplateId = tid,
            DueMinutes = GameMgr.Get<IGameTimer>().GetNow().TotalMinutes + delay.TotalMinutes,
            IgnoreCondition = ignoreCondition,
            Params = ps != null ? new List<int>(ps) : new List<int>()
        });
    }

    public void CancleDelay(int tid)
    {
        // Drops every pending delay of this template, whatever its params.
        _data.Delays.RemoveAll(d => d.TemplateId == tid);
    }

    /// <summary>
    /// 每游戏分钟检查到期的延时事件；弹出了事件窗口时返回false，中断时间的流逝
    /// </summary>
    private bool CheckDelays(GameDateTime now)
    {
        int minutes = now.TotalMinutes;
        int waiting = _waiting.Count;
        // All due delays are taken out before any of them fires. A fired event's CancleDelay
        // therefore cannot stop the others in this batch, and a due delay it adds waits for the
        // next check.
        List<EventManagerData.Delay> due = _data.Delays.Where(d => d.DueMinutes <= minutes).ToList();
        foreach (EventManagerData.Delay delay in due)
        {
            _data.Delays.Remove(delay);
        }
        foreach (EventManagerData.Delay delay in due)
        {
            if (delay.IgnoreCondition)
            {
                ForceEvent(delay.TemplateId, delay.Params);
            }
            else
            {
                TryEvent(delay.TemplateId, delay.Params);
            }
        }
        // The count is compared with the queue length at entry, so any window queued by these
        // delays makes this return false.
        return _waiting.Count <= waiting;
    }

    #endregion

    /// <summary>
    /// 释放不在运行、也不在等待选择的事件模板所缓存的功能实例
    /// </summary>
    public void FullGC()
    {
        // Templates of running or waiting contexts keep their cached functions.
        var inUse = new HashSet<int>(_running.Select(c => c.TemplateId).Concat(_waiting.Select(c => c.TemplateId)));
        if (_running.Count == 0)
        {
            // With nothing running, the fallback context becomes the newest waiting event, or null
            // if none is waiting.
            _lastContext = _waiting.LastOrDefault();
        }
        int released = _creator.ReleaseFuncs(inUse);
        Debug.Log($"[EventManager] FullGC 释放 {released} 个事件功能");
    }
}
