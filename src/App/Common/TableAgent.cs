/*
 * TableAgent reads tab-separated tables from Resources on first request and caches each parsed
 * table by name. The first line gives the column names and the first cell of each row is its key.
 * Cells are looked up by row key and column name. The typed getters turn any missing or unparsable
 * cell into an empty string or zero.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace App.Common
{
    /// <summary>
    /// 表格读取：每张表是Resources/Tables/表名.txt，制表符分隔，第一行为列名，第一列为主键
    /// </summary>
    public class TableAgent
    {
        private class Table
        {
            public readonly List<string> Columns = new List<string>();
            /// <summary>
            /// Row key to a map from column name to cell text. The key column itself is not stored
            /// in the row.
            /// </summary>
            public readonly Dictionary<string, Dictionary<string, string>> Rows = new Dictionary<string, Dictionary<string, string>>();
        }

        private readonly Dictionary<string, Table> _tables = new Dictionary<string, Table>();

        private Table GetTable(string tableName)
        {
            if (_tables.TryGetValue(tableName, out Table table))
            {
                return table;
            }
            // The entry is cached before loading, so a missing table warns once and then stays
            // empty.
            table = new Table();
            _tables[tableName] = table;
            TextAsset asset = Resources.Load<TextAsset>("Tables/" + tableName);
            if (asset == null)
            {
                Debug.LogWarning("[TableAgent] Missing table " + tableName);
                return table;
            }
            // Removing "\r" lets files with Windows line endings parse the same way.
            string[] lines = asset.text.Replace("\r", "").Split('\n');
            table.Columns.AddRange(lines[0].Split('\t'));
            // Blank lines are skipped. A later row with the same key replaces the earlier one.
            foreach (string line in lines.Skip(1).Where(l => l.Trim().Length > 0))
            {
                string[] cells = line.Split('\t');
                var row = new Dictionary<string, string>();
                // Cells beyond the known columns are dropped, and short rows simply lack the
                // remaining columns, which GetString reads as "".
                for (int i = 1; i < table.Columns.Count && i < cells.Length; i++)
                {
                    row[table.Columns[i]] = cells[i];
                }
                table.Rows[cells[0]] = row;
            }
            return table;
        }

        /// <summary>
        /// 取格子内容，没有则为空字符串
        /// </summary>
        public string GetString(string tableName, string key, string valueKey)
        {
            // A null key is looked up as "".
            return GetTable(tableName).Rows.TryGetValue(key ?? "", out Dictionary<string, string> row) && row.TryGetValue(valueKey, out string value)
                ? value
                : "";
        }

        public int GetInt(string tableName, string key, string valueKey = "Value")
        {
            string value = GetString(tableName, key, valueKey);
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result))
            {
                return result;
            }
            // A whole number is tried first, then a float truncated toward zero, e.g. "2.9" gives
            // 2 and "-1.5" gives -1. Anything else gives 0.
            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? (int)f : 0;
        }

        public float GetFloat(string tableName, string key, string valueKey)
        {
            return float.TryParse(GetString(tableName, key, valueKey), NumberStyles.Float, CultureInfo.InvariantCulture, out float result) ? result : 0f;
        }

        /// <summary>
        /// 以|分隔的格子内容
        /// </summary>
        public string[] GetStrings(string tableName, string key, string valueKey)
        {
            // An empty or missing cell gives an array holding one empty string.
            return GetString(tableName, key, valueKey).Split('|');
        }

        /// <summary>
        /// 表的所有主键
        /// </summary>
        public List<string> CollectKey1(string tableName)
        {
            return GetTable(tableName).Rows.Keys.ToList();
        }

        /// <summary>
        /// 表的所有列名（主键列除外）
        /// </summary>
        public List<string> CollectKey2(string tableName)
        {
            return GetTable(tableName).Columns.Skip(1).ToList();
        }

        /// <summary>
        /// 在某行中找内容为value的列
        /// </summary>
        public bool TryGetKey2ByValue(string tableName, string key, string value, out string valueKey)
        {
            valueKey = null;
            if (GetTable(tableName).Rows.TryGetValue(key, out Dictionary<string, string> row))
            {
                // The first matching column in the row's dictionary order is taken. With no match,
                // the default pair has a null key, so the method returns false.
                valueKey = row.FirstOrDefault(p => p.Value == value).Key;
            }
            return valueKey != null;
        }
    }
}
