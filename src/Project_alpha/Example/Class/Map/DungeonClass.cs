/*
 * Models a grid dungeon as a Dungeon, keyed by dungeonId, that holds Cell_Info objects keyed by
 * position strings, plus chests, elites, special-passage cells, explored cells and per-level
 * reward flags. The id constructor and ResetDungeon build this state from DungeonFunc and table
 * lookups. The copy constructor gives new collections but shares the same Cell_Info objects. Links
 * between cells are rebuilt by calling ClearAllConnections and then SetAllAccess. MemberAddition
 * is a separate small struct of per-member skill flags.
 */
using System;
using System.Collections.Generic;

public class Dungeon
{
    public int difficulty
    {
        // Read from the "Dungeon" table on every access, never cached; name below works the same
        // way.
        get => IxraTor.Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Dungeon", dungeonId.ToString(), "Difficulty");
    }
    public string name
    {
        get => IxraTor.Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Dungeon", dungeonId.ToString(), "Name");
    }
    /// <summary>
    /// Recomputed through DungeonFunc on every access, like columnCount.
    /// </summary>
    public int rowCount { get => DungeonFunc.GetDungeonRowCount(dungeonId); }
    public int columnCount { get => DungeonFunc.GetDungeonColumnCount(dungeonId); }
    public int dungeonId;
    public bool isFinished;
    public int HumanRate;//文明度
    public int DungeonType;
    public Dictionary<string, Cell_Info> CellsInfo;//格子信息
    public Dictionary<string, Chest> Chests;
    public Dictionary<string, int> Elites;
    public Dictionary<string, Cell_Info.PassBlockEnum> SpecialBlocks;
    public List<string> exploredCells;
    public List<bool> ExplorerRewardReceive;
    public List<bool> FinishExplorerRate;
    public Dictionary<string, bool> CampExplored;
    /// <summary>
    /// Upper bound on how many RewardLevel columns the reward loop reads.
    /// </summary>
    private int MaxExplorerRewardLevel = 20;
    public int ExploreRate
    {
        get
        {
            // Percentage of entries in exploredCells over all cells, rounded to a whole number: 7
            // explored of 30 cells gives 23.33, returned as 23.
            return (int)Math.Round(exploredCells.Count * 100.0f / CellsInfo.Count, 0);
        }
    }
    /// <summary>
    /// Leaves every collection null, so callers must fill the fields before using the members
    /// below.
    /// </summary>
    public Dungeon() { }
    public Dungeon(int id)
    {
        dungeonId = id;
        CellsInfo = DungeonFunc.GetAllCells(id);
        SpecialBlocks = new Dictionary<string, Cell_Info.PassBlockEnum>();
        foreach (var pair in CellsInfo)
        {
            // Enum values below 100 are the special passage kinds (AbandonedCamp through
            // MudBlock); Pass, Block and Error are 100 and above and are left out.
            if ((int)pair.Value.PassBlockType < 100)
            {
                SpecialBlocks.Add(pair.Key, pair.Value.PassBlockType);
            }
        }
        Chests = new Dictionary<string, Chest>();
        Elites = new Dictionary<string, int>();
        // Runs only after CellsInfo and SpecialBlocks are filled, because the generator is handed
        // this partly built dungeon; Elite.GenerateElite on the next line gets it the same way.
        Chests = Chest.GenerateChest(this);
        Elites = Elite.GenerateElite(this);
        ExplorerRewardReceive = new List<bool>();
        // One false flag is added per reward level until the first RewardLevel column whose first
        // string is "0". Example: if RewardLevel0 to RewardLevel4 are set and RewardLevel5 starts
        // with "0", the list has 5 entries; at most 20.
        for (int i = 0; i < MaxExplorerRewardLevel; i++)
        {
            if (IxraTor.Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetStrings("DungeonRewardLevel", dungeonId.ToString(), $"RewardLevel{i}")[0] == "0")
            {
                break;
            }
            ExplorerRewardReceive.Add(false);
        }
        // A separate list with the same length, all false, so each reward level has both a
        // finished flag and a received flag.
        FinishExplorerRate = new List<bool>(ExplorerRewardReceive);
        exploredCells = new List<string>();
        isFinished = false;
        HumanRate = IxraTor.Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Dungeon", dungeonId.ToString(), "HumanRate");

        DungeonType = IxraTor.Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Dungeon", dungeonId.ToString(), "DungeonType");
        CampExplored = new Dictionary<string, bool>();
    }

