/*
 * Contract for the dungeon side of a city manager. It covers member property and load, starting,
 * leaving and resetting dungeons, and route selection over cells by position id. It also covers
 * team changes, encounters, exploration, turns and per-member item presets. Team ids come from
 * member lists (see Team.GetTeamId), so an operation that changes members also yields a different
 * team id. MemberExplorerSkillMixin adds skill checks on top of GetCurrentDungeon.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IDungeonCityManager
{
    DungeonsData GetDungeonsData();
    bool CityCanEnterDungeon(int mapId, int cityId, out int dungeonId);
    List<Items> GetProperty(int _personalId = -1);
    Sprite GetPropertyIconSprite(Items property);
    int GetTotalWeight(Personal _personal);
    void ExchangePersonalProperty(Items item, int count, int IdFrom, int IdTo);
    bool CheckOverload(int additionalLoad, int memberId);
    void RemoveEquip(int personId, string type);
    bool TryMemberUseItem(int itemId, int memberId);
    void ReturnAllProperty();
    /// <summary>
    /// MemberExplorerSkillMixin treats a null result as not being in a dungeon, and every skill
    /// check then returns false.
    /// </summary>
    CurrentDungeonData GetCurrentDungeon();
    void StartDungeon(int cityId);
    void DungeonRetreat(bool force = false);
    bool CheckInDungeon();
    List<string> GetRouteIdsList(string startPos, string endPos, bool includingStart = false);
    List<Cell_Info> GetNearbyReachableCell(string cell_Id);
    List<Cell_Info> GetSelectedRoute();
    int GetRouteCost(List<Cell_Info> route);
    string GetSelectedRouteEnd();
    bool CheckSelectedRouteReachable();
    /// <summary>
    /// Same check as the overload above, also handing back the cost of the selected route.
    /// </summary>
    bool CheckSelectedRouteReachable(out int routeCost);
    void ResetSelectedRoute(List<string> value);
    void ClearSelectedRoute();
    bool CheckCellOccupiedByTeam(string positionId);
    bool CheckCellOccupiedByEnemy(string positionId);
    int GetSelectedMemberId();
    void SetSelectedMemberId(int value = -1);
    /// <summary>
    /// Removing a member changes the member list and therefore the team id, which is why a
    /// replacement Team can come back through the out parameters.
    /// </summary>
    bool TryRemoveMemberById(int memberId, out bool needNewTeam, out Team newTeam);
    bool TryMemberBreakDown(int memberId);
    bool TryRemoveTeam(string teamId);
    /// <summary>
    /// Splitting produces teams with different member lists and therefore different ids from
    /// GetTeamId.
    /// </summary>
    bool TrySplitTeam(string teamId, string newPosition);
    bool TryReformTeam(string destroyedTeamId, string remainTeamId);
    bool TryMoveTeamUpdate(string teamId, out List<string> realRouteIds);
    void EncounterSettlement();
    bool TryRetreatTeam(string teamId);
    bool TryRemoveEnemy(string position);
    void TeamInitiativeExplore(string teamId);
    void ExplorePosition(string position);
    void NextTurn();
    void UpdateChest();
    void SavePreset(int personID, int slot);
    void PastePreset(int personID, int slot);
    void ResetAllDungeons();
}
