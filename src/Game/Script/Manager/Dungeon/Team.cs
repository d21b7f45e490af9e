/*
 * Models a dungeon party as a list of people ids plus a position and movement points. Movement is
 * fixed when the team is built from Personal objects. The exploration values are worked out each
 * time from the people currently found through IPeopleManager. The team id is not stored; it is
 * derived from the sorted member ids.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 地牢中的一支探索队伍
/// </summary>
public class Team
{
    /// <summary>
    /// 成员的PeopleID
    /// </summary>
    public List<int> MembersIdList;

    /// <summary>
    /// 队长的PeopleID
    /// </summary>
    public int CaptainId;

    /// <summary>
    /// 所在格子的位置Id
    /// </summary>
    public string positionId;

    /// <summary>
    /// 本回合剩余的行动力
    /// </summary>
    public int CurrentMovement;

    /// <summary>
    /// 每回合恢复的行动力
    /// </summary>
    public int MaxMovement;

    public Team()
    {
        MembersIdList = new List<int>();
        positionId = "";
    }

    public Team(List<Personal> members, string position)
    {
        MembersIdList = members.Select(member => member.PeopleID).ToList();
        // The first member in the list becomes captain, and an empty list gives 0.
        CaptainId = members.Count > 0 ? members[0].PeopleID : 0;
        positionId = position;
        //初始行动力：最高注意力/10+1，加上最低体魄（受伤减半）
        int attentionValue = members.Count > 0 ? members.Select(member => member.Attention).Max() / 10 + 1 : 0;
        int bodyValue = members.Count > 0 ? members.Min(member => member.Body / (member.PeopleState == 0 ? 1 : 2)) : 0;
        // For example, members with Attention 35 and 12, and Body 6 (PeopleState 0) and 8 (any
        // other state, halved to 4), give 35/10+1 = 4 plus min(6,4) = 4, so 8. An empty list gives
        // 0.
        MaxMovement = attentionValue + bodyValue;
        CurrentMovement = MaxMovement;
    }

    /// <summary>
    /// 队伍Id：由成员组成决定，同样的成员即同一支队伍
    /// </summary>
    public string GetTeamId()
    {
        // For example, members [7, 3] give "3_7", and an empty team gives "".
        return string.Join("_", MembersIdList.OrderBy(id => id));
    }

    private IEnumerable<Personal> Members
    {
        // Looks people up again on each access and drops ids with no person found, so the values
        // below can change as people change.
        get { return MembersIdList.Select(id => GameMgr.Get<IPeopleManager>().GetPeopleByID(id)).Where(member => member != null); }
    }

    /// <summary>
    /// 侦察范围：最高注意力/10+1格
    /// </summary>
    public int ExploreAbility
    {
        get
        {
            var members = Members.ToList();
            return members.Count > 0 ? members.Select(member => member.Attention).Max() / 10 + 1 : 0;
        }
    }

    /// <summary>
    /// 每回合自动侦察的几率（百分比）：最高智力×4，不超过100
    /// </summary>
    public int ExploreChance
    {
        get
        {
            var members = Members.ToList();
            // For example, highest Intelligence 20 gives 80, and 30 gives 120, which is capped to
            // 100.
            return members.Count > 0 ? Mathf.Min(members.Select(member => member.Intelligence).Max() * 4, 100) : 0;
        }
    }
}
