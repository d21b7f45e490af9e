/*
 * Serializable mission state. MapUI reads NowMissions to decide whether to show the mission
 * marker, and the other lists hold missions and discarded seeds.
 */
using System;
using System.Collections.Generic;
/// <summary>
/// 用于保存被移除掉的城市种子和契约种子
/// </summary>
[Serializable]
public class AvailableMissionData : GameDataBase
{
    public List<Mission> NowMissions = new List<Mission>();    //可用任务集
    public List<Mission> Missions = new List<Mission>();

    public List<int> CitySeed = new List<int>();//城市中已经丢弃的种子
    public List<int> MissionIDSeed = new List<int>();
}
