/// <summary>
/// 地牢表（Dungeon）的列，列名以nameof取用
/// </summary>
public class DungeonTable
{
    /// <summary>
    /// 地牢类型：决定地格的图片组与环境（1炎热，2压抑，3寒冷）
    /// </summary>
    public int DungeonType;

    /// <summary>
    /// 入口格子的位置Id（行_列）
    /// </summary>
    public string StartCell;
}