    /// <summary>
    /// Repeats the id constructor's rebuild but keeps the current HumanRate and DungeonType.
    /// </summary>
    public void ResetDungeon()
    {
        CellsInfo = DungeonFunc.GetAllCells(dungeonId);
        SpecialBlocks = new Dictionary<string, Cell_Info.PassBlockEnum>();
        foreach (var pair in CellsInfo)
        {
            if ((int)pair.Value.PassBlockType < 100)
            {
                SpecialBlocks.Add(pair.Key, pair.Value.PassBlockType);
            }
        }
        Chests = new Dictionary<string, Chest>();
        Elites = new Dictionary<string, int>();
        Chests = Chest.GenerateChest(this);
        Elites = Elite.GenerateElite(this);
        ExplorerRewardReceive = new List<bool>();
        for (int i = 0; i < MaxExplorerRewardLevel; i++)
        {
            if (IxraTor.Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetStrings("DungeonRewardLevel", dungeonId.ToString(), $"RewardLevel{i}")[0] == "0")
            {
                break;
            }
            ExplorerRewardReceive.Add(false);
        }
        FinishExplorerRate = new List<bool>(ExplorerRewardReceive);
        exploredCells = new List<string>();
        isFinished = false;
        CampExplored = new Dictionary<string, bool>();

    }

    /// <summary>
    /// Each collection is a new instance, but the Cell_Info objects inside are the same ones the
    /// origin uses. Changing a cell's links or isExplored therefore affects both dungeons.
    /// </summary>
    public Dungeon(Dungeon origin)
    {
        dungeonId = origin.dungeonId;
        Chests = new Dictionary<string, Chest>(origin.Chests);
        Elites = new Dictionary<string, int>(origin.Elites);
        ExplorerRewardReceive = new List<bool>(origin.ExplorerRewardReceive);
        CellsInfo = new Dictionary<string, Cell_Info>(origin.CellsInfo);
        exploredCells = new List<string>(origin.exploredCells);
        isFinished = origin.isFinished;
        SpecialBlocks = new Dictionary<string, Cell_Info.PassBlockEnum>(origin.SpecialBlocks);
        FinishExplorerRate = new List<bool>(origin.FinishExplorerRate);
        CampExplored = new Dictionary<string, bool>(origin.CampExplored);
        HumanRate = origin.HumanRate;
        DungeonType = origin.DungeonType;
    }
    /// <summary>
    /// 清空连接
    /// </summary>
    public void ClearAllConnections()
    {
        foreach (Cell_Info cell in CellsInfo.Values)
        {
            cell.ClearConnection();
        }
    }
    /// <summary>
    /// 获取格子
    /// </summary>
    /// <param name="Id"></param>
    /// <returns></returns>
    public Cell_Info GetCell_Info(string Id)
    {
        return CellsInfo[Id];
    }
    /// <summary>
    /// 设置所有连接
    /// </summary>
    public void SetAllAccess()
    {
        // Handles blocked cells with SetBlock, which also removes them from their neighbours'
        // lists. Open cells are linked to their open neighbours.
        foreach (Cell_Info cell in CellsInfo.Values)
        {
            if (cell.isBlock)
            {
                cell.SetBlock();
            }
            else
            {
                SetAccess(cell);
            }
        }
    }

    /// <summary>
    /// 设置映射关系
    /// </summary>
    /// <param name="cell"></param>
    private void SetAccess(Cell_Info cell)
    {
        // The isBlock flag must be clear before linking, since neighbour lookups skip blocked
        // cells.
        cell.isBlock = false;
        foreach (Cell_Info neighbour in GetNearbyReachableCell(cell))
        {
            // Each open neighbour is passed first and the cell second; the direction of the link
            // is set by DungeonFunc.SetAccess.
            DungeonFunc.SetAccess(neighbour, cell);
        }
    }

    /// <summary>
    /// 获取前后左右的Cell
    /// </summary>
    /// <param name="originCell"></param>
    /// <returns></returns>
    public List<Cell_Info> GetNearbyReachableCell(Cell_Info originCell)
    {
        List<Cell_Info> nearbyReachable = new List<Cell_Info>();

        // Offsets are tried in the order row+1, row-1, column-1, column+1, and the result keeps
        // that order. Positions off the map and blocked cells are skipped.
        if (TryGetTargetCell(originCell, 1, 0, out Cell_Info leftCell) && !leftCell.isBlock)
        {
            nearbyReachable.Add(leftCell);
        }
        if (TryGetTargetCell(originCell, -1, 0, out Cell_Info rightCell) && !rightCell.isBlock)
        {
            nearbyReachable.Add(rightCell);
        }
        if (TryGetTargetCell(originCell, 0, -1, out Cell_Info upCell) && !upCell.isBlock)
        {
            nearbyReachable.Add(upCell);
        }
        if (TryGetTargetCell(originCell, 0, 1, out Cell_Info downCell) && !downCell.isBlock)
        {
            nearbyReachable.Add(downCell);
        }

        return nearbyReachable;
    }

