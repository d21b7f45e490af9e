/*
 * Holds the state of one dungeon run: teams, enemy teams by position, per-member dungeon skills,
 * the pending encounter, pathfinding nodes, the team-split workspace, turn counts and flags. The
 * constructor fills the member table from the current people and reads the turn limit from the
 * Base table. SetMapAccess must run after currentDungeon is set to build the cell graph and its
 * nodes, and SetElites then adds the dungeon's elites as enemy teams.
 */
using System.Collections.Generic;
using App.Common;
using IxraTor.Core;

/// <summary>
/// 正在进行的一次地牢探索
/// </summary>
public class CurrentDungeonData
{
    /// <summary>
    /// 一次移动中预计发生的遭遇
    /// </summary>
    public class EncounterState
    {
        public string EncounterTeamId;
        public string EncounterCellPos;
        public bool EnemyEncounter;
        public bool SurpriseEncounter;
        public bool ChestEncounter;
        public bool SpecialBlockEncounter;

        /// <summary>
        /// 是否有需要结算的遭遇
        /// </summary>
        public bool NeedEncounter
        {
            // Needs a cell plus an enemy, chest or special block; a surprise flag alone does not
            // count.
            get { return !string.IsNullOrEmpty(EncounterCellPos) && (EnemyEncounter || ChestEncounter || SpecialBlockEncounter); }
        }

        public void ResetEncounterState()
        {
            // Empty strings and null are treated alike by NeedEncounter through IsNullOrEmpty.
            EncounterTeamId = "";
            EncounterCellPos = "";
            EnemyEncounter = false;
            SurpriseEncounter = false;
            ChestEncounter = false;
            SpecialBlockEncounter = false;
        }
    }

    /// <summary>
    /// 精英怪队伍的等级
    /// </summary>
    private const int EliteLevel = 3;

    public int mapId;
    public int cityId;

    public Dungeon currentDungeon;

    /// <summary>
    /// 队伍Id → 队伍
    /// </summary>
    public Dictionary<string, Team> allTeams;

    /// <summary>
    /// 位置Id → 敌人队伍
    /// </summary>
    public Dictionary<string, EnemyTeam> allEnemyUnits;

    public Team currentSelectedTeam;
    public int member_currentSelectedMemberId;

    /// <summary>
    /// 队员PeopleID → 队员的地牢技能与状态
    /// </summary>
    public Dictionary<int, MemberAddition> MemberAdditions;

    public EncounterState encounterState;

    /// <summary>
    /// 寻路用的节点，与地牢的格子一一对应
    /// </summary>
    public List<Node> MapNodeField;

    #region 分队
    public bool create_readyToCreate;
    /// <summary>
    /// 新队伍可以出现的位置
    /// </summary>
    public List<string> create_createPositions;
    /// <summary>
    /// 留在原队伍的成员
    /// </summary>
    public List<int> create_Old;
    /// <summary>
    /// 分到新队伍的成员
    /// </summary>
    public List<int> create_New;
    #endregion

    public int ExploreTurn;
    public int ExploreTurnMax;

    /// <summary>
    /// 进入地牢时的探索奖励等级
    /// </summary>
    public int startExploreLevel;
    public bool missionFinish;
    public bool CanRetreatHintFlag;
    public bool needForceRetreat;

    /// <summary>
    /// 进入地牢前主界面的自动进食设置，离开时恢复
    /// </summary>
    public bool mainUISet_AutoEat;

    /// <summary>
    /// GetCurrentRouteIds hands out this list itself, so callers edit the route in place.
    /// </summary>
    private List<string> _currentRouteIds;

    public CurrentDungeonData(int mapId, int cityId)
    {
        this.mapId = mapId;
        this.cityId = cityId;
        allTeams = new Dictionary<string, Team>();
        allEnemyUnits = new Dictionary<string, EnemyTeam>();
        MemberAdditions = new Dictionary<int, MemberAddition>();
        encounterState = new EncounterState();
        // Sets the strings to empty instead of leaving them null.
        encounterState.ResetEncounterState();
        MapNodeField = new List<Node>();
        create_createPositions = new List<string>();
        create_Old = new List<int>();
        create_New = new List<int>();
        _currentRouteIds = new List<string>();
        member_currentSelectedMemberId = -1;
        // Turn limit from the Base table, row DungeonExploreTurnMax, column Value.
        ExploreTurnMax = Data.Instance.TableAgent.GetInt("Base", "DungeonExploreTurnMax", "Value");
        mainUISet_AutoEat = MainUI.AutoEat;

        //队员的地牢技能取自People表的DungeonSpecialSkill，没有为-1
        bool hasSkillColumn = Data.Instance.TableAgent.CollectKey2("People").Contains("DungeonSpecialSkill");
        foreach (var person in Data.Instance.Get<PeopleData>().NowPeople)
        {
            int skillId = -1;
            // A missing column or empty cell leaves the skill at -1; the column lookup runs once,
            // before the loop.
            if (hasSkillColumn && Data.Instance.TableAgent.GetString("People", person.PeopleID.ToString(), "DungeonSpecialSkill") != "")
            {
                skillId = Data.Instance.TableAgent.GetInt("People", person.PeopleID.ToString(), "DungeonSpecialSkill");
            }
            // The indexer overwrites, so a repeated PeopleID keeps only its last entry.
            MemberAdditions[person.PeopleID] = new MemberAddition(skillId);
        }
    }

    /// <summary>
    /// 当前选择的路线（位置Id）
    /// </summary>
    public List<string> GetCurrentRouteIds()
    {
        return _currentRouteIds;
    }

    /// <summary>
    /// 建立格子间的连通，并生成对应的寻路节点
    /// </summary>
    public void SetMapAccess()
    {
        // Links are cleared and rebuilt before nodes are made, so repeated calls do not stack old
        // connections.
        currentDungeon.ClearAllConnections();
        currentDungeon.SetAllAccess();

        var nodes = new Dictionary<Cell_Info, Node>();
        // A new list replaces the old one instead of being cleared.
        MapNodeField = new List<Node>();
        foreach (var cell in currentDungeon.CellsInfo.Values)
        {
            // Row and column are parsed from the cell's position string; cost and block flag come
            // from the cell.
            var node = new Node(DungeonFunc.GetRowIdByPosStr(cell.positionIdStr), DungeonFunc.GetColumnIdByPosStr(cell.positionIdStr),
                cell.movementCostBase, cell.isBlock);
            nodes.Add(cell, node);
            MapNodeField.Add(node);
        }
        // A second pass after every node exists; each connected cell must also be in CellsInfo to
        // be found here.
        foreach (var pair in nodes)
        {
            foreach (var connected in pair.Key.connectedCells)
            {
                pair.Value.connectedNodes.Add(nodes[connected]);
            }
        }
    }

    /// <summary>
    /// 把地牢中剩下的精英怪放到敌人队伍中
    /// </summary>
    public void SetElites()
    {
        foreach (var elite in currentDungeon.Elites)
        {
            // Elites already in allEnemyUnits keep their team, so calling again adds only new
            // ones.
            if (!allEnemyUnits.ContainsKey(elite.Key))
            {
                // Every elite team gets level EliteLevel, which is 3.
                allEnemyUnits.Add(elite.Key, new EnemyTeam(elite.Key, elite.Value, EliteLevel));
            }
        }
    }
}
