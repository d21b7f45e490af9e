/*
 * Reads the people currently in the team from the people module and turns them into team values.
 * Most stats are plain sums, collect is capped by a table value, morality is a rounded average,
 * and instability counts negative attitudes between members. It also picks one random member per
 * event context and keeps that choice until the context changes or the member leaves. Moral
 * reactions are guarded by a flag: callers may run TryMoralEvent any number of times during one
 * attribute change, then call ResetMoralEvent to allow the next reaction.
 */
using System;
using System.Collections.Generic;
using App.Common;
using EventLogicSystem;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// 队伍管理：车上人员合计的团队数值、品德事件、政治点与探索资料点
/// </summary>
public class TeamManager : LogicModuleBase, ITeamManager
{
    /// <summary>
    /// 品德事件中心情（压力）的变化量
    /// </summary>
    private const int MoralMood = 36;

    /// <summary>
    /// Registered in Awake and returned by GetPoliticPoint.
    /// </summary>
    private PoliticPoint _politicPoint;

    private MessagePoint _messagePoint;

    /// <summary>
    /// 本次属性变化是否已经引发过品德事件
    /// </summary>
    private bool _moralEventTried;

    /// <summary>
    /// 当前事件及其涉及的人物
    /// </summary>
    private EventContext _eventContext;
    /// <summary>
    /// -1 means no member is chosen; GetCurrentEventPeopleID also returns it for an empty team.
    /// </summary>
    private int _eventPeopleId = -1;

    #region 初始化

    public override void Awake()
    {
        base.Awake();
        // 其他模块的Init中就可能加减政治点
        RegisterData(out _politicPoint);
        RegisterData(out _messagePoint);
    }

    #endregion

    #region 团队数值

    /// <summary>
    /// 车上的人员
    /// </summary>
    private List<Personal> Team
    {
        get
        {
            // A null NowPeople becomes a new empty list, so sums and counts give 0; each access
            // fetches the list again.
            return GameMgr.Get<IPeopleManager>().Getpeople().NowPeople ?? new List<Personal>();
        }
    }

    /// <summary>
    /// Adds the selector's value for every member, e.g. Battle 3 and 5 give 8; an empty team gives
    /// 0.
    /// </summary>
    private int Sum(Func<Personal, int> value)
    {
        int sum = 0;
        foreach (Personal person in Team)
        {
            sum += value(person);
        }
        return sum;
    }

    public int GetTeamBattle()
    {
        return Sum(p => p.Battle);
    }

    public int GetTeamAttention()
    {
        return Sum(p => p.Attention);
    }

    public int GetTeamAccuracy()
    {
        return Sum(p => p.Accuracy);
    }

    public int GetTeamEloquence()
    {
        return Sum(p => p.Eloquence);
    }

    public int GetTeamCraft()
    {
        return Sum(p => p.Craft);
    }

    public int GetTeamIntelligence()
    {
        return Sum(p => p.Intelligence);
    }

    public int GetTeamCook()
    {
        return Sum(p => p.Cook);
    }

    public int GetTeamFising()
    {
        return Sum(p => p.Fishing);
    }

