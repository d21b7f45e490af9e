/*
 * Builds a dungeon enemy group by filling allEnemies with DungeonEnemy objects from table data
 * read through Data.Instance.TableAgent. A group comes either from a fixed elite group row, parsed
 * in a constructor, or from InitEnemyTeam. InitEnemyTeam draws each enemy's type by weighted
 * random choice from an EnemyGroupType row, then a random enemy id of that type, level and human
 * flag. EnemyCountDic records how many enemies of each id the group holds. EnemyGeneratePriority
 * orders enemy keys so those of type Far come first.
 */
using System;
using System.Collections.Generic;
using App.Common;
using App.Common.Defines;
using App.Common.Utilities;
using UnityEngine;

public class EnemyTeam
{
    public int level;
    public string positionId;
    public bool isHuman;

    public Dictionary<int, int> EnemyCountDic;

    public List<DungeonEnemy> allEnemies;

    /// <summary>
    /// Leaves EnemyCountDic and allEnemies null, so InitEnemyTeam cannot be used on an instance
    /// built this way.
    /// </summary>
    public EnemyTeam()
    {
        
    }

    public EnemyTeam(string position,int _level = 0)
    {
        level = _level;
        positionId = position;
        EnemyCountDic =  new Dictionary<int, int>();
        allEnemies = new List<DungeonEnemy>();
        isHuman = false;
    }

    //根据对应的精英怪ID刷新怪物
    public EnemyTeam(string position,int EliteID,int _level = 3)
    {
        level = _level;
        positionId = position;
        EnemyCountDic =  new Dictionary<int, int>();
        allEnemies = new List<DungeonEnemy>();

      // Each entry is split on '_' and needs at least three integer parts.
      var strings = Data.Instance.TableAgent.GetStrings("EliteGroup",EliteID.ToString(),"Enemy");
        for (int i = 0; i < strings.Length; i++)
        {
            //怪物ID_怪物个数_怪物站位
            string[] parts = strings[i].Split('_');
            var enemyId = Convert.ToInt32(parts[0]);
            var enemyNum = Convert.ToInt32(parts[1]);
            var postion = Convert.ToInt32(parts[2]);
            var AttackRange = Data.Instance.TableAgent.GetInt("DungeonEnemy", enemyId.ToString(), "AttackRange");
            // Dictionary.Add throws if the same enemy id appears in two entries of one elite
            // group.
            EnemyCountDic.Add(enemyId,enemyNum);
            for (int j = 0; j < enemyNum; j++)
            {
                // allEnemies.Count runs across all entries. Example: entries "5_2_1" then "7_1_0"
                // pass 0 and 1 for the two id-5 enemies and 2 for the id-7 enemy.
                var posNum = allEnemies.Count;
                allEnemies.Add(new DungeonEnemy(enemyId, posNum, postion, AttackRange));
            }
        }
    }

    /// <summary>
    /// Collects the ids matching the level and the 0/1 human flag, then draws num ids with
    /// replacement and counts repeats. Example: num 3 with draws 4, 4, 9 gives {4:2, 9:1}. When num
    /// &gt; 0, at least one row must match, because indexing an empty list throws.
    /// </summary>
    private Dictionary<int, int> GetRandomSameLevelEnemies(int level, int num, int isHuman)
    {
        //获取指定等级下的敌人列表
        var info = Data.Instance.TableAgent.CollectKey1("DungeonEnemy");
        List<int> enemyIdList = new List<int>();
        foreach (var idStr in Data.Instance.TableAgent.CollectKey1("DungeonEnemy"))
        {
            if (level == Data.Instance.TableAgent.GetInt("DungeonEnemy", idStr, "Level") && isHuman == Data.Instance.TableAgent.GetInt("DungeonEnemy", idStr, "IsHuman"))
            {
                enemyIdList.Add(int.Parse(idStr));
            }
        }
        //生成随机敌人列表
        var dic = new Dictionary<int, int>();
        for (int i = 0; i < num; i++)
        {
            var enemyId = enemyIdList[UnityEngine.Random.Range(0,enemyIdList.Count)];
            if(!dic.ContainsKey(enemyId))
            {
                dic.Add(enemyId,1);
            }
            else
            {
                dic[enemyId]++;
            }
        }
        return dic;
    }

    /// <summary>
    /// Returns true exactly when the list gained at least one id of the given level, flag and Type
    /// column value.
    /// </summary>
    private bool TryFindEnemyType(int level,string enemyType,int isHuman,out List<int> list)
    {
        list = new List<int>();
        bool isFind = false;
        foreach (var idStr in Data.Instance.TableAgent.CollectKey1("DungeonEnemy"))
        {
            
            if (level == Data.Instance.TableAgent.GetInt("DungeonEnemy", idStr, "Level") && isHuman == Data.Instance.TableAgent.GetInt("DungeonEnemy", idStr, "IsHuman"))
            {
                var type = Data.Instance.TableAgent.GetString("DungeonEnemy", idStr, "Type");
                if (enemyType == type)
                {
                    list.Add(int.Parse(idStr));
                    isFind = true;
                }

            }
        }

        return isFind;
    }

