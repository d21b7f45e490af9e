/*
 * Manages the player's vehicle state, held in one registered AutoData object that the other
 * methods read back through Data.Instance. Init registers that data, and it fills in defaults from
 * the "Auto" table, keyed by the current car type, only when registration reports false. The
 * remaining methods act on that shared state: they top up tires automatically, trim passengers
 * over capacity, open repair dialogs, and hand tire and engine repairs to the level-up system.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using IxraTor.Core;
using IxraTor.Utilities;
using App.Common;
using Vector3 = UnityEngine.Vector3;

public class AutoManager : LogicModuleBase, IAutoManager
{
    public AutoData AutoDatas;
    public override void Init()
    {
        base.Init();
        // When RegisterData returns true, the registered AutoDatas are kept untouched and no table
        // defaults are loaded.
        if (!RegisterData(out AutoDatas))
        {
            InitializationAuto();
           
        }
    }
    public void InitializationAuto()
    {
        TireValue._tireValue = 0;//轮胎耐久清空
        if (AutoDatas._autoMain == null)
        {
            AutoDatas._autoMain = new AutoMain();
         }
        AutoDatas._autoMain.SumWeight = 0;
        // The Durable setter subtracts the current buff BurdenEffect. For example, a table value
        // of 100 with BurdenEffect 20 stores 80 in _durable, and Durable still reads 100.
        AutoDatas._autoMain.Durable = Data.Instance.TableAgent.GetInt("Auto", "Durable", "Value"+ AutoDatas.CarType);//初始化耐久
        AutoDatas._autoMain.Comfort = Data.Instance.TableAgent.GetInt("Auto", "Comfort", "Value" + AutoDatas.CarType);//初始化舒适度
        AutoDatas._autoMain.Burden = Data.Instance.TableAgent.GetInt("Auto", "Burden", "Value" + AutoDatas.CarType);//初始化负重
        AutoDatas._autoMain.Load = Data.Instance.TableAgent.GetInt("Auto", "Load", "Value" + AutoDatas.CarType);//初始化载重
        AutoDatas._autoMain.TirePlus = Data.Instance.TableAgent.GetInt("Auto", "TirePlus", "Value" + AutoDatas.CarType);//初始化轮胎上限
     
        //初始化引擎
        AutoDatas._autoMain.engine.EngineBreakDown = false;//初始化引擎状态
        AutoDatas._autoMain.engine.EnginePower = Data.Instance.TableAgent.GetInt("Auto", "EnginePower", "Value" + AutoDatas.CarType);//初始化引擎马力
        AutoDatas._autoMain.engine.EngineDurable = Data.Instance.TableAgent.GetInt("Auto", "EngineDurable", "Value" + AutoDatas.CarType);//初始化引擎耐久
        AutoDatas._autoMain.engine.EngineOverweight = Data.Instance.TableAgent.GetInt("Auto", "EngineOverweight", "Value" + AutoDatas.CarType);//初始化引擎超重
        AutoDatas._autoMain.engine._oilConsumptio = Data.Instance.TableAgent.GetInt("Auto", "OilConsumptio", "Value" + AutoDatas.CarType);//初始化引擎油耗

        // This reads the same "Durable" column as the current durability, so right after
        // initialization Durable equals MaxDurable.
        AutoDatas._autoMain.MaxDurable = Data.Instance.TableAgent.GetInt("Auto", "Durable", "Value" + AutoDatas.CarType);
        //初始化轮胎
        AutoDatas._autoMain.AutoTires = new List<Tires>();
        // The tire count comes from the Base table and is re-read on every loop check. Each tire
        // is built as Tires(1001, 1).
        for (int i = 0; i < Data.Instance.TableAgent.GetInt("Base", "AutoTire", "Value"); i++)
        {
            Tires tires = new Tires(1001, 1);
            AutoDatas._autoMain.AutoTires.Add(tires);
        }
    }
    public void  CheckTire()
    {
        // Auto-repair only runs when fewer than 10 tires exist, the auto-tire flag is on, and no
        // WaitTime UI is open.
        if ( Data.Instance.Get<AutoData>()._autoMain.AutoTires.Count < 10 && MainUI.AutoTire&&!UIManager.Instance.FindUI("WaitTime", ""))
        {
            
            Tire();
        }
    }
    public void  CheckPeopleNum()
    {
        // Passengers are dropped from the front of the list until the count fits MaxPeople plus
        // PeoplePlus. For example, 7 people against a limit of 5+1 removes the first one.
        while (Data.Instance.Get<PeopleData>().NowPeople.Count > Data.Instance.Get<AutoData>()._autoMain.MaxPeople+ Data.Instance.Get<AutoData>()._autoMain.PeoplePlus)
        {
            Data.Instance.Get<PeopleData>().NowPeople.RemoveAt(0);
        }

    }
    //外部接口获取汽车信息
    public AutoData GetAuto()
    {
        return AutoDatas; 
    }
    //耐久
    public void Durable()
    {
        if (Data.Instance.Get<AutoData>()._autoMain.Durable == Data.Instance.Get<AutoData>()._autoMain.MaxDurable)
        {
            UIManager.Instance.Open("DialogWindowUI", UILayer.UI, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "AutoManager_MaxDurable", null, "Common_Confirm", ()=>
            {

            }));
        }
        else
        {
            UIManager.Instance.Open("RepairPanel", UILayer.UI, "RepairPanel");
            Debug.Log("我想要耐久修复");
        }

    }
    //轮胎修复
    public void Tire()
    {
        // If item 1001 has run out, auto-tire is switched off. If auto-rest was on, rest, change
        // and eat are switched off as well.
        if (GameMgr.Get<IItemManager>().GetGoods(1001).GoodsCout <= 0)
        {
            if (MainUI.AutoRest)
            {
                MainUI.AutoRest = false;
                MainUI.AutoChange = false;
                MainUI.AutoEat = false;
            }
            MainUI.AutoTire = false;
            UIManager.Instance.Open("DialogWindowUI", UILayer.UI, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "SystemLevelUp_NoTyre", null, "Common_Confirm", () =>
            { return; }));
        }
        else if (GameMgr.Get<ISystemLevelUp>().LevelUP(1006))
        {
            Debug.Log("轮胎修复");
        }else
        {
            // A false LevelUP(1006) result also stops auto-tire.
            MainUI.AutoTire = false;
        }
    }
    //引擎修复
    public  void Engine(int EngineDurable)
    {
        // The level-up id is the argument plus 1000, so 6 becomes 1006. The result is ignored.
        GameMgr.Get<ISystemLevelUp>().LevelUP(EngineDurable+1000);
        Debug.Log("引擎修复");
    }
}
