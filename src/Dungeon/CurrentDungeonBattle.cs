/*
 * Holds the state of one dungeon fight and the combat view of each party member.
 * CurrentDungeonBattle keeps member and enemy dictionaries keyed by id, two grids of area slots,
 * the selected unit ids and turn flags. Its enemies come from the current dungeon's enemy team,
 * looked up by enemyTeamPosId. DungeonPersonal wraps a Personal and derives health, movement,
 * attack, defence and hit rate from its stats, its status and the bonuses in DungeonPersonBuff.
 * Taking damage lowers health and raises mood, may mark the member hurt, and shakes the member's
 * card and spawns a floating number in the battle UI.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using IxraTor.Core;
using IxraTor.Utilities;
using App.Common;

public class CurrentDungeonBattle
{
    public const int AREA_UNIT_LIMIT = 4;
    public const int AREA_LENTH = 10;
    public const float ENEMY_ACTION_INTERVAL = 1f;
    /// <summary>
    /// Seconds between actions, scaled by the saved DungeonBattleSpeed setting. With no saved key
    /// the divisor is 1 and the interval is 1 second; a stored speed of 2 gives 0.5 seconds.
    /// </summary>
    public static float GetActionInterval()
    {
        return 1f / (PlayerPrefs.HasKey("DungeonBattleSpeed") ? PlayerPrefs.GetInt("DungeonBattleSpeed") : 1);
    }
    /// <summary>
    /// Must name an entry of the current dungeon's allEnemyUnits before GetEnemyTeam or
    /// EnemyDicInit is used.
    /// </summary>
    public string enemyTeamPosId;
    public string teamId;
    public Dictionary<int, DungeonPersonal> memberDic;
    public Dictionary<int, DungeonEnemy> enemyDic;
    /// <summary>
    /// Indexed as [area, slot], with AREA_LENTH areas of AREA_UNIT_LIMIT slots each; InitArray
    /// fills every slot with -1, which marks it empty.
    /// </summary>
    public int[,] FriendlyPosArray;
    public int[,] EnemyPosArray;
    /// <summary>
    /// The value -1 means nothing is selected; HookSkill and EjectorSkill read currentSeletedEnemy
    /// as their target.
    /// </summary>
    public int currentSeletedMember;
    public int currentSeletedEnemy;
    public bool isSurprise;
    public bool isPlayerTurn;
    public bool EnemyActionFlag;
    public bool hasStunGrenade;
    public bool activeBattle;

    public EnemyTeam GetEnemyTeam
    {
        get
        {
            return GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allEnemyUnits[enemyTeamPosId];
        }
    }


    /// <summary>
    /// Starts with empty unit dictionaries, cleared grids and no selection, with the player acting
    /// first.
    /// </summary>
    public CurrentDungeonBattle()
    {
        memberDic = new Dictionary<int, DungeonPersonal>();
        enemyDic = new Dictionary<int, DungeonEnemy>();
        InitArray();
        currentSeletedMember = -1;
        currentSeletedEnemy = -1;
        isPlayerTurn = true;
    }
    private void InitArray()
    {
        FriendlyPosArray = new int[AREA_LENTH, AREA_UNIT_LIMIT];
        for (int i = 0; i < FriendlyPosArray.GetLength(0); i++)
        {
            for (int j = 0; j < FriendlyPosArray.GetLength(1); j++)
            {
                FriendlyPosArray[i, j] = -1;
            }
        }
        EnemyPosArray = new int[AREA_LENTH, AREA_UNIT_LIMIT];
        for (int i = 0; i < EnemyPosArray.GetLength(0); i++)
        {
            for (int j = 0; j < EnemyPosArray.GetLength(1); j++)
            {
                EnemyPosArray[i, j] = -1;
            }
        }
    }

    /// <summary>
    /// Resets every enemy of the team through Init and registers it by uniqueId. Dictionary.Add
    /// throws on a key already present, so calling this twice without clearing enemyDic throws.
    /// </summary>
    public void EnemyDicInit()
    {
        foreach (var item in GetEnemyTeam.allEnemies)
        {
            item.Init();
            enemyDic.Add(item.uniqueId, item);
        }
    }

}


/// <summary>
/// Per-battle view of one Personal. The combat stats are computed on each read from the Personal's
/// current values, so changes to hunger, mood or state take effect at once.
/// </summary>
public class DungeonPersonal
{
    public int Id;
    public Personal thisPersonal;
    public int CurrentHealth;
    public int CurrentMovement;

    public DungeonPersonBuff currentBuff;
    public AttackMode currentAttackMode;
    public bool isDead;
    /// <summary>
    /// This form leaves thisPersonal null, so the stat properties, which all read it, cannot be
    /// used on such an instance.
    /// </summary>
    public DungeonPersonal()
    {
        Id = -1;

        currentBuff = new DungeonPersonBuff();
    }
    /// <summary>
    /// Movement and health start at their computed maximums; they are set after thisPersonal
    /// because MaxMovement_Dungeon and HealthPointMax read it.
    /// </summary>
    public DungeonPersonal(Personal origin)
    {
        Id = origin.PeopleID;
        thisPersonal = origin;
        CurrentMovement = MaxMovement_Dungeon;
        CurrentHealth = HealthPointMax;
        currentAttackMode = AttackMode.None;
        currentBuff = new DungeonPersonBuff();
        isDead = false;
    }
    public int ShootRangeMin
    {
        get
        {
            if (!thisPersonal.Equip.ContainsKey("Gun"))
            {
                return 0;
            }
            return thisPersonal.Equip["Gun"].RangeMin;
        }
    }
    /// <summary>
    /// Minimum reach of the mode in currentAttackMode. Hit and Strike read the HandFight equipment,
    /// Shoot reads the Gun and Throw reads the Throw slot. An empty slot, None or any other mode
    /// gives 0. CurrentAttackRangeMax uses the same mapping.
    /// </summary>
    public int CurrentAttackRangeMin
    {
        get
        {
            int result = 0;
            switch (currentAttackMode)
            {
                case AttackMode.None:
                    result = 0;
                    break;
                case AttackMode.Hit:
                    result = thisPersonal.Equip.ContainsKey("HandFight") ? thisPersonal.Equip["HandFight"].RangeMin : 0;
                    break;
                case AttackMode.Strike:
                    result = thisPersonal.Equip.ContainsKey("HandFight") ? thisPersonal.Equip["HandFight"].RangeMin : 0;
                    break;
                case AttackMode.Shoot:
                    result = thisPersonal.Equip.ContainsKey("Gun") ? thisPersonal.Equip["Gun"].RangeMin : 0;
                    break;
                case AttackMode.Throw:
                    result = thisPersonal.Equip.ContainsKey("Throw") ? thisPersonal.Equip["Throw"].RangeMin : 0;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }
    }
    public int ShootRangeMax
    {
        get
        {
            if (!thisPersonal.Equip.ContainsKey("Gun"))
            {
                return 0;
            }
            return thisPersonal.Equip["Gun"].RangeMax;
        }
    }

    public int CurrentAttackRangeMax
    {
        get
        {
            int result = 0;
            switch (currentAttackMode)
            {
                case AttackMode.None:
                    result = 0;
                    break;
                case AttackMode.Hit:
                    result = thisPersonal.Equip.ContainsKey("HandFight") ? thisPersonal.Equip["HandFight"].RangeMax : 0;
                    break;
                case AttackMode.Strike:
                    result = thisPersonal.Equip.ContainsKey("HandFight") ? thisPersonal.Equip["HandFight"].RangeMax : 0;
                    break;
                case AttackMode.Shoot:
                    result = thisPersonal.Equip.ContainsKey("Gun") ? thisPersonal.Equip["Gun"].RangeMax : 0;
                    break;
                case AttackMode.Throw:
                    result = thisPersonal.Equip.ContainsKey("Throw") ? thisPersonal.Equip["Throw"].RangeMax : 0;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }
    }

    /// <summary>
    /// Body times 10, halved once PeopleState is 1. For Body 8 this is 80, then 40 after Hurt, so
    /// the cap shrinks as soon as a member is injured.
    /// </summary>
    public int HealthPointMax {
        get
        {
            return (int)(thisPersonal.Body * 10f * (thisPersonal.PeopleState == 1 ? 0.5f : 1f));
        }
    }
    /// <summary>
    /// Example: 50 damage against Defence_Dungeon 30 is scaled by 70/100 and removes 35 health.
    /// Defence is capped at 80, so at least a fifth of the hit lands, and any hit removes at least
    /// 1.
    /// </summary>
    public void TakeDamage(int damageValue)
    {
        int value = Mathf.Max(1,(int)(damageValue * (Mathf.Max((100 - Defence_Dungeon), 10)/ 100f)));
        CurrentHealth -= value;

        // Each hit raises mood by the table's DungeonMoodPerAttacked value, then clamps it to the
        // member's mood maximum.
        thisPersonal.Mood += MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "DungeonMoodPerAttacked", "Value");
        thisPersonal.Mood = Mathf.Min(thisPersonal.Mood, HardCode.Get_People_Mood_Max(thisPersonal));

        // Dropping to half the maximum triggers Hurt, which returns early for a member already
        // hurt. This check runs before the death check, so a killing blow also marks the member
        // hurt.
        if (CurrentHealth <= HealthPointMax * 0.5f)
        {
            Hurt();
        }
        Debug.Log(string.Format("受到{0}点伤害", value));
        if (CurrentHealth <= 0)
        {
            this.isDead = true;
        }
        string text = "<color=orange>" + (-value) + "</color>";

        
        // Expects DungeonBattleUI to be open with a card for this Id. posFlag names the
        // BattleFieldParent child for the area, and posIndex picks the FriPos slot under it.
        MonoSingleton<IxraTor.Core.UIManager>.Instance.GetUI("DungeonBattleUI").GetComponent<DungeonBattleUI>().allMemberGOs[Id].GetComponent<RectTransform>().DOShakeAnchorPos(0.5f, 8f);
        int posFlag, posIndex;
        GameMgr.Get<IDungeonBattleManager>().TryGetMemberPos(Id, out posFlag, out posIndex);
        Transform parent = MonoSingleton<IxraTor.Core.UIManager>.Instance.GetUI("DungeonBattleUI").GetComponent<DungeonBattleUI>()
            .BattleFieldParent.Find(string.Format("{0}", posFlag))
                .Find(string.Format("DamageArea/FriendlyUnits/FriPos{0}", posIndex));

        GameObject damageText = Singleton<ResourceManager>.Instance.Instantiate("Prefabs/UI/JumpText", parent);
        // The text lands at a random offset of -50 to 49 on each axis, since integer Random.Range
        // excludes its maximum, and is destroyed after one second.
        damageText.GetComponent<RectTransform>().anchoredPosition = Vector2.zero + new Vector2(UnityEngine.Random.Range(-50, 50),
            UnityEngine.Random.Range(-50, 50));
        damageText.GetComponent<UnityEngine.UI.Text>().text = text;
        UnityEngine.Object.Destroy(damageText, 1f);
    }

    /// <summary>
    /// Adds health and clamps it to HealthPointMax, which is the halved value for a hurt member.
    /// </summary>
    public void RecoverHealth(int recoverValue)
    {
        CurrentHealth += recoverValue;
        if (CurrentHealth >= HealthPointMax)
        {
            CurrentHealth = HealthPointMax;
        }
    }

    /// <summary>
    /// Acts only on the first call: it stores PeopleState 1, stamps HurtTime with the game clock
    /// and opens an information dialog naming the member.
    /// </summary>
    public void Hurt()
    {
        if (thisPersonal.PeopleState == 1)
        {
            return;
        }
        thisPersonal.PeopleState = 1;
        thisPersonal.HurtTime = GameMgr.Get<IGameTimer>().GetNow();
        MonoSingleton<IxraTor.Core.UIManager>.Instance.
            Open("DialogWindowUI", 0, "",
            new DialogWindowUI.DialogWindowUIArg(
                "Common_Inform",
                Singleton<Localization>.Instance.Format("DungeonBattleManager_Injured", thisPersonal.Name),
                null,
                "Common_Confirm",
                null,
                -1
            ));
    }
    /// <summary>
    /// Body minus one point each for full hunger, full thirst, fatigue at 70% of its maximum and
    /// mood at 70% of its maximum. It then subtracts 1 for OverloadState 1 or 2 for any other
    /// nonzero state, and never goes below 1. Example: Body 5, hungry, OverloadState 2 gives 5 - 1
    /// - 2 = 2.
    /// </summary>
    public int MaxMovement_Dungeon
    {
        get
        {
            return Mathf.Max(
                thisPersonal.Body 
                - (thisPersonal.Hungry >= HardCode.Get_People_Hungry_Max(thisPersonal) ? 1 : 0)
                - (thisPersonal.Thirsty >= HardCode.Get_People_Thirsty_Max(thisPersonal) ? 1 : 0)
                - (thisPersonal.Fatigue >= HardCode.Get_People_Fatigue_Max(thisPersonal) * 0.7f ? 1 : 0)
                - (thisPersonal.Mood >= HardCode.Get_People_Mood_Max(thisPersonal) * 0.7f ? 1 : 0)
                - (thisPersonal.OverloadState == 0 ? 0 : thisPersonal.OverloadState == 1 ? 1 : 2), 1);
        }
    }
    /// <summary>
    /// Battle plus buff attack, scaled by 1 minus 0.2 for full hunger, minus 0.2 if drunk and minus
    /// 0.5 if hurt. Example: Battle 20, buff 5, hungry and hurt gives 25 * 0.3, truncated to 7.
    /// </summary>
    public int Attack_Dungeon
    {
        get
        {
            float tempRate = (
                1
                - (thisPersonal.Hungry >= HardCode.Get_People_Hungry_Max(thisPersonal) ? 0.2f : 0)
                - (thisPersonal.PeopleDrunk > 0 ? 0.2f : 0)
                - (thisPersonal.PeopleState == 1 ? 0.5f : 0f));
            return (int)((thisPersonal.Battle + currentBuff.additionalAttack) * tempRate) ;
        }
    }
    /// <summary>
    /// The cap of 80 means TakeDamage always lets through at least 20% of a hit.
    /// </summary>
    public int Defence_Dungeon
    {
        get
        {
            return Mathf.Min(thisPersonal.Defence + currentBuff.additionalDefence, 80);
        }
    }
    /// <summary>
    /// Accuracy less 20 while drunk, floored at 0.
    /// </summary>
    public int HitRateBase_Dungeon
    {
        get
        {
            return Mathf.Max(thisPersonal.Accuracy - (thisPersonal.PeopleDrunk > 0 ? 20 : 0), 0); 
        }
    }
    public int ShootCost_Dungeon
    {
        get
        {
            return thisPersonal.Shoot;
        }
    }
    public int ShootDamage_Dungeon
    {
        get
        {
            return thisPersonal.Damage;
        }
    }
}

/// <summary>
/// Battle-time bonuses added into Attack_Dungeon and Defence_Dungeon. The skills in
/// MemberBattleSkillMixin add to them, and they stay until ClearBuff resets both to 0.
/// </summary>
public class DungeonPersonBuff
{
    public int additionalAttack;

    public int additionalDefence;

    public DungeonPersonBuff()
    {
        this.additionalAttack = 0;
        this.additionalDefence = 0;
    }

    public void AddDefence(int value)
    {
        this.additionalDefence += value;
    }

    public void ClearBuff()
    {
        this.additionalAttack = 0;
        this.additionalDefence = 0;
    }
}
