/*
 * Describes an enemy team by level, style key and a human flag. EnemyCount reads the "Count"
 * column of the "EnemyGroupType" table row named by styleType, and GetRandomStyle picks that key
 * from the list DungeonFunc supplies.
 */
using IxraTor.Utilities;
using UnityEngine;

public class EnemyTeamType 
{
    public int EnemyCount
    {
        get
        {
            // A styleType missing from the table's keys, including one never set, yields 0 instead
            // of a table read.
            if (!MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey1("EnemyGroupType")
                .Contains(styleType))
            {
                return 0;
            }
            return MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("EnemyGroupType",
                styleType, "Count");
        }
    }
    
    public  bool isHuman;
    public string styleType;
    public int level;

    public EnemyTeamType()
    {
        
    }
    
    public EnemyTeamType(int _level,string _style,bool _isHuman)
    {
        level = _level;
        styleType = _style;
        isHuman = _isHuman;
    }

    public void GetRandomStyle()
    {
        int count = DungeonFunc.GetAllEnemyTeamStyleType().Count;
        // The upper bound is exclusive, so with 3 styles the index is 0, 1 or 2.
        int index = Random.Range(0, count);
        styleType = DungeonFunc.GetAllEnemyTeamStyleType()[index];
    }

    

}
