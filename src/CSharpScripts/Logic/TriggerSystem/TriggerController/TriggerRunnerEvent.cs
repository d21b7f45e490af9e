/*
 * A movable area that wraps a player event controller moved by a simple AI. The enable flag gates
 * each of the enter, stay and exit callbacks, and on every Update it shows or hides the view.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[EditorName("可移动区域")]
public class TriggerRunnerEvent : TriggerMover<TriggerPlayerEvent,SimpleMoveRunnerAI>
{
    [Header("是否触发可移动区域的进出事件")] public bool enable = true;

    protected override void OnEnter(MapSystem.MapCentext context, MapRunner runner)
    {
        if (enable)
        {
            base.OnEnter(context, runner);
        }
    }

    protected override void OnStay(MapSystem.MapCentext context, MapRunner runner)
    {
        if (enable)
        {
            base.OnStay(context, runner);
        }
    }

    protected override void OnExit(MapSystem.MapCentext context, MapRunner runner)
    {
        if (enable)
        {
            base.OnExit(context, runner);
        }
    }

    /// <summary>
    /// The base update runs first, and then the view's object follows enable, so a disabled area is
    /// hidden as well as silent.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if(triggerView!= null)
        {
            if (triggerView.transform != null)
            {
                triggerView.transform.gameObject.SetActive(enable);
            }
        }
    }
}
