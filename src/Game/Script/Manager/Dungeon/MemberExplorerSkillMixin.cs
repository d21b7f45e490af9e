/*
 * Extension methods on IDungeonCityManager that answer whether a team, or a single member, can use
 * an exploration skill. The answers come from the current dungeon's allTeams and MemberAdditions.
 * Skill names, types and costs come from the DungeonSkill table. The passive checks give the skill
 * name through the out string when they succeed. SkillCanUseSelector is the gate for active use,
 * and it gives a localized reason when it refuses. SkillSelector runs that gate first, then
 * applies the effect, takes the cost from the team's movement and marks the member's use flags.
 * Only AlertSkillId has an active effect here.
 */
using System.Collections.Generic;
using App.Common;
using IxraTor.Utilities;

/// <summary>
/// 队员在地牢探索中的技能（技能ID见DungeonSkill表，type为0的是探索技能）
/// </summary>
public static class MemberExplorerSkillMixin
{
    /// <summary>
    /// 避险：在未探索区域移动不多消耗行动力
    /// </summary>
    private const int DodgeSkillId = 1;
    /// <summary>
    /// 独行侠：独自成队时行动力按比例提高
    /// </summary>
    private const int LonerSkillId = 2;
    /// <summary>
    /// 地毯式搜索：侦察只消耗1点行动力
    /// </summary>
    private const int CarpetSearchSkillId = 3;
    /// <summary>
    /// 鹰眼：侦察消耗减少
    /// </summary>
    private const int HawkEyeSkillId = 4;
    /// <summary>
    /// 话痨：与同伴一起时压力增长按比例降低
    /// </summary>
    private const int ChatterboxSkillId = 5;
    /// <summary>
    /// 应激反应（主动）：下一次被偷袭时转为正常交战
    /// </summary>
    private const int AlertSkillId = 6;

    /// <summary>
    /// Skills in this set are refused by SkillCanUseSelector even when their table type is 0;
    /// AlertSkillId is the one exploration skill left out.
    /// </summary>
    private static readonly HashSet<int> PassiveSkills = new HashSet<int>
    {
        DodgeSkillId, LonerSkillId, CarpetSearchSkillId, HawkEyeSkillId, ChatterboxSkillId
    };

    /// <summary>
    /// Resolved on every access through the Data singleton, not cached.
    /// </summary>
    private static TableAgent Table => MonoSingleton<Data>.Instance.TableAgent;

    private static string SkillName(int skillId)
    {
        return Table.GetString("DungeonSkill", skillId.ToString(), "SkillName");
    }

    /// <summary>
    /// 队伍中是否有拥有该技能的队员；有则str为技能名
    /// </summary>
    private static bool TeamHasSkill(IDungeonCityManager manager, string teamId, int skillId, out string str)
    {
        str = "";
        var dungeon = manager.GetCurrentDungeon();
        // A missing dungeon, null team id or unknown team all mean no skill.
        if (dungeon == null || teamId == null || !dungeon.allTeams.TryGetValue(teamId, out Team team))
        {
            return false;
        }
        // Stops at the first member whose addition has the skill; members with no MemberAdditions
        // entry are skipped.
        foreach (var memberId in team.MembersIdList)
        {
            if (dungeon.MemberAdditions.TryGetValue(memberId, out MemberAddition addition) && addition.SkillId == skillId)
            {
                str = SkillName(skillId);
                return true;
            }
        }
        return false;
    }

    public static bool DodgeSkill(this IDungeonCityManager manager, string teamId, out string str)
    {
        return TeamHasSkill(manager, teamId, DodgeSkillId, out str);
    }

    public static bool LonerSkill(this IDungeonCityManager manager, string teamId, out string str)
    {
        var dungeon = manager.GetCurrentDungeon();
        // Loner only applies to a team of exactly one member.
        if (dungeon == null || !dungeon.allTeams.TryGetValue(teamId, out Team team) || team.MembersIdList.Count != 1)
        {
            str = "";
            return false;
        }
        return TeamHasSkill(manager, teamId, LonerSkillId, out str);
    }

    /// <summary>
    /// 当前选中的队伍侦察时是否只消耗1点行动力
    /// </summary>
    public static bool CarpetSearchSkill(this IDungeonCityManager manager, out string str)
    {
        var dungeon = manager.GetCurrentDungeon();
        if (dungeon == null || dungeon.currentSelectedTeam == null)
        {
            str = "";
            return false;
        }
        // Uses the currently selected team instead of a passed team id.
        return TeamHasSkill(manager, dungeon.currentSelectedTeam.GetTeamId(), CarpetSearchSkillId, out str);
    }

