/*
 * Nested dictionaries of Mod script data: script id, then key, then a string-to-string table.
 */
using System.Collections.Generic;

/// <summary>
/// Mod脚本保存的数据：脚本id → 键 → 表
/// </summary>
public class XluaData : GameDataBase
{
    public Dictionary<string, Dictionary<string, Dictionary<string, string>>> Tables = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
}
