/*
 * Declares the dungeon battle operations: starting a battle, switching turns, selecting members
 * and enemies, moving, defending, attacking, using items, retreating, and winning or losing. Most
 * actions come as a Can… query paired with a Try… attempt on the same member or enemy id, and the
 * Can… forms also report extra data through out parameters.
 */
using System.Collections;
using System.Collections.Generic;

public interface IDungeonBattleManager
{
    CurrentDungeonBattle GetCurrentBattle();
    bool CheckInDungeonBattle();
    bool TryGetCurrentMember(out DungeonPersonal personal);
    void StartDungeonBattle(string _teamId, string _enemyPosId, bool isSurprise, bool activeBattle, bool hasStunGrenade);
    void SwitchTurn(bool toPlayer);
    /// <summary>
    /// Callers may omit the id, which then passes -1.
    /// </summary>
    void SelectMember(int id = -1);
    void SwitchAttackMode(int memberId, AttackMode mode = AttackMode.None);
    bool TryGetMemberPos(int personal_Id, out int areaIndex, out int areaPos);
    bool CanMemberMoveForward(int personalId, out int originAreaIndex);
    bool TryMemberMoveForward(int memberId);
    bool CanMemberMoveBackward(int personalId, out int originAreaIndex);
    bool TryMemberMoveBackward(int memberId);
    bool CanMemberDefend(int personal_Id);
    bool TryMemberDefend(int memberId);
    bool TryMemberAttack(int personalId, int enemyId);
    bool CheckEnemyInAttackRange(int memberId, int enemyUniqueId);
    /// <summary>
    /// Each attack-type check returns a bool and also hands back a Reason string through its out
    /// parameter.
    /// </summary>
    bool CanMemberHit(int personal_Id, out string Reason);
    bool CanMemberStrike(int personal_Id, out string Reason);
    bool CanMemberShoot(int personal_Id, out string Reason);
    bool CanMemberThrow(int personal_Id, out string Reason);
    bool TryMemberUseItemInBattle(int memberId, int itemId);
    int GetLastMemberAreaPos();
    int GetFirstMemberAreaPos();
    void SelectEnemy(int UID = -1);
    bool TryGetEnemyPos(int enemyUID, out int areaIndex, out int areaPos);
    bool CanEnemyMoveForward(int enemyUID, out int originAreaIndex);
    bool TryEnemyMoveForward(int enemyUID);
    bool CanEnemyMoveBackward(int enemyUID, out int originAreaIndex);
    bool TryEnemyMoveBackward(int enemyUID);
    bool TryChangeEnemyArea(int enemyUid, int targetAreaIndex);
    /// <summary>
    /// The enemy's possible targets come back in targetList, alongside the bool.
    /// </summary>
    bool CanEnemyAttack(int enemyUID, out List<int> targetList);
    bool TryEnemyAttack(int uniqueId, int memberId);
    bool TryEnemyDie(int enemyId);
    AreaState CheckAreaState(int areaIndex);
    void BattleWin();
    bool TryBattleRetreat();
    bool CanBattleRetreat(out List<int> memberIdCost);
    void BattleRetreat();
    void BattleLose();
    /// <summary>
    /// This returns an IEnumerator, so it can be run as a Unity coroutine with StartCoroutine.
    /// </summary>
    IEnumerator ExecuteEnemyActions();
}
