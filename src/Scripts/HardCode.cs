/*
 * Shared game constants: time units, item IDs, base caps for a person's stats, base and vehicle
 * limits, balance values, and the top bound of each ID category. Four helpers add a person's
 * bonuses to the base caps. Other code also compares against these values: the hero upgrade window
 * reads _Object_id_Book, and the retreat panel uses the literal IDs 1006 and 1002, which equal
 * _Object_id_Gear and _Object_id_Gas.
 */
using UnityEngine;

public static class HardCode
{
    //每小时分钟数
    public const int MinutesPerHour = 60;
    //每天小时数
    public const int HoursPerDay = 24;
    //游戏开始时小时数
    public const int InitHours = 7;
    //每季天数
    public const int SeasonDays = 30;
    #region ID编码检索

    /// <summary>
    /// Base fatigue cap plus the character's MaxFatiguePlus. For example, a bonus of 20 gives 100 +
    /// 20 = 120.
    /// </summary>
    public static int Get_People_Fatigue_Max(Personal p)
    {
        return _People_Fatigue_Max + p.characterEffect.SpecialEffect.MaxFatiguePlus;
    }

    /// <summary>
    /// Mood is the only cap that also adds equipment. For example, a character bonus of 10 and an
    /// equipment MoodEffect of 5 give 300 + 10 + 5 = 315.
    /// </summary>
    public static int Get_People_Mood_Max(Personal p)
    {
        return _People_Mood_Max + p.characterEffect.SpecialEffect.MaxMoodPlus + p.equipEffect.MoodEffect;
    }
    /// <summary>
    /// Reads the constant spelled _People_Huangry_Max.
    /// </summary>
    public static int Get_People_Hungry_Max(Personal p)
    {
        return _People_Huangry_Max + p.characterEffect.SpecialEffect.MaxHungerPlus;
    }
    /// <summary>
    /// Base 200 plus MaxThirstyPlus. For example, a bonus of 0 gives 200.
    /// </summary>
    public static int Get_People_Thirsty_Max(Personal p)
    {
        return _People_Thirsty_Max + p.characterEffect.SpecialEffect.MaxThirstyPlus;
    }

    #region 物品

    /// <summary>
    /// All item IDs fall in the object range 0 to 4999. Most run in order from 1000 to 1055, but
    /// _Object_id_DirtyWater is 1074, outside that run.
    /// </summary>
    public const int _Object_id_Water = 1000; //水
    public const int _Object_id_DirtyWater = 1074; //污水
    public const int _Object_id_WareTire = 1001; //备用轮胎
    public const int _Object_id_Gas = 1002; //汽油
    public const int _Object_id_Ammo = 1003; //弹药
    public const int _Object_id_Gear = 1006; //零件材料
    public const int _Object_id_Food = 1007; //食品
    public const int _Object_id_Book = 1008; //知识
    public const int _Object_id_Material = 1009; //高级材料
    public const int _Object_id_Wine = 1010; //美酒
    public const int _Object_id_Coffee = 1011; //咖啡
    public const int _Object_id_Medic = 1012; //急救用品
    public const int _Object_id_Core = 1013; //商城自定义道具
    public const int _Object_id_Wheat = 1014; //小麦
    public const int _Object_id_Sugercane = 1015; //甘蔗
    public const int _Object_id_Fruit = 1016; //果子
    public const int _Object_id_Vegetable = 1017; //蔬菜
    public const int _Object_id_Wood = 1018; //木材
    public const int _Object_id_TeaLeaf = 1019; //茶叶
    public const int _Object_id_Spice = 1020; //香料
    public const int _Object_id_CoffeeBean = 1021; //咖啡豆
    public const int _Object_id_MedicMaterial = 1022; //药材
    public const int _Object_id_Cotton = 1023; //棉花
    public const int _Object_id_Rubber = 1024; //橡胶
    public const int _Object_id_Honey = 1025; //蜂蜜
    public const int _Object_id_Chicken = 1026; //鸡肉
    public const int _Object_id_Egg = 1027; //鲜蛋
    public const int _Object_id_Milk = 1028; //生奶
    public const int _Object_id_Rawhide = 1029; //生皮
    public const int _Object_id_Pork = 1030; //鲜猪肉
    public const int _Object_id_MineralPower = 1031; //矿物粉末
    public const int _Object_id_Charcoal = 1032; //炭
    public const int _Object_id_Flour = 1033; //面粉
    public const int _Object_id_Sugar = 1034; //糖
    public const int _Object_id_Salt = 1035; //盐
    public const int _Object_id_DriedVegetable = 1036; //脱水蔬菜
    public const int _Object_id_ChickenJerky = 1037; //鸡肉饼
    public const int _Object_id_Bacon = 1038; //培根
    public const int _Object_id_CannedFruit = 1039; //水果罐头
    public const int _Object_id_WheatWine = 1040; //麦酒
    public const int _Object_id_Tea = 1041; //茶
    public const int _Object_id_PatentMedicine = 1042; //中成药
    public const int _Object_id_Textile = 1043; //织物
    public const int _Object_id_TraumaticOintment = 1044; //外伤药膏
    public const int _Object_id_Jewelry = 1045; //首饰
    public const int _Object_id_Bread = 1046; //面包
    public const int _Object_id_FruitWine = 1047; //果酒
    public const int _Object_id_WaterPurifier = 1048; //净水剂
    public const int _Object_id_Flavoring = 1049; //调味品
    public const int _Object_id_Clothing = 1050; //成衣
    public const int _Object_id_Snickers = 1051; //运动鞋
    public const int _Object_id_Leather = 1052; //熟皮
    public const int _Object_id_Cheese = 1053; //奶酪
    public const int _Object_id_Ham = 1054; //火腿
    public const int _Object_id_Relic = 1055; //遗迹

