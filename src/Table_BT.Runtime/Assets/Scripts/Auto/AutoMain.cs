using System.Collections.Generic;
using UnityEngine;
using IxraTor.Core;
using IxraTor.Utilities;
using App.Common;
using Vector3 = UnityEngine.Vector3;

public class AutoMain
{
    public int FightValue;//战力
    public float Speed;//速度
    /// <summary>
    /// 载重
    /// </summary>
    public int Load;  //载重 
    public BuffEffect _buffEffect = new BuffEffect();//各种Buff加成
    /// <summary>
    /// 汽车原始耐久存储在这里
    /// </summary>
    public int _durable;
    /// <summary>
    /// 耐久=_durable+Buff加成
    /// </summary>
    public int Durable { get { return _durable + _buffEffect.BurdenEffect; } set { _durable = value - _buffEffect.BurdenEffect; } }
    public int _maxDurable;
    /// <summary>
    /// 最大耐久=_maxDurable+Buff加成
    /// </summary>
    public int MaxDurable { get { return _maxDurable + _buffEffect.BurdenEffect; } set { _maxDurable = value - _buffEffect.BurdenEffect; } }
    public int Burden;//负重
    public Engine engine = new Engine();//引擎
    public float Power;//载具能源
    public int Comfort;//舒适度
    public int SumWeight;//总乘员重量
    public int MaxPeople { get { return Data.Instance.TableAgent.GetInt("Auto", "MaxPeople", "Value" + Data.Instance.Get<AutoData>().CarType); } }//最大人数
    public int TirePlus;//轮胎加成上线
    public List<Tires> AutoTires;//轮胎
    public int PeoplePlus;//载人加成
    public int PartsNumPlus;//额外掉落加成
    public int DamagePlus;//伤害加成
    
}
