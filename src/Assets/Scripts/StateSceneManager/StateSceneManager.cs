/*
 * Owns the saved scene state. Init registers or creates the StateSceneData record and builds a
 * StateSceneResult over the same object, so both read and write one shared parameter group.
 * Command-state changes and parameter changes are announced through MessageManager messages;
 * parameter hints are sent only when a name's top key changes. FixedUpdate rechecks the Commands
 * table about every 0.4 seconds and runs an auto-enabled command when its condition turns true.
 */
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 场景状态管理器 - 管理当前场景的状态参数和命令状态
/// 命令状态: StopState / CampState / CityState / RunState
/// </summary>
public class StateSceneManager : LogicModuleBase, IStateSceneManager
{
    /// <summary>初始指令状态 - 停止状态</summary>
    readonly string InitCommandState = StateParamsString.StopState;

    private StateSceneData _stateData;
    private List<CommandButtonInfo> _commands;
    public StateSceneResult ParamsResult { get; private set; }

    public override void Init()
    {
        base.Init();
        // Fresh data, with an empty parameter group and the stop state, is built only when
        // RegisterData returns false.
        if (!RegisterData(out _stateData, "Default"))
        {
            InitData(_stateData);
        }
        // Created after the data exists, because its constructor keeps this reference and
        // registers a repeating 10-minute timer on it.
        ParamsResult = new StateSceneResult(_stateData);
    }

    private void InitData(StateSceneData stateSceneData)
    {
        stateSceneData.StateParams = new HeapValueGroup();
        stateSceneData.CommandState = InitCommandState;
        // Sets the stop state a second time, but unlike the assignment above it also sends the
        // command-state message.
        ChangeCommandState(StateParamsString.StopState);
    }

    /// <summary>
    /// 切换命令状态 - 触发 StateSceneMsg 消息通知处理
    /// </summary>
    /// <param name="name">状态名: StopState / CampState / CityState / RunState</param>
    public void ChangeCommandState(string name)
    {
        _stateData.CommandState = name;
        // The message is sent on every call, even when the name equals the current state.
        Singleton<MessageManager>.Instance.Get<StateSceneMsg>(true).DispatchMessage(StateSceneMsg.CommandState, this, new StringArg(name), true);
    }

    /// <summary>
    /// Seconds until the next command check; starting at 0, the first check waits until one
    /// decrement takes it below zero.
    /// </summary>
    float TimeTemp;
    private List<CommandButtonInfo> _lastEnableCommands = new List<CommandButtonInfo>();
    private List<CommandButtonInfo> _enableCommands = new List<CommandButtonInfo>();
    public override void FixedUpdate()
    {
        if (TimeTemp < 0)
        {
            TimeTemp = 0.4f;
            CheckUpdateCommand();


        }
        else
        {
            TimeTemp -= Time.deltaTime;
        }
        base.FixedUpdate();
    }

    public string GetCommandState()
    {
        return _stateData.CommandState;
    }

    /// <summary>获取参数值（不触发UI变化）</summary>
    public bool TryGetParams(string name, out int value)
    {
        return _stateData.StateParams.TryGetParamsValue(name, out value);
    }

    /// <summary>设置参数值并通过消息通知UI显示变化提示</summary>
    public void SetParams(string name, int value, string key = "")
    {
        // The hint follows the top key. It is sent only if name with key was not on top before the
        // set and is on top after it, so further sets while already on top send nothing.
        bool _firstEnter = !_stateData.StateParams.CheckTopKey(name, key);
        _stateData.StateParams.SetParamsValue(name, value, key);
        if (_firstEnter && _stateData.StateParams.CheckTopKey(name, key))
        {
            if (Data.Instance.Translate(name + "-Up", out string str))
            {
                Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(str), true);
            }
        }
    }

    /// <summary>移除参数并通过消息通知UI显示变化提示</summary>
    public bool RemoveParams(string name, string key = "")
    {
        // The -Down hint is sent before removing, and it depends only on the entry being on top,
        // not on whether removal succeeds.
        if (_stateData.StateParams.CheckTopKey(name, key))
        {
            if (Data.Instance.Translate(name + "-Down", out string str))
            {
                Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(str), true);
            }
        }
        return _stateData.StateParams.RemoveParamsValue(name, key);
    }

    /// <summary>
    /// 获取当前命令状态下所有可用指令
    /// </summary>
    public void GetEnableCommand(List<CommandButtonInfo> enableCommands)
    {
        // The Commands table is read once and cached. AutoEnable is true when its column holds any
        // non-blank text.
        if (_commands == null)
        {
            _commands = new List<CommandButtonInfo>();
            foreach (var key in Data.Instance.TableAgent.CollectKey1("Commands"))
            {
                int tid = Data.Instance.TableAgent.GetInt("Commands", key, "Tid");
                int position = Data.Instance.TableAgent.GetInt("Commands", key, "Position");
                CommandButtonInfo commandButtonInfo = new CommandButtonInfo(GameMgr.Get<IEventManager>().GetTemplateName(tid), tid, position);
                commandButtonInfo.AutoEnable = string.IsNullOrWhiteSpace(Data.Instance.TableAgent.GetString("Commands", key, "AutoEnable")) ? false : true;
                _commands.Add(commandButtonInfo);
            }
        }
        // Appends without clearing, so callers must pass an empty list to get only the current
        // matches.
        for (int i = 0; i < _commands.Count; i++)
        {
            if (GameMgr.Get<IEventManager>().FastTryCondition(_commands[i].Tid))
            {
                enableCommands.Add(_commands[i]);
                continue;
            }
        }
    }

    public void CheckUpdateCommand()
    {
        _enableCommands.Clear();
        GetEnableCommand(_enableCommands);

        foreach (var command in _enableCommands)
        {
            // An auto command runs only on the check where it becomes enabled. If it is enabled on
            // one check, it runs; if still enabled on the next, nothing happens; if disabled and
            // then enabled again, it runs again.
            if (command.AutoEnable && !_lastEnableCommands.Exists(c => c.Tid == command.Tid))
            {
                GameMgr.Get<IEventManager>().TryEvent(command.Tid);
                Debug.Log("[StateSceneManager] 自动执行 " + command.Tid);
            }
        }

        _lastEnableCommands.Clear();
        _lastEnableCommands.AddRange(_enableCommands);
    }

    /// <summary>获取当前可用城市ID（用于进入城市）</summary>
    public int GetCityId()
    {
        return _stateData.AvailableCityId;
    }

    /// <summary>设置当前可用城市ID</summary>
    public void SetCityId(int cityId)
    {
        // 0 代表未赋值
        if (cityId != _stateData.AvailableCityId && cityId != 0)
        {
            _stateData.AvailableCityId = cityId;
        }
        // The stored id always ends up equal to cityId, including 0.
        _stateData.AvailableCityId = cityId;
    }

    /// <summary>获取当前可用事件ID（用于进入事件）</summary>
    public int GetEventId()
    {
        return _stateData.AvailableEventId;
    }

    /// <summary>设置当前可用事件ID</summary>
    public void SetEventId(int eventId)
    {
        // 0 代表未赋值
        if (eventId != _stateData.AvailableEventId && eventId != 0)
        {
            _stateData.AvailableEventId = eventId;
        }
        // The stored id always ends up equal to eventId, including 0.
        _stateData.AvailableEventId = eventId;
    }


}
