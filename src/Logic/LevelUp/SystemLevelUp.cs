/*
 * Runs vehicle upgrades, cart unlocking and cart switching, paying for each with goods 1006 and
 * 1013 and advancing the game clock. The costs and effects come from the "LevelUP" and "Cart"
 * tables. Each effect string is parsed by FuncEntry and FuncEffect into calls on the stat methods
 * through the Dci name table. Those methods change the shared AutoData "Default" and the level
 * counters in levelUpData. Cart effects are undone by running the same string again with every
 * argument negated, so at most one cart's bonuses are applied at a time.
 */
using App;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using LinqExpression = System.Linq.Expressions.Expression;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

/// <summary>
/// Every purchase follows the same order: read costs from the table, check stock and show a dialog
/// and return false if short, deduct the cost, then apply the effects.
/// </summary>
public class SystemLevelUp: LogicModuleBase, ISystemLevelUp
{

    //储存升级系统的所有数据
    public LevelUpData levelUpData;

    /// <summary>
    /// Maps an effect name to its stat method; each method takes the integer arguments parsed from
    /// one effect entry. FuncEntry rebuilds it on every call, so its contents are only valid during
    /// effect execution.
    /// </summary>
    public Dictionary<string, Func<List<int>, int>> Dci = new Dictionary<string, Func<List<int>, int>>();

    //初始化模块
    public override void Init()
    {
        base.Init();
        // When RegisterData returns false, the five level counters below are reset to 1.
        if (!RegisterData<LevelUpData>(out levelUpData, "Default"))
        {
            InitLevel();
        }

    }
    
