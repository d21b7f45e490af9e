/*
 * Runs a turn-based fight between one dungeon team and one enemy group on a grid of rows 0 to 9,
 * with up to four slots per row in the loops here. CreateDungeonBattle builds the
 * CurrentDungeonBattle kept in _dungeonBattle, places members and enemies in FriendlyPosArray and
 * EnemyPosArray (-1 marks an empty slot), and starts the first turn. Each player action checks
 * movement points and row positions, spends movement, then calls UpdateAttackState so the chosen
 * attack mode stays valid. Removals compact the grids through ArrangeArray and call
 * CheckBattleState, which ends the fight through BattleWin or BattleLose; both apply deaths and
 * upkeep in BattleExit. ExecuteEnemyActions runs each enemy's AI as a coroutine and then begins
 * the next turn.
 */
#pragma warning disable CS0168
#pragma warning disable CS8321
#pragma warning disable CS0162
using UnityEngine;
using IxraTor.Core;
using GameDataEditor;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine.SceneManagement;
using System;
using App.Common;
using IxraTor.Utilities;
using United;

/// <summary>
/// 战斗核心逻辑处理
/// </summary>
public class DungeonBattleManager : LogicModuleBase, IDungeonBattleManager
{

    #region 战斗中各个部分的初始化

    /// <summary>
    /// The one battle state that every method reads through GetCurrentBattle. It is replaced by
    /// each CreateDungeonBattle call and is null until the first one, so no other method here may
    /// run before a battle has been created.
    /// </summary>
    CurrentDungeonBattle _dungeonBattle;

    public CurrentDungeonBattle GetCurrentBattle()
    {
        return _dungeonBattle;
    }

    /// <summary>
    /// Being in battle is judged by whether the DungeonBattleUI window is found, not by whether
    /// _dungeonBattle has been set.
    /// </summary>
    public bool CheckInDungeonBattle() => UIManager.Instance.FindUI("DungeonBattleUI", "");

    /// <summary>
    /// 尝试在战斗中获取指定ID的队员
    /// </summary>
    /// <param name="personal"></param>
    /// <returns></returns>
    public bool TryGetCurrentMember(out DungeonPersonal personal)
    {
        // A selection of -1 means no member is selected. In that case the out value is a new empty
        // DungeonPersonal, so callers must check the return value before using it.
        if (GetCurrentBattle().currentSeletedMember != -1)
        {
            personal = GetCurrentBattle().memberDic[GetCurrentBattle().currentSeletedMember];
            return true;
        }
        personal = new DungeonPersonal();
        return false;
    }

    public void StartDungeonBattle(string _teamId, string _enemyPosId, bool isSurprise, bool activeBattle, bool hasStunGrenade)
    {
        // The battle state is fully built, and the first turn already started, before
        // DungeonStartBattleUI is opened.
        CreateDungeonBattle(_teamId, _enemyPosId, isSurprise, activeBattle, hasStunGrenade);
        UIManager.Instance.Open("DungeonStartBattleUI", 2, "", null);
        Debug.Log(isSurprise ? "偷袭" : "攻击");
    }

    /// <summary>
    /// 创建战斗
    /// </summary>
    /// <param name="_teamId"></param>
    /// <param name="_enemyPosId"></param>
    public void CreateDungeonBattle(string _teamId, string _enemyPosId, bool isSurprise, bool activeBattle, bool hasStunGrenade)
    {
        // The order matters: memberDic must be filled before InitFriendlyUnitPos walks its keys,
        // EnemyDicInit must run before InitEnemyUnitPos, and TurnStart comes last because it
        // refills both sides' movement and hands the turn to the player, which dispatches a battle
        // UI update.
        _dungeonBattle = new CurrentDungeonBattle();
        GetCurrentBattle().teamId = _teamId;
        GetCurrentBattle().enemyTeamPosId = _enemyPosId;
        GetCurrentBattle().memberDic = GenerateDPByTeam(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allTeams[_teamId]);
        GetCurrentBattle().EnemyDicInit();
        GetCurrentBattle().isSurprise = isSurprise;
        GetCurrentBattle().hasStunGrenade = hasStunGrenade;
        GetCurrentBattle().activeBattle = activeBattle;

        InitFriendlyUnitPos();
        InitEnemyUnitPos();
        TurnStart();
    }

    /// <summary>
    /// 三方单位的初始化位置
    /// </summary>
    private void InitFriendlyUnitPos()
    {
        // Members fill slots in the order memberDic yields its keys, four per row, starting at row
        // 0. For example, six members fill row 0 slots 0 to 3 and row 1 slots 0 and 1.
        int x = 0, y = 0;
        foreach (var member in GetCurrentBattle().memberDic.Keys)
        {
            GetCurrentBattle().FriendlyPosArray[x, y] = member;
            y++;
            if (y == 4)
            {
                x++;
                x = Mathf.Max(x, 0);
                y = 0;
            }
        }
    }

    private void InitEnemyUnitPos()
    {
        //初始化敌人队伍
        List<int> enemyKeyList = new List<int>(GetCurrentBattle().enemyDic.Keys);
        // Enemies are placed in the order set by the EnemyGeneratePriority comparer, so earlier
        // enemies claim slots first when rows fill up.
        enemyKeyList.Sort(new EnemyGeneratePriority(GetCurrentBattle().enemyDic));

        foreach (var key in enemyKeyList)
        {
            // Each enemy tries its battleDeployPos row first and then each lower row down to 0,
            // taking the lowest free slot in the first row with room. For example, with deploy row
            // 7 full and row 6 holding two enemies, the enemy lands at [6,2]. If no row from its
            // deploy row down to 0 has room, it gets no grid position.
            for (int i = GetCurrentBattle().enemyDic[key].battleDeployPos; i >= 0; i--)
            {
                int areaPos = 999;
                if (!CheckEnemyAreaCanEnter(i, out areaPos))
                {
                    continue;
                }
                GetCurrentBattle().EnemyPosArray[i, areaPos] = key;
                break;
            }
        }
    }
    #endregion

    #region 战斗开始/回合逻辑

