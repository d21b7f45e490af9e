/*
 * Recomputes the car's derived values from scratch. Buff ids from mounted parts and crew equipment
 * are folded into a fresh BuffEffect, and then cargo weight, fighting strength, power and speed
 * are written onto AutoMain. DataLinkageFormula runs every frame from Update and once per game
 * minute through the timer, and it sets SumWeight before CalcPower reads it. DriveSpeedAffect
 * supplies the driver's percentage, and ApplyBuff reads each buff's effect string from the
 * AutoBuff table.
 */
using System.Collections.Generic;
using System.Reflection;
using App.Common;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// 车辆数据联动（ModuleEnum.AutoEvent）：由配件与装备的Buff、货物、引擎、轮胎、司机、天气与地图算出车辆的
/// Buff加成、货物总重、战力、马力与速度。每帧与每过一分钟重算，物品变动的界面也直接调用。
/// 马力 = (引擎马力×(1-损坏等级×25%)×轮胎数/10 - 超出载重的重量/引擎超重)×(1+司机影响%) + 天气功率 + 地形减值 + 道路加成/2，不小于0；
/// 速度(km/h) = 马力×HardCode.PowerToSpeed
/// </summary>
public class AutoEvent : LogicModuleBase, IAutoEvent
{
    /// <summary>
    /// 引擎每一级损坏损失的马力比例
    /// </summary>
    private const float EngineDamagePowerLoss = 0.25f;

    /// <summary>
    /// 司机疲劳超过上限的这一比例后开始减速（与自动换司机的界限相同）
    /// </summary>
    private const float TiredFatigueRate = 0.7f;

    /// <summary>
    /// 车辆当前的Buff（配件与车上人员装备的BuffID，对应AutoBuff表）
    /// </summary>
    private AutoEventData _data;

    public override void Init()
    {
        base.Init();
        RegisterData(out _data);
        // 地图状态模块在本模块之后创建，首次计算在第一帧
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(OnMinute, GameDateTime.ByMinutes(1));
    }

    public override void Update()
    {
        base.Update();
        // Running each frame keeps speed in step with cargo, crew and weather without any change
        // notifications.
        DataLinkageFormula();
    }

    /// <summary>
    /// 跳过时间时天气、司机逐分钟变化，速度随之重算
    /// </summary>
    private bool OnMinute(GameDateTime now)
    {
        DataLinkageFormula();
        return true;
    }

    public void DataLinkageFormula()
    {
        Data data = MonoSingleton<Data>.Instance;
        AutoMain auto = data.Get<AutoData>()._autoMain;
        // A missing crew list is treated as empty, so buffs and fighting strength then come only
        // from parts.
        List<Personal> people = data.Get<PeopleData>().NowPeople ?? new List<Personal>();

        // A new BuffEffect is built on each call, so the same buffs applied every frame do not
        // pile up.
        _data.Buffs = CollectBuffs(data.Get<ItemData>(), people);
        var effect = new BuffEffect();
        foreach (int buffId in _data.Buffs)
        {
            ApplyBuff(effect, buffId);
        }
        auto._buffEffect = effect;

        int weight = 0;
        foreach (Items item in GameMgr.Get<IItemManager>().GetAllGoodsInCar())
        {
            // Each item adds its unit weight times its stack size; for example, 3 crates of weight
            // 20 add 60.
            weight += item.Weight * item.GoodsCout;
        }
        auto.SumWeight = weight;

        int fight = 0;
        foreach (Personal personal in people)
        {
            if (CanFight(personal))
            {
                fight += personal.Battle;
            }
        }
        auto.FightValue = fight;

        // This must follow the SumWeight update above, because CalcPower compares SumWeight with
        // Load.
        auto.Power = CalcPower(auto);
        auto.Speed = Mathf.Round(auto.Power * HardCode.PowerToSpeed);
    }

    /// <summary>
    /// 司机对速度的影响（百分比）：司机Buff的驾驶速度，夜间另加夜间驾驶速度；疲劳超过上限的70%后每多1%减速1%
    /// </summary>
    public float DriveSpeedAffect()
    {
        List<Personal> people = MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople;
        // The driver is the first crew member whose Identity equals Controller.Driver; with no
        // driver, speed gets no driver bonus or penalty.
        Personal driver = people?.Find(p => p.Identity == (int)AutoAgent.Controller.Driver);
        if (driver == null)
        {
            return 0f;
        }
        SpecialEffect special = driver.characterEffect.SpecialEffect;
        float affect = special.DriveSpeed;
        if (!GameMgr.Get<IGameTimer>().GetNow().IsDayTime())
        {
            affect += special.DriveNightSpeed;
        }
        // Fatigue is cast to float before dividing so the ratio is not truncated. Example: fatigue
        // 85 of a maximum of 100 gives 0.85 − 0.7 = 0.15, which is a 15% slowdown.
        float tired = (float)driver.Fatigue / HardCode.Get_People_Fatigue_Max(driver) - TiredFatigueRate;
        if (tired > 0)
        {
            affect -= tired * 100f;
        }
        return affect;
    }

