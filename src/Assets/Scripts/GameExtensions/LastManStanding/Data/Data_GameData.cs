using App.Common;
using MiniJSON;
using IxraTor.Core;
using IxraTor.Utilities;
using System.Collections.Generic;

/// <summary>
/// 游戏数据类
/// </summary>
[System.Serializable]
public class BattleData : GameDataBase
{
    public int DangerValue;

    public CurrentBattle currentBattle = new CurrentBattle();
    public List<int> CurrentShotID = new List<int>();

    public List<int> ExtraShootID = new List<int>();
}

public class CurrentBattle
{
    //自己的城市
    public string SelfCity;
    //是否胜利
    public bool BattleWin;
    //本次行动结束额外增加的危险度
    public int PlusDanerVale;
    //当前战斗回合
    public int Round;
    //当前敌人距离
    public int CurDistance;
    //敌人战斗力
    public int EnemyBattle;
    //敌人类型
    public int BattleType;
    //敌人最大战斗力
    public int EnemyBattleMax;
    //当前参加战斗的人
    public Dictionary<int, BattlePersonal> CurBattlePersonal = new Dictionary<int, BattlePersonal>();
    //敌人
    public BattlePersonal EnemyPersonal = new BattlePersonal();
    //敌人状态
    public List<string> EnemyStatus = new List<string>();
}
public class BattlePersonal
{
    //名字
    public string Name = "";
    //在阵型中的位置
    public int Pos;
    //是否状态异常不可战斗 因为Bossboom
    public bool Abnormal;
    //状态
    public string State = "";
    //一回合弹药耗费数
    public int ShootNum;
    //伤害
    public int Damage;
    //命中率
    public int Accuracy;
    //防御
    public int Defend;

    #region 敌人特有
    // 特殊状态
    public BattleSpaecialStatus battleSpaecialStatus = new BattleSpaecialStatus();
    #endregion
}

public class BattleSpaecialStatus
{
    //难啃 自己的子弹被弹开的概率
    public int Hard;
    //尖牙 让其他人不能射击（除非驯兽师）
    public int Fang;
    //减益命中率
    public int DownAcc;
    //减益伤害
    public int DownDamage;
    //移动速度
    public int MoveSpeed;
    //自爆B
    public int Boom;
    //能否射击 0为否其余均为可以
    public int CanShoot;
    //额外几率一回合多次射击
    public int AddShoot;
    //多次射击几次
    public int AddShootN;
    //最高伤害限制大于0有效
    public int MaxDamage;
    //阿松抗性
    public int Resist;
}