    #endregion

    #region 食物

    /// <summary>
    /// 16000 is the first ID of the food range, one above _Source_id_Max (15999).
    /// </summary>
    public const int _Food_id_Fail = 16000; //食材失败

    #endregion

    #region 人物

    /// <summary>
    /// These four base values feed the Get_People_*_Max helpers above, which add bonuses on top.
    /// </summary>
    public const int _People_Fatigue_Max = 100; //人物最大疲劳值
    public const int _People_Mood_Max = 300; //人物最大心情值
    public const int _People_Huangry_Max = 300; //人物最大饥饿值
    public const int _People_Thirsty_Max = 200; //人物最大口渴值

    #endregion

    #region 基地

    public const int _Material_Lost_Max = 10; //高级材料最大损失
    public const int _Pub_Rest_Cost = 10; //酒馆休息消耗
    public const int _Gear_Cost_OutCar_Max = 100; //出车最大消耗配件

    #endregion

    #region 移动车辆

    public const int _Car_TireCount_Max = 10; //轮胎最大数量
    public const int _Car_Durable_Start_ID = 1000; //耐久对应的ID
    public const int _Car_Burden_Max = 200; //负重上限
    public const int _Car_Common_Speed = 40; //默认车速40 m/s
    /// <summary>
    /// By its own comment, speed is power times 8 m/s. For example, 5 power gives 40, the same as
    /// _Car_Common_Speed.
    /// </summary>
    public const int PowerToSpeed = 8; //1点马力等于8m/s的速度

    #endregion
    #endregion

    #region 平衡性的常量数据

    public const int _Heros_Count_Max = 4; //逃难人数4个人

    public const int _Minutes_per_Book = 1; //书本分钟数的比例
    public const int _Base_Minutes_Book = 30; //每本书的时间是30分钟
    public const int _People_per_Farm = 2; //每块农场需求人数
    #endregion

    #region 各种不同内容的id段落划分

    /// <summary>
    /// Each value is an inclusive upper bound, and a range starts one above the previous bound. For
    /// example, ID 9500 is above 8999 and at most 10999, so it falls in the equipment range.
    /// </summary>
    public const int _Object_id_Max = 4999; //物品id  0 - 4999 Object_Id

    public const int _Parts_id_Max = 8999; //零件id  5000 - 8999 Parts_Id

    public const int _Equip_id_Max = 10999; //装备id 9000 - 10999 Equip_Id

    public const int _Source_id_Max = 15999; //食材id 11000 - 15999 Source_Id

    public const int _Food_id_Max = 20999; //食物id 16000 - 20999 Food_Id

    #endregion

    public const int HintForLogID = 0;
    public const string PlayerRunner = "Player";

}
