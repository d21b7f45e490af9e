/*
 * Builds dungeon enemies from the DungeonEnemy data table and tracks their health in battle.
 * DungeonEnemyBase reads one table row by id, including its trophy list. DungeonEnemy adds
 * per-battle state and picks an AI from the row's AI column. When hit, it loses health and shows
 * the same shake and floating number as party members, on the enemy side of the battle UI.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using IxraTor.Core;
using IxraTor.Utilities;
using App.Common;
using UnityEngine;

public class DungeonEnemyBase{
	public int enemyId;
	public string Name;
	public int healthMaxBase;
	public int speedBase;
	public int attackBase;
	public int defenceBase;
	public int attackRangeBase;
	public string type;
	public Dictionary<int, TrophyItemBase> trophyDic;

	public string aiType;
	public DungeonEnemyBase()
	{

	}
	public DungeonEnemyBase(int id)
	{
		this.enemyId = id;
		this.Name = MonoSingleton<Data>.Instance.TableAgent.GetString("DungeonEnemy", id.ToString(), "Name");
		this.healthMaxBase = MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonEnemy", id.ToString(), "HP");
		this.speedBase = MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonEnemy", id.ToString(), "Speed");
		this.attackBase = MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonEnemy", id.ToString(), "Attack");
		this.defenceBase = MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonEnemy", id.ToString(), "Defence");
		this.attackRangeBase = MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonEnemy", id.ToString(), "AttackRange");
        this.aiType = MonoSingleton<Data>.Instance.TableAgent.GetString("DungeonEnemy", id.ToString(), "AI");
        this.type = MonoSingleton<Data>.Instance.TableAgent.GetString("DungeonEnemy", id.ToString(), "Type");

		this.trophyDic = new Dictionary<int, TrophyItemBase>();
		// Each trophy string is keyed by its text before the first underscore. A string that fails
		// to parse or repeats a key is logged with the enemy id and skipped, and the remaining
		// entries are still read.
		var trophyStrs = MonoSingleton<Data>.Instance.TableAgent.GetStrings("DungeonEnemy", id.ToString(), "Trophy");
		foreach (var str in trophyStrs)
		{
			try {
				this.trophyDic.Add(int.Parse(str.Split('_')[0]), new TrophyItemBase(str));
			} catch (Exception e) {
				Debug.LogError(id.ToString() + "   " + e);
			}
		}
	}
}
public class DungeonEnemy : DungeonEnemyBase {
	public int uniqueId;
	public bool isDead;
	public int currentHealth;
	public int currentMovement;
	public int battleDeployPos;
	public int attackRange;
	public DungeonEmemyAI ai;

	/// <summary>
	/// Movement, Attack, Defence and AttackRange return the table values unchanged.
	/// </summary>
	public int Movement
	{
		get
		{
			return this.speedBase;
		}
	}

	public int Attack
	{
		get
		{
			return this.attackBase;
		}
	}

	public int Defence
	{
		get
		{
			return this.defenceBase;
		}
	}

	public int AttackRange
	{
		get
		{
			return this.attackRangeBase;
		}
	}
	/// <summary>
	/// Health and movement start full; battleDeployPos defaults to 9 and attackRange to 0. The
	/// LongDistanceAI branch receives the constructor's attackRange argument, not the table's
	/// attackRangeBase. An unrecognised AI name falls back to NormalAI.
	/// </summary>
	public DungeonEnemy(int enemyId,int _uniqueId, int _battleDeployPos = 9,int _attackRange = 0) : base(enemyId)
	{
		this.uniqueId = _uniqueId;
		this.isDead = false;
		this.currentHealth = this.healthMaxBase;
		this.currentMovement = this.Movement;
		this.battleDeployPos = _battleDeployPos;
		this.attackRange = _attackRange;
        switch (this.aiType)
        {
            case "NormalAI":
                this.ai = new NormalAI(_uniqueId);
                break;
            case "LongDistanceAI":
                this.ai = new LongDistanceAi(_uniqueId, this.attackRange);
                break;
            default:
                this.ai = new NormalAI(_uniqueId);
                break;
        }
    }

	/// <summary>
	/// Defence is not capped here: 50 damage against Defence 20 removes 40, and any hit removes at
	/// least 1. isDead is set once health reaches 0 or below, but this method does not take the
	/// enemy out of the battle.
	/// </summary>
	public void TakeDamage(int damageValue)
	{
		int value = Mathf.Max(1, (int)(damageValue * ((100 - this.Defence) / 100f)));
		this.currentHealth -= value;
		if (this.currentHealth <= 0)
        {
            this.isDead = true;
        }
        string text = "<color=green>" + (-value) + "</color>";

        
        // Shakes the enemy's card and places the floating number under the EnePos slot found
        // through TryGetEnemyPos, in the same way as the member version.
        MonoSingleton<IxraTor.Core.UIManager>.Instance.GetUI("DungeonBattleUI").GetComponent<DungeonBattleUI>().allEnemyGOs[this.uniqueId].GetComponent<RectTransform>().DOShakeAnchorPos(0.5f, 8f);

        int posFlag, posIndex;
        GameMgr.Get<IDungeonBattleManager>().TryGetEnemyPos(this.uniqueId, out posFlag, out posIndex);
        Transform parent = MonoSingleton<IxraTor.Core.UIManager>.Instance.GetUI("DungeonBattleUI").GetComponent<DungeonBattleUI>()
            .BattleFieldParent.Find(string.Format("{0}", posFlag))
                .Find(string.Format("DamageArea/EnemyUnits/EnePos{0}", posIndex));

        GameObject damageText = Singleton<ResourceManager>.Instance.Instantiate("Prefabs/UI/JumpText", parent);
        damageText.GetComponent<RectTransform>().anchoredPosition = Vector2.zero + new Vector2(UnityEngine.Random.Range(-50, 50),
            UnityEngine.Random.Range(-50, 50));

        damageText.GetComponent<UnityEngine.UI.Text>().text = text;

        UnityEngine.Object.Destroy(damageText, 1f);
	}
	
	/// <summary>
	/// Clamps health to healthMaxBase; enemies have no injured state that lowers this cap.
	/// </summary>
	public void RecoverHealth(int recoverValue)
	{
		this.currentHealth += recoverValue;
		if (this.currentHealth >= this.healthMaxBase)
		{
			this.currentHealth = this.healthMaxBase;
		}
	}

	/// <summary>
	/// Restores the enemy to full, living state; EnemyDicInit calls this before registering each
	/// enemy.
	/// </summary>
	public void Init()
	{
		this.isDead = false;
		this.currentHealth = this.healthMaxBase;
		this.currentMovement = this.Movement;
	}
}
