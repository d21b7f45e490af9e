/*
 * Adds skill effects to IDungeonBattleManager as extension methods, all working on the current
 * battle and on the current dungeon's MemberAdditions, where each member id maps to one SkillId.
 * SkillSelector checks an active skill's movement cost and sends skill 18 to HookSkill and skill
 * 19 to EjectorSkill. Both of these damage the selected enemy and move it between areas. The other
 * methods are team-wide checks: if any battle member has the matching skill, they add its table
 * Value to every member's buff or to the team's CurrentMovement. Each call adds again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IxraTor.Utilities;
using App.Common;
public static class MemberBattleSkillMixin
{ 
    /// <summary>
    /// Returns false when the member's CurrentMovement is below the skill's table Cost or when the
    /// skill has no active handler. For skills 18 and 19 it returns true whatever HookSkill or
    /// EjectorSkill report, even if they did nothing.
    /// </summary>
    public static bool SkillSelector(this IDungeonBattleManager dungeonBattleManager,int memberId)
    {
        int skillId = GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon()
            .MemberAdditions[memberId].SkillId;
        if (dungeonBattleManager.GetCurrentBattle().memberDic[memberId].CurrentMovement < MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonSkill", skillId.ToString(), "Cost"))
        {
            return false;
        }
        switch (skillId)
        {
            case 18://钩爪
                dungeonBattleManager.HookSkill(memberId);
                return true;
            case 19://激流冲击
                dungeonBattleManager.EjectorSkill(memberId);
                return true;
            default:
                break;
        }
        Debug.Log("现在还不能使用该技能或没有这个技能");
        return false;
    }
    //默契配合
    public static bool BalancedCollocationSkill(this IDungeonBattleManager dungeonBattleManager)
    {
        // If any member has skill 10, every member in memberDic, not only the holder, gains the
        // skill's Value in both attack and defence.
        Dictionary<int, DungeonPersonal> activeMemberDic = dungeonBattleManager.GetCurrentBattle().memberDic;
        bool isExistSkill = activeMemberDic.Contains(member => GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon()
            .MemberAdditions[member.Key].SkillId == 10);
        if (!isExistSkill)
        {
            return false;
        }
        foreach (var item in activeMemberDic.Values.Select(member => member.currentBuff))
        {
            item.additionalAttack += MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonSkill", "10", "Value");
            item.additionalDefence += MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonSkill", "10", "Value");
        }
        
        return true;
    }
    //战斗狂
    public static bool FightManiaSkill(this IDungeonBattleManager dungeonBattleManager)
    {
        // Skill 14, and skill 15 below, add their Value to the whole team's CurrentMovement in the
        // dungeon rather than to the per-battle members. ClearBuff does not undo this.
        Dictionary<int, DungeonPersonal> activeMemberDic = dungeonBattleManager.GetCurrentBattle().memberDic;
        bool isExistSkill = activeMemberDic.Contains(member => GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon()
            .MemberAdditions[member.Key].SkillId == 14);
        if (!isExistSkill)
        {
            return false;
        }
        GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allTeams[dungeonBattleManager.GetCurrentBattle().teamId].CurrentMovement
            += MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonSkill", "14", "Value");
        return true;
    }
    //撤退狂
    public static bool RetreatManiaSkill(this IDungeonBattleManager dungeonBattleManager)
    {
        Dictionary<int, DungeonPersonal> activeMemberDic = dungeonBattleManager.GetCurrentBattle().memberDic;
        bool isExistSkill = activeMemberDic.Contains(member => GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon()
            .MemberAdditions[member.Key].SkillId == 15);
        if (!isExistSkill)
        {
            return false;
        }
        GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allTeams[dungeonBattleManager.GetCurrentBattle().teamId].CurrentMovement
            += MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonSkill", "15", "Value");
        return true;
    }
    //最好的拍档
    public static bool BestPartnerSkill(this IDungeonBattleManager dungeonBattleManager)
    {
        // Applies only in a battle with exactly two members, one of whom has skill 16; both
        // members gain its Value as attack.
        Dictionary<int, DungeonPersonal> activeMemberDic = dungeonBattleManager.GetCurrentBattle().memberDic;
        //如果不是只有两个人，那么未达成该技能效果
        if (activeMemberDic.Count != 2)
        {
            return false;
        }
        bool isExistSkill = activeMemberDic.Contains(member => GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon()
            .MemberAdditions[member.Key].SkillId == 16);
        if (!isExistSkill)
        {
            return false;
        }
        foreach (var item in activeMemberDic.Values.Select(member => member.currentBuff))
        {
            item.additionalAttack += MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonSkill", "16", "Value");
        }


        return true;
        
    }
    //我不会孤单的
    public static bool HuntAloneSkill(this IDungeonBattleManager dungeonBattleManager)
    {
        // Applies only to a lone member who has skill 17, adding its Value to both attack and
        // defence.
        Dictionary<int, DungeonPersonal> activeMemberDic = dungeonBattleManager.GetCurrentBattle().memberDic;
        //如果不是只有一个人，那么未达成该技能效果
        if (activeMemberDic.Count != 1)
        {
            return false;
        }
        bool isExistSkill = activeMemberDic.Contains(member => GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon()
            .MemberAdditions[member.Key].SkillId == 17);
        if (!isExistSkill)
        {
            return false;
        }
        foreach (var item in activeMemberDic.Values.Select(member => member.currentBuff))
        {
            item.additionalAttack += MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonSkill", "17", "Value");
            item.additionalDefence += MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonSkill", "17", "Value");
        }
        return true;
    }
    //钩爪
    public static bool HookSkill(this IDungeonBattleManager dungeonBattleManager,int memberId)
    {
        // Deals Attack_Dungeon times the skill's Value percent to the selected enemy; for example,
        // attack 30 and Value 150 give 45. It then spends the Cost, without any range check. A
        // surviving enemy is pulled first into the member's own area, then area by area from the
        // member's side toward the enemy's.
        int skillID = GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon()
            .MemberAdditions[memberId].SkillId;
        if (skillID != 18)
        {
            return false;
        }
        // Both the target and the member must have a position, or the skill ends before spending
        // anything.
        int enemyUniqueId = dungeonBattleManager.GetCurrentBattle().currentSeletedEnemy;
        int enemyPosIndex, memberPosIndex, enemyTempIndex, tempValue;
        if (!dungeonBattleManager.GetCurrentBattle().enemyDic.ContainsKey(enemyUniqueId) || !dungeonBattleManager.TryGetEnemyPos(enemyUniqueId, out enemyPosIndex, out enemyTempIndex))
        {
            return false;
        }
        if (!dungeonBattleManager.TryGetMemberPos(memberId, out memberPosIndex, out enemyTempIndex))
        {
            return false;
        }

        tempValue = (int)(dungeonBattleManager.GetCurrentBattle().memberDic[memberId].Attack_Dungeon *
            MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonSkill", "18", "Value") / 100f);
        dungeonBattleManager.GetCurrentBattle().enemyDic[enemyUniqueId].TakeDamage(tempValue);
        dungeonBattleManager.GetCurrentBattle().memberDic[memberId].CurrentMovement
            -= MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonSkill", "18", "Cost");
        // Checked before any move, so a killed enemy is not dragged.
        if (dungeonBattleManager.TryEnemyDie(enemyUniqueId))
        {
            return true;
        }
        if (dungeonBattleManager.TryChangeEnemyArea(enemyUniqueId, memberPosIndex))
        {
            return true;
        }

        // Example: with the member in area 2 and the enemy in 6, the skill tries 2 and then 2 to
        // 5. With the member in 6 and the enemy in 2, it tries 6, then 5 down to 2, the enemy's
        // current area. The first area that accepts the enemy ends with true; if none does, it
        // returns false, though damage and cost were already applied.
        if (enemyPosIndex > memberPosIndex)
        {
            for (int i = memberPosIndex; i < enemyPosIndex; i++)
            {
                if (dungeonBattleManager.TryChangeEnemyArea(enemyUniqueId, i))
                {
                    return true;
                }
            }
        }
        else
        {
            for (int i = memberPosIndex - 1; i >= enemyPosIndex; i--)
            {
                if (dungeonBattleManager.TryChangeEnemyArea(enemyUniqueId, i))
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// 激流冲击
    /// </summary>
    public static bool EjectorSkill(this IDungeonBattleManager dungeonBattleManager, int memberId)
    {
        // Works only on an enemy in the member's area or an adjacent one. The Value column holds
        // two entries: first the damage percent of Attack_Dungeon, then the percent of that damage
        // kept when the push fails.
        int skillID = GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon()
            .MemberAdditions[memberId].SkillId;
        if (skillID != 19)
        {
            return false;
        }
        int enemyUniqueId = dungeonBattleManager.GetCurrentBattle().currentSeletedEnemy;
        int enemyPosIndex, memberPosIndex, enemyTempIndex;
        float damageRate;
        int tempValue;
        if (!dungeonBattleManager.GetCurrentBattle().enemyDic.ContainsKey(enemyUniqueId) || !dungeonBattleManager.TryGetEnemyPos(enemyUniqueId, out enemyPosIndex, out enemyTempIndex))
        {
            return false;
        }
        if (!dungeonBattleManager.TryGetMemberPos(memberId, out memberPosIndex, out enemyTempIndex))
        {
            return false;
        }

        if (Mathf.Abs(memberPosIndex - enemyPosIndex) > 1)
        {
            return false;
        }

        // Example: attack 40 with percents 120 and 50 gives 48 damage when the push succeeds and
        // 24 when it is blocked.
        tempValue = (int)(dungeonBattleManager.GetCurrentBattle().memberDic[memberId].Attack_Dungeon 
            * Convert.ToInt32(MonoSingleton<Data>.Instance.TableAgent.GetStrings("DungeonSkill", "19", "Value")[0]) / 100f);
        damageRate = Convert.ToInt32(MonoSingleton<Data>.Instance.TableAgent.GetStrings("DungeonSkill", "19", "Value")[1]) / 100f;

        //如果敌人在前面
        if (enemyPosIndex >= memberPosIndex)
        {
            // An enemy ahead or in the same area is pushed one area further away, and one behind
            // is pushed one area back. At the edge areas 9 and 0 no move is tried and the damage
            // is reduced.
            if (enemyPosIndex == 9 || !dungeonBattleManager.TryChangeEnemyArea(enemyUniqueId, enemyPosIndex + 1))
            {
                tempValue = (int)(tempValue * damageRate);
            }
            dungeonBattleManager.GetCurrentBattle().enemyDic[enemyUniqueId].TakeDamage(tempValue);
            dungeonBattleManager.GetCurrentBattle().memberDic[memberId].CurrentMovement
            -= MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonSkill", "19", "Cost");
        }
        else
        {
            if (enemyPosIndex == 0 || !dungeonBattleManager.TryChangeEnemyArea(enemyUniqueId, enemyPosIndex - 1))
            {
                tempValue = (int)(tempValue * damageRate);
            }
            dungeonBattleManager.GetCurrentBattle().enemyDic[enemyUniqueId].TakeDamage(tempValue);
            dungeonBattleManager.GetCurrentBattle().memberDic[memberId].CurrentMovement
            -= MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonSkill", "19", "Cost");
        }
        // Resolves death after the damage is dealt; the method returns true whether or not the
        // enemy died or moved.
        dungeonBattleManager.TryEnemyDie(enemyUniqueId);
        return true;
    }
}
