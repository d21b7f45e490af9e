/*
 * Makes a map runner wander around the spot it stood on at its first update, alternating a moving
 * phase of runTime game minutes toward a random point within radius with a stopped phase of
 * stopTime minutes. The hidden serialized fields keep the origin, the current phase and the game
 * minute at which that phase ends.
 */
using System;
using UnityEngine;

/// <summary>
///     简单移动：在出发点周围radius范围内游荡，走runTime分钟、停stopTime分钟，交替进行
/// </summary>
[Serializable]
public class SimpleMoveRunnerAI : IMapRunnerAI
{
    [Header("移动速度")] [SerializeField] public float speed = 1;
    [Header("每次移动的时长（分钟）")] [SerializeField] public int runTime = 60;
    [Header("每次停留的时长（分钟）")] [SerializeField] public int stopTime = 60;
    [Header("游荡半径")] [SerializeField] public float radius = 50;

    [HideInInspector] [SerializeField] public bool hasOrigin;
    [HideInInspector] [SerializeField] public Vector2 origin;
    [HideInInspector] [SerializeField] public bool isMoving;
    [HideInInspector] [SerializeField] public float stateEndMinute;

    public void UpdateRunner(MapRunner runner)
    {
        float now = (float)GameMgr.Get<IGameTimer>().GetNow().TotalMinutes;
        if (!hasOrigin)
        {
            hasOrigin = true;
            origin = runner.Position;
            isMoving = false;
            // Setting the end time to now makes this same call fall through and start the first
            // move at once.
            stateEndMinute = now;
        }

        if (now < stateEndMinute)
        {
            return;
        }

        // Every phase change drops the runner's earlier points before new settings are applied.
        runner.Clear();
        if (isMoving)
        {
            //停下
            isMoving = false;
            runner.IsRunning = false;
            runner.Speed = 0;
            stateEndMinute = now + stopTime;
        }
        else
        {
            //向出发点周围的随机一点移动
            isMoving = true;
            // A point up to radius away from origin; with radius 50 the target is at most 50 units
            // from where the runner started.
            runner.AddPoint(origin + UnityEngine.Random.insideUnitCircle * radius);
            runner.IsRunning = true;
            runner.Speed = speed;
            stateEndMinute = now + runTime;
        }
    }
}
