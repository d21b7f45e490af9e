/*
 * Runs an enemy's turn in a dungeon battle as two Unity coroutines, one for movement and one for
 * attack, in a melee variant and a ranged variant. Every step goes through the battle manager from
 * GameMgr. The enemy is marked as selected, an UpdateBattleUI message is sent so the view redraws,
 * and the coroutine waits one action interval before the next step. The movement loops ask the
 * manager for one step at a time. They stop when the manager reports no further move, after twenty
 * passes, or, in the ranged variant, when the wanted distance is reached. Both variants clear the
 * enemy selection with -1 when movement ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Common.Defines;
using App.Common.Utilities;
using UnityEngine;

public abstract class DungeonEmemyAI
{
    /// <summary>
    /// Id passed to every battle manager call, so the manager acts on this enemy.
    /// </summary>
    public int enemyUID;

    protected DungeonEmemyAI(int enemyUniqueId)
    {
        this.enemyUID = enemyUniqueId;
    }
    public bool canAction = true;

    /// <summary>
    /// Coroutine: its waits only take effect when the caller steps through it, for example with
    /// StartCoroutine.
    /// </summary>
    public abstract IEnumerator HandleMovement();

    public abstract IEnumerator HandleAttack();
    
}

public class NormalAI : DungeonEmemyAI
{
    public NormalAI(int enemyUniqueId) : base(enemyUniqueId)
    {
        
    }
    /// <summary>
    /// Picks one direction from GetLastMemberAreaPos and keeps stepping that way. An enemy at or
    /// past that index steps forward, and one below it steps backward. If TryGetEnemyPos fails,
    /// direction stays 0 and the enemy does not move. Example: last member area 3 and enemy at 5
    /// gives direction -1, so it steps forward until CanEnemyMoveForward returns false.
    /// </summary>
    public override IEnumerator HandleMovement()
    {
        var currentIndex = 0;
        GameMgr.Get<IDungeonBattleManager>().SelectEnemy(enemyUID);
        MsgMgr.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
        // Lets the selection highlight show before any movement.
        yield return new WaitForSeconds(CurrentDungeonBattle.GetActionInterval());
        var weakestUnit = GameMgr.Get<IDungeonBattleManager>().GetLastMemberAreaPos();
        var direction = 0;
        if (GameMgr.Get<IDungeonBattleManager>().TryGetEnemyPos(enemyUID, out var index, out var pos))
        {
         
            if (index >= weakestUnit)
            {
                direction = -1;
            }
            else
            { 
                direction = 1;
            }
        }
        if(direction < 0)
        {
            var ForceBreak = 0;
            while (true)
            {
                if (GameMgr.Get<IDungeonBattleManager>().TryEnemyMoveForward(enemyUID))
                {
                    MsgMgr.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
                    yield return new WaitForSeconds(CurrentDungeonBattle.GetActionInterval());

                }

                // Counts every pass, including failed moves, so the loop ends after 20 passes even
                // if the manager keeps reporting a possible move that it never performs.
                ForceBreak++;
                if (!GameMgr.Get<IDungeonBattleManager>().CanEnemyMoveForward(enemyUID, out currentIndex))
                {
                    break;
                }
                if(ForceBreak >= 20)
                {
                    break;
                }
            }
        }
        else if (direction > 0)
        {
            var ForceBreak = 0;
            while (true)
            {
                if (GameMgr.Get<IDungeonBattleManager>().TryEnemyMoveBackward(enemyUID))
                {
                    MsgMgr.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
                    yield return new WaitForSeconds(CurrentDungeonBattle.GetActionInterval());
                }

                ForceBreak++;
                if (!GameMgr.Get<IDungeonBattleManager>().CanEnemyMoveBackward(enemyUID, out currentIndex))
                {
                    break;
                }
                if(ForceBreak >= 20)
                {
                    break;
                }

            }
        }

        // -1 clears the enemy selection set at the start of the turn.
        GameMgr.Get<IDungeonBattleManager>().SelectEnemy(-1);
    }

    /// <summary>
    /// Does nothing when CanEnemyAttack reports no attack. Otherwise it picks a random target,
    /// highlights attacker and target, waits, then attacks. Integer Random.Range excludes its upper
    /// bound, so targetIndex is always in 0..Count-1.
    /// </summary>
    public override IEnumerator HandleAttack()
    {

        if (GameMgr.Get<IDungeonBattleManager>().CanEnemyAttack(enemyUID,out var targetList))
        {
            GameMgr.Get<IDungeonBattleManager>().SelectEnemy(enemyUID);
            var targetIndex = UnityEngine.Random.Range(0, targetList.Count);
            GameMgr.Get<IDungeonBattleManager>().SelectMember(targetList[targetIndex]);
            MsgMgr.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
            yield return new WaitForSeconds(CurrentDungeonBattle.GetActionInterval());
            if (GameMgr.Get<IDungeonBattleManager>().TryEnemyAttack(enemyUID, targetList[targetIndex]))
            {
                MsgMgr.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
                yield return new WaitForSeconds(CurrentDungeonBattle.GetActionInterval());
                
                // After a successful attack, both selections are cleared and the view redrawn,
                // with a final wait so the result stays visible.
                GameMgr.Get<IDungeonBattleManager>().SelectEnemy(-1);
                GameMgr.Get<IDungeonBattleManager>().SelectMember(-1);
                MsgMgr.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
                yield return new WaitForSeconds(CurrentDungeonBattle.GetActionInterval());
            }

        }
    }
}

public class LongDistanceAi : DungeonEmemyAI
{
    /// <summary>
    /// Index distance the enemy tries to keep from GetFirstMemberAreaPos.
    /// </summary>
    private int attackRange;
    public LongDistanceAi(int enemyUniqueId,int attackRange) : base(enemyUniqueId)
    {
        this.attackRange = attackRange;
    }
    
    /// <summary>
    /// Unlike NormalAI, this measures against the first member area and recomputes its distance
    /// after each step.
    /// </summary>
    public override IEnumerator HandleMovement()
    {
        GameMgr.Get<IDungeonBattleManager>().SelectEnemy(enemyUID);
        MsgMgr.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
        yield return new WaitForSeconds(CurrentDungeonBattle.GetActionInterval());
        var expectedIndex = GameMgr.Get<IDungeonBattleManager>().GetFirstMemberAreaPos();
        var distance = 0;
        GameMgr.Get<IDungeonBattleManager>().TryGetEnemyPos(enemyUID, out var index, out var pos);
        var direction = 0;
        // Set when the enemy stands below the first member area. It then retreats backward, and
        // reaching attack range no longer stops the retreat.
        bool isAfraid = false;
        if (index < expectedIndex)
        {
            direction = 1;
            isAfraid = true;
        }
        // Example: first member area 1, enemy at 5, attackRange 2 gives distance 4, which exceeds
        // the range, so direction is -1 and the enemy steps forward.
        distance = Math.Abs(index - expectedIndex);
        // The second position read only guards the range check. When it fails, or the enemy is
        // afraid, the direction set above stands.
        if (GameMgr.Get<IDungeonBattleManager>().TryGetEnemyPos(enemyUID, out var currentIndex, out var pos2)&& !isAfraid)
        {
            if (distance < attackRange)
            {
                direction = 1;
            }
            else if (distance > attackRange)
            {
                direction = -1;
            }
            else
            {
                direction = 0;
            }
        }
        if(direction < 0)
        {
            var forceBreak = 0;
            while (true)
            {
                if (GameMgr.Get<IDungeonBattleManager>().TryEnemyMoveForward(enemyUID))
                {
                    MsgMgr.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
                    GameMgr.Get<IDungeonBattleManager>().TryGetEnemyPos(enemyUID, out index, out pos);
                    // Recomputed after each successful step. Hitting exactly attackRange sets
                    // direction 0, which ends the loop at the check below. If a move fails,
                    // direction keeps its last value.
                    distance = Math.Abs(index - expectedIndex);
                    if (distance < attackRange)
                    {
                        direction = 1;
                    }
                    else if (distance > attackRange)
                    {
                        direction = -1;
                    }
                    else
                    {
                        direction = 0;
                    }
                    yield return new WaitForSeconds(CurrentDungeonBattle.GetActionInterval());
                }

                forceBreak++;
                if (direction ==0 || !GameMgr.Get<IDungeonBattleManager>().CanEnemyMoveForward(enemyUID, out currentIndex))
                {
                    break;
                }
                if(forceBreak >= 20)
                {
                    break;
                }
            }
        }
        else if (direction > 0)
        {
            var forceBreak = 0;
            while (true)
            {
                if (GameMgr.Get<IDungeonBattleManager>().TryEnemyMoveBackward(enemyUID))
                {
                    MsgMgr.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
                    GameMgr.Get<IDungeonBattleManager>().TryGetEnemyPos(enemyUID, out index, out pos);
                    distance = Math.Abs(index - expectedIndex);
                    if (distance < attackRange)
                    {
                        direction = 1;
                    }
                    else if (distance > attackRange)
                    {
                        direction = -1;
                    }
                    else
                    {
                        direction = 0;
                    }
                    yield return new WaitForSeconds(CurrentDungeonBattle.GetActionInterval());
                }

                forceBreak++;
                // && binds tighter than ||. An afraid enemy therefore keeps retreating until it is
                // blocked or 20 passes run out, and any other enemy also stops once distance
                // equals attackRange.
                if (direction == 0 && !isAfraid || !GameMgr.Get<IDungeonBattleManager>().CanEnemyMoveBackward(enemyUID, out currentIndex))
                {
                    break;
                }
                if(forceBreak >= 20)
                {
                    break;
                }

            }
        }

        GameMgr.Get<IDungeonBattleManager>().SelectEnemy(-1);
    }

    /// <summary>
    /// Same attack flow as NormalAI.HandleAttack: a random target from CanEnemyAttack, highlight,
    /// wait, attack, then clear the selections.
    /// </summary>
    public override IEnumerator HandleAttack()
    {

        if (GameMgr.Get<IDungeonBattleManager>().CanEnemyAttack(enemyUID,out var targetList))
        {
            GameMgr.Get<IDungeonBattleManager>().SelectEnemy(enemyUID);
            var targetIndex = UnityEngine.Random.Range(0, targetList.Count);
            GameMgr.Get<IDungeonBattleManager>().SelectMember(targetList[targetIndex]);
            MsgMgr.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
            yield return new WaitForSeconds(CurrentDungeonBattle.GetActionInterval());
            if (GameMgr.Get<IDungeonBattleManager>().TryEnemyAttack(enemyUID, targetList[targetIndex]))
            {
                MsgMgr.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
                yield return new WaitForSeconds(CurrentDungeonBattle.GetActionInterval());
                
                GameMgr.Get<IDungeonBattleManager>().SelectEnemy(-1);
                GameMgr.Get<IDungeonBattleManager>().SelectMember(-1);
                MsgMgr.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
                yield return new WaitForSeconds(CurrentDungeonBattle.GetActionInterval());
            }

        }
    }
}
