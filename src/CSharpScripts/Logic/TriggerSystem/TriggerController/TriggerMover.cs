/*
 * Lets a map trigger move: TriggerMover forwards player enter, stay and exit, Update, OnDestroy
 * and the naming and view queries to an inner TController, while a TRunnerAI steers a MapRunner
 * and the trigger's collide position is set to that runner every Update. OnInit links the runner
 * to the current map's RunnerList by runnerId, so it has to run before Update can move anything.
 * OnDestroy removes every runner carrying that id from the list.
 */
using System;
using UnityEngine;

/// <summary>
///     驱动Runner移动的AI
/// </summary>
public interface IMapRunnerAI
{
    /// <summary>
    /// Called once per Update of the owning trigger with the runner to steer.
    /// </summary>
    void UpdateRunner(MapRunner runner);
}

/// <summary>
///     可移动区域：区域跟随一个Runner移动，Runner由AI驱动，进出区域的行为交给原始行为处理
/// </summary>
/// <typeparam name="TController">原始的区域行为</typeparam>
/// <typeparam name="TRunnerAI">驱动Runner的AI</typeparam>
[Serializable]
public class TriggerMover<TController, TRunnerAI> : MapTriggerController
    where TController : MapTriggerController, new()
    where TRunnerAI : class, IMapRunnerAI, new()
{
    [Header("原始区域行为")] [SerializeField] public TController originController = new TController();
    [Header("移动AI")] [SerializeField] public TRunnerAI runnerAI = new TRunnerAI();

    [HideInInspector] [SerializeField] public int runnerId;
    /// <summary>
    /// Serialized copy of the runner, used only when the map list holds none with runnerId.
    /// </summary>
    [HideInInspector] [SerializeField] public MapRunner runner;

    /// <summary>
    /// Set in OnInit; while it is null, Update only updates the inner controller.
    /// </summary>
    [NonSerialized] private MapTrigger _trigger;

    /// <summary>
    /// The view is taken from the inner controller, so a moving region is drawn like its static
    /// form.
    /// </summary>
    public override Type GetViewType()
    {
        return originController.GetViewType();
    }

    public override void OnInit(MapSystem.MapCentext context, MapTrigger trigger)
    {
        base.OnInit(context, trigger);
        _trigger = trigger;

        //与地图上的Runner对应（读档后两者是不同的对象）
        var runnerList = GameMgr.Get<IMapSystem>().GetCurrentMap().RunnerList;
        // A runner already in the map list wins over the deserialized copy, so the map and this
        // controller end up sharing one object.
        var mapRunner = runnerList.Find(r => r.Id == runnerId);
        if (mapRunner != null)
        {
            runner = mapRunner;
        }
        else if (runner != null)
        {
            // Otherwise the saved copy is added to the map under runnerId; if both are missing, no
            // runner is driven.
            runner.Id = runnerId;
            runnerList.Add(runner);
        }

        // The inner controller is initialised with the same trigger, so its own listeners are
        // registered against it.
        originController.OnInit(context, trigger);
        AddPlayerListener(TriggerAction.OnEnter, OnEnter);
        AddPlayerListener(TriggerAction.OnStay, OnStay);
        AddPlayerListener(TriggerAction.OnExit, OnExit);
    }

    protected virtual void OnEnter(MapSystem.MapCentext context, MapRunner runner)
    {
        // Passes the enter event on to the inner controller together with the runner that caused
        // it.
        originController.TryRunAction(TriggerAction.OnEnter, context, runner);
    }

    protected virtual void OnStay(MapSystem.MapCentext context, MapRunner runner)
    {
        originController.TryRunAction(TriggerAction.OnStay, context, runner);
    }

    protected virtual void OnExit(MapSystem.MapCentext context, MapRunner runner)
    {
        originController.TryRunAction(TriggerAction.OnExit, context, runner);
    }

    public override void Update()
    {
        originController.Update();
        // The inner controller still updates even when there is no runner to move.
        if (runner == null || _trigger == null)
        {
            return;
        }

        runnerAI.UpdateRunner(runner);
        //区域跟随Runner
        _trigger.Collide.Position = runner.Position;
    }

    public override void OnDestroy()
    {
        originController.OnDestroy();
        //区域被移除时，带走它的Runner
        GameMgr.Get<IMapSystem>().GetCurrentMap().RunnerList.RemoveAll(r => r.Id == runnerId);
    }

    public override string GetName(string OrinName)
    {
        return originController.GetName(OrinName);
    }

    public override string GetDescription()
    {
        return originController.GetDescription();
    }

    public override string GetRegionType()
    {
        return originController.GetRegionType();
    }
}