    public void SwitchTurn(bool toPlayer)
    {
        // Calling both select methods with the default -1 always clears the selections. Their
        // toggle logic leaves -1 in either branch.
        SelectMember();
        SelectEnemy();
        GetCurrentBattle().isPlayerTurn = toPlayer;
        Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null, true);
    }
    #endregion

    #region 内部操作
    /// <summary>
    /// 队员在战场上的选择逻辑
    /// </summary>
    /// <param name="id"></param>
    public void SelectMember(int id = -1)
    {
        // Selecting the member already selected toggles the selection off. Any call with a real id
        // also resets that member's attack mode to None, even when the call deselects it. For
        // example, with member 5 selected, SelectMember(5) leaves no member selected and member 5
        // in AttackMode.None.
        if (GetCurrentBattle().currentSeletedMember != id)
        {
            GetCurrentBattle().currentSeletedMember = id;
        }
        else
        {
            GetCurrentBattle().currentSeletedMember = -1;
        }
        if (id != -1)
        {
            SwitchAttackMode(id);
        }
    }

    /// <summary>
    /// 转换攻击模式
    /// </summary>
    /// <param name="memberId">队员ID</param>
    /// <param name="mode">攻击类型，默认为None</param>
    public void SwitchAttackMode(int memberId, AttackMode mode = AttackMode.None)
    {
        GetCurrentBattle().memberDic[memberId].currentAttackMode = mode;
    }

    /// <summary>
    /// 查询区域内队员数量
    /// </summary>
    /// <param name="areaIndex">排</param>
    /// <returns>对方的数量</returns>
    private int GetMemberCountInArea(int areaIndex)
    {
        // Counts every occupied slot in a friendly row. Unlike GetEnemyCountInArea, it does not
        // test whether the occupant is dead.
        int count = 0;
        for (int i = 0; i < GetCurrentBattle().FriendlyPosArray.GetLength(1); i++)
        {
            if (GetCurrentBattle().FriendlyPosArray[areaIndex, i] != -1)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// 获取队员排列矩阵内对应的位置
    /// </summary>
    /// <param name="personal_Id"></param>
    /// <returns></returns>
    public bool TryGetMemberPos(int personal_Id, out int areaIndex, out int areaPos)
    {
        // Scans row by row and returns the first slot holding the id. When the id is absent, both
        // outputs are -1 and an error is logged, so each failed lookup by any caller writes to the
        // error log.
        for (int i = 0; i < GetCurrentBattle().FriendlyPosArray.GetLength(0); i++)
        {
            for (int j = 0; j < GetCurrentBattle().FriendlyPosArray.GetLength(1); j++)
            {
                if (GetCurrentBattle().FriendlyPosArray[i, j] == personal_Id)
                {
                    areaIndex = i;
                    areaPos = j;
                    return true;
                }
            }
        }
        areaIndex = -1;
        areaPos = -1;
        Debug.LogError("未在当前战斗中找到对应的队员");
        return false;
    }

    /// <summary>
    /// 检查在战斗中是否可以移动
    /// </summary>
    /// <param name="personalId">队员Id</param>
    /// <returns></returns>
    public bool CanMemberMoveForward(int personalId, out int originAreaIndex)
    {
        // A member may advance to the next higher row only when it is not on row 9, its row is
        // held by the player (more members than living enemies), it has movement left, and the
        // next row has a free friendly slot. For example, a row with two members and one enemy
        // allows advancing, while one against one is Conflict and blocks it. Enemies never take up
        // friendly slots.
        if (TryGetMemberPos(personalId, out originAreaIndex, out int originAreaPos) && originAreaIndex != 9 && CheckAreaState(originAreaIndex) == AreaState.Friendly && GetCurrentBattle().memberDic[personalId].CurrentMovement > 0)
        {
            if (CheckMemberAreaCanEnter(originAreaIndex + 1, out int areaPos))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 尝试向前移动队员
    /// </summary>
    public bool TryMemberMoveForward(int memberId)
    {
        if (CanMemberMoveForward(memberId, out int areaIndex))
        {
            // Movement is spent only after the move succeeds. UpdateAttackState then drops the
            // attack mode if the new row leaves it without a valid target.
            if (TryChangeMemberArea(memberId, areaIndex + 1))
            {
                GetCurrentBattle().memberDic[memberId].CurrentMovement -= 1;
                UpdateAttackState(memberId);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 检查在战斗中是否可以移动
    /// </summary>
    /// <param name="personalId">队员Id</param>
    /// <returns></returns>
    public bool CanMemberMoveBackward(int personalId, out int originAreaIndex)
    {

        // Retreating toward row 0 has no row-control requirement, so a member can leave a
        // contested row. Only row 0 itself, zero movement or a full target row blocks it.
        if (TryGetMemberPos(personalId, out originAreaIndex, out int originAreaPos) && originAreaIndex != 0 && GetCurrentBattle().memberDic[personalId].CurrentMovement > 0)
        {
            if (CheckMemberAreaCanEnter(originAreaIndex - 1, out int areaPos))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 尝试向后移动队员
    /// </summary>
    public bool TryMemberMoveBackward(int memberId)
    {
        if (CanMemberMoveBackward(memberId, out int areaIndex))
        {
            if (TryChangeMemberArea(memberId, areaIndex - 1))
            {
                GetCurrentBattle().memberDic[memberId].CurrentMovement -= 1;
                UpdateAttackState(memberId);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 将队员从其原来的区域移动到指定的【有空位】区域
    /// </summary>
    /// <param name="memberId"></param>
    /// <param name="targetAreaIndex"></param>
    private bool TryChangeMemberArea(int memberId, int targetAreaIndex)
    {
        if (targetAreaIndex > 9 || targetAreaIndex < 0)
        {
            Debug.LogError("行数不在范围内");
        }
        // The member's old slot is cleared before it is written into the lowest free slot of the
        // target row. ArrangeArray then closes the gap it left. For example, row 2 holding
        // [m,a,b,-1] becomes [a,b,-1,-1] after m moves into row 3's first empty slot.
        if (CheckMemberAreaCanEnter(targetAreaIndex, out int areaPos))
        {
            if (TryGetMemberPos(memberId, out int originAreaIndex, out int originAreaPos))
            {
                GetCurrentBattle().FriendlyPosArray[originAreaIndex, originAreaPos] = -1;
                GetCurrentBattle().FriendlyPosArray[targetAreaIndex, areaPos] = memberId;
                ArrangeArray();
                return true;
            }
            else
            {
                Debug.LogError("查找不到该队员的位置");
            }
        }
        else
        {
            Debug.Log("该区域已满，无法进入");
        }
        return false;
    }

    /// <summary>
    /// 检查该区域是否能进入
    /// </summary>
    /// <param name="areaIndex">列</param>
    /// <param name="remainMinPos">剩余最小格子位置</param>
    /// <returns></returns>
    private bool CheckMemberAreaCanEnter(int areaIndex, out int remainMinPos)
    {
        // Returns the lowest empty slot index. Because ArrangeArray keeps rows packed from slot 0,
        // this normally equals the number of occupants in the row.
        for (int i = 0; i < GetCurrentBattle().FriendlyPosArray.GetLength(1); i++)
        {
            if (GetCurrentBattle().FriendlyPosArray[areaIndex, i] == -1)
            {
                remainMinPos = i;
                return true;
            }
        }
        remainMinPos = -1;
        return false;
    }

    public bool CanMemberDefend(int personal_Id)
    {
        return GetCurrentBattle().memberDic[personal_Id].CurrentMovement > 0;
    }

    /// <summary>
    /// 尝试防御
    /// </summary>
    public bool TryMemberDefend(int memberId)
    {
        if (CanMemberDefend(memberId))
        {
            // All remaining movement becomes defence at three points each. For example, two
            // movement left gives AddDefence(6) and leaves zero movement. The buff lasts until
            // TurnStart clears buffs. UpdateAttackState then resets the mode, because every attack
            // check needs movement above zero.
            int currentMovement = GetCurrentBattle().memberDic[memberId].CurrentMovement;
            GetCurrentBattle().memberDic[memberId].currentBuff.AddDefence(currentMovement * 3);
            GetCurrentBattle().memberDic[memberId].CurrentMovement = 0;
            UpdateAttackState(memberId);
            return true;
        }
        return false;
    }

    public bool TryMemberAttack(int personalId, int enemyId)
    {
        if (GetCurrentBattle().memberDic.ContainsKey(personalId))
        {
            // The member's CurrentAttackRange gates every mode before the mode's own check runs.
            // AttackMode.None falls through and returns false. Strike and Throw remove slain
            // enemies inside their own methods, while Hit and Shoot call TryEnemyDie here. The
            // Reason strings from the checks are discarded.
            if (CheckEnemyInAttackRange(personalId, enemyId))
            {
                if (GetCurrentBattle().memberDic[personalId].currentAttackMode == AttackMode.Hit)
                {
                    if (CanMemberHit(personalId, out string s))
                    {
                        MemberHit(personalId, enemyId);
                        TryEnemyDie(enemyId);
                        return true;
                    }
                }
                else if (GetCurrentBattle().memberDic[personalId].currentAttackMode == AttackMode.Strike)
                {
                    if (CanMemberStrike(personalId, out string s))
                    {
                        MemberStrike(personalId, enemyId);
                        return true;
                    }
                }
                else if (GetCurrentBattle().memberDic[personalId].currentAttackMode == AttackMode.Shoot)
                {
                    if (CanMemberShoot(personalId, out string s))
                    {
                        MemberShoot(personalId, enemyId);
                        TryEnemyDie(enemyId);
                        return true;
                    }
                }
                else if (GetCurrentBattle().memberDic[personalId].currentAttackMode == AttackMode.Throw)
                {
                    if (CanMemberThrow(personalId, out string s))
                    {
                        MemberThrow(personalId, enemyId);
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 检查该敌人是否在攻击范围内
    /// </summary>
    public bool CheckEnemyInAttackRange(int memberId, int enemyUniqueId)
    {
        if (GetCurrentBattle().memberDic.ContainsKey(memberId) && GetCurrentBattle().enemyDic.ContainsKey(enemyUniqueId))
        {
            //攻击者的位置
            if (TryGetMemberPos(memberId, out var memberRow, out var _))
            {
                //目标的位置
                if (TryGetEnemyPos(enemyUniqueId, out var enemyRow, out var _))
                {
                    //找到当前队员的攻击范围
                    int min = GetCurrentBattle().memberDic[memberId].CurrentAttackRangeMin;
                    int max = GetCurrentBattle().memberDic[memberId].CurrentAttackRangeMax;
                    // Range is measured only in rows, and slots are ignored. For example, with min
                    // 0 and max 1, a member in row 2 can reach enemies in rows 1, 2 and 3.
                    if (Mathf.Abs(enemyRow - memberRow) >= min && Mathf.Abs(enemyRow - memberRow) <= max)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 检查该队员能否近身攻击
    /// </summary>
    /// <param name="personal_Id"></param>
    /// <returns></returns>
    public bool CanMemberHit(int personal_Id, out string Reason)
    {
        // A melee hit needs movement left and at least one living enemy in the member's own row.
        // If the member's position is not found, the method returns false with an empty Reason.
        Reason = "";
        if (GetCurrentBattle().memberDic[personal_Id].CurrentMovement > 0)
        {
            if (TryGetMemberPos(personal_Id, out int areaIndex, out var areaPos))
            {
                if (GetEnemyCountInArea(areaIndex) > 0)
                {
                    return true;
                }
                Reason = Singleton<Localization>.Instance.GetText("DungeonBattleManager_NoOneCanHit");
            }
        }
        else
        {
            Reason = Singleton<Localization>.Instance.GetText("DungeonBattleManager_NoActionPoint");
        }
        return false;
    }

    /// <summary>
    /// 进行近身搏击
    /// </summary>
    /// <param name="memberId"></param>
    /// <param name="enemyId"></param>
    private void MemberHit(int memberId, int enemyId)
    {
        // Deals Attack_Dungeon once and spends one movement. The member's card in the battle UI is
        // punched 15 units to the right as feedback.
        GetCurrentBattle().enemyDic[enemyId].TakeDamage(GetCurrentBattle().memberDic[memberId].Attack_Dungeon);
        GetCurrentBattle().memberDic[memberId].CurrentMovement -= 1;
        UIManager.Instance.GetUI("DungeonBattleUI").GetComponent<DungeonBattleUI>().allMemberGOs[memberId].GetComponent<RectTransform>().DOPunchAnchorPos(Vector2.right * 15, 0.5f, 45);
        UpdateAttackState(memberId);
        AudioControl.Instance.PlaySound("Fight");
    }

    /// <summary>
    /// 检查该队员能否重击
    /// </summary>
    /// <param name="personal_Id"></param>
    /// <returns></returns>
    public bool CanMemberStrike(int personal_Id, out string Reason)
    {
        // Uses the same conditions as CanMemberHit. Strike differs only in how MemberStrike spends
        // movement and scales damage.
        Reason = "";
        if (GetCurrentBattle().memberDic[personal_Id].CurrentMovement > 0)
        {
            if (TryGetMemberPos(personal_Id, out int areaIndex, out var areaPos))
            {
                if (GetEnemyCountInArea(areaIndex) > 0)
                {
                    return true;
                }
                Reason = Singleton<Localization>.Instance.GetText("DungeonBattleManager_NoOneCanHit");
            }
        }
        else
        {
            Reason = Singleton<Localization>.Instance.GetText("DungeonBattleManager_NoActionPoint");
        }
        return false;
    }

    /// <summary>
    /// 进行近身重击
    /// </summary>
    /// <param name="memberId"></param>
    /// <param name="enemyId"></param>
    private void MemberStrike(int memberId, int enemyId)
    {
        // Movement is read before it is zeroed because it scales the damage. Damage is
        // Attack_Dungeon times the spent movement times 1.1, truncated. For example, attack 10
        // with three movement gives 33, while a strike with one movement gives 11.
        int movement = GetCurrentBattle().memberDic[memberId].CurrentMovement;
        GetCurrentBattle().memberDic[memberId].CurrentMovement = 0;

        int damageInDungeon = (int)(GetCurrentBattle().memberDic[memberId].Attack_Dungeon * movement * 1.1f);//重击伤害

        // With the DungeonMultiAttack equipment effect, the strike hits every enemy in the
        // target's row. The loop stops at the first empty slot, which relies on rows being packed.
        // Slain enemies are removed only after the loop, because each removal runs ArrangeArray
        // and would shift the row being walked.
        if (GetCurrentBattle().memberDic[memberId].thisPersonal.equipEffect.DungeonMultiAttack > 0)
        {
            if (!TryGetEnemyPos(enemyId, out var enemyRow, out var _))
            {
                return;
            }
            List<int> dieEnemyIds = new List<int>();
            for (int j = 0; j < 4; j++)
            {
                int targetId = GetCurrentBattle().EnemyPosArray[enemyRow, j];
                if (targetId == -1) break;

                DungeonEnemy target = GetCurrentBattle().enemyDic[targetId];
                target.TakeDamage(damageInDungeon);
                if (target.isDead)
                {
                    dieEnemyIds.Add(target.uniqueId);
                }
            }
            foreach (int die in dieEnemyIds)
            {
                TryEnemyDie(die);
            }
        }
        else
        {
            GetCurrentBattle().enemyDic[enemyId].TakeDamage(damageInDungeon);
            TryEnemyDie(enemyId);
        }

        // Both the animation and the attack-mode refresh run only while the battle UI is open.
        if (UIManager.Instance.OpenUICheck("DungeonBattleUI"))
        {
            UIManager.Instance.GetUI("DungeonBattleUI").GetComponent<DungeonBattleUI>().allMemberGOs[memberId].GetComponent<RectTransform>().DOPunchAnchorPos(Vector2.right * 15, 0.5f, 45);
            UpdateAttackState(memberId);
        }
        AudioControl.Instance.PlaySound("Fight");
    }

    /// <summary>
    /// 检查队员是否能开枪
    /// </summary>
    public bool CanMemberShoot(int personal_Id, out string Reason)
    {
        Reason = "";
        if (GetCurrentBattle().memberDic[personal_Id].CurrentMovement > 0)
        {
            bool HasBullet = false;
            // HasBullet is set when the member's property holds an item of ID 1003 whose count is
            // at least ShootCost_Dungeon.
            foreach (var item in GameMgr.Get<IDungeonCityManager>().GetProperty(personal_Id))
            {
                if (item.ID == 1003 && item.GoodsCout >= GetCurrentBattle().memberDic[personal_Id].ShootCost_Dungeon)
                {
                    HasBullet = true;
                    break;
                }
            }
            // The checks run in a fixed order, which decides the reason shown: no gun is reported
            // before missing ammunition, and both are reported before range.
            if (GetCurrentBattle().memberDic[personal_Id].thisPersonal.Equip.ContainsKey("Gun"))
            {
                if (HasBullet)
                {
                    if (TryGetMemberPos(personal_Id, out int row, out int _))
                    {
                        // Walks rows 0 to 9 and keeps those whose distance from the member's row
                        // lies within the gun's RangeMin to RangeMax. For example, from row 2 with
                        // range 1 to 3, rows 0, 1, 3, 4 and 5 are checked. Any checked row with a
                        // living enemy allows the shot. If no row falls in range, Reason stays
                        // empty.
                        for (int i = 0; i < 10; i++)
                        {
                            if (Mathf.Abs(i - row) <= GetCurrentBattle().memberDic[personal_Id].thisPersonal.Equip["Gun"].RangeMax && Mathf.Abs(i - row) >= GetCurrentBattle().memberDic[personal_Id].thisPersonal.Equip["Gun"].RangeMin)
                            {
                                if (GetEnemyCountInArea(i) > 0)
                                {
                                    return true;
                                }
                                Reason = Singleton<Localization>.Instance.GetText("DungeonBattleManager_NoOneInRange");
                            }
                        }
                    }
                    else
                    {
                        Reason = $"???";
                        return false;
                    }
                }
                else
                {
                    Reason = Singleton<Localization>.Instance.GetText("DungeonBattleManager_NoAmmo");
                }
            }
            else
            {
                Reason = Singleton<Localization>.Instance.GetText("DungeonBattleManager_NoGun");
            }
        }
        else
        {
            Reason = Singleton<Localization>.Instance.GetText("DungeonBattleManager_NoActionPoint");
        }
        return false;
    }

    /// <summary>
    /// 进行射击
    /// </summary>
    /// <param name="memberId"></param>
    /// <param name="enemyId"></param>
    private void MemberShoot(int memberId, int enemyId)
    {
        // Spends one movement and discards ShootCost_Dungeon units of item 1003 from this member
        // before any damage is dealt.
        GetCurrentBattle().memberDic[memberId].CurrentMovement -= 1;
        GameMgr.Get<IItemManager>().DiscardPersonalGoods(1003, GetCurrentBattle().memberDic[memberId].ShootCost_Dungeon, memberId);

        // The DungeonAttackRepel effect pushes the target one row away from the shooter. It goes
        // to a higher row when the enemy is in the same or a higher row, and to a lower row
        // otherwise. TryChangeEnemyArea refuses rows outside 0 to 9 and full rows, so in those
        // cases the enemy stays put.
        if (GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).equipEffect.DungeonAttackRepel > 0)
        {
            if (!GameMgr.Get<IDungeonBattleManager>().TryGetEnemyPos(enemyId, out int enemyRow, out int _))
            {
                return;
            }
            if (!GameMgr.Get<IDungeonBattleManager>().TryGetMemberPos(memberId, out int memberRow, out int _))
            {
                return;
            }
            if (enemyRow >= memberRow)
            {
                GameMgr.Get<IDungeonBattleManager>().TryChangeEnemyArea(enemyId, enemyRow + 1);
            }
            else
            {
                GameMgr.Get<IDungeonBattleManager>().TryChangeEnemyArea(enemyId, enemyRow - 1);
            }
        }

        //子弹
        UIManager.Instance.GetUI("DungeonBattleUI").GetComponent<DungeonBattleUI>().allMemberGOs[memberId].GetComponent<RectTransform>().DOPunchAnchorPos(Vector2.right * 15, 0.5f, 45);
        // Damage lands as ShootCost_Dungeon separate hits of ShootDamage_Dungeon each. For
        // example, a cost of 3 and damage of 5 gives three TakeDamage calls of 5.
        for (int i = 0; i < GetCurrentBattle().memberDic[memberId].ShootCost_Dungeon; i++)
        {
            GetCurrentBattle().enemyDic[enemyId].TakeDamage(GetCurrentBattle().memberDic[memberId].ShootDamage_Dungeon);
        }
        UpdateAttackState(memberId);
        AudioControl.Instance.PlaySound("Gun");
    }

    /// <summary>
    /// 检查队员能否投掷燃烧瓶
    /// </summary>
    /// <param name="personal_Id"></param>
    /// <returns></returns>
    public bool CanMemberThrow(int personal_Id, out string Reason)
    {
        // Follows the same order as CanMemberShoot, using the range of the equipped "Throw" item
        // and needing no ammunition. If the member's position is not found, it returns false with
        // an empty Reason.
        Reason = "";
        if (GetCurrentBattle().memberDic[personal_Id].CurrentMovement > 0)
        {
            if (!TryGetMemberPos(personal_Id, out int row, out int _))
            {
                return false;
            }
            if (GetCurrentBattle().memberDic[personal_Id].thisPersonal.Equip.ContainsKey("Throw"))
            {
                for (int i = 0; i < 10; i++)
                {
                    if (Mathf.Abs(i - row) <= GetCurrentBattle().memberDic[personal_Id].thisPersonal.Equip["Throw"].RangeMax && Mathf.Abs(i - row) >= GetCurrentBattle().memberDic[personal_Id].thisPersonal.Equip["Throw"].RangeMin)
                    {
                        if (GetEnemyCountInArea(i) > 0)
                        {
                            return true;
                        }
                        Reason = Singleton<Localization>.Instance.GetText("DungeonBattleManager_NoOneInThrowRange");
                    }
                }
            }
            else
            {
                Reason = Singleton<Localization>.Instance.GetText("DungeonBattleManager_NoThrow");
            }
        }
        else
        {
            Reason = Singleton<Localization>.Instance.GetText("DungeonBattleManager_NoActionPoint");
        }
        return false;
    }

    /// <summary>
    /// 进行燃烧瓶的投掷
    /// </summary>
    /// <param name="memberId"></param>
    /// <param name="enemyId"></param>
    private void MemberThrow(int memberId, int enemyId)
    {
        GetCurrentBattle().memberDic[memberId].CurrentMovement -= 1;
        int dmg = GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).equipEffect.ThrowEffect;
        if (!TryGetEnemyPos(enemyId, out int enemyAreaIndex, out var _))
        {
            return;
        }

        List<int> dieEnemyIds = new List<int>();
        for (int i = 0; i < 4; i++)
        {
            int targetId = GetCurrentBattle().EnemyPosArray[enemyAreaIndex, i];
            if (targetId == -1) break;

            DungeonEnemy target = GetCurrentBattle().enemyDic[targetId];
            // The chosen enemy takes full ThrowEffect damage, and every other enemy in its row
            // takes a quarter, truncated. For example, an effect of 40 gives 40 to the target and
            // 10 to each neighbour. With DungeonThrowVertigo, survivors lose their next action:
            // ExecuteEnemyActions skips them once and then re-enables them.
            target.TakeDamage((int)(dmg * (enemyId == target.uniqueId ? 1f : 0.25f)));
            if (!target.isDead)
            {
                if (GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).equipEffect.DungeonThrowVertigo > 0)
                {
                    target.ai.canAction = false;
                }
            }
            else
            {
                dieEnemyIds.Add(target.uniqueId);
            }
        }
        foreach (int die in dieEnemyIds)
        {
            TryEnemyDie(die);
        }

        if (UIManager.Instance.FindUI("DungeonBattleUI", ""))
        {
            UIManager.Instance.GetUI("DungeonBattleUI").GetComponent<DungeonBattleUI>().allMemberGOs[memberId].GetComponent<RectTransform>().DOPunchAnchorPos(Vector2.right * 15, 0.5f, 45);
        }
        // The thrown item is used up: the "Throw" entry is removed and the person is recalculated
        // before UpdateAttackState. As a result, CanMemberThrow now fails and the mode falls back
        // to None.
        GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Equip.Remove("Throw");
        GameMgr.Get<IPeopleEvent>().CalPeople(GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId));
        UpdateAttackState(memberId);
        AudioControl.Instance.PlaySound("Boom");
    }

    /// <summary>
    /// 检查能否在战斗中使用物品
    /// </summary>
    /// <param name="memberId"></param>
    /// <returns></returns>
    public bool CanMemberUseItem(int memberId)
    {
        if (GetCurrentBattle().memberDic[memberId].CurrentMovement > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 尝试用物品
    /// </summary>
    /// <param name="memberId"></param>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public bool TryMemberUseItemInBattle(int memberId, int itemId)
    {
        if (CanMemberUseItem(memberId))
        {
            // Only the first property item with a matching ID is used. An equipment item replaces
            // whatever sits in its Type slot, which is removed first so that the Add below does
            // not meet an existing key. The item is then taken from the inventory, and stats are
            // recalculated.
            foreach (var item in GameMgr.Get<IDungeonCityManager>().GetProperty(memberId))
            {
                if (item.ID == itemId)
                {
                    if (item is Equip)
                    {
                        Equip toBeEquip = item as Equip;
                        if (GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Equip.ContainsKey(toBeEquip.Type))
                        {
                            GameMgr.Get<IDungeonCityManager>().RemoveEquip(memberId, toBeEquip.Type);
                        }
                        GameMgr.Get<IItemManager>().DiscardPersonalGoods(itemId, 1, memberId);
                        GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Equip.Add(toBeEquip.Type, toBeEquip);
                        GameMgr.Get<IPeopleEvent>().CalPeople(GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId));
                        UpdateAttackState(memberId);
                        GetCurrentBattle().memberDic[memberId].CurrentMovement -= 1;
                        return true;
                    }
                    else if (item.tags.Contains("Medicine"))
                    {
                        // A member whose SpecialEffect.status contains 12 is refused with the
                        // CantCureRobot message, and no movement or item is spent.
                        if (GetCurrentBattle().memberDic[memberId].thisPersonal.characterEffect.SpecialEffect.status.Contains(12))
                        {
                            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("DungeonBattleManager_CantCureRobot"), null, "Common_Confirm"));
                            return false;
                        }
                        if (TryCureMemberInBattle(memberId, item))
                        {
                            GetCurrentBattle().memberDic[memberId].CurrentMovement -= 1;
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// 尝试进行治疗
    /// </summary>
    /// <returns></returns>
    public bool TryCureMemberInBattle(int memberId, Items Medicine)
    {
        // Heals by the medicine's CureHP characteristic, or 0 when it is absent. A member already
        // at full health gets a dialog and keeps the item. Otherwise one unit of the medicine is
        // discarded, and the caller spends the movement only on a true result.
        return CallCure();
        bool CallCure()
        {
            int curedHp = 0;
            if (Medicine.Characteristic.ContainsKey("CureHP"))
            {
                curedHp = (int)Medicine.Characteristic["CureHP"];
            }
            if (GetCurrentBattle().memberDic[memberId].CurrentHealth == GetCurrentBattle().memberDic[memberId].HealthPointMax)
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("Dungeon_NoCureForHealthyMan"), GetCurrentBattle().memberDic[memberId].thisPersonal.Name), null, "Common_Confirm"));
            }
            else
            {
                GetCurrentBattle().memberDic[memberId].RecoverHealth(curedHp);
                Debug.Log($"战场治疗，共回复{curedHp}点生命值");
                AudioControl.Instance.PlaySound("Event/Cure");
                GameMgr.Get<IItemManager>().DiscardPersonalGoods(Medicine.ID, 1, memberId);
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// 更新攻击状态
    /// </summary>
    private void UpdateAttackState(int memberId)
    {
        // Keeps the current mode only if its matching check still passes; otherwise the mode
        // becomes None, and None stays None. It runs after actions that change movement, position
        // or equipment, so the UI never offers a mode that TryMemberAttack would refuse.
        AttackMode newAttackMode = AttackMode.None;
        AttackMode currentAttackMode = GetCurrentBattle().memberDic[memberId].currentAttackMode;
        switch (currentAttackMode)
        {
            case AttackMode.Hit:
                newAttackMode = CanMemberHit(memberId, out var s) ? AttackMode.Hit : AttackMode.None;
                break;
            case AttackMode.Strike:
                newAttackMode = CanMemberStrike(memberId, out var s2) ? AttackMode.Strike : AttackMode.None;
                break;
            case AttackMode.Shoot:
                newAttackMode = CanMemberShoot(memberId, out var s3) ? AttackMode.Shoot : AttackMode.None;
                break;
            case AttackMode.Throw:
                newAttackMode = CanMemberThrow(memberId, out var s4) ? AttackMode.Throw : AttackMode.None;
                break;
            default:
                break;
        }
        GetCurrentBattle().memberDic[memberId].currentAttackMode = newAttackMode;
    }
    #endregion

    #region 战斗逻辑
    /// <summary>
    /// 尝试使队员死亡
    /// </summary>
    /// <param name="memberId"></param>
    /// <returns></returns>
    private bool TryMemberDie(int memberId)
    {
        // Acts only on a member flagged isDead. CheckBattleState runs before the death dialog
        // opens, so when the last member falls, BattleLose has already closed the battle.
        if (GetCurrentBattle().memberDic[memberId].isDead)
        {
            if (TryRemoveMember(memberId))
            {
                CheckBattleState();
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("DungeonBattleManager_Death"), GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Name), null, Singleton<Localization>.Instance.GetText("DungeonBattleManager_RIP")));
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 尝试从队伍中删除队员
    /// </summary>
    /// <param name="memberId"></param>
    /// <returns></returns>
    public bool TryRemoveMember(int memberId)
    {
        // Only the battle copies are cleared here; the dungeon team is left untouched.
        // DealMemberDie later finds the dead by comparing the team list with memberDic.
        if (GetCurrentBattle().memberDic.ContainsKey(memberId) && TryGetMemberPos(memberId, out int memberRow, out int memberPos))
        {
            GetCurrentBattle().FriendlyPosArray[memberRow, memberPos] = -1;
            GetCurrentBattle().memberDic.Remove(memberId);
            if (GetCurrentBattle().currentSeletedMember == memberId)
            {
                GetCurrentBattle().currentSeletedMember = -1;
            }
            ArrangeArray();//对一些变化重新进行排序
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取队伍调度区内，最后一个有成员的区域位置
    /// </summary>
    /// <returns></returns>
    public int GetLastMemberAreaPos()
    {
        // Scans upward from row 0 and returns the lowest row holding a member, or 0 when there are
        // none. CanEnemyMoveForward uses it to stop enemies once they reach that row.
        int temp = 0;
        for (int i = 0; i < 10; i++)
        {
            if (GetMemberCountInArea(i) > 0)
            {
                temp = i;
                break;
            }
        }
        return temp;
    }

    /// <summary>
    /// 获取队伍调度区内，第一个有成员的区域位置
    /// </summary>
    /// <returns></returns>
    public int GetFirstMemberAreaPos()
    {
        // Scans downward from row 9 and returns the highest row holding a member. Row 0 is never
        // tested, so a team only in row 0 and an empty field both return 0.
        int temp = 0;
        for (int i = 9; i > 0; i--)
        {
            if (GetMemberCountInArea(i) > 0)
            {
                temp = i;
                break;
            }
        }
        return temp;
    }

    /// <summary>
    /// The dead are the team members missing from memberDic. Each is removed from the dungeon team,
    /// and only the flag and team from the final removal are kept. When that removal reports a new
    /// team, the battle's teamId is switched to it, so later lookups by teamId use the new team.
    /// </summary>
    private void DealMemberDie(out List<int> deadMembers, out Team newTeam)
    {
        deadMembers = new List<int>();
        foreach (var personalId in GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allTeams[GetCurrentBattle().teamId].MembersIdList)
        {
            if (!GetCurrentBattle().memberDic.ContainsKey(personalId))
            {
                deadMembers.Add(personalId);
            }
        }
        newTeam = new Team();
        bool isNewTeam = false;
        foreach (var deadman in deadMembers)
        {
            GameMgr.Get<IDungeonCityManager>().TryRemoveMemberById(deadman, out isNewTeam, out newTeam);
        }
        if (isNewTeam)
        {
            GetCurrentBattle().teamId = newTeam.GetTeamId();
        }
    }

    /// <summary>
    /// 敌人在战场上的选择逻辑
    /// </summary>
    /// <param name="UID"></param>
    public void SelectEnemy(int UID = -1)
    {
        // Uses the same toggle as SelectMember, but does not touch attack modes.
        if (UID != GetCurrentBattle().currentSeletedEnemy)
        {
            GetCurrentBattle().currentSeletedEnemy = UID;
        }
        else
        {
            GetCurrentBattle().currentSeletedEnemy = -1;
        }
    }

    /// <summary>
    /// Dead enemies still sitting in the grid are not counted. They stay there until TryEnemyDie
    /// removes them.
    /// </summary>
    private int GetEnemyCountInArea(int areaIndex)
    {
        int count = 0;
        for (int i = 0; i < GetCurrentBattle().EnemyPosArray.GetLength(1); i++)
        {
            if (GetCurrentBattle().EnemyPosArray[areaIndex, i] != -1
                && !GetCurrentBattle().enemyDic[GetCurrentBattle().EnemyPosArray[areaIndex, i]].isDead)
            {
                count++;
            }
        }
        return count;
    }

    public bool TryGetEnemyPos(int enemyUID, out int areaIndex, out int areaPos)
    {
        for (int i = 0; i < GetCurrentBattle().EnemyPosArray.GetLength(0); i++)
        {
            for (int j = 0; j < GetCurrentBattle().EnemyPosArray.GetLength(1); j++)
            {
                if (GetCurrentBattle().EnemyPosArray[i, j] == enemyUID)
                {
                    areaIndex = i;
                    areaPos = j;
                    return true;
                }
            }
        }
        areaIndex = -1;
        areaPos = -1;
        Debug.LogError("未在当前战斗中找到对应的敌人");
        return false;
    }

    /// <summary>
    /// 检查在敌人能否向前移动
    /// </summary>
    /// <param name="enemyUID"></param>
    /// <returns></returns>
    public bool CanEnemyMoveForward(int enemyUID, out int originAreaIndex)
    {
        // Enemies advance toward row 0. An enemy needs to not be on row 0, to outnumber the
        // members in its row, to be in a row above the lowest member row, to have movement left,
        // and to find room in the row below. For example, with members in rows 1 and 3, an enemy
        // holding row 2 may step to row 1, but one in row 1 may not go further.
        if (TryGetEnemyPos(enemyUID, out originAreaIndex, out var _) && originAreaIndex != 0 && CheckAreaState(originAreaIndex) == AreaState.Enemy
            && originAreaIndex > GetLastMemberAreaPos() && GetCurrentBattle().enemyDic[enemyUID].currentMovement > 0
           )
        {
            if (CheckEnemyAreaCanEnter(originAreaIndex - 1, out int areaPos))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 尝试向前移动敌人
    /// </summary>
    public bool TryEnemyMoveForward(int enemyUID)
    {
        if (CanEnemyMoveForward(enemyUID, out int areaIndex))
        {
            if (TryChangeEnemyArea(enemyUID, areaIndex - 1))
            {
                GetCurrentBattle().enemyDic[enemyUID].currentMovement -= 1;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 检查该敌人能否向后移动
    /// </summary>
    /// <param name="enemyUID"></param>
    public bool CanEnemyMoveBackward(int enemyUID, out int originAreaIndex)
    {
        // Moving back toward row 9 has no row-control requirement. Only row 9 itself, zero
        // movement or a full target row blocks it.
        if (TryGetEnemyPos(enemyUID, out originAreaIndex, out var _) && originAreaIndex != 9 && GetCurrentBattle().enemyDic[enemyUID].currentMovement > 0)
        {
            if (CheckEnemyAreaCanEnter(originAreaIndex + 1, out int areaPos))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 尝试向后移动敌人
    /// </summary>
    public bool TryEnemyMoveBackward(int enemyUID)
    {
        if (CanEnemyMoveBackward(enemyUID, out int areaIndex))
        {
            if (TryChangeEnemyArea(enemyUID, areaIndex + 1))
            {
                GetCurrentBattle().enemyDic[enemyUID].currentMovement -= 1;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 将敌人从其原来的区域移动到指定的【有空位】区域
    /// </summary>
    /// <param name="enemyUid"></param>
    /// <param name="targetAreaIndex"></param>
    public bool TryChangeEnemyArea(int enemyUid, int targetAreaIndex)
    {
        // Rows outside 0 to 9 are refused here. This is why a repel push from row 9 to row 10
        // fails with a logged error and leaves the enemy in place.
        if (targetAreaIndex > 9 || targetAreaIndex < 0)
        {
            Debug.LogError("行数不在范围内");
            return false;
        }
        if (CheckEnemyAreaCanEnter(targetAreaIndex, out int areaPos))
        {
            if (TryGetEnemyPos(enemyUid, out int originAreaIndex, out int originAreaPos))
            {
                GetCurrentBattle().EnemyPosArray[originAreaIndex, originAreaPos] = -1;
                GetCurrentBattle().EnemyPosArray[targetAreaIndex, areaPos] = enemyUid;
                ArrangeArray();
                return true;
            }
            else
            {
                Debug.LogError("查找不到该敌人的位置");
            }
        }
        else
        {
            Debug.Log("该区域已满，无法进入");
        }
        return false;
    }

    /// <summary>
    /// 检查该区域是否能进入
    /// </summary>
    /// <param name="areaIndex">列</param>
    /// <param name="remainMinPos">剩余最小格子位置</param>
    /// <returns></returns>
    private bool CheckEnemyAreaCanEnter(int areaIndex, out int remainMinPos)
    {
        for (int i = 0; i < GetCurrentBattle().EnemyPosArray.GetLength(1); i++)
        {
            if (GetCurrentBattle().EnemyPosArray[areaIndex, i] == -1)
            {
                remainMinPos = i;
                return true;
            }
        }
        remainMinPos = -1;
        return false;
    }

    /// <summary>
    /// 判断该敌人能否对队员进行攻击
    /// </summary>
    /// <param name="enemyUID"></param>
    /// <returns></returns>
    public bool CanEnemyAttack(int enemyUID, out List<int> targetList)
    {
        if (TryGetMembersInEnemyRange(enemyUID, out targetList))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 敌人进行攻击
    /// </summary>
    /// <param name="uniqueId"></param>
    /// <param name="memberId"></param>
    /// <returns></returns>
    public bool TryEnemyAttack(int uniqueId, int memberId)
    {
        // The enemy's UI card is punched left, the member takes the enemy's Attack, and
        // TryMemberDie runs at once. A kill can therefore remove the member and end the battle
        // inside this call.
        if (GetCurrentBattle().memberDic.ContainsKey(memberId) && GetCurrentBattle().enemyDic.ContainsKey(uniqueId))
        {
            int attack = GetCurrentBattle().enemyDic[uniqueId].Attack;
            UIManager.Instance.GetUI("DungeonBattleUI").GetComponent<DungeonBattleUI>().allEnemyGOs[uniqueId].GetComponent<RectTransform>().DOPunchAnchorPos(Vector2.left * 15, 0.5f, 45);
            GetCurrentBattle().memberDic[memberId].TakeDamage(attack);
            TryMemberDie(memberId);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取敌人同行的我方队员
    /// </summary>
    /// <param name="enemyUID">敌方UID</param>
    /// <param name="memberList">在攻击范围内的我军</param>
    /// <returns></returns>
    private bool TryGetMembersInEnemyRange(int enemyUID, out List<int> memberList)
    {
        // Collects every member whose row distance from the enemy is at most AttackRange. There is
        // no minimum range, so a range of 0 reaches only the enemy's own row.
        memberList = new List<int>();
        bool temp = false;
        if (TryGetEnemyPos(enemyUID, out var enemyRow, out var _))
        {
            foreach (var enemy in GetCurrentBattle().memberDic)
            {
                if (TryGetMemberPos(enemy.Key, out var memberRow, out var _))
                {
                    //计算行列之间的差值
                    if (Mathf.Abs(enemyRow - memberRow) <= GetCurrentBattle().enemyDic[enemyUID].AttackRange)
                    {
                        temp = true;
                        memberList.Add(enemy.Key);
                    }
                }
            }
        }
        return temp;
    }

    /// <summary>
    /// 尝试使敌人死亡
    /// </summary>
    /// <param name="enemyId"></param>
    /// <returns></returns>
    public bool TryEnemyDie(int enemyId)
    {
        // Acts only on an enemy flagged isDead. CheckBattleState may call BattleWin from inside a
        // player attack, before that attack method has returned.
        if (GetCurrentBattle().enemyDic[enemyId].isDead)
        {
            if (TryRemoveEnemy(enemyId))
            {
                CheckBattleState();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 尝试从队伍中删除敌人
    /// </summary>
    /// <param name="enemyUID"></param>
    /// <returns></returns>
    public bool TryRemoveEnemy(int enemyUID)
    {
        if (GetCurrentBattle().enemyDic.ContainsKey(enemyUID) && TryGetEnemyPos(enemyUID, out int enemyRow, out int enemyPos))
        {
            GetCurrentBattle().EnemyPosArray[enemyRow, enemyPos] = -1;
            GetCurrentBattle().enemyDic.Remove(enemyUID);
            if (GetCurrentBattle().currentSeletedEnemy == enemyUID)
            {
                GetCurrentBattle().currentSeletedEnemy = -1;
            }
            ArrangeArray();//对一些变化重新进行排序
            return true;
        }
        return false;
    }

    //根据字典获得一个队伍
    private Dictionary<int, DungeonPersonal> GenerateDPByTeam(Team team)
    {
        // Each team member becomes a DungeonPersonal keyed by person ID. A repeated ID in
        // MembersIdList makes Dictionary.Add throw.
        Dictionary<int, DungeonPersonal> dic = new Dictionary<int, DungeonPersonal>();
        foreach (var personalId in team.MembersIdList)
        {
            dic.Add(personalId, new DungeonPersonal(GameMgr.Get<IPeopleManager>().GetPeopleByID(personalId)));
        }
        return dic;
    }

    /// <summary>
    /// 对一些变化重新进行排序
    /// </summary>
    private void ArrangeArray()
    {
        // Shifts each row's occupants toward slot 0 while keeping their order, in both grids. For
        // example, [-1,7,-1,9] becomes [7,9,-1,-1]. Loops that stop at the first -1, and the
        // CanEnter checks, depend on this packing.
        for (int i = 0; i < GetCurrentBattle().FriendlyPosArray.GetLength(0); i++)
        {
            int targetIndex = 0;
            for (int j = 0; j < GetCurrentBattle().FriendlyPosArray.GetLength(1); j++)
            {
                if (GetCurrentBattle().FriendlyPosArray[i, j] != -1)
                {
                    if (j != targetIndex)
                    {
                        GetCurrentBattle().FriendlyPosArray[i, targetIndex] = GetCurrentBattle().FriendlyPosArray[i, j];
                        GetCurrentBattle().FriendlyPosArray[i, j] = -1;
                    }
                    targetIndex++;
                }
            }
        }
        for (int i = 0; i < GetCurrentBattle().EnemyPosArray.GetLength(0); i++)
        {
            int targetIndex = 0;
            for (int j = 0; j < GetCurrentBattle().EnemyPosArray.GetLength(1); j++)
            {
                if (GetCurrentBattle().EnemyPosArray[i, j] != -1)
                {
                    if (j != targetIndex)
                    {
                        GetCurrentBattle().EnemyPosArray[i, targetIndex] = GetCurrentBattle().EnemyPosArray[i, j];
                        GetCurrentBattle().EnemyPosArray[i, j] = -1;
                    }
                    targetIndex++;
                }
            }
        }
    }


    #region 自动战斗用方法
    /// <summary>
    /// 检查战场是否已经被对方占领
    /// </summary>
    public AreaState CheckAreaState(int areaIndex)
    {
        // Compares all members in the row against only the living enemies in it. Equal non-zero
        // counts give Conflict.
        int FriendlyCount = GetMemberCountInArea(areaIndex);
        int EnemyCount = GetEnemyCountInArea(areaIndex);
        if (FriendlyCount == 0 && EnemyCount == 0)
        {
            return AreaState.None;
        }
        else if (FriendlyCount > EnemyCount)
        {
            return AreaState.Friendly;
        }
        else if (FriendlyCount < EnemyCount)
        {
            return AreaState.Enemy;
        }
        else if (FriendlyCount == EnemyCount)
        {
            return AreaState.Conflict;
        }
        return AreaState.None;
    }

    /// <summary>
    /// 检查当前战斗是否结束
    /// </summary>
    public void CheckBattleState()
    {
        // Members are checked first, so if both sides are somehow empty at once, the battle counts
        // as lost.
        if (GetCurrentBattle().memberDic.Count <= 0)
        {
            BattleLose();
        }
        else if (GetCurrentBattle().enemyDic.Count <= 0)
        {
            BattleWin();
        }
    }

    public StockInfo GenerateEnemyTrophy()
    {
        StockInfo newStock = new StockInfo();
        // Drops are rolled over GetEnemyTeam.allEnemies, not over enemyDic. Each trophy drops when
        // a roll of 1 to 100 is at or below its possibility. The count is expectedCount plus an
        // integer offset from -expectedCount up to expectedCount minus one, floored at 1. For
        // example, an expected count of 3 gives 1 to 5.
        foreach (var enemy in GetCurrentBattle().GetEnemyTeam.allEnemies)
        {
            foreach (var trophy in enemy.trophyDic)
            {
                if (UnityEngine.Random.Range(1, 101) <= trophy.Value.possibility)
                {
                    int num = Mathf.Max(trophy.Value.expectedCount + UnityEngine.Random.Range(-trophy.Value.expectedCount, trophy.Value.expectedCount), 1);
                    newStock.AddCheckType(trophy.Value.itemId, num);
                    if (newStock.TryGet(trophy.Value.itemId, out var item))
                    {
                        item.DPersonalId = -2;
                    }
                }
            }
        }
        return newStock;
    }

    /// <summary>
    /// 战斗胜利
    /// </summary>
    public void BattleWin()
    {
        // BattleExit runs first, so deaths and upkeep are applied before rewards. Afterwards the
        // enemy group is removed from the dungeon map and from Elites, survivors get a mood
        // recovery of 5, and the dungeon UI is told to refresh.
        BattleExit();
        if (UIManager.Instance.FindUI("DungeonBattleUI", ""))
        {
            UIManager.Instance.Close("DungeonBattleUI", "");
        }
        //战利品
        var trophy = GenerateEnemyTrophy();
        if (trophy.items.Count > 0)
        {
            UIManager.Instance.Open("DungeonTrophyUI", 2, "", new DungeonTrophyArgs(GetCurrentBattle().teamId, trophy));
        }
        foreach (var item in trophy.items) { Debug.Log($"{item.Name}:{item.GoodsCout}"); }

        //对话框
        UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("DungeonBattleManager_Victory"), null));
        if (MemberBattleSkillMixin.FightManiaSkill(GameMgr.Get<IDungeonBattleManager>()))
        {
            //技能【战斗狂】对话框
            int rewardActionPointValue = Data.Instance.TableAgent.GetInt("DungeonSkill", "14", "Value");
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("DungeonBattleManager_GetActionPoint"), rewardActionPointValue), null));
        }

        GameMgr.Get<IDungeonCityManager>().TryRemoveEnemy(GetCurrentBattle().enemyTeamPosId);
        if (GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.Elites.ContainsKey(GetCurrentBattle().enemyTeamPosId))
        {
            GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.Elites.Remove(GetCurrentBattle().enemyTeamPosId);
        }
        foreach (var item in GetCurrentBattle().memberDic)
        {
            //心情
            GameMgr.Get<IPeopleEvent>().RecoverMood(0, item.Key, 5);
        }
        Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI, this, null, true);
    }

    /// <summary>
    /// 尝试执行退出动作
    /// </summary>
    public bool TryBattleRetreat()
    {
        if (CanBattleRetreat(out var memberIdCost))
        {
            // Every member with movement left pays one point whether or not the retreat works. The
            // retreat succeeds only when the roll of 1 to 100 is below 30.
            foreach (var memberId in memberIdCost) { GetCurrentBattle().memberDic[memberId].CurrentMovement--; }
            if (UnityEngine.Random.Range(1, 101) < 30)//30%的几率
            {
                BattleRetreat();
                return true;
            }
            else
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("DungeonBattleManager_RetreatFail"), null, Singleton<Localization>.Instance.GetText("DungeonBattleManager_Juele")));
            }
        }
        return false;
    }

    /// <summary>
    /// 检查能否执行退出动作，返回入参：列表是否有队员消耗行动值进行退出战斗操作
    /// </summary>
    public bool CanBattleRetreat(out List<int> memberIdCost)
    {
        // Returns true when any member still has movement, and lists those members so
        // TryBattleRetreat can charge each of them.
        bool structure = false;
        memberIdCost = new List<int>();
        foreach (var item in GetCurrentBattle().memberDic)
        {
            if (item.Value.CurrentMovement > 0)
            {
                memberIdCost.Add(item.Key);
                structure = true;
            }
        }
        return structure;
    }

    /// <summary>
    /// 战斗撤退
    /// </summary>
    public void BattleRetreat()
    {
        if (UIManager.Instance.FindUI("DungeonBattleUI", ""))
        {
            UIManager.Instance.Close("DungeonBattleUI", "");
        }
        // BattleExit may switch teamId to a new team, so TryRetreatTeam is called with the id as
        // it stands after deaths are handled.
        BattleExit();
        if (GameMgr.Get<IDungeonCityManager>().TryRetreatTeam(GetCurrentBattle().teamId))
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("DungeonBattleManager_RetreatSuscess"), null));
        }
        if (MemberBattleSkillMixin.RetreatManiaSkill(GameMgr.Get<IDungeonBattleManager>()))
        {
            //技能【撤退狂】对话框
            int rewardActionPointValue = Data.Instance.TableAgent.GetInt("DungeonSkill", "15", "Value");
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("DungeonBattleManager_Retreat"), rewardActionPointValue), null));
        }
        Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI, this, null, true);
    }

    /// <summary>
    /// 战斗失败
    /// </summary>
    public void BattleLose()
    {
        if (UIManager.Instance.FindUI("DungeonBattleUI", ""))
        {
            UIManager.Instance.Close("DungeonBattleUI", "");
        }
        BattleExit();
        Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI, this, null, true);
    }

    private void BattleExit()
    {
        var team = GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allTeams[GetCurrentBattle().teamId];

        List<int> deadMembers = new List<int>();
        foreach (var personalId in team.MembersIdList)
        {
            if (!GetCurrentBattle().memberDic.ContainsKey(personalId))
            {
                // DealMemberDie finds all the dead at once, so it runs a single time, on the first
                // missing member. The team variable then becomes the Team it outputs, and the
                // upkeep loop below walks that team's members.
                DealMemberDie(out deadMembers, out team);
                break;
            }
        }
        if (deadMembers.Count > 0)
        {
            //转移物品
            Action diydich = () => { };
            string declare = "";
            foreach (var deadmanId in deadMembers)
            {
                declare += GameMgr.Get<IPeopleManager>().GetPeopleByID(deadmanId).Name + Singleton<Localization>.Instance.GetText("Common_Comma");
                diydich += () =>
                {
                    foreach (var item in GameMgr.Get<IDungeonCityManager>().GetProperty(deadmanId))
                    {
                        GameMgr.Get<IItemManager>().DiscardPersonalGoods(item.ID, item.GoodsCout, item.DPersonalId);
                    }
                    GameMgr.Get<IPeopleManager>().TryDeletePeople(deadmanId);
                };
            }
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.Format("DungeonBattleManager_Death1", new string[] { declare }), null, Singleton<Localization>.Instance.GetText("DungeonBattleManager_RIP"), diydich));
        }
        foreach (var item in team.MembersIdList)
        {
            var p = GameMgr.Get<IPeopleManager>().GetPeopleByID(item);
            // Hunger and thirst rise only for people whose status lacks 12. DungeonType 3 scales
            // hunger by 1.5, type 1 scales thirst, and type 2 scales mood. For example, a base
            // hunger of 10 becomes 15 in type 3. Hunger, thirst and fatigue are capped at their
            // maxima, while mood is not.
            if (!p.characterEffect.SpecialEffect.status.Contains(12))
            {
                p.Hungry += (int)(Data.Instance.TableAgent.GetInt("Base", "DungeonHungerPerBattle", "Value") * (GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.DungeonType == 3 ? 1.5f : 1));
                p.Hungry = Mathf.Min(p.Hungry, HardCode.Get_People_Hungry_Max(p));
                p.Thirsty += (int)(Data.Instance.TableAgent.GetInt("Base", "DungeonThirstyPerBattle", "Value") * (GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.DungeonType == 1 ? 1.5f : 1));
                p.Thirsty = Mathf.Min(p.Thirsty, HardCode.Get_People_Thirsty_Max(p));
            }
            p.Mood += (int)(Data.Instance.TableAgent.GetInt("Base", "DungeonMoodPerBattle", "Value") * (GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.DungeonType == 2 ? 1.5f : 1));
            p.Fatigue += Data.Instance.TableAgent.GetInt("Base", "DungeonFatiguePerBattle", "Value");
            p.Fatigue = Mathf.Min(p.Fatigue, HardCode.Get_People_Fatigue_Max(p));
        }
    }





    #region 回合开始
    private void TurnStart()
    {
        // Every member loses its attack mode, refills movement to MaxMovement_Dungeon and drops
        // its buffs, including defence from TryMemberDefend. The skill mixins run after this
        // reset, so whatever they apply is not wiped.
        foreach (var member in GetCurrentBattle().memberDic.Values)
        {
            member.currentAttackMode = AttackMode.None;
            member.CurrentMovement = member.MaxMovement_Dungeon;
            member.currentBuff.ClearBuff();
        }
        MemberBattleSkillMixin.BalancedCollocationSkill(GameMgr.Get<IDungeonBattleManager>());
        MemberBattleSkillMixin.BestPartnerSkill(GameMgr.Get<IDungeonBattleManager>());
        MemberBattleSkillMixin.HuntAloneSkill(GameMgr.Get<IDungeonBattleManager>());
        foreach (var enemy in GetCurrentBattle().enemyDic.Values)
        {
            enemy.currentMovement = enemy.Movement;
        }
        // Hands the turn to the player and clears both selections.
        SwitchTurn(true);
    }

    #endregion

    #region 执行敌人动作
    public IEnumerator ExecuteEnemyActions()
    {
        // Enemies act one at a time in enemyDic order, each waiting for its movement routine and
        // then its attack routine. An enemy stunned by a throw skips this turn and is re-enabled
        // for the next. After all enemies act, TurnStart begins a new player turn.
        foreach (var pair in GetCurrentBattle().enemyDic)
        {
            if (pair.Value.ai.canAction)
            {
                yield return pair.Value.ai.HandleMovement();
                yield return pair.Value.ai.HandleAttack();
            }
            else
            {
                pair.Value.ai.canAction = true;
            }
        }
        TurnStart();
    }

    #endregion
    #endregion
    #endregion
}