    /// <summary>
    /// 团队采集：不超过Base表的MaxTeamCollect
    /// </summary>
    public int GetTeamCollect()
    {
        int collect = Sum(p => p.Collect);
        int max = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "MaxTeamCollect", "Value");
        // A max of 0 or less leaves collect uncapped; members collecting 7 and 6 with a max of 10
        // give 10.
        return max > 0 ? Mathf.Min(collect, max) : collect;
    }

    public int GetTeamHunt()
    {
        return Sum(p => p.Hunt);
    }

    /// <summary>
    /// 团队品德：车上人员品德的平均值（与个人品德同一尺度，0到25）
    /// </summary>
    public int GetTeamMorality()
    {
        // This empty check keeps the average below from dividing by zero.
        if (Team.Count == 0)
        {
            return 0;
        }
        // Mathf.RoundToInt rounds the float average, e.g. moralities 10 and 13 give 23 / 2 = 11.5,
        // which becomes 12.
        return Mathf.RoundToInt((float)Sum(p => p.Morality) / Team.Count);
    }

    /// <summary>
    /// 讲价加成：车上人员讲价特性之和
    /// </summary>
    public int GetTeamBarginAdd()
    {
        return Sum(p => p.characterEffect.SpecialEffect.BarginRate);
    }

    /// <summary>
    /// 团队不稳定：车上人员之间的敌意（对另一人好感为负）的数量，每对互相敌视的人计两次
    /// </summary>
    public int GetTeamUnstable()
    {
        int unstable = 0;
        foreach (Personal from in Team)
        {
            foreach (Personal to in Team)
            {
                // Only the attitude stored on from toward to counts, and a missing entry counts as
                // no hostility; if A holds -5 toward B and B holds nothing toward A, the result is
                // 1.
                if (from != to && from.PeoplaAttitude.TryGetValue(to.PeopleID, out int attitude) && attitude < 0)
                {
                    unstable++;
                }
            }
        }
        return unstable;
    }

    #endregion

    #region 事件人物

    /// <summary>
    /// 当前事件涉及的人物：每个事件从车上人员中随机选出一人，同一事件中保持不变
    /// </summary>
    public int GetCurrentEventPeopleID()
    {
        EventContext context = GameMgr.Get<IEventManager>().GetEventContext();
        // A context unequal to the stored one, or a chosen member who is no longer in the team,
        // triggers a fresh pick.
        if (context != _eventContext || !Team.Exists(p => p.PeopleID == _eventPeopleId))
        {
            _eventContext = context;
            // Random.Range with ints excludes the upper bound, so the index stays inside the team;
            // an empty team stores -1.
            _eventPeopleId = Team.Count > 0 ? Team[UnityEngine.Random.Range(0, Team.Count)].PeopleID : -1;
        }
        return _eventPeopleId;
    }

    #endregion

    #region 品德事件

    /// <summary>
    /// 队伍品德明显变化时，车上品德最高的人有所反应：行善让他宽慰，作恶让他不安。一次属性变化只反应一次
    /// </summary>
    public void TryMoralEvent(bool IsAdd)
    {
        if (_moralEventTried)
        {
            return;
        }
        // The flag is set before a judge is searched for, so a call with an empty team still uses
        // up this attribute change.
        _moralEventTried = true;

        Personal judge = null;
        foreach (Personal person in Team)
        {
            // Strict greater-than keeps the earliest member in team order when moralities tie.
            if (judge == null || person.Morality > judge.Morality)
            {
                judge = person;
            }
        }
        if (judge == null)
        {
            return;
        }
        // The sign of the mood change follows IsAdd: -MoralMood (-36) for good deeds and +36 for
        // bad ones; the last argument is 4 or -1 depending on the branch.
        GameMgr.Get<IPeopleEvent>().RecoverMood(IsAdd ? -MoralMood : MoralMood, judge.PeopleID, IsAdd ? 4 : -1);
        // The hint text key is chosen by IsAdd and formatted with the judge's name.
        Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this,
            new HintMessage(Localization.Instance.Format(IsAdd ? "TeamManager_MoralRelieved" : "TeamManager_MoralUneasy", judge.Name)), true);
    }

    /// <summary>
    /// 一次属性变化结束，之后的品德变化可以再引发品德事件
    /// </summary>
    public void ResetMoralEvent()
    {
        // Until this runs, TryMoralEvent returns at once, so it must be called after each
        // attribute change ends.
        _moralEventTried = false;
    }

    #endregion

    #region 政治点与探索资料点

    public PoliticPoint GetPoliticPoint()
    {
        return _politicPoint;
    }

    public MessagePoint GetMessagePoint()
    {
        return _messagePoint;
    }

    #endregion
}