    /// <summary>
    /// Resets EnemyCountDic but appends to allEnemies, so it relies on allEnemies already existing.
    /// </summary>
    public void InitEnemyTeam(EnemyTeamType enemyTeamType)
    {
        EnemyCountDic =  new Dictionary<int, int>();
        //随机选取敌人
        Dictionary<string, int> keyValuePairs = new Dictionary<string, int>();
        Dictionary<string, int> NumPairs = new Dictionary<string, int>();

        for (int i = 0; i < DungeonFunc.GetAllEnemyStyleType().Count; i++)
        {
            // Each style column holds a string array. Element 0 is the selection weight, and
            // element 1 is kept in NumPairs and passed to DungeonEnemy.
            var propertyValue = int.Parse(Data.Instance.TableAgent.GetStrings("EnemyGroupType",
                enemyTeamType.styleType, DungeonFunc.GetAllEnemyStyleType()[i])[0]);
            if(propertyValue != 0)
            {
                var itemNum = int.Parse(Data.Instance.TableAgent.GetStrings("EnemyGroupType", enemyTeamType.styleType,
                    DungeonFunc.GetAllEnemyStyleType()[i])[1]);
                var enemyType = Data.Instance.TableAgent.GetString("EnemyGroupType", enemyTeamType.styleType,
                    DungeonFunc.GetAllEnemyStyleType()[i]);
                // Looks up the column key holding that cell's value. That key becomes the type
                // name used for the weighted pick and the DungeonEnemy Type match.
                if (Data.Instance.TableAgent.TryGetKey2ByValue("EnemyGroupType",
                        enemyTeamType.styleType, enemyType, out string enemyTypeKey))
                {
                    keyValuePairs.Add(enemyTypeKey, propertyValue);
                    NumPairs.Add(enemyTypeKey, itemNum);
                }

            }



        }
        int all = 0;

        foreach (var kv in keyValuePairs)
        {
            all += kv.Value;
        }
        for (int i = 0; i < enemyTeamType.EnemyCount; i++)
        {
                string key = "Normal";
                // Weighted pick over cumulative sums. Example: weights Normal 3 and Far 1 give all
                // = 4, so rand 0 to 2 selects Normal and rand 3 selects Far. "Normal" is kept only
                // if no entry matches, as when every weight is zero, and NumPairs must then hold
                // "Normal".
                var rand = UnityEngine.Random.Range(0, all);
                int sum = 0;
                foreach (var kv in keyValuePairs)
                {
                    if (rand < kv.Value+sum)
                    {
                        key = kv.Key;
                        break;
                    }
                    else
                    {
                        sum += kv.Value;
                    }
                }
                // Stays 0 when no enemy of that type exists at this level, and the AttackRange
                // lookup then uses id "0".
                int enemyID = 0;
                if (TryFindEnemyType(enemyTeamType.level,key,enemyTeamType.isHuman ? 1 : 0,out var enemyIDs))
                {
                    enemyID = MathUtil.RandomGet(enemyIDs);
                }
                var attackRange = Data.Instance.TableAgent.GetInt("DungeonEnemy", enemyID.ToString(), "AttackRange");
                allEnemies.Add(new DungeonEnemy(enemyID,i,NumPairs[key],attackRange));
                if (!EnemyCountDic.ContainsKey(enemyID))
                {
                    EnemyCountDic.Add(enemyID,1);
                }
                else
                {
                    EnemyCountDic[enemyID]++;
                }
        }

    }
}

/// <summary>
/// Compares enemy keys through the stored dictionary, and every compared key must be present in it.
/// An enemy of type Far sorts before any other type. All other pairs, including two non-Far types,
/// compare equal.
/// </summary>
public class EnemyGeneratePriority : IComparer<int>
{
    private Dictionary<int,DungeonEnemy> enemyDic;
    public EnemyGeneratePriority(Dictionary<int,DungeonEnemy> dic)
    {
        enemyDic = dic;
    }
    public int Compare(int a, int b)
    {
        string typeA = enemyDic[a].type;
        string typeB = enemyDic[b].type;
        if (typeA == typeB)
        {
            return 0;
        }
        else
        {
            if (typeA == "Far")
            {
                return -1;
            }
            else if (typeB == "Far")
            {
                return 1;
            }
            
            return 0;
        }
    }


}
