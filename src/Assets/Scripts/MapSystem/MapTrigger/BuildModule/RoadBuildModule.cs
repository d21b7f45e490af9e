/*
 * Records the build teams that leave from this trigger as a serializable list, each keyed by
 * trigger id, map id and index. AddTeam appends an entry and Reset takes one matching entry out
 * again.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 道路建设模块 - 记录从此触发点出发的建设队伍
/// </summary>
[Serializable]
[EditorName("道路建设")]
public class RoadBuildModule : CityModule
{
    [System.Serializable]
    public class BuildTeam
    {
        public int triggerId;
        public int mapId;
        public int index;

        public BuildTeam(int triggerId, int mapId, int index)
        {
            this.triggerId = triggerId;
            this.mapId = mapId;
            this.index = index;
        }
    }

    public void AddTeam(int triggerId, int mapId, int index)
    {
        buildTeams.Add(new BuildTeam(triggerId, mapId, index));
    }

    /// <summary>
    /// Removes only the first entry matching all three values and returns. AddTeam does not check
    /// for duplicates, so any others stay, and no match leaves the list unchanged.
    /// </summary>
    public void Reset(int triggerId, int mapId, int index)
    {
        for (int i = 0; i < buildTeams.Count; i++)
        {
            var team = buildTeams[i];
            if (team.triggerId == triggerId && team.mapId == mapId && team.index == index)
            {
                buildTeams.RemoveAt(i);
                return;
            }
        }
    }

    [UnityEngine.HideInInspector]
    public List<BuildTeam> buildTeams = new List<BuildTeam>();

    public override string GetDescription()
    {
        return Localization.Instance.GetText("TCity_RoadBuilder");
    }
}
