using System.Collections.Generic;

/// <summary>
/// 车辆的各种Buff加成（字段名即Buff名，事件条件HasAutoBuff按名字取值）
/// </summary>
public class BuffEffect
{
    /// <summary>耐久加成</summary>
    public int BurdenEffect;
    /// <summary>油耗加成</summary>
    public int OilEffect;
    /// <summary>遇敌的最低感染值</summary>
    public int LowMeetMonsterEffect;
    /// <summary>远程防御</summary>
    public int DefendEffect;
    /// <summary>子弹伤害加成（百分比）</summary>
    public int BullectEffect;
    /// <summary>全体射击次数加成（百分比）</summary>
    public int AllShootNum;
    /// <summary>全体命中加成</summary>
    public int AllAccuracy;
    /// <summary>额外射击位</summary>
    public List<int> ExtrShootPos = new List<int>();
    /// <summary>轮胎寿命加成（百分比）</summary>
    public int TireLifeEffect;
    /// <summary>拆轮胎获得的零件</summary>
    public int TireToolEffect;
    /// <summary>扎营工具加成（百分比）</summary>
    public int CampToolsEffect;
    /// <summary>雨天接水加成（百分比）</summary>
    public int RainUpEffect;
    /// <summary>睡眠恢复倍率（百分比，100为正常）</summary>
    public int SleepCoverEffect = 100;
    /// <summary>进食恢复疲劳</summary>
    public int EatFatigueEffect;
    /// <summary>司机疲劳加成</summary>
    public int DriverFatigueEffect;
    /// <summary>每小时精神变化</summary>
    public int Mood;
    /// <summary>每小时疲劳变化</summary>
    public int Fatigue;
    /// <summary>雪天温度保护</summary>
    public int SnowTempProtection;
    /// <summary>沙暴温度保护</summary>
    public int SandTempProtection;
    /// <summary>地下火山温度保护</summary>
    public int UndergroundVolcanoTempProtection;
    /// <summary>地下冰川温度保护</summary>
    public int UndergroundGlacierTempProtection;
}