    public static bool HawkEyeSkill(this IDungeonCityManager manager, string teamId, out string str)
    {
        return TeamHasSkill(manager, teamId, HawkEyeSkillId, out str);
    }

    public static bool ChatterboxSkill(this IDungeonCityManager manager, string teamId, out string str)
    {
        var dungeon = manager.GetCurrentDungeon();
        // Chatterbox needs company: at least two members.
        if (dungeon == null || !dungeon.allTeams.TryGetValue(teamId, out Team team) || team.MembersIdList.Count < 2)
        {
            str = "";
            return false;
        }
        return TeamHasSkill(manager, teamId, ChatterboxSkillId, out str);
    }

    /// <summary>
    /// 队员现在能否主动使用自己的技能；不能时str为原因
    /// </summary>
    public static bool SkillCanUseSelector(this IDungeonCityManager manager, string teamId, int memberId, out string str)
    {
        var localization = Singleton<Localization>.Instance;
        var dungeon = manager.GetCurrentDungeon();
        // A SkillId below zero counts as having no skill, the same as a missing team, non-member
        // or missing addition.
        if (dungeon == null || !dungeon.allTeams.TryGetValue(teamId, out Team team) || !team.MembersIdList.Contains(memberId)
            || !dungeon.MemberAdditions.TryGetValue(memberId, out MemberAddition addition) || addition.SkillId < 0)
        {
            str = localization.GetText("DungeonUIScript_NoSkill2");
            return false;
        }
        // A table type other than 0 is a battle skill and cannot be used while exploring.
        if (Table.GetInt("DungeonSkill", addition.SkillId.ToString(), "type") != 0)
        {
            str = localization.GetText("DungeonSkill_BattleOnly");
            return false;
        }
        if (PassiveSkills.Contains(addition.SkillId))
        {
            str = localization.GetText("DungeonSkill_Passive");
            return false;
        }
        int cost = Table.GetInt("DungeonSkill", addition.SkillId.ToString(), "Cost");
        // Free skills (Cost 0) and paid skills track use in separate flags, so using a free skill
        // does not block a paid one or the reverse.
        if (cost == 0 ? addition.FreeSkillUsed : addition.AlreadyUsed)
        {
            str = localization.GetText("DungeonSkill_AlreadyUsed");
            return false;
        }
        // OverWork only blocks skills that cost movement; free skills stay usable.
        if (addition.OverWork && cost > 0)
        {
            str = localization.GetText("DungeonSkill_OverWork");
            return false;
        }
        // For example, a cost of 2 with 1 movement left is refused here.
        if (team.CurrentMovement < cost)
        {
            str = localization.GetText("Key_LackActPoint");
            return false;
        }
        str = "";
        return true;
    }

    /// <summary>
    /// 队员主动使用技能：消耗队伍行动力（Cost），消耗行动力的技能下回合会疲劳；str为效果说明
    /// </summary>
    public static bool SkillSelector(this IDungeonCityManager manager, string teamId, int memberId, out string str)
    {
        // All the checks live in SkillCanUseSelector, so the steps below run only for a usable
        // active skill.
        if (!SkillCanUseSelector(manager, teamId, memberId, out str))
        {
            return false;
        }
        var dungeon = manager.GetCurrentDungeon();
        // This lookup cannot miss, because SkillCanUseSelector already found the entry.
        MemberAddition addition = dungeon.MemberAdditions[memberId];
        switch (addition.SkillId)
        {
            case AlertSkillId:
                addition.ActiveBattle = true;
                str = Singleton<Localization>.Instance.GetText("DungeonSkill_AlertEffect");
                break;
            // Any other skill returns here, before any movement is spent or any flag is set.
            default:
                str = Singleton<Localization>.Instance.GetText("DungeonSkill_Passive");
                return false;
        }

        int cost = Table.GetInt("DungeonSkill", addition.SkillId.ToString(), "Cost");
        // The gate ensured cost is no more than CurrentMovement; for example, 5 movement with cost
        // 2 leaves 3.
        dungeon.allTeams[teamId].CurrentMovement -= cost;
        if (cost == 0)
        {
            addition.FreeSkillUsed = true;
        }
        else
        {
            addition.AlreadyUsed = true;
        }
        // Storing the entry again after every change keeps ActiveBattle and the use flags whether
        // MemberAddition is a class or a struct.
        dungeon.MemberAdditions[memberId] = addition;
        return true;
    }
}