    /// <summary>
    /// The same four offsets in the same order as GetNearbyReachableCell, but blocked cells are
    /// included.
    /// </summary>
    public List<Cell_Info> GetNearbyCell(Cell_Info originCell)
    {
        List<Cell_Info> nearbyReachable = new List<Cell_Info>();

        if (TryGetTargetCell(originCell, 1, 0, out Cell_Info leftCell))
        {
            nearbyReachable.Add(leftCell);
        }
        if (TryGetTargetCell(originCell, -1, 0, out Cell_Info rightCell))
        {
            nearbyReachable.Add(rightCell);
        }
        if (TryGetTargetCell(originCell, 0, -1, out Cell_Info upCell))
        {
            nearbyReachable.Add(upCell);
        }
        if (TryGetTargetCell(originCell, 0, 1, out Cell_Info downCell))
        {
            nearbyReachable.Add(downCell);
        }

        return nearbyReachable;
    }

    public bool TryGetTargetCell(Cell_Info originCell, int deltaRow, int deltaColumn, out Cell_Info targetCell)
    {
        // Parses row and column from the origin's position string, adds the deltas and rebuilds an
        // id. An id outside the grid is simply not a key, so TryGetValue returns false and
        // targetCell is null.
        string id = DungeonFunc.GenerateStrIdByInt(
                            DungeonFunc.GetRowIdByPosStr(originCell.positionIdStr) + deltaRow,
                            DungeonFunc.GetColumnIdByPosStr(originCell.positionIdStr) + deltaColumn
                        );
        return CellsInfo.TryGetValue(id, out targetCell);
    }
}

/// <summary>
/// One grid square with its own list of connected cells; links are one-way entries that callers
/// pair up.
/// </summary>
public class Cell_Info
{
    public enum PassBlockEnum
    {
        AbandonedCamp = 0,
        RoadObstacle = 1,
        LavaBlock = 2,
        ColdWind = 3,
        MudBlock = 4,
        Pass = 100,
        Block = 101,
        Error = 102
    }
    public string positionIdStr;//'rowId-columnId', rowId/columnId like to '00'
    public bool isBlock;
    public int movementCostBase;

    public bool isExplored;
    public bool IsChestOrElite;//true:未探索时一定为宝箱或精英怪格
    public string Image;
    public string SpecialImage;
    public PassBlockEnum PassBlockType;

    public List<Cell_Info> connectedCells;
    public Cell_Info() { }
    public Cell_Info(string position)
    {

        positionIdStr = position;
        isBlock = false;
        connectedCells = new List<Cell_Info>();
        movementCostBase = 1;
        Image = "-1";
    }

    /// <summary>
    /// Unexplored cells cost one more: with the default base of 1, an unexplored cell costs 2 and
    /// an explored one costs 1.
    /// </summary>
    public int MovementCost
    {
        get
        {
            return movementCostBase + (isExplored ? 0 : 1);
        }
    }

    /// <summary>
    /// 清空连接
    /// </summary>
    public void ClearConnection()
    {
        // Removes this cell from every neighbour's list first, so links are dropped in both
        // directions before its own list is emptied.
        foreach (Cell_Info cell in connectedCells)
        {
            if (cell.connectedCells.Contains(this))
            {
                cell.connectedCells.Remove(this);
            }
        }
        connectedCells.Clear();
    }

    /// <summary>
    /// 设置格子的isBlock
    /// </summary>
    public void SetBlock()
    {
        // Sets the flag before clearing links, so later neighbour searches skip this cell.
        isBlock = true;
        ClearConnection();
    }
    /// <summary>
    /// 添加连接
    /// </summary>
    /// <param name="target"></param>
    public void SetOneWayAccess(Cell_Info target)
    {
        // Avoids duplicate entries; adds only the target to this cell's list, not the reverse.
        if (!connectedCells.Contains(target))
        {
            connectedCells.Add(target);
        }
    }
}

/// <summary>
/// A value type, so copies taken from collections or parameters must be written back for flag
/// changes to last.
/// </summary>
public struct MemberAddition
{
    public int SkillId;
    private bool alreadyUsed;
    public bool AlreadyUsed { get => alreadyUsed; set => alreadyUsed = value; }
    private bool overWork;
    public bool OverWork { get => overWork; set => overWork = value; }
    public bool FreeSkillUsed;//不消体祯技能
    public bool ActiveBattle;
    /// <summary>
    /// All fields are assigned here, as a C# struct constructor requires.
    /// </summary>
    public MemberAddition(int skill)
    {
        SkillId = skill;
        overWork = false;
        FreeSkillUsed = false;
        ActiveBattle = false;
        alreadyUsed = false;
    }
}
