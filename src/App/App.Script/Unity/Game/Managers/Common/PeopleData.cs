/*
 * Holds the persisted state of each game character and derives its effective stats from it.
 * Personal keeps base values in underscore fields and exposes JSON-ignored properties that add the
 * bonuses in EquipEffect and CharacterEffect on read and subtract them on write, so only base
 * values reach the JSON data. Names, image, wages, carry capacity and overload are worked out on
 * read from the data tables through MonoSingleton<Data> and from managers got with GameMgr.Get.
 * Orientations and RealName fill themselves the first time they are read, drawing from the
 * person's SeedPool and from the shared NamePool held in PeopleData. PeopleData groups the
 * character lists with that name pool, and CP stands for an unordered pair of people IDs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using BH.Action.Draw;
using jalbeRio.UI;
using Newtonsoft.Json;

/// <summary>
/// One character. Public fields are the stored values; the JsonIgnore properties below are views
/// over them plus equipment and character effects, and do table or manager lookups each time they
/// are read.
/// </summary>
public class Personal
{
    #region 基础属性，有Mask后基础属性将由Mask真实计算，其他获取Mask属性的修正效果就完全体现在Mask属性上了
    /// <summary>
    /// 图片ID
    /// </summary>
    public int _image;
    /// <summary>
    /// 战斗力
    /// </summary>
    public int _battle;
    /// <summary>
    /// 体型
    /// </summary>
    public int _body;
    /// <summary>
    /// 防御
    /// </summary>
    public int _defence;
    /// <summary>
    /// 性别
    /// </summary>
    public int Gender;
    /// <summary>
    /// 性向
    /// </summary>
    public int Aptitude;
    /// <summary>
    /// 性向
    /// </summary>
    public List<int> orientations;
    /// <summary>
    /// 胖瘦
    /// </summary>
    public int _body2;
    /// <summary>
    /// 注意力
    /// </summary>
    public int _attention;
    /// <summary>
    /// 口才
    /// </summary>
    public int _eloquence;
    /// <summary>
    /// 手工
    /// </summary>
    public int _craft;
    /// <summary>
    /// 智力
    /// </summary>
    public int _intelligence;
    /// <summary>
    /// 品德
    /// </summary>
    public int _morality;
    /// <summary>
    /// 农场管理
    /// </summary>
    public int _farm;
    /// <summary>
    /// 烹饪
    /// </summary>
    public int _cook;
    /// <summary>
    /// 种植经验
    /// </summary>
    public int _cultivation;
    /// <summary>
    /// 狩猎
    /// </summary>
    public int _hunt;
    /// <summary>
    /// 钓鱼
    /// </summary>
    public int _fishing;
    /// <summary>
    /// 采集
    /// </summary>
    public int _collect;
    /// <summary>
    /// 魅力
    /// </summary>
    public int _charm;
    /// <summary>
    /// 射击
    /// </summary>
    public int _shoot;
    /// <summary>
    /// 准度
    /// </summary>
    public int _accuracy;

    #endregion
    /// <summary>
    /// 角色ID
    /// </summary>
    public int PeopleID;
    /// <summary>
    /// 角色姓名
    /// </summary>
    public string _name;
    /// <summary>
    /// 稀有度
    /// </summary>
    public int Rarity;
    /// <summary>
    /// 口味
    /// </summary>
    public string Taste;
    /// <summary>
    /// 饥饿值
    /// </summary>
    public int Hungry;

    public GameDateTime HungryTime;
    /// <summary>
    /// 口渴值
    /// </summary>
    public int Thirsty;

    public GameDateTime ThirstyTime;
    /// <summary>
    /// 进食Buff值
    /// </summary>
    public int Appetite;
    /// <summary>
    /// 疲劳值
    /// </summary>
    public int Fatigue;
    /// <summary>
    /// 精神值
    /// </summary>
    private int _mood;

    public int PeopleState;

    public int PeopleDrunk;

    public GameDateTime HurtTime;

    public GameDateTime CalmTime;

    public int Identity;

    public int Couple;

    public GameDateTime CoupleTime;

    public bool IsYou;

    /// <summary>
    /// 战斗
    /// </summary>
    [JsonIgnore]
    public int Battle
    {
        // Getter adds the equipment bonus and setter removes it, so the field always holds the
        // value without equipment. Example: _battle 10 and BattleEffect 3 read as 13, and setting
        // Battle to 15 stores 12. The same pattern repeats for the other stats below.
        get { return _battle + equipEffect.BattleEffect; }
        set { _battle = value - equipEffect.BattleEffect; }
    }

    /// <summary>
    /// 体魄
    /// </summary>
    [JsonIgnore]
    public int Body
    {
        get { return _body + equipEffect.BodyEffect; }
        set { _body = value - equipEffect.BodyEffect; }
    }
    /// <summary>
    /// 负重
    /// </summary>
    [JsonIgnore]
    public int Capacity
    {
        get
        {
            // Effective Body, equipment included, times the table's DungeonBodyWeight, plus the
            // flat equipment CapacityEffect. Example: Body 5, table value 10 and CapacityEffect 4
            // give 54.
            return Body * MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "DungeonBodyWeight", "Value") + equipEffect.CapacityEffect;
        }
    }

    /// <summary>
    /// 负重状态 0 不超重 1 超重 2 超重太多
    /// </summary>
    [JsonIgnore]
    public int OverloadState
    {
        get
        {
            // Total carried weight comes from the dungeon city manager for this person, and
            // Capacity is computed again for each comparison.
            int total = GameMgr.Get<IDungeonCityManager>().GetTotalWeight(this);
            // Float division keeps the fraction. Example: total 110 and capacity 100 give 1.1,
            // which is not below 1 but is below 1.2, so the state is 1.
            if ((float)total / Capacity < 1)
            {
                return 0;
            }
            else if ((float)total / Capacity < 1.2f)
            {
                return 1;
            }
            // Reached at 120% of capacity or more. With a Capacity of 0 the division gives
            // infinity, or NaN when total is also 0, both comparisons fail, and the state is 2.
            return 2;
        }
    }


    /// <summary>
    /// 防御
    /// </summary>
    [JsonIgnore]
    public int Defence
    {
        get { return _defence + equipEffect.DefendEffect; }
        set { _defence = value - equipEffect.DefendEffect; }
    }

    [JsonIgnore]
    public List<int> Orientations
    {
        get {
            // The list is built only while the field is null; because the field is public and not
            // ignored by JSON, a loaded list is returned as is and no new roll happens.
            if (orientations == null)
            {
                orientations = new List<int>();
                if (Aptitude == (int)Orientation.异性恋)
                {
                    // The roll happens only for the Orientation.异性恋 value, and only when there is
                    // no couple (Couple 0) or the couple has the same Gender as this person.
                    if (Couple == 0 || GameMgr.Get<IPeopleManager>().GetPeopleByID(Couple).Gender == Gender)
                    {
                        int random = MathUtil.GetSeedFromPool(0, 100, seedPool.BuffSeedPool);
                        Debug.Log(string.Format("[{0}] 随机生成取向 {1}", GetType().Name, random));
                        // A draw below 8 changes Aptitude to 同性恋 and a draw from 8 to 14 changes
                        // it to 双性恋; any higher draw leaves it. The read thus changes Aptitude as
                        // a side effect.
                        if (random < 8)
                        {
                            Aptitude = (int)Orientation.同性恋;
                        }
                        else if (random < 15)
                        {
                            Aptitude = (int)Orientation.双性恋;
                        }
                    }
                }
                // Builds the list from Aptitude whether or not a roll took place.
                SetOrientation(Aptitude);
            }
            return orientations;
        }
    }

    public void SetOrientation(int type)
    {
        // Replaces the list on every call, so calling it with a new type drops the earlier
        // orientation.
        orientations = new List<int>();
        if (type == (int)Orientation.双性恋)
        {
            orientations.Add((int)global::Gender.男);
            orientations.Add((int)global::Gender.女);
        }
        else if (type == (int)Orientation.同性恋)
        {
            orientations.Add(Gender);
        }
        else
        {
            // Default branch for any other type: a female Gender gives male, and any other Gender
            // value gives female.
            orientations.Add(Gender == (int)global::Gender.女 ? (int)global::Gender.男 : (int)global::Gender.女);
        }

    }

    /// <summary>
    /// 胖瘦
    /// </summary>
    [JsonIgnore]
    public int Body2
    {
        get { return _body2 + equipEffect.Body2Effect; }
        set { _body2 = value - equipEffect.Body2Effect; }
    }

    /// <summary>
    /// 注意力
    /// </summary>
    [JsonIgnore]
    public int Attention
    {
        // Also adds the character's AddAttention and clamps the sum at 0 on read. Example:
        // _attention 2 with effects totaling -5 reads as 0, not -3.
        get { return Mathf.Max(_attention + equipEffect.AttentionEffect + characterEffect.SpecialEffect.AddAttention, 0); }
        // The setter does not clamp, so a value set below 0 reads back as 0.
        set { _attention = value - equipEffect.AttentionEffect - characterEffect.SpecialEffect.AddAttention; }
    }

    /// <summary>
    /// 口才
    /// </summary>
    [JsonIgnore]
    public int Eloquence
    {
        get { return _eloquence + equipEffect.EloquenceEffect; }
        set { _eloquence = value - equipEffect.EloquenceEffect; }
    }

    /// <summary>
    /// 手工
    /// </summary>
    [JsonIgnore]
    public int Craft
    {
        get { return _craft + equipEffect.CraftEffect; }
        set { _craft = value - equipEffect.CraftEffect; }
    }

    /// <summary>
    /// 智力
    /// </summary>
    [JsonIgnore]
    public int Intelligence
    {
        get { return _intelligence + equipEffect.IntelligenceEffect; }
        set { _intelligence = value - equipEffect.IntelligenceEffect; }
    }
    /// <summary>
    /// 品德
    /// </summary>
    [JsonIgnore]
    public int Morality
    {
        // Capped at 25 on read only; setting 30 with no equipment stores 30 but reads back 25.
        get { return Mathf.Min(_morality + equipEffect.MoralityEffect, 25); }
        set { _morality = value - equipEffect.MoralityEffect; }
    }

    /// <summary>
    /// 农场管理
    /// </summary>
    [JsonIgnore]
    public int Farm
    {
        get { return _farm + equipEffect.FarmEffect; }
        set { _farm = value - equipEffect.FarmEffect; }
    }
    /// <summary>
    /// 烹饪
    /// </summary>
    [JsonIgnore]
    public int Cook
    {
        get { return _cook + equipEffect.CookEffect; }
        set { _cook = value - equipEffect.CookEffect; }
    }
    /// <summary>
    /// 种植经验
    /// </summary>
    [JsonIgnore]
    public int Cultivation
    {
        get { return _cultivation + equipEffect.CultivationEffect; }
        set { _cultivation = value - equipEffect.CultivationEffect; }
    }
    /// <summary>
    /// 狩猎
    /// </summary>
    [JsonIgnore]
    public int Hunt
    {
        get { return _hunt + equipEffect.HuntEffect; }
        set { _hunt = value - equipEffect.HuntEffect; }
    }

    /// <summary>
    /// 钓鱼
    /// </summary>
    [JsonIgnore]
    public int Fishing
    {
        get { return _fishing + equipEffect.FisingEffect; }
        set { _fishing = value - equipEffect.FisingEffect; }
    }
    /// <summary>
    /// 采集
    /// </summary>
    [JsonIgnore]
    public int Collect
    {
        get { return _collect + equipEffect.CollectEffect; }
        set { _collect = value - equipEffect.CollectEffect; }
    }

    /// <summary>
    /// 魅力
    /// </summary>
    [JsonIgnore]
    public int Charm
    {
        get {
            try
            {
                // Any exception while reading the bonus, for example a null equipEffect, is
                // swallowed.
                return _charm + equipEffect.CharmEffect;
            }catch
            {
                // The fallback returns a fixed 3 in place of any stored charm.
                return 3;
            }
        }
        set { _charm = value - equipEffect.CharmEffect; }
    }

    /// <summary>
    /// 射击
    /// </summary>
    [JsonIgnore]
    public int Shoot
    {
        get { return _shoot + equipEffect.ShootEffect; }
        set { _shoot = value - equipEffect.ShootEffect; }
    }
    /// <summary>
    /// 准度
    /// </summary>
    [JsonIgnore]
    public int Accuracy
    {
        // Built on Attention, so it already includes the attention bonuses and the zero clamp,
        // then adds the equipment accuracy; it has no setter.
        get { return Attention + equipEffect.AccuracyEffect; }
    }


    /// <summary>
    /// 伤害
    /// </summary>
    [JsonIgnore]
    public int Damage
    {
        // Comes from equipment alone, with no base value on the person.
        get { return equipEffect.ShootDamage; }
    }
    #region 名称ID等全部转换到Mask属性上，使用这些功能接口
    /// <summary>
    /// 人物名字
    /// </summary>
    [JsonIgnore]
    public string Name
    {
        get
        {
            // Only for the player's own character is the stored _name shown, with the localized
            // Key_You text in parentheses; everyone else gets the People table name for PeopleID.
            if (IsYou)
                return _name + " (" + Singleton<Localization>.Instance.GetText("Key_You") + ")";
            return MonoSingleton<Data>.Instance.TableAgent.GetString("People", PeopleID + "", "PeopleName");
        }
    }
    /// <summary>
    /// 真名
    /// </summary>
    [JsonIgnore]
    public string RealName
    {
        get
        {
            // Lookup happens only while the cached name is the empty string; once a name is found
            // it is kept.
            if (_realname == "")
            {
                _realname = MonoSingleton<Data>.Instance.TableAgent.GetString("People", PeopleID + "", "PeopleRealName");
            }
            if (_realname == "")
            {
                // Scans the Default PeopleData name pool in order and takes the first entry whose
                // table Gender equals this person's or is -1.
                for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NamePool.Count; i++)
                {
                    int gender = MonoSingleton<Data>.Instance.TableAgent.GetInt("NamePool", MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NamePool[i], "Gender");
                    if (gender == Gender || gender == -1)
                    {
                        _realname = MonoSingleton<Data>.Instance.TableAgent.GetString("NamePool", MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NamePool[i], "Name");
                        // Removing the entry from the shared pool stops any later character from
                        // drawing the same name. If no entry matches, the name stays empty and the
                        // next read tries again.
                        MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NamePool.RemoveAt(i);
                        break;
                    }
                }
            }
            return _realname;
        }
        set
        {
            // Writes are ignored unless the current map is 0.
            if (MonoSingleton<Data>.Instance.CurrentMap != 0)
                return;
            _realname = value;
        }
    }
    /// <summary>
    /// 图片Id
    /// </summary>
    [JsonIgnore]
    public string ImageId
    {
        get
        {
            // PeopleID 3000 uses the stored _image field; all other IDs take ImageID from the
            // People table.
            if (PeopleID == 3000)
                return _image + "";
            return MonoSingleton<Data>.Instance.TableAgent.GetString("People", PeopleID + "", "ImageID");
        }
    }
    #endregion
    [JsonIgnore]
    public float DelightedPlus
    {
        get
        {
            // Threshold is the mood maximum times DelightedRate. At or above it the bonus is 0,
            // below it the bonus is DelightedPlusRate. Example: maximum 100 and rate 0.8 give a
            // threshold of 80, so mood 50 gets the full rate.
            float p = Mood >= HardCode.Get_People_Mood_Max(this) * MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "DelightedRate", "Value") ? 0 : MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "DelightedPlusRate", "Value");
            // In winter, status 20 cuts the bonus by the same DelightedRate share. Example: a
            // bonus of 0.1 with rate 0.8 becomes 0.1 - 0.08 = 0.02.
            p = p - ((characterEffect.SpecialEffect.status.Contains(20) && GameMgr.Get<IWeatherManager>().GetCurSeason() == "Winter") ? p * MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "DelightedRate", "Value") : 0);
            return p;
        }
    }
    /// <summary>
    /// 精神
    /// </summary>
    public int Mood
    {
        get { return _mood; }
        set
        {
            // Capped at the maximum from HardCode.Get_People_Mood_Max; there is no lower bound.
            value = Mathf.Min(value, HardCode.Get_People_Mood_Max(this));
            _mood = value;
        }
    }
    /// <summary>
    /// 雇佣费花销
    /// </summary>
    [JsonIgnore]
    public int Spend
    {
        get
        {
            // In pay mode the hire cost is a quarter of the table Spend, using integer division,
            // so 1000 becomes 250 and 1003 also becomes 250.
            if (MonoSingleton<Data>.Instance.Get<MapDatas>("Default").GameModes.PayMode)
                return MonoSingleton<Data>.Instance.TableAgent.GetInt("People", PeopleID + "", "Spend") / 4;
            return MonoSingleton<Data>.Instance.TableAgent.GetInt("People", PeopleID + "", "Spend");
        }
    }

    [JsonIgnore]
    public int Pay
    {
        get
        {
            // In pay mode the wage is table Spend / 50 plus two per level; Spend 1000 at level 3
            // gives 20 + 6 = 26. Outside pay mode the wage is 0.
            if (MonoSingleton<Data>.Instance.Get<MapDatas>("Default").GameModes.PayMode)
                return MonoSingleton<Data>.Instance.TableAgent.GetInt("People", PeopleID + "", "Spend") / 50 + Experience.level * 2;
            return 0;
        }
    }

    /// <summary>
    /// While this holds the empty string, each RealName read repeats the lookup.
    /// </summary>
    public string _realname = "";

    /// <summary>
    /// Level here feeds Pay; HateExperience and LikeExperience reuse the same Exp shape for
    /// separate tallies.
    /// </summary>
    public Exp Experience = new Exp();

    public Exp HateExperience = new Exp();

    public Exp LikeExperience = new Exp();

    public string FractionID = "";

    public Dictionary<string, Equip> Equip = new Dictionary<string, Equip>();

    public Dictionary<string, PeopleBuff> PeopleBuff = new Dictionary<string, PeopleBuff>();

    /// <summary>
    /// Not saved, so after loading it starts with all bonuses at 0 and the stat properties read
    /// base values until it is filled.
    /// </summary>
    [JsonIgnore]
    public EquipEffect equipEffect = new EquipEffect();

    [JsonIgnore]
    public CharacterEffect characterEffect = new CharacterEffect();

    public List<string> SelfAttitude = new List<string>();

    public Dictionary<int, int> PeoplaAttitude = new Dictionary<int, int>();

    public List<int> RejectedPeople = new List<int>();
    /// <summary>
    /// Saved with the person; Orientations draws its roll from BuffSeedPool.
    /// </summary>
    public SeedPool seedPool = new SeedPool();

    public PayData payData = new PayData();
    /// <summary>
    /// 体力消耗加值
    /// </summary>
    public float GetHungryRate()
    {
        // The reduction is capped at 0.9, so the rate never drops below 0.1. Example: Body2 3 and
        // HangBodyRate 0.1 give 1 - 0.3 = 0.7. A negative Body2 gives a rate above 1.
        return 1 - Mathf.Min(Body2 * MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "HangBodyRate", "Value"), 0.9f);
    }
}

/// <summary>
/// Two saved lists of ints per person; only BuffSeedPool is read in this file.
/// </summary>
public class SeedPool
{
    public List<int> BuffPointPool = new List<int>();
    public List<int> BuffSeedPool = new List<int>();
}

/// <summary>
/// Per-person hiring payment settings, saved with the person.
/// </summary>
public class PayData
{
    /// <summary>
    /// 是否需要支付
    /// </summary>
    public bool needPay = false;
    /// <summary>
    /// 剩余雇员日
    /// </summary>
    public int leftPayDays = 0;
    /// <summary>
    /// 预支付月份
    /// </summary>
    public int prePayMonth = 0;
    /// <summary>
    /// 是否自动支付
    /// </summary>
    public bool autoPay = true;

}

/// <summary>
/// Progress record: experience, points, level and lists of what the person has met or visited.
/// </summary>
public class Exp
{
    /// <summary>
    /// 经验数据
    /// </summary>
    public int CurrentExp;
    /// <summary>
    /// 技能点数
    /// </summary>
    public int SpecialPoint;
    /// <summary>
    /// 级数
    /// </summary>
    public int level;
    /// <summary>
    /// 去过的城市ID
    /// </summary>
    [System.Obsolete]
    public List<int> ArrivedCity = new List<int>();
    /// <summary>
    /// 已经发生的剧情的ID
    /// </summary>
    public List<int> MeetEvent = new List<int>();

    /// <summary>
    /// 已经相识的角色的ID
    /// </summary>
    public List<int> MeetPeople = new List<int>();

    /// <summary>
    /// Being a set, adding the same Vector2Int twice keeps one entry.
    /// </summary>
    public HashSet<Vector2Int> ArrivedCityWithMap = new HashSet<Vector2Int>();
}

/// <summary>
/// Flat bonuses added to the matching Personal stat on read and subtracted on write. Because
/// equipEffect is JSON-ignored these values are not saved with the person.
/// </summary>
public class  EquipEffect
{
    /// <summary>
    /// 战斗力
    /// </summary>
    public int BattleEffect;
    /// <summary>
    /// 体型
    /// </summary>
    public int BodyEffect;
    /// <summary>
    /// 体重
    /// </summary>
    public int Body2Effect;
    /// <summary>
    /// 注意力
    /// </summary>
    public int AttentionEffect;
    /// <summary>
    /// 口才
    /// </summary>
    public int EloquenceEffect;
    /// <summary>
    /// 智力
    /// </summary>
    public int IntelligenceEffect;
    /// <summary>
    /// 手工
    /// </summary>
    public int CraftEffect;
    /// <summary>
    /// 品德
    /// </summary>
    public int MoralityEffect;
    /// <summary>
    /// 农场管理
    /// </summary>
    public int FarmEffect;
    /// <summary>
    /// 烹饪
    /// </summary>
    public int CookEffect;
    /// <summary>
    /// 种植经验
    /// </summary>
    public int CultivationEffect;
    /// <summary>
    /// 钓鱼
    /// </summary>
    public int FisingEffect;
    /// <summary>
    /// 采集
    /// </summary>
    public int CollectEffect;
    /// <summary>
    /// 狩猎
    /// </summary>
    public int HuntEffect;
    /// <summary>
    /// 防御
    /// </summary>
    public int DefendEffect;
    /// <summary>
    /// 射击
    /// </summary>
    public int ShootEffect;
    /// <summary>
    /// 伤害
    /// </summary>
    public int ShootDamage;
    /// <summary>
    /// 准度
    /// </summary>
    public int AccuracyEffect;
    /// <summary>
    /// 驯服减值
    /// </summary>
    public int Tranquilizer;
    /// <summary>
    /// 投掷
    /// </summary>
    public int ThrowEffect;
    /// <summary>
    /// 魅力
    /// </summary>
    public int CharmEffect;
   /// <summary>
   /// 心情
   /// </summary>
    public int MoodEffect;
    /// <summary>
    /// 容量
    /// </summary>
    public int CapacityEffect;
    /// <summary>
    /// These dungeon fields are not read by any Personal property.
    /// </summary>
    public int DungeonMultiAttack;
    public int DungeonAttackRepel;
    public int DungeonThrowVertigo;
    public int DungeonColdProofClothing;
    public int DungeonHotProofClothing;
    public int DungeonLight;
    public int DungeonWindMask;
}

/// <summary>
/// Groups the mood and special modifiers; Personal reads SpecialEffect.AddAttention and
/// SpecialEffect.status.
/// </summary>
public class CharacterEffect
{
    public MoodEffect MoodEffect = new MoodEffect();
    public SpecialEffect SpecialEffect = new SpecialEffect();
}

public class MoodEffect
{
    public int PlayEffect;
    public int SleepEffect;
    public int EatEffect;
    public int PresentEffect;
    /// <summary>
    /// 快乐心情加成
    /// </summary>
    public int HappyEffect;
    public int BattleEffect;

    public int RainEffect;

    public int DriveNightEffect;

    public int PlainEffect;

    public int SameGenderEffect;

    public int DifferentGenderEffect;

}

public class SpecialEffect
{
    /// <summary>
    /// 疲劳值上限加成
    /// </summary>
    public int MaxFatiguePlus;
    /// <summary>
    /// 饥饿值上限
    /// </summary>
    public int MaxHungerPlus;
    /// <summary>
    /// 口渴值上限
    /// </summary>
    public int MaxThirstyPlus;
    /// <summary>
    /// 精神值上限
    /// </summary>
    public int MaxMoodPlus;

    public float DriveSpeed;

    public float DisDrinkSpeed;
    /// <summary>
    /// 产品购买折扣，折扣越大，价格越高，100表示无影响
    /// </summary>
    public int BarginRate;
    /// <summary>
    /// 睡一晚后减少的疲劳值
    /// </summary>
    public int SleepReduce;

    public float DriveNightSpeed;
    /// <summary>
    /// 自爱值
    /// </summary>
    public int LoveSelf;
    /// <summary>
    /// 爱他
    /// </summary>
    public int LoveOthers;
    /// <summary>
    /// 忠诚
    /// </summary>
    public int Loyalty;

    public int CharmPlus;

    public int CityLike;

    /// <summary>
    /// Added into Attention, both on read and when the setter subtracts it.
    /// </summary>
    public int AddAttention;

    /// <summary>
    /// 1，死亡无后事写入成就
    /// 2，只学习Buff
    /// 3，只获得金钱奖励
    /// 6，低概率死亡
    /// 7，全世界安全
    /// 8，全世界自然动物友好
    /// 11，不会晕车
    /// 12，影响社交
    /// 13，男性魅力加成
    /// 14，女性魅力加成
    /// 15，一年四季，有地点就很精神
    /// 16，去一个城市
    /// 17，必败
    /// 18，食琥珀糖在必死情况下低概率濒死
    /// 19，金钱获得减半
    /// 20，必定饥饿，口渴
    /// </summary>
    public List<int> status = new List<int>();

}

/// <summary>
/// A buff held by a person, keyed by table ID; Name, Description, Positive and Group are read from
/// the PeopleBuff table each time and are not saved.
/// </summary>
public class PeopleBuff
{
    public int ID;
    public int Buffid;

    [JsonIgnore]
    public string Name
    {
        get
        {
            // The ID is turned into the string row key of the PeopleBuff table.
            return MonoSingleton<Data>.Instance.TableAgent.GetString("PeopleBuff", ID + "", "Name");
        }
    }

    [JsonIgnore]
    public string Description
    {
        get
        {
            return MonoSingleton<Data>.Instance.TableAgent.GetString("PeopleBuff", ID + "", "Description");
        }
    }

    [JsonIgnore]
    public int Positive
    {
        get
        {
            return MonoSingleton<Data>.Instance.TableAgent.GetInt("PeopleBuff", ID + "", "Positive");
        }
    }

    [JsonIgnore]
    public int Group
    {
        get
        {
            return MonoSingleton<Data>.Instance.TableAgent.GetInt("PeopleBuff", ID + "", "Group");
        }
    }


    /// <summary>
    /// Parameterless constructor, used when a buff is built from JSON; it does no table lookup, so
    /// Buffid keeps whatever the data sets.
    /// </summary>
    public PeopleBuff()
    {
    }

    public PeopleBuff(int ID)
    {
        this.ID = ID;
        // Buffid is copied from the table once at construction and saved, so later table changes
        // do not update it.
        this.Buffid = MonoSingleton<Data>.Instance.TableAgent.GetInt("PeopleBuff", ID + "", "BuffID");
    }
}

/// <summary>
/// Character collections plus the shared name pool that RealName consumes and shrinks as names are
/// assigned.
/// </summary>
[Serializable]
public class PeopleData : GameDataBase
{
    /// <summary>
    /// 整个游戏中的所有人物数据
    /// </summary>
    public List<Personal> AllPeople;

    /// <summary>
    /// 当前场景中的人物数据
    /// </summary>
    public List<Personal> NowPeople;

    /// <summary>
    /// 名字库，Json里面的Index保存到存档里面，把使用过的Index删了就行
    /// </summary>
    public List<string> NamePool = new List<string>();

    /// <summary>
    /// CP Ignore,不修改battle,make里面是历史过的CP
    /// </summary>
    public List<CP> ignoreCouple;
}

/// <summary>
/// Pair of people IDs with no order: (1, 2) and (2, 1) count as the same couple.
/// </summary>
public class CP
{
    public int a;
    public int b;
    public CP(int a, int b)
    {
        this.a = a;
        this.b = b;
    }
    /// <summary>
    /// True when the two IDs match the pair in either order.
    /// </summary>
    public bool CheckCP(int _a, int _b)   { return (_a == a && _b == b) || (_a == b && _b == a); }
    #region override
    /// <summary>
    /// Equals and GetHashCode keep object's reference behaviour, so List.Contains or dictionary
    /// keys match only the same instance, while == below matches the pair in either order.
    /// </summary>
    public override bool Equals(object obj)
    {
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Example: new CP(1, 2) == new CP(2, 1) is true though they are different objects.
    /// </summary>
    public static bool operator ==(CP _a, CP _b)
    {
        return (_a.a == _b.a && _a.b == _b.b) || (_a.a == _b.b && _a.b == _b.a);
    }
    /// <summary>
    /// De Morgan negation of ==, so exactly one of the two operators is true for any pair.
    /// </summary>
    public static bool operator !=(CP _a, CP _b)
    {
        return (_a.a != _b.a || _a.b != _b.b) && (_a.a != _b.b || _a.b != _b.a);
    }

    #endregion
}