    //初始化环境信息时调用，让游戏中所有等级初始化为一级
    public void InitLevel()
    {
        // PeopleLvl, TotalLevelCost, CurrentCart and UnlockedCart are not touched here.
        levelUpData.EngineLvl = 1;
        levelUpData.LiveLvl = 1;
        levelUpData.CargoLvl = 1;
        levelUpData.GuardLvl = 1;
        levelUpData.TireLvl = 1;
    }
    //尝试升级行为
    public bool LevelUP(int LevelUPID)
    {
        // All three values come from the "LevelUP" table row keyed by the upgrade ID.
        int ConsumeNum = MonoSingleton<Data>.Instance.TableAgent.GetInt("LevelUP", LevelUPID.ToString(), "Consume");
        int CoreUse = MonoSingleton<Data>.Instance.TableAgent.GetInt("LevelUP", LevelUPID.ToString(), "CoreUse");
        int needTime = MonoSingleton<Data>.Instance.TableAgent.GetInt("LevelUP", LevelUPID.ToString(), "TimeCost");
        // Both stock checks run before anything is deducted, so a refusal leaves goods, time and
        // levels unchanged.
        if (GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout < ConsumeNum)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                new DialogWindowUI.DialogWindowUIArg
                (
                    "Common_Inform",
                    Singleton<Localization>.Instance.Format("SystemLevelUp_NoGear", ConsumeNum.ToString(), $"{GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout}"),
                    null,
                    "Common_Confirm",
                    () => { },
                    -1
                ));
            return false;
        }
        if (GameMgr.Get<IItemManager>().GetGoods(1013).GoodsCout < CoreUse)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                new DialogWindowUI.DialogWindowUIArg
                (
                    "Common_Inform",
                    Singleton<Localization>.Instance.Format("SystemLevelUp_NoCore", CoreUse.ToString(), $"{GameMgr.Get<IItemManager>().GetGoods(1013).GoodsCout}"),
                    null,
                    "Common_Confirm",
                    () => { },
                    -1
                ));
            return false;
        }
        GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= ConsumeNum;
        GameMgr.Get<IItemManager>().GetGoods(1013).GoodsCout -= CoreUse;
        // Only the goods 1006 amount is added to the running total, which GetCurrentLevel later
        // adds back to the current 1006 stock.
        levelUpData.TotalLevelCost += ConsumeNum;
        if (LevelUPID == 1006)
        {
            Singleton<MessageManager>.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage("SystemLevelUp_AutoChangeTyre"), true);
        }
        // Driving resumes only when StepMinute returns true, AutoTire is on, AutoRest is off, and
        // neither FactoryWindow nor LookTire is open.
        if (GameMgr.Get<IGameTimer>().StepMinute(needTime, GameTimerFuncTag.OnlyNoDrive))
        {
            if (MainUI.AutoTire && !MainUI.AutoRest && !MonoSingleton<UIManager>.Instance.OpenUICheck("FactoryWindow") && !MonoSingleton<UIManager>.Instance.OpenUICheck("LookTire"))
                GameMgr.Get<IMapSystem>().BeginDriveAndTime();
        }
        Debug.Log("扣你零件了已经" + ConsumeNum);
        // The effects are applied last, after payment and time have been processed.
        string EffectString = MonoSingleton<Data>.Instance.TableAgent.GetString("LevelUP", LevelUPID.ToString(), "Func");
        FuncEntry(EffectString);
        return true;
    }
    /*
     * Entry函数，负责初始化字典到函数的对照关系，以及按照|分割多语句
     * 
     * Input:
     *      fc:字符串格式的描述函数行为的字符串，如：{Function1:Value1}|{Function2:Value2}
     */
    private void FuncEntry(string fc,int Inverse = 1)
    {
        // Clearing first is required because Dictionary.Add throws on a key that already exists,
        // and this method runs once per purchase.
        Dci.Clear();
        Dci.Add("EngineUP", EngineUP);
        Dci.Add("RepairEngube", RepairEngube);
        Dci.Add("SteelPlate", SteelPlate);
        Dci.Add("ComfortUp", ComfortUp);
        Dci.Add("TireUp", TireUp);
        Dci.Add("PeopleUp", PeopleUp);
        Dci.Add("RepairDur", RepairDur);
        Dci.Add("RepairTire", RepairTire);
        Dci.Add("WareHouseUp", WareHouseUp);
        Dci.Add("DamageUp", DamageUp);
        // Splitting on '|' here means each FuncEffect call receives a single "Name:args" entry.
        var strs = fc.Split('|');
        foreach (string str in strs)
            FuncEffect(str, Inverse);
    }



    /*
     * 功能性选项的执行函数，可以执行任意数量个功能性函数
     * 
     * Input:
     *      fc:字符串格式的描述函数行为的字符串，如：{Function1:Value1|Function2:Value2}
     */
    private void FuncEffect(string fc,int Inverse = 1)
    {
        // An empty entry, for example from a trailing '|', is skipped instead of being dispatched.
        if (fc == "")
        {
            Debug.Log("这个事件没有函数行为可执行");
            return;
        }
        var strs = fc.Split('|');
        // The same segment is also split on ':' so that sstrs[0] is the function name before the
        // colon. For one entry, strs has length 1, so the loop runs once with j = 0.
        var sstrs = fc.Split(':', '|');
        int j = 0;
        for (int i = 0; i < strs.Length; i++)
        {
            Debug.Log(strs[i]);
            List<string> ls = Logic.GetNumbs(strs[i]);
            List<int> args = new List<int>();
            foreach (string s in ls)
                args.Add(int.Parse(s)*Inverse);
            Debug.Log(sstrs[j]);
            // A name that is not in Dci throws KeyNotFoundException. The method's int result is
            // discarded.
            Dci[sstrs[j]](args);    //执行指定函数
            j++;
        }
    }

    /*解锁指定船舱*/
    public bool UnlockCart(int ID)
    {
        // An already unlocked cart returns false at once, without charging or showing a dialog.
        if (levelUpData.UnlockedCart.Contains(ID))
            return false;
        int ConsumeNum = MonoSingleton<Data>.Instance.TableAgent.GetInt("Cart", ID.ToString(), "Consume");
        int CoreUse = MonoSingleton<Data>.Instance.TableAgent.GetInt("Cart", ID.ToString(), "CoreUse");
        int needTime = MonoSingleton<Data>.Instance.TableAgent.GetInt("Cart", ID.ToString(), "TimeCost");
        if (GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout < ConsumeNum)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                new DialogWindowUI.DialogWindowUIArg
                (
                    "Common_Inform",
                    string.Format(Singleton<Localization>.Instance.GetText("SystemLevelUp_NoGear"), ConsumeNum, $"{GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout}"),
                    null,
                    "Common_Confirm",
                    () => { },
                    -1
                ));
            return false;
        }
        if (GameMgr.Get<IItemManager>().GetGoods(1013).GoodsCout < CoreUse)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                new DialogWindowUI.DialogWindowUIArg
                (
                    "Common_Inform",
                    string.Format(Singleton<Localization>.Instance.GetText("SystemLevelUp_NoCore"), CoreUse, $"{GameMgr.Get<IItemManager>().GetGoods(1013).GoodsCout}"),
                    null,
                    "Common_Confirm",
                    () => { },
                    -1
                ));
            return false;
        }
        // Time is advanced before the goods are deducted, and unlike LevelUP, driving is not
        // resumed. Unlocking applies no effects; those are applied only when SwitchCart equips the
        // cart.
        GameMgr.Get<IGameTimer>().StepMinute(needTime, GameTimerFuncTag.OnlyNoDrive);
        GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= ConsumeNum;
        GameMgr.Get<IItemManager>().GetGoods(1013).GoodsCout -= CoreUse;
        levelUpData.UnlockedCart.Add(ID);
        return true;
    }
    /*替换指定角色的车厢，船厢之间互换会损失建造车厢费无论船厢是什么状态*/
    public bool SwitchCart(int ID)
    {
        // With cart 3 or 4 equipped, any switch, including unequipping, is refused while the crew
        // count exceeds the current MaxPeople.
        if(levelUpData.CurrentCart==3 || levelUpData.CurrentCart == 4)
        {
            if (MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Count > MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.MaxPeople)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                new DialogWindowUI.DialogWindowUIArg
                (
                    "Common_Inform",
                    "SystemLevelUp_CantDelete",
                    null,
                    "Common_Confirm",
                    () => { },
                    -1
                ));
                return false;
            } 
        }
        // ID 0 means no cart. It skips the unlock check and the charge, so it always proceeds to
        // unequip the current cart.
        if (ID != 0)
        {
            if (!levelUpData.UnlockedCart.Contains(ID))
                return false;
            // The charge is the target cart's DemolishCosume. Clicking the already equipped cart
            // also pays it before that cart is removed.
            int ConsumeNum = MonoSingleton<Data>.Instance.TableAgent.GetInt("Cart", ID.ToString(), "DemolishCosume");
            if (GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout < ConsumeNum)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                    new DialogWindowUI.DialogWindowUIArg
                    (
                        "Common_Inform",
                        string.Format(Singleton<Localization>.Instance.GetText("SystemLevelUp_NoGear"), ConsumeNum, $"{GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout}"),
                        null,
                        "Common_Confirm",
                        () => { },
                        -1
                    ));
                return false;
            }
            GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= ConsumeNum;
        }
        // Every successful switch advances the clock by 60 minutes, even when only unequipping.
        GameMgr.Get<IGameTimer>().StepMinute(60f,GameTimerFuncTag.OnlyNoDrive);
        //先回退之前自己车辆所发生的变化
        if (levelUpData.CurrentCart != 0)
        {
            string EffectString = MonoSingleton<Data>.Instance.TableAgent.GetString("Cart", levelUpData.CurrentCart.ToString(), "Func");
            // The old cart's bonuses are removed by replaying its effect string with negated
            // arguments, before CurrentCart changes.
            FuncEntry(EffectString, -1);
        }
        //如果点了已经装备的车厢, 那么卸下它，否则装备之
        if (ID == levelUpData.CurrentCart)
        {
            // This toggle works like this: with current 2 and ID 2, cart 2 is reverted and
            // CurrentCart becomes 0, so nothing new is applied. With current 2 and ID 5, cart 2 is
            // reverted and cart 5 is applied.
            levelUpData.CurrentCart = 0;
        }
        else
        {
            levelUpData.CurrentCart = ID;
        }
        //执行车辆数据更改
        if (levelUpData.CurrentCart != 0)
        {
            string EffectString = MonoSingleton<Data>.Instance.TableAgent.GetString("Cart", ID.ToString(), "Func");
            FuncEntry(EffectString);
        }
        return true;
    }
    /*替换指定角色的车厢，船厢之间互换会损失建造车厢费无论船厢是什么状态*/
    public bool SwitchCart(int ID, bool needConsume)
    {
        if (levelUpData.CurrentCart == 3 || levelUpData.CurrentCart == 4)
        {
            if (MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Count > MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.MaxPeople)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                new DialogWindowUI.DialogWindowUIArg
                (
                    "Common_Inform",
                    "SystemLevelUp_CantDelete",
                    null,
                    "Common_Confirm",
                    () => { },
                    -1
                ));
                return false;
            }
        }
        if (ID != 0)
        {
            if (!levelUpData.UnlockedCart.Contains(ID))
                return false;
            // This overload differs from the one above in two ways: the charge is optional, and
            // the clock is never advanced.
            if (needConsume)
            {
                int ConsumeNum = MonoSingleton<Data>.Instance.TableAgent.GetInt("Cart", ID.ToString(), "DemolishCosume");
                if (GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout < ConsumeNum)
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                        new DialogWindowUI.DialogWindowUIArg
                        (
                            "Common_Inform",
                            string.Format(Singleton<Localization>.Instance.GetText("SystemLevelUp_NoGear"), ConsumeNum, $"{GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout}"),
                            null,
                            "Common_Confirm",
                            () => { },
                            -1
                        ));
                    return false;
                }
                GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= ConsumeNum;
            }
        }
        if (levelUpData.CurrentCart != 0)
        {
            string EffectString = MonoSingleton<Data>.Instance.TableAgent.GetString("Cart", levelUpData.CurrentCart.ToString(), "Func");
            FuncEntry(EffectString, -1);
        }
        //如果点了已经装备的车厢, 那么卸下它，否则装备之
        if (ID == levelUpData.CurrentCart)
        {
            levelUpData.CurrentCart = 0;
        }
        else
        {
            levelUpData.CurrentCart = ID;
        }
        //执行车辆数据更改
        if (levelUpData.CurrentCart != 0)
        {
            string EffectString = MonoSingleton<Data>.Instance.TableAgent.GetString("Cart", ID.ToString(), "Func");
            FuncEntry(EffectString);
        }
        return true;
    }
    public int RepairEngube(List<int> a)
    {
        // Sets EngineDurable to 0 and ignores its arguments. Like every effect method, it returns
        // 1.
        MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.EngineDurable = 0;
        return 1;
    }
    public bool FlexibleRepair(int _amount, int _price)
    {
        // Only goods 1006 is checked. The repair adds _amount straight to Durable, and the price
        // is deducted afterwards.
        if (GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout < _price) 
        {
			MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
				new DialogWindowUI.DialogWindowUIArg
				(
					"Common_Inform",
					string.Format(Singleton< Localization >.Instance.GetText("SystemLevelUp_NoGear"), _price, $"{GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout}"),
					null,
					"Common_Confirm",
					() => { },
					-1
				));
			return false;
		}
        MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Durable += _amount;
        GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= _price;
        AudioControl.Instance.PlaySound("Build", 1f);
		return true;
    }
    public int RepairDur(List<int> a)
    {
        // Restores durability to exactly MaxDurable, ignoring its arguments.
        MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Durable = MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.MaxDurable;
        return 1;
    }
    public int RepairTire(List<int> a)
    {
        int ConsumeNum = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "RepairTire", "Value");
        // When goods 1001 is at 0, this shows a dialog and still returns 1, because FuncEffect
        // ignores return values. The LevelUP cost has already been paid by then.
        if (GameMgr.Get<IItemManager>().GetGoods(1001).GoodsCout <= 0)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                new DialogWindowUI.DialogWindowUIArg
                (
                    "Common_Inform",
                    "SystemLevelUp_NoTyre",
                    null,
                    "Common_Confirm",
                    () => { },
                    -1
                ));
            return 1;
        }
        // Adds one new 1001 tire to the vehicle and deducts the "Base" table's RepairTire value
        // from the 1001 stock.
        Tires t = new Tires(1001, 1, 1);
        MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.AutoTires.Add(t);
        GameMgr.Get<IItemManager>().GetGoods(1001).GoodsCout -= ConsumeNum;
        return 1;
    }
    public int WareHouseUp(List<int> a)
    {
        AudioControl.Instance.PlaySound("Build", 1f);
        // a[0] is the load change and a[1] the cargo level change, so the entry needs at least two
        // numbers or indexing throws.
        MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Load += a[0];
        levelUpData.CargoLvl += a[1];
        return 1;
    }
    public int ComfortUp(List<int> a)
    {
        AudioControl.Instance.PlaySound("Build", 1f);
        // a[0] changes Comfort and a[1] changes LiveLvl. The sound also plays when a cart effect
        // is being reverted.
        MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Comfort += a[0];
        levelUpData.LiveLvl += a[1];
        return 1;
    }
    public int SteelPlate(List<int> a)
    {
        AudioControl.Instance.PlaySound("Build", 1f);
        // The same a[0] is added to both Durable and MaxDurable, so current durability rises with
        // the cap, and falls with it when reverted. a[1] changes GuardLvl.
        MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Durable += a[0];
        MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.MaxDurable += a[0];
        levelUpData.GuardLvl += a[1];
        return 1;
    }
    public int EngineUP(List<int> a)
    {
        AudioControl.Instance.PlaySound("Build", 1f);
        // This needs three numbers: a[0] is the power, a[1] the oil consumption and a[2] the
        // engine level.
        MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.EnginePower += a[0];
        MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine._oilConsumptio += a[1];
        levelUpData.EngineLvl += a[2];
        return 1;
    }
    public int TireUp(List<int> a)
    {
        AudioControl.Instance.PlaySound("Build", 1f);
        // a[0] changes TirePlus and a[1] changes TireLvl.
        MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.TirePlus += a[0];
        levelUpData.TireLvl += a[1];
        return 1;
    }
    public int PeopleUp(List<int> a)
    {
        AudioControl.Instance.PlaySound("Build", 1f);
        MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.PeoplePlus += a[0];
        levelUpData.PeopleLvl += a[1];
        // CheckPeopleNum runs after PeoplePlus changes, so the crew is re-validated against the
        // new capacity, including after a revert.
        GameMgr.Get<IAutoManager>().CheckPeopleNum();
        return 1;
    }
    public int DamageUp(List<int> a)
    {
        AudioControl.Instance.PlaySound("Build", 1f);
        // Only a[0] is used. No level counter changes.
        MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.DamagePlus += a[0];
        return 1;
    }
    public int GetCurrentLevel()
    {
        // The level is (spent 1006 + current 1006 stock) / 250 plus elapsed days, truncated to an
        // int. For example, 300 spent plus 200 held gives 2, and with 3 days the result is 5.
        return (int)((levelUpData.TotalLevelCost + GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout) / 250f + GameMgr.Get<IGameTimer>().GetNow().Days);
    }
    public LevelUpData GetLevelUpData()
    {
        // Returns the stored instance itself, so any changes a caller makes go straight into the
        // saved data.
        return levelUpData;
    }
}

/// <summary>
/// Saved upgrade state, registered under "Default" in Init.
/// </summary>
[Serializable]
public class LevelUpData : GameDataBase
{
    public int EngineLvl;
    public int LiveLvl;
    public int CargoLvl;
    public int GuardLvl;
    public int TireLvl;
    public int PeopleLvl;
    /// <summary>
    /// Total goods 1006 spent on LevelUP purchases; cart unlocks and switches do not add to it.
    /// </summary>
    public int TotalLevelCost;
    /// <summary>
    /// The equipped cart's ID, where 0 means no cart is equipped.
    /// </summary>
    public int CurrentCart;
    /// <summary>
    /// IDs that UnlockCart has bought. SwitchCart accepts only these IDs or 0.
    /// </summary>
    public List<int> UnlockedCart = new List<int>();
}
