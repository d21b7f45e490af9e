/*
 * Reads dungeon data from the table agent and converts between row and column numbers and
 * "row_column" position ids. GetAllCells turns each map table entry into a Cell_Info, in numeric
 * row then column order. GetStartCell_Id falls back on that order when no start cell is set, and
 * GetDungeonSize buckets dungeons by row count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 地牢表格的读取与格子位置Id的换算。
/// 地牢地图表为DungeonMap+地牢ID：每行为地图的一行（主键为行号），每列为一列（列名为列号），
/// 格子内容为Cell_Info.PassBlockEnum的名字，末尾加*表示宝箱或精英怪格。
/// </summary>
public static class DungeonFunc
{
    private const string DungeonTableName = "Dungeon";
    private const string MapTablePrefix = "DungeonMap";
    private const string EnemyGroupTableName = "EnemyGroupType";
    private const string EnemyGroupCountColumn = "Count";
    private const char ChestOrEliteMark = '*';

    private static App.Common.TableAgent Table
    {
        get { return IxraTor.Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent; }
    }

    private static string GetMapTableName(int dungeonId)
    {
        return MapTablePrefix + dungeonId;
    }

    /// <summary>
    /// 地牢的行数
    /// </summary>
    public static int GetDungeonRowCount(int dungeonId)
    {
        // Counts the primary keys of the map table, one per map row.
        return Table.CollectKey1(GetMapTableName(dungeonId)).Count;
    }

    /// <summary>
    /// 地牢的列数
    /// </summary>
    public static int GetDungeonColumnCount(int dungeonId)
    {
        return Table.CollectKey2(GetMapTableName(dungeonId)).Count;
    }

    /// <summary>
    /// 地牢规模：0微型，1小型（超过10行），2中型（超过15行），3大型（超过20行）
    /// </summary>
    public static int GetDungeonSize(int dungeonId)
    {
        // Thresholds are strict: 21 rows gives 3, 16 gives 2, 11 gives 1, and exactly 10 or fewer
        // gives 0.
        int rowCount = GetDungeonRowCount(dungeonId);
        if (rowCount > 20)
        {
            return 3;
        }
        if (rowCount > 15)
        {
            return 2;
        }
        if (rowCount > 10)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// 由行号与列号生成位置Id（行_列）
    /// </summary>
    public static string GenerateStrIdByInt(int rowId, int columnId)
    {
        // Row 3, column 7 gives "3_7"; the two parsers below split on '_' to read it back.
        return rowId + "_" + columnId;
    }

    public static int GetRowIdByPosStr(string positionId)
    {
        // Ids not in "row_column" form throw, either from int.Parse on a non-number or from the
        // [1] index below when there is no '_'.
        return int.Parse(positionId.Split('_')[0]);
    }

    public static int GetColumnIdByPosStr(string positionId)
    {
        return int.Parse(positionId.Split('_')[1]);
    }

    /// <summary>
    /// 入口格子：表中的StartCell，没有填写时为第一个可通行的格子
    /// </summary>
    public static string GetStartCell_Id(int dungeonId)
    {
        string start = Table.GetString(DungeonTableName, dungeonId.ToString(), nameof(DungeonTable.StartCell));
        if (!string.IsNullOrEmpty(start))
        {
            return start;
        }
        // Falls back to the first passable cell in row-then-column order.
        foreach (var cell in GetAllCells(dungeonId).Values)
        {
            if (!cell.isBlock)
            {
                return cell.positionIdStr;
            }
        }
        // With no passable cell at all, "0_0" is returned even though that cell is blocked or
        // absent.
        return GenerateStrIdByInt(0, 0);
    }

    /// <summary>
    /// 按行读取地牢地图表，生成全部格子
    /// </summary>
    public static Dictionary<string, Cell_Info> GetAllCells(int dungeonId)
    {
        var result = new Dictionary<string, Cell_Info>();
        string mapTable = GetMapTableName(dungeonId);
        List<string> columns = Table.CollectKey2(mapTable);
        // Keys are sorted numerically so that row "10" comes after "2", which plain string order
        // would not give.
        foreach (string row in Table.CollectKey1(mapTable).OrderBy(int.Parse))
        {
            foreach (string column in columns.OrderBy(int.Parse))
            {
                var cell = new Cell_Info(GenerateStrIdByInt(int.Parse(row), int.Parse(column)));
                string content = Table.GetString(mapTable, row, column).Trim();
                // A trailing '*' marks a chest or elite cell. TrimEnd strips every trailing '*'
                // before the name is parsed, so "X**" is read as "X".
                cell.IsChestOrElite = content.EndsWith(ChestOrEliteMark.ToString());
                content = content.TrimEnd(ChestOrEliteMark);
                // Enum.TryParse also accepts numeric text, so IsDefined rejects numbers that match
                // no member. An empty cell becomes Block, and any other unknown text becomes
                // Error.
                if (!Enum.TryParse(content, out cell.PassBlockType) || !Enum.IsDefined(typeof(Cell_Info.PassBlockEnum), cell.PassBlockType))
                {
                    cell.PassBlockType = string.IsNullOrEmpty(content) ? Cell_Info.PassBlockEnum.Block : Cell_Info.PassBlockEnum.Error;
                }
                // Error cells are impassable, like Block cells.
                cell.isBlock = cell.PassBlockType == Cell_Info.PassBlockEnum.Block || cell.PassBlockType == Cell_Info.PassBlockEnum.Error;
                //特殊地格有自己的图片；路障难以通行
                cell.SpecialImage = (int)cell.PassBlockType < 100 ? cell.PassBlockType.ToString() : "-1";
                if (cell.PassBlockType == Cell_Info.PassBlockEnum.RoadObstacle)
                {
                    cell.movementCostBase = 2;
                }
                result.Add(cell.positionIdStr, cell);
            }
        }
        return result;
    }

    /// <summary>
    /// 两个格子互相连通
    /// </summary>
    public static void SetAccess(Cell_Info a, Cell_Info b)
    {
        // Access is set in both directions; SetOneWayAccess alone gives a one-directional link.
        a.SetOneWayAccess(b);
        b.SetOneWayAccess(a);
    }

    /// <summary>
    /// 敌人队伍的所有风格（EnemyGroupType表的主键）
    /// </summary>
    public static List<string> GetAllEnemyTeamStyleType()
    {
        return Table.CollectKey1(EnemyGroupTableName);
    }

    /// <summary>
    /// 敌人的所有类型（EnemyGroupType表中除Count外的列，格子为 权重|数量）
    /// </summary>
    public static List<string> GetAllEnemyStyleType()
    {
        // Count is a table column but not an enemy type, so it is excluded.
        return Table.CollectKey2(EnemyGroupTableName).Where(column => column != EnemyGroupCountColumn).ToList();
    }
}