    private float CalcPower(AutoMain auto)
    {
        // Example: power 100 at damage level 1 keeps 75, and damage level 4 or more drops it to 0.
        float power = auto.engine.EnginePower * Mathf.Max(0f, 1f - auto.engine.EngineDurable * EngineDamagePowerLoss);
        // Tires beyond the maximum add nothing, and a car with no tire list has zero power before
        // the additive terms below.
        int tires = auto.AutoTires == null ? 0 : Mathf.Min(auto.AutoTires.Count, HardCode._Car_TireCount_Max);
        // With a maximum of 10 tires, 8 tires scale 75 down to 60.
        power *= (float)tires / HardCode._Car_TireCount_Max;
        // The penalty applies only when EngineOverweight is positive, which also avoids dividing
        // by zero. Example: weight 1200 over a load of 1000 with EngineOverweight 50 subtracts 4.
        if (auto.SumWeight > auto.Load && auto.engine.EngineOverweight > 0)
        {
            power -= (float)(auto.SumWeight - auto.Load) / auto.engine.EngineOverweight;
        }
        // A driver effect of 10 multiplies power by 1.1.
        power *= 1f + DriveSpeedAffect() / 100f;

        StateSceneResult scene = GameMgr.Get<IStateSceneManager>().ParamsResult;
        // Weather changes power only above ground.
        if (!scene.GetIsUnderground())
        {
            power += MonoSingleton<Data>.Instance.Get<WeatherData>().NowWeather.allweather.EffectPower;
        }
        // 地形的功率只会拖慢（道路的Power为100，压过地形的减值），道路另加PowerPlus的一半
        power += Mathf.Min(0, scene.GetMapAffectPower()) + scene.GetMapAffectPowerPlus() / 2f;
        // Power is clamped at 0, so speed is never negative.
        return Mathf.Max(0f, power);
    }

    /// <summary>
    /// 能参加战斗：未受伤、未醉酒，疲劳、饥饿、口渴都未到上限
    /// </summary>
    private static bool CanFight(Personal personal)
    {
        // Every limit is strict, so reaching the maximum of fatigue, hunger or thirst already
        // rules the person out.
        return personal.PeopleState == AutoAgent.PeopleStateEnum.Normal && personal.PeopleDrunk == 0
            && personal.Fatigue < HardCode.Get_People_Fatigue_Max(personal)
            && personal.Hungry < HardCode.Get_People_Hungry_Max(personal)
            && personal.Thirsty < HardCode.Get_People_Thirsty_Max(personal);
    }

    #region Buff

    /// <summary>
    /// 装在车上的配件与车上人员所穿装备的BuffID
    /// </summary>
    private static List<int> CollectBuffs(ItemData items, List<Personal> people)
    {
        var buffs = new List<int>();
        if (items.parts != null)
        {
            foreach (Parts part in items.parts)
            {
                // Only parts with a non-negative Positon count here, and duplicate buff ids are
                // kept, so the same buff on two parts applies twice.
                if (part.Positon >= 0 && part.Buffid > 0)
                {
                    buffs.Add(part.Buffid);
                }
            }
        }
        foreach (Personal personal in people)
        {
            foreach (Equip equip in personal.Equip.Values)
            {
                // Empty equipment slots and equipment without a buff are skipped.
                if (equip != null && equip.Buffid > 0)
                {
                    buffs.Add(equip.Buffid);
                }
            }
        }
        return buffs;
    }

    /// <summary>
    /// 按AutoBuff表的Func（如“OilEffect:-1|TireLifeEffect:20”，名字即BuffEffect的字段）累加效果
    /// </summary>
    private static void ApplyBuff(BuffEffect effect, int buffId)
    {
        string func = MonoSingleton<Data>.Instance.TableAgent.GetString("AutoBuff", buffId.ToString(), "Func");
        // Example: "OilEffect:-1|TireLifeEffect:20" yields two entries, and each is split on ':'
        // below.
        foreach (string item in func.Split('|'))
        {
            string[] pair = item.Split(':');
            // Entries without exactly one ':' or with a non-integer value are ignored.
            if (pair.Length != 2 || !int.TryParse(pair[1], out int value))
            {
                continue;
            }
            // GetField(string) finds only public fields and matches the name case-sensitively.
            FieldInfo field = typeof(BuffEffect).GetField(pair[0]);
            if (field == null)
            {
                Debug.LogWarning("[AutoEvent] 未知的车辆Buff效果 " + pair[0]);
            }
            else if (field.FieldType == typeof(int))
            {
                // Int fields accumulate, so two buffs with OilEffect:-1 leave OilEffect at -2.
                field.SetValue(effect, (int)field.GetValue(effect) + value);
            }
            else if (field.GetValue(effect) is List<int> list)
            {
                // List fields collect each value instead of summing it; fields of any other type
                // are left unchanged.
                list.Add(value);
            }
        }
    }

    #endregion
}
