/*
 * Runs the city dungeons: at start-up it loads or creates the saved DungeonsData, then scans the
 * trigger cities on every map and registers the dungeon each city leads to. A run begins with
 * StartDungeon, which builds CurrentDungeonData for a city, forms one team from all current
 * people, places enemies and opens the dungeon UI. ExitCurrentDungeon ends the run and gives every
 * carried item back to the owner id -1, the default owner that GetProperty lists. During a run,
 * routes come from an A* search over Node lists, and TryMoveTeamUpdate moves a team and records
 * what it met in encounterState. EncounterSettlement then resolves that record, and NextTurn
 * restores movement, feeds and waters members and advances the game clock. Nearly every run method
 * reads GetCurrentDungeon() without a null check, so it must be called while a run is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using App.Common;
using DG.Tweening;
using Module.Common;
using Newtonsoft.Json;
using IxraTor.Json;
using Game.Enum;
using Random = UnityEngine.Random;

/// <summary>
/// Logic module behind IDungeonCityManager. Several of its own methods call back into it through
/// GameMgr.Get&lt;IDungeonCityManager&gt;() rather than through this, so both routes reach the same
/// state.
/// </summary>
public class DungeonCityManager : LogicModuleBase,IDungeonCityManager
{
    /// <summary>
    /// Saved data filled by RegisterData: allDungeons maps a dungeon id to its Dungeon, and presets
    /// holds named item loadouts. After Init both collections are non-null, which later code relies
    /// on without checking.
    /// </summary>
    public DungeonsData _dungeons;
    /// <summary>
    /// Data for the active run. It is null before the first StartDungeon and again after
    /// ExitCurrentDungeon, and only SetSelectedMemberId, TryGenerateEnemy and CheckInDungeon test
    /// it for null before use.
    /// </summary>
    public CurrentDungeonData _currentDungeonData;
    /// <summary>
    /// Steps run in order: base setup, then loading or creating the data, then repairing presets,
    /// and only then the city scan, which writes into allDungeons.
    /// </summary>
    public override void Init()
    {
        base.Init();
        // When RegisterData reports no saved data, fresh empty collections are created. Data that
        // did load may still carry a null presets list, so the next check covers that case
        // separately.
        if (!RegisterData(out _dungeons))
        {
            InitDungeonsData();
        }
        if (_dungeons.presets == null)
        {
            _dungeons.presets = new List<DungeonItemPresets>();
        }
        UpdateAllDungeonCity();
    }
    /// <summary>
    /// Creates the container if needed and always replaces both collections with empty ones, so
    /// calling this on loaded data would discard every stored dungeon and preset.
    /// </summary>
    private void InitDungeonsData()
    {
        if (_dungeons==null)
        {
            _dungeons= new DungeonsData();
        }
        _dungeons.allDungeons= new Dictionary<int, Dungeon>();
        _dungeons.presets = new List<DungeonItemPresets>();
    }

    /// <summary>
    /// Returns the live object, so callers who change it change the saved state directly.
    /// </summary>
    public DungeonsData GetDungeonsData()
    {
        return _dungeons;
    }

    /// <summary>
    /// 检查当前城市是否设置了进入地牢
    /// </summary>
    /// <param name="cityId"></param>
    /// <returns></returns>
    public  bool CityCanEnterDungeon(int cityId)
    {
        // True whenever the city manager finds a DungeonModule for the city id alone. The module
        // itself is thrown away here.
        DungeonModule dungeonModule;
        if (GameMgr.Get<ICityManager>().TryGetCityModule(cityId, out dungeonModule))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 检查当前城市是否设置了进入地牢
    /// </summary>
    /// <param name="cityId"></param>
    /// <param name="dungeonId"></param>
    /// <returns></returns>
    public bool CityCanEnterDungeon(int cityId,out int dungeonId)
    {
        DungeonModule dungeonModule;
        // On failure dungeonId is set to -1 so the out value is always assigned. Callers should
        // test the returned bool rather than the id.
        if (GameMgr.Get<ICityManager>().TryGetCityModule(cityId, out dungeonModule))
        {
            dungeonId = dungeonModule.dungeonID;
            return true;
        }
        dungeonId = -1;
        return false;
    }
    /// <summary>
    /// 检查当前城市是否设置了进入地牢
    /// </summary>
    /// <param name="cityId"></param>
    /// <param name="dungeonId"></param>
    /// <returns></returns>
    public bool CityCanEnterDungeon(int mapId,int cityId, out int dungeonId)
    {
        DungeonModule dungeonModule;
        // This overload takes (mapId, cityId) but passes them to TryGetCityModule as (cityId,
        // mapId). The city scan and TryGetDungeon both go through this form.
        if (GameMgr.Get<ICityManager>().TryGetCityModule(cityId, mapId, out dungeonModule))
        {
            dungeonId = dungeonModule.dungeonID;
            return true;
        }
        dungeonId = -1;
        return false;
    }

    /// <summary>
    /// 尝试获取地牢
    /// </summary>
    /// <param name="mapId"></param>
    /// <param name="cityId"></param>
    /// <param name="dungeon"></param>
    /// <returns></returns>
    public bool TryGetDungeon(int mapId,int cityId,out Dungeon dungeon)
    {
        int dungeonId;
        // Returns false only when the city on that map has no dungeon module.
        if (!CityCanEnterDungeon(mapId, cityId, out dungeonId))
        {
            dungeon=null;
            return false;
        }
        // A known id returns the stored instance, so changes to it last across runs. An unknown id
        // returns a new Dungeon(dungeonId) that is not added to allDungeons here;
        // UpdateDungeonData adds it, while StartDungeon uses it without storing it.
        if (_dungeons.allDungeons.ContainsKey(dungeonId))
        {
            dungeon = _dungeons.allDungeons[dungeonId];
        }
        else
        {
            dungeon = new Dungeon(dungeonId);
        }
        return true;
    }
    /// <summary>
    /// 尝试获取地牢
    /// </summary>
    /// <param name="dungeonId"></param>
    /// <param name="dungeon"></param>
    /// <returns></returns>
    public bool TryGetDungeon(int dungeonId, out Dungeon dungeon)
    {
        // Unlike the city-based overload, this one never checks a city and returns true for every
        // id. An id that is not stored gets a new unsaved Dungeon.
        if (_dungeons.allDungeons.ContainsKey(dungeonId))
        {
            dungeon = _dungeons.allDungeons[dungeonId];
        }
        else
        {
            dungeon = new Dungeon(dungeonId);
        }
        return true;
    }
    /// <summary>
    /// 更新所有的城市地牢
    /// </summary>
    void UpdateAllDungeonCity()
    {
        // Loaded data can have a null dictionary even when RegisterData succeeded, so it is
        // created here before the scan writes to it.
        if (_dungeons.allDungeons==null)
        {
            _dungeons.allDungeons=new Dictionary<int, Dungeon>();
        }
        // Visits every map and every trigger on it. Only triggers whose controller is a
        // TriggerCity contribute a city, and AllMapDatas() is called again inside the loop to look
        // the map up by key.
        foreach (var mapId in GameMgr.Get<IMapSystem>().AllMapDatas().Keys)
        {
            foreach (var item in GameMgr.Get<IMapSystem>().AllMapDatas()[mapId].TriggerList)
            {
                TriggerCity triggerCity=item.TriggerController as TriggerCity;
                if (triggerCity!=null)
                {
                    // Cities without a dungeon are skipped, and an id that is already stored is
                    // left alone. Cities sharing a dungeon id therefore register it once, and
                    // saved progress on a loaded dungeon is kept.
                    UpdateDungeonData(triggerCity.City,mapId);
                }
            }
        }
        
        Debug.Log(string.Format("已检索到{0}个地牢",_dungeons.allDungeons.Count));
        foreach (var item in _dungeons.allDungeons)
        {
            Debug.Log(string.Format("地牢id{0}，地牢名称{1}\n地牢探索度{2}，地牢宽度{3}，地牢长度{4}，地牢难度{5}",item.Key,item.Value.name,item.Value.ExploreRate,item.Value.rowCount,item.Value.columnCount,item.Value.difficulty));
        }
    }
    /// <summary>
    /// Adds a city's dungeon to allDungeons when it is not there yet. Calling it again for the same
    /// city changes nothing.
    /// </summary>
    void UpdateDungeonData(CityData city,int mapID)
    {
        Dungeon dungeon;
        if (TryGetDungeon(mapID, city.CityId,out dungeon))
        {
            if (!_dungeons.allDungeons.ContainsKey(dungeon.dungeonId))
            {
                _dungeons.allDungeons.Add(dungeon.dungeonId,dungeon);
            }
        }
    }

    /// <summary>
    /// Lists every item owned by one person id (DPersonalId) from four sources in a fixed order:
    /// ItemData.items without Food-tagged entries, spare equipment, the item manager's food list,
    /// and sources. Entries from the ItemData lists are the stored objects themselves, so changing
    /// GoodsCout on them changes the inventory. The default id -1 lists the unassigned pool that
    /// ReturnAllProperty and PastePreset move items into and out of. The result is a new list, so
    /// callers may move items while walking it.
    /// </summary>
    public List<Items> GetProperty(int _personalId=-1) //获得可以进行操作的道具列表
    {
        var result = new List<Items>();
        for (int i = 0; i < Data.Instance.Get<ItemData>().items.Count; i++)
        {
            // Food-tagged entries of ItemData.items are skipped here because food is collected
            // from GetAllFood further down.
            if (Data.Instance.Get<ItemData>().items[i].tags.Contains("Food"))
            {
                continue;
            }
            if (Data.Instance.Get<ItemData>().items[i].DPersonalId==_personalId)
            {
                result.Add(Data.Instance.Get<ItemData>().items[i]);
            }
        }
        for (int i = 0; i < Data.Instance.Get<ItemData>().sparesequips.Count; i++)
        {
            if (Data.Instance.Get<ItemData>().sparesequips[i].DPersonalId == _personalId)
            {
                result.Add(Data.Instance.Get<ItemData>().sparesequips[i]);
            }
        }
        
        // The food list is fetched once and filtered by owner, just as GetPropertyFood does.
        var foodList = GameMgr.Get<IItemManager>().GetAllFood();
        for (int i = 0; i < foodList.Count; i++)
        {
            if (foodList[i].DPersonalId == _personalId)
            {
                result.Add(foodList[i]);
            }
        }
        for (int i = 0; i < Data.Instance.Get<ItemData>().sources.Count; i++)
        {
            if (Data.Instance.Get<ItemData>().sources[i].DPersonalId == _personalId)
            {
                result.Add(Data.Instance.Get<ItemData>().sources[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Gives only the food part of GetProperty for one owner. NextTurn uses it to pick what a
    /// hungry member eats.
    /// </summary>
    public List<Items> GetPropertyFood(int _personalId = -1)
    {
        var result = new List<Items>();

        var foodList = GameMgr.Get<IItemManager>().GetAllFood();
        for (int i = 0; i < foodList.Count; i++)
        {
            if (foodList[i].DPersonalId == _personalId)
            {
                result.Add(foodList[i]);
            }
        }

        return result;
    }

    public Sprite GetPropertyIconSprite(Items property)
    {
        // Equipment icons are loaded by ImgID and every other item by its ID, both under
        // Pic/property/.
        if (property is Equip)
        {
            return IxraTor.Utilities.Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + ((Equip)property).ImgID);
        }
        return IxraTor.Utilities.Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + property.ID);
    }

    /// <summary>
    /// Load of a person: the Weight of each equipped item except the "Pet" slot, plus Weight ×
    /// GoodsCout for every carried stack. Example: equipment weighing 3 and 5 plus a stack of 4
    /// items weighing 2 each gives 3 + 5 + 8 = 16.
    /// </summary>
    public int GetTotalWeight(Personal _personal) //称重
    {
        int result = 0;
        foreach (var equip in _personal.Equip)
        {
            if (equip.Key!="Pet")
            {
                result += equip.Value.Weight;
            }
            
        }

        foreach (var item in GetProperty(_personal.PeopleID))
        {
            result += item.Weight * item.GoodsCout;
        }
        return result;
    }
    
    /// <summary>
    /// Adds the non-Pet equipment weight to the given weight and compares the sum with Capacity ×
    /// the Base table's DungeonMemberLoadMax. Carried stacks are not added here, unlike in
    /// GetTotalWeight.
    /// </summary>
    public bool CanAfford(Personal _personal,int weight) //是否可以携带
    {
        int capcity = 0;
        foreach (var equip in _personal.Equip)
        {
            if (equip.Key != "Pet")
            {
                capcity += equip.Value.Weight;
            }

        }

        // The test is a strict greater-than. With Capacity 10 and a table value of 2 the limit is
        // 20: a sum of 20 is allowed and 21 is refused.
        if (capcity + weight > _personal.Capacity * Data.Instance.TableAgent.GetInt("Base", "DungeonMemberLoadMax", "Value"))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Moves count units of item from owner IdFrom to owner IdTo through the item manager. An id of
    /// -1 stands for the unassigned pool.
    /// </summary>
    public void ExchangePersonalProperty(Items item, int count, int IdFrom, int IdTo)
    {
        var itemManager = GameMgr.Get<IItemManager>();
        itemManager.ExchangePersonalGoods(item, count, IdFrom, IdTo);
    }

    /// <summary>
    /// True when the full load from GetTotalWeight plus additionalLoad is strictly above Capacity ×
    /// DungeonMemberLoadMax. A load equal to the limit is not an overload.
    /// </summary>
    public bool CheckOverload(int additionalLoad, int memberId)
    {
        var totalLoad = GetTotalWeight(GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId))+additionalLoad;
        var limitLoad = GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Capacity *
                        Data.Instance.TableAgent.GetInt("Base", "DungeonMemberLoadMax", "Value");
        return totalLoad > limitLoad;
    }

    public void RemoveEquip(int personId,string type)
    {
        // Does nothing when the slot is empty. Otherwise the equipped item goes back into the same
        // person's carried goods before the slot is cleared.
        if (!GameMgr.Get<IPeopleManager>().GetPeopleByID(personId).Equip.ContainsKey(type))
        {
            return;
        }

        var equip = GameMgr.Get<IPeopleManager>().GetPeopleByID(personId).Equip[type];
        // One unit is added to the person's own goods, not to the pool, so the equipment stays
        // with that member.
        GameMgr.Get<IItemManager>().AddPersonalGoods(equip,1,personId);

        GameMgr.Get<IPeopleManager>().GetPeopleByID(personId).Equip.Remove(type);
    }

    /// <summary>
    /// 让队员使用道具
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="memberId"></param>
    /// <returns></returns>
    public bool TryMemberUseItem(int itemId, int memberId)
    {
        //背包道具减少，人物身上的道具或buff增加
        foreach (var item in GetProperty(memberId))
        {
            // Acts on the first carried item with a matching ID that fits one of the branches,
            // tried in order: equipment, id 1000, id 1011, id 1002, food or wine, then medicine.
            // An item that fits none of them is skipped and the scan goes on, and the method
            // returns false when nothing applies.
            if (item.ID==itemId)
            {
                var person = GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId);
                // Equipping: any item already in that slot goes back to the bag first, then one
                // unit leaves the bag and the Equip object is added under its Type key. The
                // removal must come first, because Dictionary.Add throws on a key that is already
                // present. CalAllPeople runs last so stats include the new gear.
                if (item is Equip)
                {
                    var equip = item as Equip;
                    if (GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Equip.ContainsKey(equip.Type))
                    {//如果身上有这个部位装备的话，就把原本的换回到背包里面
                        RemoveEquip(memberId,equip.Type);
                    }
                    GameMgr.Get<IItemManager>().DiscardPersonalGoods(itemId, 1, memberId);
                    GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Equip.Add(equip.Type,equip);
                    GameMgr.Get<IPeopleEvent>().CalAllPeople();
                    return true;
                }else
                if (item.ID==1000)
                {
                    if (!person.characterEffect.SpecialEffect.status.Contains(Game.Enum.Status.Machine))
                    {
                        if (TryPersonDrinkWater(memberId))
                        {
                            return true;
                        }
                        return false;                   
                    }
                    else
                    {
                        UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform",Localization.Instance.GetText("DungeonCityManager_RobotNoDrink"),null,"Common_Confirm",null,-1));
                        return false;
                    }

                }
                else if (item.ID==1011)
                {
                    if (TryPersonDrinkCoffee(memberId))
                    {
                        return true;
                    }
                    return false;
                }
                else if(item.ID==1002)
                {
                    if (person.characterEffect.SpecialEffect.status.Contains(Game.Enum.Status.Machine))
                    {
                        if (item.GoodsCout>=50)
                        {
                            UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform",string.Format(Localization.Instance.GetText("DungeonCityManager_FillFuel"),person.Name),null,"Common_Confirm","Common_Cancel",()=>
                            {
                                TryPersonDrinkGas(memberId,50); 
                            },-1));
                            
                        }
                        else
                        {
                            UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform",string.Format(Localization.Instance.GetText("DungeonCityManager_NoFuel"),person.Name),null,"Common_Confirm","Common_Cancel",()=>
                            {
                                TryPersonDrinkGas(memberId,item.GoodsCout); 
                            },-1));
                        }
                        return true;
                    }
                    else
                    {
                        UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform",Localization.Instance.GetText("DungeonCityManager_NoFuelForHuman"),null,"Common_Confirm",null,-1));
                        return false;
                    }
                }
                else if (item.tags.Contains("Food") || item.tags.Contains("Wine") || item as Food !=null)
                {
                    if (!person.characterEffect.SpecialEffect.status.Contains(Game.Enum.Status.Machine))
                    {
                        if (TryPersonEatFood(memberId, item))
                        {
                            GameMgr.Get<IItemManager>().DiscardPersonalGoods(item.ID, 1, memberId);
                            AudioControl.Instance.PlaySound("Event/Eat");
                            return true;
                        }
                        return false;                    
                    }
                    else
                    {
                        UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform",string.Format(Localization.Instance.GetText("PeopleEvent_DoNotEat"),person.Name),null,"Common_Confirm",null,-1));
                        return false;
                    }
                }
                else if (item.tags.Contains("Medicine"))
                {
                    if (person.characterEffect.SpecialEffect.status.Contains(Game.Enum.Status.Machine))
                    {
                        UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform",Localization.Instance.GetText("DungeonBattleManager_CantCureRobot"),null,"Common_Confirm",null,-1));
                        return false;
                    }
                    if (person.PeopleState==0)
                    {
                        UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform",string.Format(Localization.Instance.GetText("Dungeon_NoCureForHealthyMan"),person.Name),null,"Common_Confirm",null,-1));
                        return false;
                    }
                    else
                    {
                        UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                            string.Format(Localization.Instance.GetText("DungeonCityManager_CureConfirm"),person.Name,item.Name,Mathf.RoundToInt(item.Characteristic.ContainsKey("CureSuccess") ? item.Characteristic["CureSuccess"] : 0)),null,"Common_Confirm","Common_Cancel",()=>
                            {
                                TryCureMember(memberId,item);
                                MessageManager.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI);
                            },-1));
                        Debug.Log("治疗");
                        return true;
                    }

                }
            }
        }
        return false;
    }

    private bool TryCureMember(int memberId, Items item)
    {
        // A missing CureSuccess key is written as 0 into this item's own dictionary, so the item
        // keeps that entry afterwards.
        if (!item.Characteristic.ContainsKey("CureSuccess"))
        {
            item.Characteristic["CureSuccess"] = 0;
        }
        Personal person = GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId);
        AudioControl.Instance.PlaySound("Event/Cure");
        // One unit is used before the roll, so a failed cure still spends it.
        GameMgr.Get<IItemManager>().DiscardPersonalGoods(item.ID,1,memberId);
        
        // Random.Range(0f,100f) includes both ends. CureSuccess 60 succeeds about 60% of the time,
        // 0 never succeeds, and any value above 100 always succeeds. Success sets PeopleState back
        // to 0.
        if (UnityEngine.Random.Range(0f,100f)<item.Characteristic["CureSuccess"])
        {
            person.PeopleState = 0;
            UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform",string.Format(Localization.Instance.GetText("PeopleEvent_InjuryTreat"),person.Name),null,"Common_Confirm",()=>
            {},-1));
            return true;
        }
        UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform",string.Format(Localization.Instance.GetText("DungeonCityManager_CureFail"),person.Name),null,"Common_Confirm",()=>
        {},-1));
        return false;
    }
    
    private bool TryPersonDrinkWater(int memberId)
    {
        // Finds the person in NowPeople, then the first carried stack with id 1000. It returns
        // false when either is missing.
        foreach (var person in Data.Instance.Get<PeopleData>().NowPeople)
        {
            if (person.PeopleID == memberId)
            {
                foreach (var item in GameMgr.Get<IDungeonCityManager>().GetProperty(memberId))
                {
                    if (item.ID==1000)
                    {
                        // A Machine-status person returns false without using anything. Otherwise
                        // one unit is used and Thirsty is set to 0. NextTurn relies on the false
                        // result to show its no-water hint.
                        if (!person.characterEffect.SpecialEffect.status.Contains(Game.Enum.Status.Machine))
                        {
                            GameMgr.Get<IItemManager>().DiscardPersonalGoods(item.ID, 1, memberId);
                            person.Thirsty = 0;
                            IxraTor.Core.MessageManager.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this,
                                new HintMessage(Localization.Instance.Format("PeopleEvent_DrinkWater", person.Name)));
                            AudioControl.Instance.PlaySound("Event/Eat");
                            return true;
                        }
                        else
                        {
                            return false;
                        }  
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 队员使用物品，只有pc端
    /// </summary>
    /// <param name="memberId"></param>
    /// <param name="item"></param>
    private bool TryPersonEatFood(int memberId,Items item)
    {
        // Applies the effect of eating one item, but only when the person is in NowPeople and
        // still carries an item with that ID. Food instances use their typed fields, and other
        // items use their Characteristic entries. The item is never removed here; callers discard
        // one unit when this returns true.
        foreach (var person in Data.Instance.Get<PeopleData>().NowPeople)
        {
            if (person.PeopleID==memberId)
            {
                foreach (var gameItem in GameMgr.Get<IDungeonCityManager>().GetProperty(memberId))
                {
                    if (gameItem.ID==item.ID)
                    {
                        if (item is Food)
                        {
                            var food = item as Food;
                            //酒给了progressSliderHb 以前的不给
                            int r = UnityEngine.Random.Range(0, 100);
                            // iMood stays 0 in every branch except wine, where it takes the
                            // present mood effect before the mood change is computed.
                            int iMood = 0;
                            var str = "";

                            int hungryReduce = food.MoodReduce;
                                    
                            // Checked before every tag test, so a person whose Hungry is at or
                            // below 0 can eat or drink nothing through this method, wine included.
                            if (person.Hungry <= 0)
                            {
                                UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform",Localization.Instance.Format("DungeonCityManager_NoMoreEat",person.Name),null,"Common_Confirm",()=>{},-1));
                                return false;
                            }
                            // Item 16000 is refused while the person has buff 7006 or 7005.
                            if (food.ID==16000)
                            {
                                if (person.PeopleBuff.Contains(pair =>pair.Value.Buffid == 7006||pair.Value.Buffid == 7005))
                                {
                                    UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform",Localization.Instance.Format("PeopleEvent_DoNotEat",person.Name),null,"Common_Confirm",()=>{},-1));
                                    return false;
                                }
                            }
                            // Wine is refused while PeopleDrunk is above 0, and for the buff
                            // checked below. Otherwise PeopleDrunk is set to the Base table's
                            // DrunkMax and hunger is not changed.
                            if (food.tags.Contains("Wine"))
                            {
                                if (person.PeopleDrunk > 0)
                                {
                                    UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform",string.Format(Localization.Instance.GetText("PeopleEvent_NoMoreDrink"), person.Name)
                                        ,null,"Common_Confirm",()=>{},-1));
                                    return false;
                                }
                                if (person.PeopleBuff.Contains(pair =>pair.Value.Buffid == 7080))//未成年人禁酒
                                {
                                    UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform",Localization.Instance.GetText("PeopleEvent_MinorsDrink")
                                        ,null,"Common_Confirm",()=>{},-1));
                                    return false;
                                }
                                //添加酒量系统
                                iMood = person.characterEffect.MoodEffect.PresentEffect;
                                person.PeopleDrunk = Data.Instance.TableAgent.GetInt("Base", "DrunkMax","Value");
                                // The mood change here is -MoodReduce - iMood. Example: MoodReduce
                                // 10 and PresentEffect 3 give RecoverMood(-13).
                                GameMgr.Get<IPeopleEvent>().RecoverMood(Mathf.RoundToInt(-food.MoodReduce - iMood), person.PeopleID, 2);
                                return true;
                            }
                            else if (food.ID == 16000)//黑店限定奇葩料理
                            {
                                // r comes from Random.Range(0,100), which gives 0 to 99. A roll of
                                // 0 (1 in 100) sets hunger, mood and fatigue to 0. A roll of 99 (1
                                // in 100) adds 30 hunger, calls RecoverMood(-10) and adds 10 Mood.
                                // The other 98 rolls fall through to the normal case below.
                                if (r == 0)
                                {
                                    //召唤神龙
                                    person.Hungry = 0;
                                    person.HungryTime = new GameDateTime();
                                    person.Mood = 0;
                                    person.Fatigue = 0;
                                    str += Localization.Instance.Format("PeopleEvent_EatWow", person.Name, food.FullName);
                                    IxraTor.Core.MessageManager.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(str));
                                    return true;
                                }
                                else if (r == 99)
                                {
                                    //召唤加法姬
                                    person.Hungry += 30;
                                    GameMgr.Get<IPeopleEvent>().RecoverMood(-10, person.PeopleID, 2);
                                    person.Mood += 10;
                                    str += Localization.Instance.Format("PeopleEvent_EatEww", person.Name, food.FullName);
                                    IxraTor.Core.MessageManager.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(str));
                                    return true;
                                }

                                // Hunger drops by HungryReduce × GetHungryRate(), rounded; for
                                // example 20 × 1.5 gives 30. This branch does not clamp Hungry at
                                // 0 afterwards.
                                person.Hungry -= Mathf.RoundToInt(food.HungryReduce * person.GetHungryRate());
                                person.HungryTime = new GameDateTime();
                                // A person with Crave status gets no mood change from this item. A
                                // taste match multiplies MoodReduce by 1.2, so 10 becomes
                                // RecoverMood(-12).
                                if (!person.characterEffect.SpecialEffect.status.Contains(Status.Crave))
                                {
                                    if (food.taste==person.Taste)
                                    {
                                        GameMgr.Get<IPeopleEvent>().RecoverMood(Mathf.RoundToInt(-food.MoodReduce * 1.2f - iMood), person.PeopleID, 2);
                                    }
                                    else
                                    {
                                        GameMgr.Get<IPeopleEvent>().RecoverMood(Mathf.RoundToInt(-food.MoodReduce - iMood), person.PeopleID, 2);
                                    }
                                }                                

                                str = Localization.Instance.Format("PeopleEvent_Eat", person.Name, food.FullName);
                                IxraTor.Core.MessageManager.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(str));
                                return true;
                            }
                            else
                            {
                                // Normal Food path: the same hunger reduction, then a mood amount
                                // that starts from MoodReduce and is changed by taste and status.
                                person.Hungry -= Mathf.RoundToInt(food.HungryReduce * person.GetHungryRate());
                                person.HungryTime = new GameDateTime();

                                int progressSliderHbNum = food.MoodReduce;
                                // A matching taste raises the amount by 1.2 and rounds it:
                                // MoodReduce 15 becomes 18.
                                if (food.taste == person.Taste)
                                {
                                    progressSliderHbNum = Mathf.RoundToInt(food.MoodReduce * 1.2f);
                                }

                                // HumanMeat gives 0 for Cannibal status and flips the sign for
                                // Crave status. Other people keep the amount and see only a
                                // message. Without the tag, Crave status sets the amount to 0.
                                if (food.tags.Contains("HumanMeat"))
                                {
                                    if (person.characterEffect.SpecialEffect.status.Contains(Status.Cannibal))
                                    {
                                        str += Localization.Instance.GetText("PeopleEvent_HumanGood");
                                        progressSliderHbNum = 0;

                                    }
                                    else if (person.characterEffect.SpecialEffect.status.Contains(Status.Crave))
                                    {
                                        str += Localization.Instance.GetText("PeopleEvent_HumanAmazing");
                                        progressSliderHbNum = -progressSliderHbNum;

                                    }
                                    else
                                    {
                                        str += Localization.Instance.GetText("PeopleEvent_HumanBad");

                                    }

                                }
                                else if (person.characterEffect.SpecialEffect.status.Contains(Status.Crave))
                                {
                                    str += Localization.Instance.GetText("PeopleEvent_FoodNoTaste");
                                    progressSliderHbNum = 0;

                                }

                                // The Coffee tag sets Fatigue to 0.
                                if (food.tags.Contains("Coffee"))
                                {
                                    person.Fatigue = 0;
                                    str += Localization.Instance.GetText("PeopleEvent_FoodRefreshing");
                                }

                                // The Water tag sets Thirsty to 0. Otherwise a Salty taste adds 20
                                // Thirsty, with no upper cap applied here.
                                if (food.tags.Contains("Water"))
                                {
                                    person.Thirsty = 0;

                                    str += Localization.Instance.GetText("PeopleEvent_FoodThirst");
                                }
                                else if (food.taste == "Salty")
                                {
                                    person.Thirsty += 20;
                                }

                                // The mood change comes first and the clamps follow, so Fatigue,
                                // Mood and Hungry all end at 0 or above even when the change
                                // overshoots.
                                GameMgr.Get<IPeopleEvent>().RecoverMood(Mathf.RoundToInt(-progressSliderHbNum), person.PeopleID, 2);
                                if (person.Fatigue < 0)
                                {
                                    person.Fatigue = 0;
                                }

                                if (person.Mood < 0)
                                {
                                    person.Mood = 0;
                                }

                                if (person.Hungry < 0)
                                {
                                    person.Hungry = 0;
                                }
                                IxraTor.Core.MessageManager.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(str));
                                return true;
                            }
                        }
                        else
                        {
                            // Non-Food items act only when they carry a MoodReduce characteristic.
                            // Without it the block is skipped, the scan goes on, and the method
                            // ends with false, so the caller discards nothing.
                            var str = Localization.Instance.Format("PeopleEvent_Eat", person.Name, item.Name);
                            float moodEffect;
                            if (item.Characteristic.TryGetValue("MoodReduce", out moodEffect))
                            {
                                if (item.tags.Contains("Water"))
                                {
                                    person.Thirsty = 0;
                                    str += Localization.Instance.GetText("PeopleEvent_FoodThirst");
                                }

                                // HumanMeat and Crave are treated as in the Food path, but Crave
                                // without human meat gives a different message. A negative value
                                // becomes 0 for Protagonist status; for anyone else it may cause
                                // an injury.
                                if (item.tags.Contains("HumanMeat"))
                                {
                                    if (person.characterEffect.SpecialEffect.status.Contains(Status.Cannibal))
                                    {
                                        str += Localization.Instance.GetText("PeopleEvent_HumanGood");
                                        moodEffect = 0;

                                    }
                                    else if (person.characterEffect.SpecialEffect.status.Contains(Status.Crave))
                                    {
                                        str += Localization.Instance.GetText("PeopleEvent_HumanAmazing");
                                        moodEffect = -moodEffect;

                                    }
                                    else
                                    {
                                        str += Localization.Instance.GetText("PeopleEvent_HumanBad");

                                    }
                                }
                                else if (person.characterEffect.SpecialEffect.status.Contains(Status.Crave))
                                {
                                    str += Localization.Instance.GetText("PeopleEvent_HumanWant");
                                    moodEffect = 0;

                                }
                                else if (moodEffect<0)
                                {
                                    if (person.characterEffect.SpecialEffect.status.Contains(Status.Protagonist))
                                    {
                                        moodEffect = 0;
                                    }
                                    else if (UnityEngine.Random.Range(1, 90) < Mathf.Abs(moodEffect))
                                    {
                                        // Random.Range(1,90) gives 1 to 89, and injury happens
                                        // when the roll is below |moodEffect|. With moodEffect
                                        // -10, rolls 1 to 9 injure, about 10%. The dialog's
                                        // confirm sets PeopleState 1 and HurtTime unless the
                                        // person is already in state 1.
                                        UIManager.Instance.Open("DialogWindowUI", 2, "",
                                            new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                                Localization.Instance.Format("PeopleEvent_RawFoodEat", person.Name),null,
                                                "Common_Confirm",
                                                () => { if (person.PeopleState != 1) { person.PeopleState = 1; person.HurtTime = GameMgr.Get<IGameTimer>().GetNow(); } }));
                                    }
                                }

                                // The value is rounded, negated and passed on, so a moodEffect of
                                // -10 becomes RecoverMood(10).
                                GameMgr.Get<IPeopleEvent>().RecoverMood(Mathf.RoundToInt(-Mathf.RoundToInt(moodEffect)), person.PeopleID, 2);
                                
                                // The moodEffect variable is reused to hold HungryReduce. Hunger
                                // is only lowered when that key exists.
                                if (item.Characteristic.TryGetValue("HungryReduce", out moodEffect))
                                {
                                    person.Hungry -= Mathf.RoundToInt(moodEffect * person.GetHungryRate());
                                    person.HungryTime = new GameDateTime();
                                }

                                if (person.Fatigue < 0)
                                {
                                    person.Fatigue = 0;
                                }

                                if (person.Mood < 0)
                                {
                                    person.Mood = 0;
                                }

                                if (person.Hungry < 0)
                                {
                                    person.Hungry = 0;
                                }
                                IxraTor.Core.MessageManager.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(str));
                                return true;

                            }
                        }
                        
                    }
                }
                // Reached when the person was found but no carried item matched or the matched
                // item had no usable data. The outer loop stops at the first matching person
                // either way.
                return false;
            }
        }
        return false;
    }

    private bool TryPersonDrinkCoffee(int memberId)
    {
        // Uses the first carried stack with id 1011: one unit is used and both Fatigue and Thirsty
        // are set to 0. There is no Machine-status check, and it returns false only when the
        // person or the item is missing.
        foreach (var person in Data.Instance.Get<PeopleData>().NowPeople)
        {
            if (person.PeopleID == memberId)
            {
                foreach (var item in GameMgr.Get<IDungeonCityManager>().GetProperty(memberId))
                {
                    if (item.ID==1011)
                    {
                        GameMgr.Get<IItemManager>().DiscardPersonalGoods(item.ID, 1, memberId);
                        person.Fatigue = 0;
                        person.Thirsty = 0;
                        IxraTor.Core.MessageManager.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this,
                            new HintMessage(Localization.Instance.Format("PeopleEvent_DrinkCoffee", person.Name)));
                        AudioControl.Instance.PlaySound("Event/Eat");
                        return true;
                    }
                }
            }
        }
        return false;
    }

    
    private bool TryPersonDrinkGas(int memberId,int GoodCount)
    {
        // Uses the first carried stack with id 1002 and always returns true once that stack is
        // found.
        foreach (var person in Data.Instance.Get<PeopleData>().NowPeople)
        {
            if (person.PeopleID == memberId)
            {
                foreach (var item in GameMgr.Get<IDungeonCityManager>().GetProperty(memberId))
                {
                    if (item.ID==1002)
                    {
                        // With 50 or more units it uses exactly 50 and lowers Fatigue by 100,
                        // ignoring GoodCount. With fewer it uses GoodCount and lowers Fatigue by 2
                        // per unit: 30 units give -60. Fatigue is not clamped here.
                        if (item.GoodsCout>=50)
                        {
                            GameMgr.Get<IItemManager>().DiscardPersonalGoods(item.ID, 50, memberId);
                            person.Fatigue -= 100;
                            MessageManager.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI);
                        }
                        else
                        {
                            GameMgr.Get<IItemManager>().DiscardPersonalGoods(item.ID, GoodCount, memberId);
                            person.Fatigue -= GoodCount*2;
                            MessageManager.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI);
                        }

                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 归还所有道具
    /// </summary>
    public void ReturnAllProperty()
    {
        // For every current person, each carried stack goes in full to owner -1. GetProperty gives
        // a new list, so moving items does not change the collection being walked.
        foreach (var person in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
        {
            foreach (var item in GetProperty(person.PeopleID))
            {
                ExchangePersonalProperty(item,item.GoodsCout,person.PeopleID,-1);
            }
        }
    }
    
    #region CurrentDungeon
    /// <summary>
    /// 获取当前的地牢数据
    /// </summary>
    /// <returns></returns>
    public CurrentDungeonData GetCurrentDungeon()
    {
        // Null outside a run. Most methods below use the result without checking.
        return _currentDungeonData;
    }

    public void StartDungeon(int cityId)
    {
         // The new run data is created from the current map and city before the lookup, because
         // TryGetDungeon writes its result straight into currentDungeon. A dungeon that is not
         // stored is run without being added to allDungeons.
         _currentDungeonData= new CurrentDungeonData(Data.Instance.CurrentMap,cityId);

        if (TryGetDungeon(Data.Instance.CurrentMap,cityId,out _currentDungeonData.currentDungeon))
        {
            // The exploration bands have width r = 100 / the number of FinishExplorerRate entries
            // (integer division), so that list must not be empty. With 4 entries r is 25, and
            // ExploreRate 60 gives start level 2. CurrentRetreatCondition compares later levels
            // with this one.
            int r = 100 / GetCurrentDungeon().currentDungeon.FinishExplorerRate.Count;
            GetCurrentDungeon().startExploreLevel = GetCurrentDungeon().currentDungeon.ExploreRate / r;

            // The entrance and elites are set before InitCommonEnemyUnits runs, and its placement
            // skips cells flagged IsChestOrElite.
            GetCurrentDungeon().SetMapAccess();//随机一个入口

            //集中生成精锐和宝箱
            GetCurrentDungeon().SetElites();
            
            // The counter goes up whenever a dungeon was found, even if creating the team then
            // fails.
            ArchivementMono.Instance.archivementGlobalData.PlayerStatus.DungeonEnter++;
            
            // The start team takes every person in NowPeople at the dungeon's start cell. Only
            // after it exists are enemies placed and the area around it explored, since both read
            // allTeams.
            if (TryCreateStartTeam(out Team team))
            {
                InitCommonEnemyUnits();

                TeamExplore(team.GetTeamId());
                
                Debug.Log("Manager创建初始团队单位成功");
                //弹出UI
                UIManager.Instance.Open("DungeonUI", 2);
                // AutoEat is turned off for the run, and ExitCurrentDungeon restores it from
                // mainUISet_AutoEat. Every person's Identity is reset to 0 here.
                MainUI.AutoEat = false;
                foreach (var person in Data.Instance.Get<PeopleData>().NowPeople)
                {
                    person.Identity = 0;
                }
            }
        }
        else
        {
            Debug.Log("Manager创建地牢失败");
        }
    }

    public void CheckDungeonState(bool needCheckNoForceRetreat=false)
    {
        // The forced check runs on every call. It opens the forced retreat dialog and returns when
        // no teams remain or the turn limit has passed.
        if (CheckNeedForceRetreat())
        {
            DungeonRetreat(true);
            return;
        }

        if (needCheckNoForceRetreat)
        {
            // This only happens when needCheckNoForceRetreat is set, which is true from NextTurn
            // only. The || stops early, so a finished dungeon skips CheckCanRetreat and
            // missionFinish is not refreshed that turn. CanRetreatHintFlag, set when the player
            // chooses to go on, keeps the prompt from coming back.
            if (CheckCanFinish() || CheckCanRetreat())
            {
                if (!GetCurrentDungeon().CanRetreatHintFlag)
                {
                    DungeonRetreat();
                }
            }

        }
    }

    private bool CheckNeedForceRetreat()
    {
        bool condition = false;
        // A run with no teams left must end. ExploreTurn must be strictly above ExploreTurnMax to
        // force it.
        if (GetCurrentDungeon().allTeams.Count==0)
        {
            condition = true;
        }
        else if (GetCurrentDungeon().ExploreTurn>GetCurrentDungeon().ExploreTurnMax)
        {
            condition = true;
        }

        // The result is also stored on the run data, so it can be read after this call.
        GetCurrentDungeon().needForceRetreat = condition;
        return condition;
    }

    private bool CheckCanRetreat()
    {
        // The hint fires only when the condition changes value, in either direction. The new value
        // is stored afterwards so the hint does not repeat.
        if (GetCurrentDungeon().missionFinish!=CurrentRetreatCondition())
        {
            IxraTor.Core.MessageManager.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this,
                new HintMessage(Localization.Instance.GetText("DungeonCityManager_CompleteTask")));
        }
        GetCurrentDungeon().missionFinish = CurrentRetreatCondition(); 
        return CurrentRetreatCondition();
    }

    private bool CurrentRetreatCondition()
    {
        // True once the explored level rises above the start level by at least one band. Example
        // with 4 entries: starting at ExploreRate 60 gives level 2; reaching 75 gives level 3, and
        // 3 > 2 is true, while 74 still gives level 2.
        return GetCurrentDungeon().startExploreLevel < GetCurrentDungeon().currentDungeon.ExploreRate/(100/GetCurrentDungeon().currentDungeon.FinishExplorerRate.Count);
    }
    public bool CheckCanFinish()
    {
        // The hint again fires on any change. The achievement counters below go up only on a
        // change from not finished to finished, which wasFinished detects.
        if (GetCurrentDungeon().currentDungeon.isFinished != CurrentFinishCondition())
        {
            IxraTor.Core.MessageManager.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this,
                    new HintMessage(Localization.Instance.GetText("DungeonCityManager_CompleteDungeon")));
            bool wasFinished = GetCurrentDungeon().currentDungeon.isFinished;
            GetCurrentDungeon().currentDungeon.isFinished = CurrentFinishCondition();
            if (!wasFinished && GetCurrentDungeon().currentDungeon.isFinished)
            {
                // Size 1, 2 and 3 each raise a different counter; size 0 and any other value raise
                // none.
                switch (DungeonFunc.GetDungeonSize(_currentDungeonData.currentDungeon.dungeonId))
                {
                    case 0:
                    {
                        break;
                    }
                    case 1:
                    {
                        ArchivementMono.Instance.archivementGlobalData.PlayerStatus.DungeonSmall++;
                        break;
                    }
                    case 2:
                    {
                        ArchivementMono.Instance.archivementGlobalData.PlayerStatus.DungeonMiddle++;
                        break;
                    }
                    case 3:
                    {
                        ArchivementMono.Instance.archivementGlobalData.PlayerStatus.DungeonLarge++;
                        break;
                    }
                    default:
                    {
                        break;
                    }
                }
            }//完成状态改变时单次触发
        }
        return CurrentFinishCondition(); 
    }

    private bool CurrentFinishCondition()
    {
        // A dungeon counts as finished at 80% exploration or more.
        return GetCurrentDungeon().currentDungeon.ExploreRate >= 80;
    }
    public void DungeonRetreat(bool force=false)
    {
        CheckCanRetreat();
        
        // CheckCanRetreat runs first so missionFinish is current. The penalty applies only when
        // neither the mission nor the dungeon is finished.
        bool needPunishment = !GetCurrentDungeon().missionFinish && !GetCurrentDungeon().currentDungeon.isFinished;
        string finishState = GetCurrentDungeon().missionFinish || GetCurrentDungeon().currentDungeon.isFinished
            ? Localization.Instance.GetText("DungeonCityManager_CompleteTask")
            : Localization.Instance.GetText("DungeonCityManager_NoCompleteTask");
        
        if (!force)
        {
            // When the retreat is not forced and there is no penalty, the player may go on, which
            // sets CanRetreatHintFlag so CheckDungeonState stops asking, or exit. With a penalty
            // the dialog offers exit or cancel. A forced retreat offers exit only.
            if (!needPunishment)
            {
                List<Action > events = new List<Action >();
                events.Add((() => { GetCurrentDungeon().CanRetreatHintFlag = true; }));
                events.Add(() => ExitCurrentDungeon(needPunishment));
                List<string> btnNames = new List<string>();
                btnNames.Add(Localization.Instance.GetText("DungeonCityManager_GoAhead"));
                btnNames.Add(Localization.Instance.GetText("DungeonCityManager_TimeToRetreat"));
                
                UIManager.Instance.Open("DialogWindowUI", 0, "",new DialogWindowUI.DialogWindowUIArg("Common_Inform",Localization.Instance.GetText("DungeonCityManager_CTaskRetreat"),null,btnNames,events,-1));
            }
            else
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "",new DialogWindowUI.DialogWindowUIArg("Common_Inform",Localization.Instance.GetText("DungeonCityManager_NCTaskRetreat"),null,Localization.Instance.GetText("DungeonCityManager_TimeToRetreat"),Localization.Instance.GetText("DungeonCityManager_GoAhead"),
                    () => ExitCurrentDungeon(needPunishment),-1));
            }
        }
        else
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "",new DialogWindowUI.DialogWindowUIArg("Common_Inform",string.Format(Localization.Instance.GetText("DungeonCityManager_Dangerous"),finishState),null,Localization.Instance.GetText("DungeonCityManager_RetreatNow"),
                () => ExitCurrentDungeon(needPunishment),-1));
        }
    }
    public void ExitCurrentDungeon(bool needPunishment=false)
    {
        // The penalty adds 50 Mood to every current person, capped at that person's mood maximum.
        if (needPunishment)
        {
            foreach (var person in Data.Instance.Get<PeopleData>().NowPeople)
            {
                person.Mood += 50;
                person.Mood = Mathf.Min(person.Mood,HardCode.Get_People_Mood_Max(person));
            }
            Debug.Log("受到惩罚");

        }
        // The order matters: items are returned and AutoEat is restored from the run data before
        // that data is set to null, and the UI closes last.
        _currentDungeonData.currentDungeon.ClearAllConnections();
        GameMgr.Get<IDungeonCityManager>().ReturnAllProperty();
        MainUI.AutoEat = _currentDungeonData.mainUISet_AutoEat;
        _currentDungeonData = null;
        UIManager.Instance.Close("DungeonUI");

    }
    public bool CheckInDungeon()
    {
        // True only when the DungeonUI is open and run data exists.
        if (UIManager.Instance.FindUI("DungeonUI") && GetCurrentDungeon() != null)
        {
            return true;
        }
        return false;
    }

    public void ResetUI()
    {
        if (UIManager.Instance.FindUI("DungeonUI"))
        {
            UIManager.Instance.GetUI("DungeonUI").GetComponent<DungeonUI>().ChangeCommandState(CommandStateType.None);
        }
    }
    #endregion
    
    #region Route
    /// <summary>
    /// 获取两点之间路线的cell id列表
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="endPos"></param>
    /// <param name="includingStart"></param>
    /// <returns></returns>
    public List<string> GetRouteIdsList(string startPos, string endPos, bool includingStart = false)
    {
        // Searches the current dungeon's MapNodeField. GetRoute is called with includingStart
        // false, so the start cell is left out; an unreachable end gives an empty list.
        List<string> result = new List<string>();
        foreach (var cell in GetRoute(GetCurrentDungeon().currentDungeon, GetCurrentDungeon().MapNodeField, startPos, endPos, false))
        {
            result.Add(cell.positionIdStr);
        }
        return result;
    }

    public List<Cell_Info> GetRoute(Dungeon dungeon, List<Node> nodeField, string startCell_Id, string destinationCell_Id,
        bool includingStart = false)
    {
        //开始计算
        InitNodeState(nodeField);
        // Runs an A* search over nodeField, with a step cost of the node's c plus 1 when its cell
        // is unexplored. Both ids must match a node, since a missing one comes back as null and is
        // dereferenced at once. InitNodeState runs first so g and the open and closed flags from
        // an earlier search do not carry over.
        Node startNode = SearchNodeByID(startCell_Id, nodeField);
        Node destinationNode = SearchNodeByID(destinationCell_Id, nodeField);
        
        //状态合理检测
        #region 状态合理检测
        if (destinationNode.isBlock)
        {
            // A blocked destination ends the search with an empty route.
            Debug.Log("道路终点不能为阻碍属性节点");
            return new List<Cell_Info>();
        }
        #endregion

        startNode.SetH(destinationNode);
        startNode.f = startNode.h;
        startNode.isOpen = true;
        startNode.father = null;
        // Both fathers are cleared because the loop uses destinationNode.father as its found flag,
        // and the path walk stops at the start node's null father. A father left over from an
        // earlier search would end the loop at once or make the path run on too far.
        destinationNode.father = null;
        
        BinaryHeap<Node> pathList=new BinaryHeap<Node>();
        // GetFather takes the heap's top node, which is then closed and never reopened.
        pathList.Add(startNode);

        //创建寻路
        while (pathList.Count() != 0 && destinationNode.father == null)
        {
            Node father = pathList.GetFather();
            //父节点进入close列表
            father.isClose = true;

            List<Node> connectedNodes = father.connectedNodes;

            // Each open neighbour gets its h from the destination. The loop stops as soon as the
            // destination is given a father here, rather than when it leaves the heap.
            foreach (var connectNode in connectedNodes)
            {
                //开始进行筛选,如果该点是阻挡或者在close列表里，则不进行计算
                if (!connectNode.isBlock && !connectNode.isClose)
                {
                    connectNode.SetH(destinationNode);

                    // g == 0 marks a node not yet reached in this search. Example: a father with g
                    // 3 and an unexplored neighbour with c 1 give g = 1 + 1 + 3 = 5.
                    if (connectNode.g == 0)
                    {
                        connectNode.g = connectNode.c + (dungeon.CellsInfo[connectNode.gridIndex.x + "_" + connectNode.gridIndex.y].isExplored ? 0 : 1) + father.g;
                        connectNode.father = father;

                        connectNode.f = connectNode.g + connectNode.h;
                    }
                    else
                    {
                        // The comparison uses c + father.g, while the stored g also adds the
                        // unexplored penalty. ModifyMember is asked to restore heap order for the
                        // changed node.
                        if ((connectNode.c + father.g) < connectNode.g)
                        {
                            connectNode.g = connectNode.c + (dungeon.CellsInfo[connectNode.gridIndex.x + "_" + connectNode.gridIndex.y].isExplored ? 0 : 1) + father.g;
                            connectNode.father = father;

                            connectNode.f = connectNode.g + connectNode.h;
                            //修改堆中的值
                            pathList.ModifyMember(connectNode);
                        }
                    }

                    // isOpen makes sure each node enters the heap once.
                    if (!connectNode.isOpen)
                    {
                        connectNode.isOpen = true;
                        pathList.Add(connectNode);
                    }


                }
            }


        }
        

        //创建路线传出,如果没有找到路径，返回空集合
        if (destinationNode.father == null)
        {
            // An empty list means no route. Asking for a route from a cell to itself also ends
            // here, because the start is closed and never gets a father.
            return new List<Cell_Info>();
        }
        {
            List<Cell_Info>  route = new List<Cell_Info>();
            // Follows father links from the destination back to the start, inserting at the front
            // so the list runs from start to end. Cells are found by the string id that
            // GenerateStrIdByInt builds from the grid index.
            for (Node current = destinationNode; current != null; current = current.father)
            {
                route.Insert(0, dungeon.CellsInfo[DungeonFunc.GenerateStrIdByInt(current.gridIndex.x, current.gridIndex.y)]);
            }

            //移除起点位置
            if (!includingStart)
            {
                // Drops the start cell, so a two-cell route comes back with just the destination.
                route.RemoveAt(0);
            }

            return route;
        }
    }
    

    /// <summary>
    /// 获取特定cell附近的可到达cell
    /// </summary>
    /// <param name="cell_Id"></param>
    /// <returns></returns>
    public List<Cell_Info> GetNearbyReachableCell(string cell_Id)
    {
        // Delegates to the current dungeon; the cell id must exist in it.
        return GetCurrentDungeon().currentDungeon.GetNearbyReachableCell(GetCurrentDungeon().currentDungeon.GetCell_Info(cell_Id));
    }
    
    /// <summary>
    /// 获取特定cell附近的 cell
    /// </summary>
    /// <param name="cell_Id"></param>
    /// <returns></returns>
    private List<Cell_Info> GetNearbyCells(string cell_Id)
    {
        return GetCurrentDungeon().currentDungeon.GetNearbyCell(GetCurrentDungeon().currentDungeon.GetCell_Info(cell_Id));
    }
    
    /// <summary>
    /// 获取当前路线的节点
    /// </summary>
    /// <returns></returns>
    public List<Cell_Info> GetSelectedRoute()
    {
        // Turns the run's current route ids into Cell_Info objects, keeping their order.
        List<Cell_Info> result = new List<Cell_Info>();
        foreach (var str in GetCurrentDungeon().GetCurrentRouteIds())
        {
            result.Add(GetCurrentDungeon().currentDungeon.GetCell_Info(str));
        }

        return result;
    }

    /// <summary>
    /// 获取指定位置范围内的可到达cell,并不寻路
    /// </summary>
    /// <param name="originPos"></param>
    /// <param name="range"></param>
    /// <returns></returns>
    public List<string> GetCellsInRange(string originPos,int range)
    {
        // Gives every cell within Manhattan distance range of originPos, the origin included,
        // without path finding or block checks. Range 1 gives up to 5 cells and range 2 up to 13;
        // offsets that leave the map are dropped by TryGetTargetCell. originPos must be a key of
        // CellsInfo.
        List<string> result = new List<string>();

        for (int i = -range; i <= range; i++)
        {
            for (int j = -range; j <= range; j++)
            {

                if (Mathf.Abs(i)+Mathf.Abs(j)>range)
                {
                    continue;
                }

                if (!GetCurrentDungeon().currentDungeon.TryGetTargetCell(GetCurrentDungeon().currentDungeon.CellsInfo[originPos],i,j,out Cell_Info temp))
                {
                    continue;
                }

                result.Add(temp.positionIdStr);
                
            }
        }

        return result;
    }
    /// <summary>
    /// 计算某一路径的行动力花销
    /// </summary>
    /// <param name="route">路径数组</param>
    /// <returns></returns>
    public int GetRouteCost(List<Cell_Info> route)
    {
        // Adds up MovementCost for each cell and takes 1 off for each unexplored cell when a
        // member carries an item tagged DungeonExplorerRemoveExtraMovement or the Dodge skill
        // applies. Example: costs 1, 2 and 1 with the middle cell unexplored and a flag set give
        // 3. The team used is always currentSelectedTeam.
        int result = 0;
        string teamId=GetCurrentDungeon().currentSelectedTeam.GetTeamId();
        //探索员的自身能力
        bool flag_ExplorerAbility = GetCurrentDungeon().allTeams[teamId].MembersIdList.Contains(member =>
            GetProperty(member).Contains(item => item.tags.Contains("DungeonExplorerRemoveExtraMovement")));

        //技能效果
        bool flag_Skill_Dodge=MemberExplorerSkillMixin.DodgeSkill(GameMgr.Get<IDungeonCityManager>(),teamId,out string str);
        
        for (int length = route.Count, i = 0; i < length; i++)
        {
            result = result + route[i].MovementCost;

            if (!route[i].isExplored && (flag_ExplorerAbility||flag_Skill_Dodge))
            {
                result = result - 1;
            }
        }
        return result;
    }

    /// <summary>
    /// 获取当前路线的终点positionStr
    /// </summary>
    /// <returns></returns>
    public string GetSelectedRouteEnd()
    {
        // Returns an empty string when no route is set. CheckCellOccupiedByTeam then compares team
        // positions with "".
        if (GetCurrentDungeon().GetCurrentRouteIds().Count>0)
        {
            return GetCurrentDungeon().GetCurrentRouteIds()[GetCurrentDungeon().GetCurrentRouteIds().Count - 1];
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// 检查当前路线是否可达
    /// </summary>
    /// <returns></returns>
    public bool CheckSelectedRouteReachable()
    {
        // Uses the same cost rule as GetRouteCost, applied to the selected route.
        int routeCost = 0;
        int numRoutes = 0;
        string teamId=GetCurrentDungeon().currentSelectedTeam.GetTeamId();
        
        //探索员的自身能力
        bool flag_ExplorerAbility = GetCurrentDungeon().allTeams[teamId].MembersIdList.Contains(member =>
            GetProperty(member).Contains(item => item.tags.Contains("DungeonExplorerRemoveExtraMovement")));

        //技能效果
        bool flag_Skill_Dodge=MemberExplorerSkillMixin.DodgeSkill(GameMgr.Get<IDungeonCityManager>(),teamId,out string str);
        
        
        foreach (var step in GetSelectedRoute())
        {
            routeCost += step.MovementCost;
            numRoutes++;
            if (!step.isExplored && (flag_ExplorerAbility||flag_Skill_Dodge))
            {
                routeCost -= 1;
            }
        }

        // A route that ends on any team's cell is refused, including the moving team's own cell.
        if (CheckCellOccupiedByTeam(GetSelectedRouteEnd()))
        {
            return false;
        }

        // An empty route is never reachable. Otherwise the team needs CurrentMovement of at least
        // the cost: 4 movement allows a cost of 4 but not 5.
        return numRoutes > 0 && GetCurrentDungeon().currentSelectedTeam.CurrentMovement >= routeCost;
    }

    /// <summary>
    /// 检查当前路线是否可达，并返回cost
    /// </summary>
    /// <returns></returns>
    public bool CheckSelectedRouteReachable(out int routeCost)
    {
        // Same test as the overload above, but the computed cost is returned even when the answer
        // is false.
        routeCost = 0;
        int numRoutes = 0;
        string teamId=GetCurrentDungeon().currentSelectedTeam.GetTeamId();
        
        //探索员的自身能力
        bool flag_ExplorerAbility = GetCurrentDungeon().allTeams[teamId].MembersIdList.Contains(member =>
            GetProperty(member).Contains(item => item.tags.Contains("DungeonExplorerRemoveExtraMovement")));

        //技能效果
        bool flag_Skill_Dodge=MemberExplorerSkillMixin.DodgeSkill(GameMgr.Get<IDungeonCityManager>(),teamId,out string str);
        
        foreach (var step in GetSelectedRoute())
        {
            routeCost += step.MovementCost;
            numRoutes++;
            if (!step.isExplored && (flag_ExplorerAbility||flag_Skill_Dodge))
            {
                routeCost -= 1;
            }
        }

        if (CheckCellOccupiedByTeam(GetSelectedRouteEnd()))
        {
            return false;
        }

        return numRoutes > 0 && GetCurrentDungeon().currentSelectedTeam.CurrentMovement >= routeCost;
    }
    
    /// <summary>
    /// 重设当前路线
    /// </summary>
    /// <param name="value"></param>
    public void ResetSelectedRoute(List<string> value)
    {
        // The list is cleared and refilled in place, so anyone holding the list from
        // GetCurrentRouteIds sees the new route.
        GetCurrentDungeon().GetCurrentRouteIds().Clear();
        foreach (var item in value)
        {
            GetCurrentDungeon().GetCurrentRouteIds().Add(item);
        }
    }
    /// <summary>
    /// 清空当前路线
    /// </summary>
    public void ClearSelectedRoute()
    {
        GetCurrentDungeon().GetCurrentRouteIds().Clear();
    }
    /// <summary>
    /// 某一位置上是否占用了team，寻路障碍相关
    /// </summary>
    /// <param name="positionId"></param>
    /// <returns></returns>
    public bool CheckCellOccupiedByTeam(string positionId)
    {
        // Compares the position with every team's positionId; an exact string match counts.
        foreach (var item in GetCurrentDungeon().allTeams.Values)
        {
            if (positionId== item.positionId)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// 某一位置上是否占用了Enemy，寻路障碍相关
    /// </summary>
    /// <param name="positionId"></param>
    /// <returns></returns>
    public bool CheckCellOccupiedByEnemy(string positionId)
    {
        // Enemy units are keyed by position, so this is a key lookup done by walking the keys.
        foreach (var item in GetCurrentDungeon().allEnemyUnits.Keys)
        {
            if (positionId== item)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    public int GetSelectedMemberId()
    {
        // Needs an active run, unlike SetSelectedMemberId below, which ignores calls outside one.
        return GetCurrentDungeon().member_currentSelectedMemberId;
    }

    public void SetSelectedMemberId(int value=-1)
    {
        if (GetCurrentDungeon()!=null)
        {
            GetCurrentDungeon().member_currentSelectedMemberId = value;
        }
    }

    /// <summary>
    /// 尝试将某成员移出队伍
    /// </summary>
    /// <param name="memberId"></param>
    /// <param name="needNewTeam"></param>
    /// <param name="newTeam"></param>
    /// <returns></returns>
    public bool TryRemoveMemberById(int memberId,out bool needNewTeam, out Team newTeam)
    {
        // Teams are rebuilt rather than changed in place. newTeam starts as an empty Team and only
        // holds a real team when needNewTeam comes back true.
        needNewTeam = false;
        newTeam = new Team();
        List<Personal> personals=new List<Personal>();
        // The keys are copied because TryRemoveTeam changes allTeams. Only the first team holding
        // the member is handled before returning.
        foreach (var key in GetCurrentDungeon().allTeams.Keys.ToList())
        {
            Team team = GetCurrentDungeon().allTeams[key];
            if (team.MembersIdList.Contains(memberId))
            {
                string oldId = key;
                string oldPosition = team.positionId;
                int oldMovement = team.CurrentMovement;
                foreach (int peopleMembersId in team.MembersIdList)
                {
                    if (peopleMembersId!=memberId)
                    {
                        personals.Add(GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleMembersId));
                    }
                }
                
                // When the member was alone, the team is simply removed. TryRemoveTeam then runs
                // CheckDungeonState, which forces a retreat if no team is left.
                if (personals.Count==0)
                {
                    needNewTeam = false;
                    TryRemoveTeam(oldId);
                } 
                else
                {
                    needNewTeam = true;
                    // The new team is created before the old one is removed, so allTeams is never
                    // empty when TryRemoveTeam checks the run state. It keeps the old cell and
                    // movement, and the first remaining member becomes captain.
                    TryCreateNewTeam(personals,oldPosition, out newTeam);
                    newTeam.CurrentMovement = oldMovement;
                    TryRemoveTeam(oldId);
                }

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 队员压力击穿造成的事件
    /// </summary>
    /// <param name="memberId"></param>
    /// <returns></returns>
    public bool TryMemberBreakDown(int memberId)
    {
        // Only the first team holding the member is checked. Nothing happens unless that member's
        // Mood has reached the mood maximum.
        foreach (var key in GetCurrentDungeon().allTeams.Keys.ToList())
        {
            Team team = GetCurrentDungeon().allTeams[key];
            if (team.MembersIdList.Contains(memberId))
            {
                Personal member=GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId);
                // Mood drops by a third of the maximum using integer division: a maximum of 100
                // takes off 33.
                if (member.Mood>=HardCode.Get_People_Mood_Max(member))
                {
                    //重置压力
                    member.Mood -= HardCode.Get_People_Mood_Max(member) / 3;
                    
                    var r = Random.Range(0, 4);
                    //随机队员受到压力伤害
                    var randomResult=Random.Range(0,team.MembersIdList.Count);
                    // The target is picked at random from the whole team, so it may be the member
                    // who broke down; that case uses a different message.
                    var trigger = team.MembersIdList[randomResult] == member.PeopleID;
                    var target=GameMgr.Get<IPeopleManager>().GetPeopleByID(team.MembersIdList[randomResult]);
                    if (trigger)
                    {
                        UIManager.Instance.Open("DialogWindowUI",0,"",
                                new DialogWindowUI.DialogWindowUIArg("Common_Inform",string.Format(Localization.Instance.GetText("DungeonCityManager_PressureEvent1"),member.Name),null,
                                    "Confirm_WoZhiDaoLe",
                                    () =>
                                    {
                                        // The harm happens only when the dialog is confirmed. A
                                        // target not in state 1 becomes state 1 with HurtTime set
                                        // to now. A target already in state 1 gets a second dialog
                                        // whose confirm removes them from their team and deletes
                                        // them.
                                        if (target.PeopleState!=1)
                                        {
                                            target.PeopleState = 1;
                                            target.HurtTime = GameMgr.Get<IGameTimer>().GetNow();
                                        }
                                        else
                                        {
                                            UIManager.Instance.Open("DialogWindowUI",0,"",
                                                    new DialogWindowUI.DialogWindowUIArg("Key_SadStory",string.Format(Localization.Instance.GetText("DungeonCityManager_DieInPressureEvent1"),target.Name),null,
                                                        "Key_Damnit",
                                                        () =>
                                                        {
                                                            if (GameMgr.Get<IDungeonCityManager>().TryRemoveMemberById(target.PeopleID,out bool needNewTeam1,out Team newTeam1))
                                                            {
                                                                GameMgr.Get<IPeopleManager>().TryDeletePeople(target.PeopleID, 1);
                                                                MessageManager.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI);
                                                            }
                                                        }));
                                        }
                                        
                                    }));
                    }
                    else
                    {
                        UIManager.Instance.Open("DialogWindowUI",0,"",
                                new DialogWindowUI.DialogWindowUIArg("Common_Inform",string
                                    .Format(Localization.Instance.GetText("DungeonCityManager_PressureEvent2"),member.Name,target.Name,member.Name,target.Name),null,
                                    "Confirm_WoZhiDaoLe",
                                    () =>
                                    {
                                        if (target.PeopleState!=1)
                                        {
                                            target.PeopleState = 1;
                                            target.HurtTime = GameMgr.Get<IGameTimer>().GetNow();
                                        }
                                        else
                                        {
                                            UIManager.Instance.Open("DialogWindowUI",0,"",
                                                new DialogWindowUI.DialogWindowUIArg("Key_SadStory",string.Format(Localization.Instance.GetText("DungeonCityManager_DieInPressureEvent2"),target.Name,member.Name),null,
                                                    "Key_Damnit",
                                                    () =>
                                                    {
                                                        if (GameMgr.Get<IDungeonCityManager>().TryRemoveMemberById(target.PeopleID,out bool needNewTeam1,out Team newTeam1))
                                                        {
                                                            GameMgr.Get<IPeopleManager>().TryDeletePeople(target.PeopleID, 1);
                                                            MessageManager.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI);
                                                        }
                                                    }));
                                        }
                                    }));
                    }
                    // True is returned once the dialog is open, before any of its effects have
                    // run.
                    Debug.Log("地牢压力爆炸");
                    return true;
                }
            }
        }

        return false;
    }

    #region TeamManage
    public bool TryCreateStartTeam(out Team team)
    {
        // The start team holds every current person and starts on the dungeon's start cell.
        if (TryCreateNewTeam(GameMgr.Get<IPeopleManager>().Getpeople().NowPeople, DungeonFunc.GetStartCell_Id(GetCurrentDungeon().currentDungeon.dungeonId), out team))
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// 尝试在地牢里创建一个新的团队
    /// </summary>
    /// <param name="members"></param>
    /// <param name="positionId"></param>
    /// <param name="team"></param>
    /// <returns></returns>
    public bool TryCreateNewTeam(List<Personal> members,string positionId,out Team team)
    {
        // members must not be empty, because the first member becomes captain. allTeams is created
        // on first use.
        team = new Team(members, positionId);
        if (GetCurrentDungeon().allTeams==null)
        {
            GetCurrentDungeon().allTeams = new Dictionary<string, Team>();
        }
        team.CaptainId = members[0].PeopleID;
        // A team id that is already taken returns false and stores nothing, even though team is
        // still assigned. How ids are made is up to Team.
        if (!GetCurrentDungeon().allTeams.ContainsKey(team.GetTeamId()))
        {
            GetCurrentDungeon().allTeams.Add(team.GetTeamId(),team);
        }
        else
        {
            Debug.LogWarning("正在尝试添加重复的队伍");
            return false;
        }

        return true;
    }
    public bool TryRemoveTeam(string teamId)
    {
        // After removal the run state is checked again without the optional prompt, so removing
        // the last team opens the forced retreat dialog.
        if (GetCurrentDungeon().allTeams.ContainsKey(teamId))
        {
            GetCurrentDungeon().allTeams.Remove(teamId);
            CheckDungeonState();
            return true;
        }

        Debug.LogError("不存在当前Id的团队");
        return false;
    }

    /// <summary>
    /// 将选中队伍分离出来
    /// </summary>
    public bool TrySplitTeam(string teamId, string newPosition)
    {
        // Works only after the split has been prepared: create_readyToCreate must be set and
        // newPosition must be one of create_createPositions, and create_Old and create_New hold
        // the two groups of member ids.
        if (GetCurrentDungeon().create_readyToCreate && GetCurrentDungeon().create_createPositions.Contains(newPosition))
        {
            List<Personal> list_old = new List<Personal>();
            
            foreach (var id in GetCurrentDungeon().create_Old)
            {
                list_old.Add(GameMgr.Get<IPeopleManager>().GetPeopleByID(id));
            }

            List<Personal> list_new = new List<Personal>();
            foreach (var id in GetCurrentDungeon().create_New)
            {
                list_new.Add(GameMgr.Get<IPeopleManager>().GetPeopleByID(id));
            }

            // The staying group keeps the selected team's cell, so teamId is expected to be the
            // selected team.
            string position_Old=GetCurrentDungeon().currentSelectedTeam.positionId;

            // The staying group gets the original movement minus 1 and the new group gets 0: a
            // team with 5 movement becomes 4 and 0. The original team is removed last, so allTeams
            // is never empty in between.
            if (TryCreateNewTeam(list_old,position_Old,out Team team1))
            {
                //拆队移动力处理
                GetCurrentDungeon().allTeams[team1.GetTeamId()].CurrentMovement = GetCurrentDungeon().allTeams[teamId].CurrentMovement-1;
                if (TryCreateNewTeam(list_new,newPosition, out Team team2))
                {
                    GetCurrentDungeon().allTeams[team2.GetTeamId()].CurrentMovement = 0;
                    if (TryRemoveTeam(teamId))
                    {
                        return true;
                    }
                }
            }
        }
        Debug.Log("分离队伍失败");
        return false;
    }

    public bool TryReformTeam(string destroyedTeamId, string remainTeamId)
    {
        // Two teams merge only when the remaining team's cell is one of the cells reachable next
        // to the other team. Using the same id for both fails and logs an error.
        if (remainTeamId != destroyedTeamId)
        {
            List<Cell_Info> reachableCell = GetNearbyReachableCell(GetCurrentDungeon().allTeams[destroyedTeamId].positionId);
            foreach (var item in reachableCell)
            {
                if (item.positionIdStr == GetCurrentDungeon().allTeams[remainTeamId].positionId)
                {
                    // The remaining team's members go first, so its first member becomes the
                    // merged team's captain.
                    List<Personal> personals = new List<Personal>();
                    //获取原来的成员信息
                    foreach (var peopleMemberId in GetCurrentDungeon().allTeams[remainTeamId].MembersIdList)
                    {
                        personals.Add(GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleMemberId));
                    }
                    foreach (var peopleMemberId in GetCurrentDungeon().allTeams[destroyedTeamId].MembersIdList)
                    {
                        personals.Add(GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleMemberId));
                    }
                    string position = GetCurrentDungeon().allTeams[remainTeamId].positionId;
                    // The merged team gets the smaller movement of the two: 3 and 5 give 3.
                    int movementValue=Mathf.Min(GetCurrentDungeon().allTeams[remainTeamId].CurrentMovement,GetCurrentDungeon().allTeams[destroyedTeamId].CurrentMovement);
                    // The remaining team is removed first while the other still exists, so the
                    // run-state check finds a team. The merged team is then created on the same
                    // cell, and the other team removed last.
                    if (TryRemoveTeam(remainTeamId) && TryCreateNewTeam(personals, position, out Team team) && TryRemoveTeam(destroyedTeamId))
                    {
                        GetCurrentDungeon().allTeams[team.GetTeamId()].CurrentMovement = movementValue;
                        return true;
                    }
                }
            }

            
        }
        Debug.LogError("合并队伍失败");
        return false;
    }
    #endregion
    /// <summary>
    /// 队伍根据路线移动，更新队伍的位置、属性及相关信息,更新行动力，成功返回true
    /// </summary>
    /// <param name="teamId"></param>
    /// <param name="realRouteIds">实际的路线</param>
    public bool TryMoveTeamUpdate(string teamId, out List<string> realRouteIds)
    {
        // Only the currently selected team can move. Any other id returns false with an empty
        // route.
        if (teamId == GetCurrentDungeon().currentSelectedTeam.GetTeamId()) 
        {
            realRouteIds = new List<string>();
            realRouteIds.Add(GetCurrentDungeon().allTeams[teamId].positionId);
            int routeCost = 0;

            //路径起点处不存在路径遇敌
            GetCurrentDungeon().encounterState.ResetEncounterState();
            // The earlier encounter record is cleared and this team is stored as its owner.
            // EncounterSettlement later acts on the record when NeedEncounter is true.
            GetCurrentDungeon().encounterState.EncounterTeamId = teamId;
            foreach (var cell_Info in GetSelectedRoute())
            {
                realRouteIds.Add(cell_Info.positionIdStr);
                // The walk stops at the first cell holding a special block, an enemy or a chest,
                // and that cell becomes the final position. On a special block, an enemy or chest
                // on the same cell is flagged too, and an enemy on an unexplored cell is also a
                // surprise.
                if (CheckSpecialBlockInPosition(cell_Info.positionIdStr))
                {
                    GetCurrentDungeon().encounterState.SpecialBlockEncounter = true;
                    //如果敌人和特殊地格在一起，则判定为敌人遇敌
                    if (CheckEnemyInPosition(cell_Info.positionIdStr))
                    {
                        GetCurrentDungeon().encounterState.EnemyEncounter = true;
                        if (!cell_Info.isExplored)
                        {
                            GetCurrentDungeon().encounterState.SurpriseEncounter = true;
                        }
                    }

                    if (CheckChestInPosition(cell_Info.positionIdStr))
                    {
                        GetCurrentDungeon().encounterState.ChestEncounter = true;
                    }
                    //说明该cell预计会在下文产生遇敌，特殊地格的效果
                    string encounterCellPos = cell_Info.positionIdStr;
                    GetCurrentDungeon().encounterState.EncounterCellPos = cell_Info.positionIdStr;
                    break;

                }

                if (CheckEnemyInPosition(cell_Info.positionIdStr))
                {
                    GetCurrentDungeon().encounterState.EnemyEncounter = true;
                    if (!cell_Info.isExplored)
                    {
                        GetCurrentDungeon().encounterState.SurpriseEncounter = true;
                    }
                    //说明该cell预计会在下文产生遇敌，战斗初始化
                    string encounterCellPos = cell_Info.positionIdStr;
                    GetCurrentDungeon().encounterState.EncounterCellPos = cell_Info.positionIdStr;
                    break;
                }

                if (CheckChestInPosition(cell_Info.positionIdStr))
                {
                    GetCurrentDungeon().encounterState.ChestEncounter = true;
                    //说明该cell预计会在下文产生遇敌
                    string encounterCellPos = cell_Info.positionIdStr;
                    GetCurrentDungeon().encounterState.EncounterCellPos = cell_Info.positionIdStr;
                    break;
                }



            }


            //这一部分不能简单进行修改，需要每移动一个格子就进行一次判定
            foreach (var realRouteId in realRouteIds.Where(realRouteId => realRouteId != GetCurrentDungeon().allTeams[teamId].positionId))
            {
                // Each cell is costed against the exploration state from before the team enters
                // it, and only then is it explored. Costing the whole route after moving would
                // lose the unexplored discount. Cells equal to the starting position are skipped.
                routeCost += GetCurrentDungeon().currentDungeon.GetCell_Info(realRouteId).MovementCost;

                bool flag=GetCurrentDungeon().allTeams[teamId].MembersIdList.Contains(member =>
                    GetProperty(member).Contains(item => item.tags.Contains("DungeonExplorerRemoveExtraMovement")));
                
                if (!GetCurrentDungeon().currentDungeon.GetCell_Info(realRouteId).isExplored)
                {
                    if (flag || MemberExplorerSkillMixin.DodgeSkill(GameMgr.Get<IDungeonCityManager>(),teamId,out string str))
                    {
                        routeCost -= 1;
                    }
                    
                }
                //当在迷雾中移动，探索相邻区域是被允许的
                ExplorePosition(realRouteId);
                // Blocked cells next to each step are explored as well, so walls along the path
                // show up; open neighbours do not.
                foreach (var roundCell_Info in  GetNearbyCells(realRouteId).Where(nearbyCell => nearbyCell.isBlock))
                {
                    ExplorePosition(roundCell_Info.positionIdStr);
                }
                
            }

            // Position, movement and per-move needs are updated once for the whole move. Movement
            // may go below zero if the route cost more than was checked.
            UpdateTeamPosition(teamId, realRouteIds.Last());
            UpdateTeamMovement(teamId, -routeCost);
            UpdateTeamData(teamId, routeCost);
            return true;
        }
        realRouteIds = new List<string>();
        return false;
    }
    
    public void EncounterSettlement() {
        
        //只有需要遇敌并且当前处于地牢的情况下才会触发
        if (GetCurrentDungeon().encounterState.NeedEncounter)
        {
            // The record is copied into locals because the dialog callbacks below run later, after
            // ResetEncounterState at the end has cleared it.
            bool condition_Enemy=GetCurrentDungeon().encounterState.EnemyEncounter;
            bool condition_Surprise=GetCurrentDungeon().encounterState.SurpriseEncounter;
            bool condition_Chest=GetCurrentDungeon().encounterState.ChestEncounter;
            bool condition_SpecialBlock=GetCurrentDungeon().encounterState.SpecialBlockEncounter;
            string encounterPos=GetCurrentDungeon().encounterState.EncounterCellPos;
            string teamId = GetCurrentDungeon().encounterState.EncounterTeamId;
            // A special block is handled first, then an enemy, then a chest, and one call may open
            // several dialogs.
            if (condition_SpecialBlock == true)
            {
                Cell_Info.PassBlockEnum passBlockEnum = GetCurrentDungeon().currentDungeon.CellsInfo[encounterPos].PassBlockType;
                switch (passBlockEnum)
                {
                    case Cell_Info.PassBlockEnum.AbandonedCamp:
                    {
                        // Whether a camp has been searched is stored per cell. A new camp starts
                        // unsearched and offers rest, search or go on; a searched one offers only
                        // rest or go on.
                        if (GetCurrentDungeon().currentDungeon.CampExplored == null)
                        {
                            GetCurrentDungeon().currentDungeon.CampExplored = new Dictionary<string, bool>();
                        }

                        if (!GetCurrentDungeon().currentDungeon.CampExplored.ContainsKey(encounterPos))
                        {
                            GetCurrentDungeon().currentDungeon.CampExplored.Add(encounterPos,false);
                        }
                        if (GetCurrentDungeon().currentDungeon.CampExplored[encounterPos])
                        {
                            UIManager.Instance.Open("DungeonSpecialCellUI",0,"",
                                new DungeonSpecialCellUI.SpecialCellUIArg(Localization.Instance.GetText("DungeonCellMonoScript_LostCamp"), Localization.Instance.GetText("DungeonCityManager_CampWhatToDo"),null,new List<string>(){Localization.Instance.GetText("DungeonCityManager_Rest"),Localization.Instance.GetText("DungeonCityManager_GoAhead")},
                                    new List<Action>(){
                                        () =>
                                        {
                                            // Rest lowers mood by the table amount and fatigue by
                                            // its amount, with fatigue floored at 0. It also sets
                                            // the team's movement to 0.
                                            var recoveryMood=Data.Instance.TableAgent.GetInt("Base", "DungeonCampRecoverMood","Value");
                                            var recoveryFatigue=Data.Instance.TableAgent.GetInt("Base", "DungeonCampRecoverFatigue","Value");
                                            foreach (var memberId in GetCurrentDungeon().allTeams[teamId].MembersIdList.ToList())
                                            {//完成事件，高乐一下
                                                GameMgr.Get<IPeopleEvent>().RecoverMood(-recoveryMood,memberId, 1);
                                                GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Fatigue-= recoveryFatigue;
                                                GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Fatigue = Mathf.Max(0, GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Fatigue);
                                                GetCurrentDungeon().allTeams[teamId].CurrentMovement = 0;
                                            }
                                            UIManager.Instance.Open("DungeonSpecialCellUI",0,"",
                                                new DungeonSpecialCellUI.SpecialCellUIArg(Localization.Instance.GetText("DungeonCellMonoScript_LostCamp"),  string.Format(Localization.Instance.GetText("DungeonCityManager_RestEffect"),recoveryFatigue,recoveryMood),null,new List<string>(){Localization.Instance.GetText("DungeonCityManager_StartLater")},
                                                    new List<Action>(){
                                                        () =>
                                                        {

                                                        }}));
                                        },
                                        () =>
                                        {

                                        }}));
                        }
                        else
                        {
                            UIManager.Instance.Open("DungeonSpecialCellUI",0,"",
                                new DungeonSpecialCellUI.SpecialCellUIArg(Localization.Instance.GetText("DungeonCellMonoScript_LostCamp"), Localization.Instance.GetText("DungeonCityManager_CampWhatToDo"),null,new List<string>(){Localization.Instance.GetText("DungeonCityManager_Rest"),Localization.Instance.GetText("DungeonCityManager_FindItem"),Localization.Instance.GetText("DungeonCityManager_GoAhead")},
                                    new List<Action>(){
                                        () =>
                                        {
                                            var recoveryMood=Data.Instance.TableAgent.GetInt("Base", "DungeonCampRecoverMood","Value");
                                            var recoveryFatigue=Data.Instance.TableAgent.GetInt("Base", "DungeonCampRecoverFatigue","Value");
                                            foreach (var memberId in GetCurrentDungeon().allTeams[teamId].MembersIdList.ToList())
                                            {//完成事件，高乐一下
                                                GameMgr.Get<IPeopleEvent>().RecoverMood(-recoveryMood,memberId, 1);
                                                GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Fatigue-= recoveryFatigue;
                                                GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Fatigue = Mathf.Max(0, GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Fatigue);
                                                GetCurrentDungeon().allTeams[teamId].CurrentMovement = 0;
                                            }
                                            UIManager.Instance.Open("DungeonSpecialCellUI",0,"",
                                                new DungeonSpecialCellUI.SpecialCellUIArg(Localization.Instance.GetText("DungeonCellMonoScript_LostCamp"),  string.Format(Localization.Instance.GetText("DungeonCityManager_RestEffect"),recoveryFatigue,recoveryMood),null,new List<string>(){Localization.Instance.GetText("DungeonCityManager_StartLater")},
                                                    new List<Action>(){
                                                        () =>
                                                        {

                                                        }}));
                                        },
                                        () =>
                                        {
                                            // Searching marks the camp first, so it cannot be
                                            // searched twice. Rewards come from table strings of
                                            // the form id_count, and the team's movement becomes
                                            // 0.
                                            GetCurrentDungeon().currentDungeon.CampExplored[encounterPos] = true;
                                            
                                            //获取物资
                                            var stock = new StockInfo();
                                            string[] rewardStrArray=Data.Instance.TableAgent.GetStrings("DungeonBlockReward","AbandonedCamp","reward");
                                            var rd = new System.Random();
                                            foreach (var str in rewardStrArray)
                                            {
                                                int id = Convert.ToInt32(str.Split('_')[0]);
                                                // Reward id 1012 is kept only when rd.Next(0,99)
                                                // gives 0 or 1, a chance of 2 in 99.
                                                if (id == 1012&&rd.Next(0,99)>1)
                                                {
                                                    continue;
                                                }
                                                int count = Convert.ToInt32(str.Split('_')[1]);
                                                // Next(-count, count) excludes its upper bound, so
                                                // the count becomes anything from 0 to 2·count-1. A
                                                // listed 3 gives 0 to 5.
                                                count = count + rd.Next(-1 * count, count);
                                                stock.Add(id,count);
                                            }
                                            
                                            UIManager.Instance.Open("DungeonTrophyUI",2,"",new DungeonTrophyArgs(teamId, stock));
                                            GetCurrentDungeon().allTeams[teamId].CurrentMovement = 0;
                                        },
                                        () =>
                                        {

                                        }}));
                        }

                        
                        break;
                    }
                    case Cell_Info.PassBlockEnum.ColdWind:
                    {
                        // A team with no member wearing a DungeonWindMask gets the first message
                        // and the others get the second. Only a dialog opens; nothing changes
                        // here.
                        if (!GetCurrentDungeon().allTeams[teamId].MembersIdList.Contains( member=>GameMgr.Get<IPeopleManager>().GetPeopleByID(member).equipEffect.DungeonWindMask>0)&&GetCurrentDungeon().currentDungeon.CellsInfo[encounterPos].PassBlockType==Cell_Info.PassBlockEnum.ColdWind)
                        {
                            UIManager.Instance.Open("DungeonSpecialCellUI",0,"",
                                new DungeonSpecialCellUI.SpecialCellUIArg(Localization.Instance.GetText("DungeonCityManager_StrongWindTitle"), Localization.Instance.GetText("DungeonCityManager_StrongWindEffect1"),null,new List<string>(){Localization.Instance.GetText("DungeonCityManager_StrongWindBtn1")},
                                    new List<Action>(){
                                        () =>
                                        {

                                        }}));
                            break;
                        }
                        UIManager.Instance.Open("DungeonSpecialCellUI",0,"",
                            new DungeonSpecialCellUI.SpecialCellUIArg(Localization.Instance.GetText("DungeonCityManager_StrongWindTitle"), Localization.Instance.GetText("DungeonCityManager_StrongWindEffect2"),null,new List<string>(){Localization.Instance.GetText("DungeonCityManager_StringWindBtn2")},
                                new List<Action>(){
                                    () =>
                                    {

                                    }}));
                        break;
                    }
                    case Cell_Info.PassBlockEnum.MudBlock:
                    {
                        System.Random rd = new System.Random();
                        bool flag;
                        // The Base table's DungeonMudLostRate is a percent chance: 30 means rolls
                        // 0 to 29 of 0 to 99 cause a loss, and any other roll gives a gain.
                        flag=rd.Next(0,100)<Data.Instance.TableAgent.GetInt("Base","DungeonMudLostRate","Value");
                        
                        List<Items> lostItems = new List<Items>();
                        int numAllGood = 0;
                        if (flag)//流失道具
                        {
                            // On a loss, each member with items drops part of one random stack of
                            // theirs. Members without items are skipped.
                            foreach (var member in GetCurrentDungeon().allTeams[teamId].MembersIdList.ToList())
                            {
                                //这里有个调用查询背包道具的问题
                                List<Items> itemList = GetProperty(member).Where(item=>item.GoodsCout>0).ToList();
                                if (itemList.Count == 0)
                                {
                                    continue;
                                }
                                int r = rd.Next(0, itemList.Count);
                                // lc = ceil(stack/5) and rc = Next(-lc, lc), floored at 0, so the
                                // loss runs from 0 to lc-1. A stack of 12 gives lc 3, and six of
                                // the possible rolls give 0, 0, 0, 0, 1 or 2.
                                int lc = Mathf.CeilToInt(itemList[r].GoodsCout/5f);
                                int rc = rd.Next(-lc, lc);
                                rc = Mathf.Max(rc, 0);
                                GameMgr.Get<IItemManager>().DiscardPersonalGoods(itemList[r].ID,rc,member);
                                // A copy matching the item's kind is built only to show the lost
                                // amount. numAllGood counts plain items only, so losing only
                                // equipment, food or sources still leads to the no-loss message
                                // below.
                                if (GameMgr.Get<IItemManager>().GoodsIsEquip(itemList[r].ID))
                                {
                                    lostItems.Add(new Equip((Equip)itemList[r],rc));
                                }else if (GameMgr.Get<IItemManager>().GoodsIsFood(itemList[r].ID))
                                {
                                    lostItems.Add(new Food((Food)itemList[r],rc));
                                }
                                else if (GameMgr.Get<IItemManager>().GoodsIsSource(itemList[r].ID))
                                {
                                    lostItems.Add(new Source(itemList[r].ID,rc));
                                }
                                else
                                {
                                    lostItems.Add(new Items(itemList[r].ID, rc));
                                    numAllGood += rc;
                                }


                            }
                        }
                        else//沉淀
                        {
                            // On a gain, every member gets every reward line with its own random
                            // count. lostItems merges the amounts by ID for the summary.
                            string[] rewardStrArray=Data.Instance.TableAgent.GetStrings("DungeonBlockReward","MudBlock","reward");
                            foreach (var member in GetCurrentDungeon().allTeams[teamId].MembersIdList.ToList())
                            {
                                foreach (var str in rewardStrArray)
                                {
                                    int itemId = Convert.ToInt32(str.Split('_')[0]);
                                    int count = Convert.ToInt32(str.Split('_')[1]);
                                    int count_glitch = count + rd.Next(-1 * count, count);
                                    //当奖品中已经存在某一道具时，不添加，直接对应的数量累加
                                    if (lostItems.Contains(item => item.ID==itemId))
                                    {
                                        lostItems.Find(item => item.ID==itemId).GoodsCout += count_glitch;
                                    }
                                    else
                                    {
                                        lostItems.Add(new Items(itemId, count_glitch));
                                    }
                                    GameMgr.Get<IItemManager>().AddPersonalGoods(new Items(itemId,0),count_glitch,member);
                                }
                            }
                        }
                        //标准的开局不会走到这里
                        if (lostItems.Count==0)
                        {
                            UIManager.Instance.Open("DungeonSpecialCellUI",0,"",
                                new DungeonSpecialCellUI.SpecialCellUIArg(Localization.Instance.GetText("DungeonCellMonoScript_WetLand"), Localization.Instance.GetText("DungeonCityManager_WetLandEffect1"),null,new List<string>(){Localization.Instance.GetText("DungeonCityManager_GoAhead")}, new List<Action>(){
                                    () =>
                                    {

                                    }}));
                            break;
                        }
                        if (flag && numAllGood<=0)
                        {
                            UIManager.Instance.Open("DungeonSpecialCellUI",0,"",
                                new DungeonSpecialCellUI.SpecialCellUIArg(Localization.Instance.GetText("DungeonCellMonoScript_WetLand"), Localization.Instance.GetText("DungeonCityManager_WetLandEffext2"),null,new List<string>(){Localization.Instance.GetText("DungeonCityManager_GoAhead")}, new List<Action>(){
                                    () =>
                                    {

                                    }}));
                            break;
                        }
                        // Each entry with a positive count is written as name×count plus the
                        // separator, and the last two characters of the text are removed
                        // afterwards.
                        var lostItemsStr = new StringBuilder(10);
                        foreach (var item in lostItems)
                        {
                            if (item.GoodsCout > 0)
                            {
                                lostItemsStr.Append(item.Name +"×"+ item.GoodsCout + Localization.Instance.GetText("Common_Comma"));
                            }
                        }
                        string result=lostItemsStr.ToString();
                        if (result.Length >= 2)
                        {
                            result=result.Remove(result.Length-2,2);
                        }
                        
                        UIManager.Instance.Open("DungeonSpecialCellUI",0,"",
                            new DungeonSpecialCellUI.SpecialCellUIArg(Localization.Instance.GetText("DungeonCellMonoScript_WetLand"), string.Format(Localization.Instance.GetText("DungeonCityManager_WetLandEffext3"),flag?Localization.Instance.GetText("Key_Lost"):Localization.Instance.GetText("Key_Gain"),result),null,new List<string>(){Localization.Instance.GetText("Confirm_ZhiDaoLe")}, new List<Action>(){
                                () =>
                                {

                                }}));
                        break;
                    }
                    case Cell_Info.PassBlockEnum.LavaBlock:
                    {
                        // Option one takes 1 movement, floored at 0. Option two gives
                        // rd.Next(0,10) > 1, an 8 in 10 chance that one random member gets
                        // PeopleState 1, with HurtTime not set.
                        UIManager.Instance.Open("DungeonSpecialCellUI",0,"",
                            new DungeonSpecialCellUI.SpecialCellUIArg(Localization.Instance.GetText("DungeonCityManager_GeothermalFieldTitle"), Localization.Instance.GetText("DungeonCityManager_GeothermalFieldConfirm"),null,new List<string>(){Localization.Instance.GetText("DungeonCityManager_GeothermalFieldBtn1"),Localization.Instance.GetText("DungeonCityManager_GeothermalFieldBtn2")}, new List<Action>(){
                                () =>
                                {
                                    GetCurrentDungeon().allTeams[teamId].CurrentMovement = System.Math.Max(0, GetCurrentDungeon().allTeams[teamId].CurrentMovement-1);
                                    UIManager.Instance.Open("DungeonSpecialCellUI",0,"",
                                        new DungeonSpecialCellUI.SpecialCellUIArg(Localization.Instance.GetText("DungeonCityManager_GeothermalFieldTitle"), Localization.Instance.GetText("DungeonCityManager_GeothermalFieldEffect1"),null,new List<string>(){Localization.Instance.GetText("DungeonCityManager_GeothermalFieldEffect1Btn")}, new List<Action>(){
                                            () =>
                                            {

                                            }}));
                                },
                                () =>
                                {
                                    System.Random rd=new System.Random();
                                    if (rd.Next(0,10)>1)
                                    {
                                        List<int> members= GetCurrentDungeon().allTeams[teamId].MembersIdList;
                                        int r=rd.Next(0,members.Count);
                                        GameMgr.Get<IPeopleManager>().GetPeopleByID(members[r]).PeopleState = 1;
                                        UIManager.Instance.Open("DungeonSpecialCellUI",0,"",
                                            new DungeonSpecialCellUI.SpecialCellUIArg(Localization.Instance.GetText("DungeonCityManager_GeothermalFieldTitle"), string.Format(Localization.Instance.GetText("DungeonCityManager_GeothermalFieldEffect2"),GameMgr.Get<IPeopleManager>().GetPeopleByID(members[r]).Name),null,new List<string>(){Localization.Instance.GetText("DungeonCityManager_GeothermalFieldEffect2Btn")}, new List<Action>(){
                                                () =>
                                                {

                                                }}));
                                    }
                                    else
                                    {
                                        UIManager.Instance.Open("DungeonSpecialCellUI",0,"",
                                            new DungeonSpecialCellUI.SpecialCellUIArg(Localization.Instance.GetText("DungeonCityManager_GeothermalFieldTitle"), Localization.Instance.GetText("DungeonCityManager_GeothermalFieldEffect3"),null,new List<string>(){Localization.Instance.GetText("Confirm_Good")}, new List<Action>(){
                                                () =>
                                                {

                                                }}));
                                    }

                                }}));
                        break;
                    }
                    case Cell_Info.PassBlockEnum.RoadObstacle:
                    {
                        UIManager.Instance.Open("DungeonSpecialCellUI",0,"",
                            new DungeonSpecialCellUI.SpecialCellUIArg(Localization.Instance.GetText("DungeonCityManager_BrokenRoadTitle"), Localization.Instance.GetText("DungeonCityManager_BrokenRoadDiscribe"),null,new List<string>(){Localization.Instance.GetText("DungeonCityManager_BrokenRoadBtn")}, new List<Action>(){
                                () =>
                                {

                                }}));
                        break;
                    }
                    default:
                    {

                        break;
                        
                    }
                }
                
            }
            
            if (condition_Enemy==true)
            {
                // On a surprise, the first member with ActiveBattle uses it up; Exists stops at
                // the first match, so only one member's flag is spent. The value is read, changed
                // and written back into MemberAdditions.
                bool trigger = false;
                //应激反应，准备战斗
                if (condition_Surprise)
                {
                    //判定没有起到效果之后再来判定指引，免得吃两次消耗
                    trigger = GetCurrentDungeon().allTeams[teamId].MembersIdList.Exists(memberId =>
                    {
                        if (GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().MemberAdditions[memberId].ActiveBattle)
                        {
                            MemberAddition temp = GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().MemberAdditions[memberId];
                            temp.ActiveBattle = false;
                            GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().MemberAdditions[memberId] = temp;
                            return true;
                        }

                        return false;
                    });
                }

                // Only when no member's ActiveBattle applied is a carried item 9081 looked for.
                // Its GoodsCout is lowered on the item object directly, not through the item
                // manager.
                bool useCake = false;
                //应激反应没用，消耗突然礼盒
                if (!trigger && condition_Surprise)
                {
                    //判定失败之后才来判定是否使用礼盒
                    useCake = GetCurrentDungeon().allTeams[teamId].MembersIdList.Contains(memberId => GetProperty(memberId).Contains(
                        (Predicate<Items>)((item) =>
                        {
                            // ID 9081 由策划提供
                            if (item.ID != 9081)
                            {
                                return false;
                            }
                            item.GoodsCout--;
                            return true;

                        })
                    ));
                    
                }
                
                // The battle counts as a surprise only when neither answer above applied.
                GameMgr.Get<IDungeonBattleManager>().StartDungeonBattle(teamId, encounterPos,
                    condition_Surprise && !trigger && !useCake, trigger,useCake);//第三个参数代表是否是突然遇敌，触发应激反应的会判定为非突然遇敌
            }

            if (condition_Chest == true)
            {
                // A chest first shows a notice, then opens the reward screen on confirm. Empty
                // chests are removed later by UpdateChest.
                UIManager.Instance.Open("DialogWindowUI", 2, "",
                    new DialogWindowUI.DialogWindowUIArg("Common_Inform",Localization.Instance.GetText("DungeonCityManager_ItemBox"),null,"Common_Confirm", () => {
                        UIManager.Instance.Open("DungeonTrophyUI",2,"",
                            new DungeonTrophyArgs(teamId, GetCurrentDungeon().currentDungeon.Chests[encounterPos].Reward));
                    }));
            }
        }
        
        // The record is cleared on every call, even when no encounter was needed.
        GetCurrentDungeon().encounterState.ResetEncounterState();
    }

    
    /// <summary>
    /// 更新队伍的位置
    /// </summary>
    /// <param name="teamId"></param>
    /// <param name="newPos"></param>
    private void UpdateTeamPosition(string teamId,string newPos) {
        GetCurrentDungeon().allTeams[teamId].positionId = newPos;
    }
    /// <summary>
    /// 更新队伍的行动力
    /// </summary>
    /// <param name="teamId"></param>
    /// <param name="changeValue"></param>
    private void UpdateTeamMovement(string teamId,int changeValue)
    {
        GetCurrentDungeon().allTeams[teamId].CurrentMovement += changeValue;
    }
    /// <summary>
    /// 更新队伍的相关信息，添加地牢饥饿和地牢疲劳
    /// </summary>
    /// <param name="teamId"></param>
    private void UpdateTeamData(string teamId,int routeCost)
    {
        // Applies one move's needs to every member, however many cells the move covered.
        foreach (var member in GetCurrentDungeon().allTeams[teamId].MembersIdList)
        {
            // DungeonExtraUsed is a percent: 50 gives 0.5.
            float extraRate = Data.Instance.TableAgent.GetInt("Base", "DungeonExtraUsed","Value") / 100f;
            
            var r_member = GameMgr.Get<IPeopleManager>().GetPeopleByID(member);
            // Members with Machine status gain no hunger or thirst, but still gain fatigue and
            // mood.
            if (!r_member.characterEffect.SpecialEffect.status.Contains(Game.Enum.Status.Machine))
            {
                if (r_member.Hungry<HardCode.Get_People_Hungry_Max(r_member))
                {
                    // Hunger rises only while below the maximum. The per-move amount is scaled by
                    // extraRate only for a member wearing cold-proof clothing in a dungeon of
                    // DungeonType 3. Example: 4 per move at 50% gives 2.
                    r_member.Hungry += (int)(Data.Instance.TableAgent.GetInt("Base", "DungeonHungerPerMove", "Value")*(r_member.equipEffect.DungeonColdProofClothing>0? _currentDungeonData.currentDungeon.DungeonType==3?extraRate:1f:1f));
                    // Reaching the maximum caps hunger and sets HungryTime to now.
                    if (r_member.Hungry >= HardCode.Get_People_Hungry_Max(r_member))
                    {
                        r_member.Hungry = Mathf.Min(r_member.Hungry, HardCode.Get_People_Hungry_Max(r_member));
                        //饥饿时间重置
                        r_member.HungryTime = GameMgr.Get<IGameTimer>().GetNow();
                    }
                }
                
                //口渴值在所有地牢的情况下都会增加，但是只有所处的地牢为炎热城市地牢时才会减少
                if (r_member.Thirsty<HardCode.Get_People_Thirsty_Max(r_member))
                {
                    // Thirst uses the same rule, with hot-proof clothing and DungeonType 1.
                    r_member.Thirsty += (int)(Data.Instance.TableAgent.GetInt("Base", "DungeonThirstyPerMove","Value")*(r_member.equipEffect.DungeonHotProofClothing>0? _currentDungeonData.currentDungeon.DungeonType==1?extraRate:1f:1f));
                    if (r_member.Thirsty >= HardCode.Get_People_Thirsty_Max(r_member))
                    {
                        r_member.Thirsty = Mathf.Min(r_member.Thirsty, HardCode.Get_People_Thirsty_Max(r_member));
                        r_member.ThirstyTime = GameMgr.Get<IGameTimer>().GetNow();
                    }
                }
            }

            
                
            
            //疲劳值在所有地牢中都会增加
            r_member.Fatigue += Data.Instance.TableAgent.GetInt("Base", "DungeonFatiguePerMove", "Value");
            r_member.Fatigue = Mathf.Min(r_member.Fatigue, HardCode.Get_People_Fatigue_Max(r_member));

            //压力
            float skillBonusRate = 1f;
            if (MemberExplorerSkillMixin.ChatterboxSkill(GameMgr.Get<IDungeonCityManager>(), teamId, out string str))
            {
                skillBonusRate = Data.Instance.TableAgent.GetInt("DungeonSkill","5","Value") / 100f;
            }
            // Mood gain is the Base table's DungeonMoodPerMove × extraRate when DungeonType is 2,
            // × the Chatterbox bonus, then cut down to a whole number and capped. Example: 6 × 1.5
            // × 0.5 = 4.5, which becomes 4.
            r_member.Mood += (int)(Data.Instance.TableAgent.GetInt("Base", "DungeonMoodPerMove","Value")*(_currentDungeonData.currentDungeon.DungeonType==2?extraRate:1f)*skillBonusRate);
            r_member.Mood = Mathf.Min(r_member.Mood, HardCode.Get_People_Mood_Max(r_member));
        }
        
        // After the updates, one hint lists every member's name.
        StringBuilder strBuilder=new StringBuilder(10);
        foreach (var memberId in GetCurrentDungeon().allTeams[teamId].MembersIdList)
        {
            strBuilder.Append(GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Name + Localization.Instance.GetText("Common_Comma"));
        }
        string message = strBuilder+Localization.Instance.GetText("DungeonCityManager_AddNegative");
        IxraTor.Core.MessageManager.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(message));
        
        strBuilder.Clear();

    }

    /// <summary>
    /// 队伍撤退,撤退到该位置附近的探寻过的位置
    /// </summary>
    /// <param name="teamId"></param>
    public bool TryRetreatTeam(string teamId)
    {
        // Fails, leaving the team where it is, when its cell has no reachable neighbours.
        if (GetNearbyReachableCell(GetCurrentDungeon().allTeams[teamId].positionId).Count > 0)
        {
            List<Cell_Info> cell_Infos = new List<Cell_Info>(GetNearbyReachableCell(GetCurrentDungeon().allTeams[teamId].positionId));

            //有怪物或队伍的位置不能撤退，且必须探索过
            for (int i = cell_Infos.Count - 1; i >= 0; i--)
            {
                // Neighbours holding an enemy or a team, or not yet in exploredCells, are removed.
                // The loop runs backwards so removals do not skip entries.
                if (CheckEnemyInPosition(cell_Infos[i].positionIdStr) || CheckTeamInPosition(cell_Infos[i].positionIdStr)
                    || !GetCurrentDungeon().currentDungeon.exploredCells.Contains(cell_Infos[i].positionIdStr))
                {
                    cell_Infos.Remove(cell_Infos[i]);
                }
            }

            int randomResult = UnityEngine.Random.Range(0, cell_Infos.Count);
            // The team moves to a random candidate and its movement drops to 0. With no candidate
            // it is sent to the start cell instead, and the method still returns true.
            if (cell_Infos.Count!=0)
            {
                UpdateTeamPosition(teamId,cell_Infos[randomResult].positionIdStr);
                UpdateTeamMovement(teamId,-GetCurrentDungeon().allTeams[teamId].CurrentMovement);
                MessageManager.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI);
                return true;
            }
            else
            {
                Debug.LogError("你告诉我你是怎么到这个位置来的？");
                UpdateTeamPosition(teamId,DungeonFunc.GetStartCell_Id(GetCurrentDungeon().currentDungeon.dungeonId));
                UpdateTeamMovement(teamId,-GetCurrentDungeon().allTeams[teamId].CurrentMovement);
                MessageManager.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI);
                return true;
            }
        }
        else
        {
            Debug.LogError("你告诉我你是怎么到这个位置来的？");
            return false;
        }
    }



    private void RecoverMemberSkill(string teamId)
    {
        // Moves each member through a turn cycle: OverWork from the last turn is cleared, a skill
        // used this turn becomes OverWork for the next turn, and FreeSkillUsed resets. OverWork
        // must be cleared before it is set again, or the new value would be lost at once.
        foreach (var memberId in GetCurrentDungeon().allTeams[teamId].MembersIdList)
        {
            MemberAddition temp = GetCurrentDungeon().MemberAdditions[memberId];
            if (temp.OverWork)
            {
                temp.OverWork = false;
            }
            
            if (temp.AlreadyUsed)
            {
                temp.OverWork = true;
                temp.AlreadyUsed = false;
            }

            if (temp.FreeSkillUsed)
            {
                temp.FreeSkillUsed = false;
            }
            // The changed value is written back into MemberAdditions.
            GetCurrentDungeon().MemberAdditions[memberId] = temp;
        }
    }

    /// <summary>
    /// 为队伍恢复结算的行动力
    /// </summary>
    /// <param name="teamId"></param>
    private void RecoverTeamMovement(string teamId)
    {
        // Sets the team's movement for a new turn. Leftover movement is dropped, not added.
        int attentionValue=0;
        int bodyValue = 99;
        int mostAttention=0;
        int skillBonus = 0;
        float masterBonus = 1f;
        
        foreach (var item in GetCurrentDungeon().allTeams[teamId].MembersIdList.Select(memberID => GameMgr.Get<IPeopleManager>().GetPeopleByID(memberID)))
        {
            int state=item.PeopleState;
            // A member whose PeopleState is not 0 counts with half Body, using integer division: 9
            // becomes 4.
            int body =item.Body / (state==0 ? 1 : 2);
            //由最高attention决定
            if (item.Attention > mostAttention)
            {
                // attentionValue comes from the single highest Attention as Attention/10 + 1, so
                // 52 gives 6.
                attentionValue = item.Attention / 10 + 1;
                mostAttention = item.Attention;
            }
            // bodyValue keeps the lowest Body. The starting 99 is left only when the team has no
            // members.
            bodyValue = body < bodyValue ? body : bodyValue;


            MemberAddition memberInfo = GetCurrentDungeon().MemberAdditions[item.PeopleID];
            
            
            // Any member who used a skill this turn sets one penalty equal to the DungeonSkill
            // table's row "0". It is set, not added per member. RecoverMemberSkill clears
            // AlreadyUsed later in NextTurn, so it must run after this.
            if (memberInfo.AlreadyUsed)
            {
                skillBonus=-1 * Data.Instance.TableAgent.GetInt("DungeonSkill", "0", "Value");
            }
            
            //设置最近一次的全员同样的技能
            if (MemberExplorerSkillMixin.LonerSkill(GameMgr.Get<IDungeonCityManager>(), teamId, out string str))
            {
                masterBonus = Data.Instance.TableAgent.GetInt("DungeonSkill","2","Value") / 100f;
            }
            

        }

        
        
        // MaxMovement = round((attention + body) × masterBonus). Example: attention 6, body 5 and
        // a Loner value of 120 give 11 × 1.2 = 13.2, which rounds to 13. Math.Round rounds halves
        // to even, so 12.5 gives 12.
        GetCurrentDungeon().allTeams[teamId].MaxMovement = (int)Math.Round(((attentionValue + bodyValue) * masterBonus), 0);
        GetCurrentDungeon().allTeams[teamId].CurrentMovement = GetCurrentDungeon().allTeams[teamId].MaxMovement + skillBonus;
    }
    #region enemyManage
    
    /// <summary>
    /// 判断某Position是否有队伍
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    private bool CheckTeamInPosition(string position)
    {
        // Same test as CheckCellOccupiedByTeam, used while choosing retreat cells.
        bool flag = false;
        foreach (var item in GetCurrentDungeon().allTeams.Values)
        {
            if (item.positionId==position)
            {
                flag = true;
                break;
            }
        }
        return flag;
    }

    /// <summary>
    /// xls的制表方法，尝试在Enemy地图上放置怪物
    /// </summary>
    /// <param name="position"></param>
    /// <param name="enemyTeamType"></param>
    /// <returns></returns>
    public bool TryGenerateEnemy(string position,EnemyTeamType enemyTeamType)
    {
        // A new enemy team is refused on the start cell, on a blocked cell, on a chest or elite
        // cell, and where an enemy already stands. position must be a key of CellsInfo.
        if (GetCurrentDungeon()!=null)
        {
            //在该位置生成一个队伍
            //确保出生点上不会生成
            if (DungeonFunc.GetStartCell_Id(GetCurrentDungeon().currentDungeon.dungeonId)!=position)
            {
                //非障碍位置生成
                if (!GetCurrentDungeon().currentDungeon.CellsInfo[position].isBlock&&!GetCurrentDungeon().currentDungeon.CellsInfo[position].IsChestOrElite)
                {
                    if (!GetCurrentDungeon().allEnemyUnits.ContainsKey(position))
                    {
                        // The enemy team gets the dungeon's difficulty first, then its type from
                        // InitEnemyTeam.
                        GetCurrentDungeon().allEnemyUnits.Add(position, new EnemyTeam(position,GetCurrentDungeon().currentDungeon.difficulty));
                        GetCurrentDungeon().allEnemyUnits[position].InitEnemyTeam(enemyTeamType);
                        return true;

                    }
                    else
                    {
                        Debug.LogWarning("有两只以上的敌人生成在同一位置");

                    }
                }
                else
                {
                    Debug.LogWarning("障碍内不能生成敌人");
                }
            }
            else
            {
                Debug.LogWarning("出生点不能生成敌人");
            }
        }
        Debug.LogWarning("当前没有地牢，不能生成敌人");
        return false;
    }

    public bool TryGenerateAllEnemyTeams(List<string> pos, List<EnemyTeamType> enemyTeamType)
    {
        return false;
    }
    /// <summary>
    /// xls的制表方法，尝试在Enemy地图上移除怪物
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public bool TryRemoveEnemy(string position)
    {
        // Enemies are keyed by position, so removal is a single key removal.
        if (GetCurrentDungeon().allEnemyUnits.ContainsKey(position))
        {
            GetCurrentDungeon().allEnemyUnits.Remove(position);
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// 返回所有可生成enemy的区域
    /// </summary>
    /// <returns></returns>
    private List<string> GetAllPositionCanGenerateEnemy()
    {
        // Lists every cell except the start cell, blocked cells and chest or elite cells;
        // UniqueAdd keeps each id once.
        List<string> result = new List<string>();
        
        //非出生点，非挡路，非精锐
        foreach (var valuePair in GetCurrentDungeon().currentDungeon.CellsInfo)
        {
            if (valuePair.Key!=DungeonFunc.GetStartCell_Id(GetCurrentDungeon().currentDungeon.dungeonId))
            {
                if (!valuePair.Value.isBlock&&!valuePair.Value.IsChestOrElite)
                {
                    result.UniqueAdd(valuePair.Key);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// 在场景中生成普通怪
    /// </summary>
    private void InitCommonEnemyUnits()
    {
        // The enemy count is the cell count divided by the Base table's DungeonCellPerEnemy, using
        // integer division: 100 cells at 12 per enemy give 8. There must be at least that many
        // free cells, because each enemy takes one without replacement.
        int enemyNumber = GetCurrentDungeon().currentDungeon.CellsInfo.Count / Data.Instance.TableAgent.GetInt("Base", "DungeonCellPerEnemy","Value");
        int difficultyValue = GetCurrentDungeon().currentDungeon.difficulty;

        float levelAddRate =  Data.Instance.TableAgent.GetInt("Base", "DungeonDifficultyRate","Value")/100f;
        float humanRate = GetCurrentDungeon().currentDungeon.HumanRate/100f;
        
        //生成指定类型指定个数的敌人字典
        List<EnemyTeamType> enemyTeamTypes=new List<EnemyTeamType>();
        
        //生成多个怪物的类型,总数和怪物数量一样
        for (int i = 0; i < enemyNumber; i++)
        {
            EnemyTeamType temp = new EnemyTeamType();
            // The first part of the list gets the full difficulty level and the rest one level
            // lower, floored at 0. With 8 enemies and a rate of 50%, indexes 0 to 2 (1/8 to 3/8)
            // are below 0.5; index 3 gives exactly 0.5, which is not below it.
            if ((i+1)/(float)enemyNumber < levelAddRate)
            {
                temp.level = Mathf.Max(difficultyValue,0);
            }
            else
            {
                temp.level = Mathf.Max(difficultyValue-1,0);
            }

            // HumanRate uses the same ordering, so the first HumanRate percent of the list are
            // human.
            if ((i+1)/(float)enemyNumber < humanRate)
            {
                temp.isHuman = true;
            }
            else
            {
                temp.isHuman = false;
            }
            
            temp.GetRandomStyle();
            enemyTeamTypes.Add(temp);
            Debug.Log(temp.isHuman);
        }

        //选择所有可放置的Position
        List<string> positions = new List<string>();
        List<string> allpositions = new List<string>(GetAllPositionCanGenerateEnemy());
        for (int i = 0; i < enemyNumber; i++)
        {
            // Each cell is drawn at random and removed, so no two enemies share a cell. Pairing
            // types with cells in order therefore does not group by level on the map.
            int r = Random.Range(0, allpositions.Count);
            positions.Add(allpositions[r]);
            allpositions.RemoveAt(r);
        }
        
        //将队伍和Position一一进行排布
        for (int i = 0; i < positions.Count; i++)
        {
            // A refusal from TryGenerateEnemy is logged and the rest are still placed.
            if (!TryGenerateEnemy(positions[i], enemyTeamTypes[i]))
            {
                UnityEngine.Debug.LogError("生成敌方单位发生错误"+positions[i]);
            }
        }
    }

    /// <summary>
    /// 判断某Position是否有敌人信息
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    private bool CheckEnemyInPosition(string position)
    {
        return GetCurrentDungeon().allEnemyUnits.ContainsKey(position);
    }
    /// <summary>
    /// 判断某Position是否有宝箱或精英信息
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    private bool CheckChestInPosition(string position)
    {
        return GetCurrentDungeon().currentDungeon.Chests.ContainsKey(position);
    }

    /// <summary>
    /// 判断某Position是否有特殊地格
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    private bool CheckSpecialBlockInPosition(string position)
    {
        // Cells whose special block is RoadObstacle do not count, so they do not stop a move in
        // TryMoveTeamUpdate.
        return GetCurrentDungeon().currentDungeon.SpecialBlocks.ContainsKey(position)&&GetCurrentDungeon().currentDungeon.SpecialBlocks[position]!=Cell_Info.PassBlockEnum.RoadObstacle;
    }
    #endregion
    
    #region exploreModule
    
    
    /// <summary>
    /// 队伍进行定点探索（随机探索，通常用于初始化和冲锋）
    /// </summary>
    /// <param name="teamId"></param>
    public void TeamExplore(string teamId)
    {
        // The reveal radius is the team's ExploreAbility, plus 1 when a member carries a
        // DungeonLight item or wears DungeonLight equipment. Both together still add only 1.
        int exploreRange = GetCurrentDungeon().allTeams[teamId].ExploreAbility;
        //刀疤局特判，拥有特殊道具提高或固定探索范围
        if (GetCurrentDungeon().allTeams[teamId].MembersIdList.Contains(member => GetProperty(member).Contains(item=>item.tags.Contains("DungeonLight"))) || GetCurrentDungeon().allTeams[teamId].MembersIdList.Contains(memberId =>GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).equipEffect.DungeonLight>0))
        {
            exploreRange += 1;
        }
        // Every cell in the diamond is revealed, walls or not. A radius of 3 covers up to 25
        // cells, and each ExplorePosition call scans all of CellsInfo again.
        List<string> positions=GetCellsInRange(GetCurrentDungeon().allTeams[teamId].positionId, exploreRange);
        foreach (var pos in positions)
        {
            //设置探索标签
            ExplorePosition(pos);
        }
        
    }

    /// <summary>
    /// 队伍随机几率探索,在每次队伍行动后检查
    /// </summary>
    /// <param name="teamId"></param>
    private void TeamSearchByChance(string teamId)
    {
        // Random.Range(1,100) gives 1 to 99, so an ExploreChance of 30 succeeds 30 times in 99,
        // and 99 or more always succeeds. On success a dialog names the captain.
        if (UnityEngine.Random.Range(1, 100) <= GetCurrentDungeon().allTeams[teamId].ExploreChance)
        {
            TeamExplore(teamId);
            UIManager.Instance.Open("DialogWindowUI", 0, "",
                new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                    string.Format(Localization.Instance.GetText("DungeonCityManager_TeamScout"),
                        GameMgr.Get<IPeopleManager>().GetPeopleByID(GetCurrentDungeon().allTeams[teamId].CaptainId)
                            .Name), null, Localization.Instance.GetText("DungeonCityManager_OK"), null, -1));
        }
    }

    /// <summary>
    /// 队伍主动进行侦查行动
    /// </summary>
    /// <param name="teamId"></param>
    public void TeamInitiativeExplore(string teamId)
    {
        // The cost starts from the Base table's DungeonExploreCost. CarpetSearch, which is not
        // given the team id, sets it to 1, and HawkEye then subtracts the DungeonSkill table's row
        // "4". Cost 3 with both and a row value of 1 becomes 0.
        int exploreCost=Data.Instance.TableAgent.GetInt("Base", "DungeonExploreCost", "Value");
        
        if (MemberExplorerSkillMixin.CarpetSearchSkill(GameMgr.Get<IDungeonCityManager>(), out string str))
        {
            exploreCost = 1;
        }
        //探知行动力补正
        if (MemberExplorerSkillMixin.HawkEyeSkill(GameMgr.Get<IDungeonCityManager>(), teamId, out str))
        {
            exploreCost-= Data.Instance.TableAgent.GetInt("DungeonSkill","4","Value");
        }

        // The scout is refused when movement is below the cost, or when the team stands on a
        // ColdWind cell with no wind mask. Nothing is spent in either case.
        if (GetCurrentDungeon().allTeams[teamId].CurrentMovement<exploreCost)
        {
            UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform", "Key_LackActPoint",null,"Confirm_HaoBa",null,-1));
            return;
        }

        //应对强风
        if (!GetCurrentDungeon().allTeams[teamId].MembersIdList.Contains( memberId=>GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).equipEffect.DungeonWindMask>0)&&GetCurrentDungeon().currentDungeon.CellsInfo[GetCurrentDungeon().allTeams[teamId].positionId].PassBlockType==Cell_Info.PassBlockEnum.ColdWind)
        {
            UIManager.Instance.Open("DialogWindowUI",0,"",new DialogWindowUI.DialogWindowUIArg("Common_Inform",Localization.Instance.GetText("DungeonCityManager_WindCantScout"),null,"Confirm_HaoBa",null,-1));
            return;
        }

        GetCurrentDungeon().allTeams[teamId].CurrentMovement -= exploreCost;
        TeamExplore(teamId);
        MessageManager.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI);
    }

    



    /// <summary>
    /// 直接探索某位置
    /// </summary>
    /// <param name="position"></param>
    public void ExplorePosition(string position)
    {
        //已经设置的直接返回，否则更新信息
        if (!GetCurrentDungeon().currentDungeon.exploredCells.Contains(position))
        {
            // The Contains check keeps each position in exploredCells once.
            GetCurrentDungeon().currentDungeon.exploredCells.Add(position);
        }

        // Syncing runs on every call, so the isExplored flags always match exploredCells. Flags
        // are only ever set to true, never cleared.
        UpdateDungeonExploration();
    }
    
    /// <summary>
    /// 根据地牢的已探索区域，更新区域能见度
    /// </summary>
    private void UpdateDungeonExploration()
    {
        // Copies exploredCells into each Cell_Info.isExplored by scanning every cell.
        foreach (KeyValuePair< string,Cell_Info> cellInfo in GetCurrentDungeon().currentDungeon.CellsInfo)
        {
            if (GetCurrentDungeon().currentDungeon.exploredCells.Contains(cellInfo.Key))
            {
                cellInfo.Value.isExplored = true;
            }
        }
    }

    #endregion

    /// <summary>
    /// 以回合计算时间并驱动相关系统运转
    /// </summary>
    public void NextTurn()
    { 
        //记录回合次数
        GetCurrentDungeon().ExploreTurn += 1;

        //只会检查是否离队
        CheckDungeonState(true);
        // The turn counter goes up first, so the forced-retreat test already uses the new turn.
        // Keys are copied because the run state can change during the loop. For each team,
        // movement is restored before the skill reset because it reads AlreadyUsed, which
        // RecoverMemberSkill clears.
        foreach (var teamId in GetCurrentDungeon().allTeams.Keys.ToList())
        {
            //行动力恢复，探索任务自动进行
            RecoverTeamMovement(teamId);
            //有概率探索
            TeamSearchByChance(teamId);
            
            //队伍技能重置 必须重置于队伍状态归零之前
            RecoverMemberSkill(teamId);
            
            //饥饿触发进食
            foreach (var memberId in GetCurrentDungeon().allTeams[teamId].MembersIdList)
            {
                // Auto-eating starts at 70% of the hunger maximum: with a maximum of 100, a Hungry
                // of 70 triggers it.
                if (GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Hungry >= HardCode.Get_People_Hungry_Max(GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId))*0.7f)
                {
                    //查找食物
                    if (GetPropertyFood(memberId).Count>0)
                    {
                        List<Items> foodList = GetPropertyFood(memberId);
                        //好吃的

                        foodList.Sort((a, b) =>
                        {
                            // Items that are not Food objects get missing HungryReduce and
                            // MoodReduce keys written as 0 into their own dictionaries, so the
                            // sort leaves lasting entries behind.
                            var foodA = a as Food;
                            var foodB = b as Food;

                            float aHungry;
                            float bHungry;
                            float aMood;
                            float bMood;
                            //筛选饥饿恢复效果
                            if (foodA == null)
                            {
                                if (!a.Characteristic.ContainsKey("HungryReduce"))
                                {
                                    a.Characteristic.Add("HungryReduce", 0);
                                }

                                if (!a.Characteristic.ContainsKey("MoodReduce"))
                                {
                                    a.Characteristic.Add("MoodReduce", 0);
                                }

                                aHungry = a.Characteristic["HungryReduce"];
                                aMood = a.Characteristic["MoodReduce"];

                            }
                            else
                            {
                                aHungry = foodA.HungryReduce;
                                aMood = foodA.MoodReduce;
                            }

                            //筛选饥饿恢复效果
                            if (foodB == null)
                            {
                                if (!b.Characteristic.ContainsKey("HungryReduce"))
                                {
                                    b.Characteristic.Add("HungryReduce", 0);
                                }

                                if (!b.Characteristic.ContainsKey("MoodReduce"))
                                {
                                    b.Characteristic.Add("MoodReduce", 0);
                                }

                                bHungry = b.Characteristic["HungryReduce"];
                                bMood = b.Characteristic["MoodReduce"];

                            }
                            else
                            {
                                bHungry = foodB.HungryReduce;
                                bMood = foodB.MoodReduce;
                            }

                            //优先食用自动进食限定的食物
                            if ((foodA == null) != (foodB == null))
                            {
                                // Sort order: Food objects come before plain items, then item 1007
                                // before others, then the mood and hunger values decide.
                                return (foodA == null).CompareTo((foodB == null));
                            }
                            
                            if ((a.ID == 1007) != (b.ID == 1007))
                            {
                                return -(a.ID == 1007).CompareTo(b.ID == 1007);
                            }

                            // With equal mood the smaller hunger value comes first. When both are
                            // non-negative the smaller mood value comes first, so 5 beats 10. When
                            // both are negative the one nearer zero comes first, so -2 beats -5. A
                            // non-negative value always beats a negative one.
                            if (aMood == bMood)
                            {
                                return aHungry.CompareTo(bHungry);
                            }else if (aMood>=0 && bMood >= 0)
                            {
                                return aMood.CompareTo(bMood);
                            }
                            else if(aMood<0 && bMood < 0)
                            {
                                return -aMood.CompareTo(bMood);
                            }

                            return (aMood < 0).CompareTo((bMood < 0));
                        });
                        // Only the first food after sorting is tried, and one unit is discarded
                        // only when eating succeeds.
                        if (TryPersonEatFood(memberId,foodList[0]))
                        {
                            GameMgr.Get<IItemManager>().DiscardPersonalGoods(foodList[0].ID,1,memberId);
                            AudioControl.Instance.PlaySound("Event/Eat");
                        }
                    }
                    else
                    {
                        IxraTor.Core.MessageManager.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(
                            string.Format(Localization.Instance.GetText("DungeonCityManager_HungryNoFood"),GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Name)));
                    }
                }
                
                // Drinking uses the same 70% threshold and a hint appears when no water was used.
                if (GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Thirsty >= HardCode.Get_People_Thirsty_Max(GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId))*0.7f)
                {
                    if (!TryPersonDrinkWater(memberId))
                    {
                        IxraTor.Core.MessageManager.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("DungeonCityManager_ThirthtyNoWater"),GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId).Name)));
                    }
                }
                
                

            }

        }
        // Each turn moves the game clock on 60 minutes with the NoDriveNoBattle tag.
        GameMgr.Get<IGameTimer>().StepMinute(60f, GameTimerFuncTag.NoDriveNoBattle);
    }

    
    /// <summary>
    /// 初始化寻路相关所有节点(重置G和状态)
    /// </summary>
    private void InitNodeState(List<Node> nodeField)
    {
        // Only g and the open and closed flags are reset. father, f and h keep old values until
        // the next search overwrites them.
        foreach (Node i in nodeField)
        {
            i.g = 0;
            i.isClose = false;
            i.isOpen = false;
        }
    }
    
    /// <summary>
    /// 根据pos寻找到node
    /// </summary>
    /// <param name="IDStr"></param>
    /// <returns></returns>
    private Node SearchNodeByID(string IDStr,List<Node> nodeField)
    {
        // Linear search that matches gridIndex.x to the row and gridIndex.y to the column taken
        // from the id. It returns null with a warning when nothing matches.
        int rowIndex=DungeonFunc.GetRowIdByPosStr(IDStr);
        int colIndex=DungeonFunc.GetColumnIdByPosStr(IDStr);
        foreach (Node i in nodeField)
        {
            if (i.gridIndex.x == rowIndex && i.gridIndex.y == colIndex)
            {
                return i;
            }
        }

        Debug.LogWarning("没有找到相应坐标的节点");
        return null;
    }



    /// <summary>
    /// 更新地牢内宝箱物品，如果宝箱扫空，则销毁宝箱
    /// </summary>
    public void UpdateChest()
    {
        // Keys are collected first and removed afterwards, because removing from a Dictionary
        // while walking it throws.
        List<string> chestKeys=new List<string>();
        foreach (var chest in GetCurrentDungeon().currentDungeon.Chests.Where(chest => chest.Value.Reward.items.Count<=0))
        {
            chestKeys.Add(chest.Key);
        }

        foreach (var item in chestKeys)
        {
            TryRemoveChest(item);
        }
    }
    
    public bool TryRemoveChest(string position)
    {
        if (!GetCurrentDungeon().currentDungeon.Chests.ContainsKey(position))
        {
            return false;
        }
        GetCurrentDungeon().currentDungeon.Chests.Remove(position);
        // Clearing IsChestOrElite makes the cell a valid enemy spot again for TryGenerateEnemy.
        GetCurrentDungeon().currentDungeon.CellsInfo[position].IsChestOrElite = false;
        return true;
    }

    #region ItemPresets

    /// <summary>
    /// 将当前的小队配置存储到特定条目下
    /// </summary>
    /// <param name="personID"></param>
    /// <param name="slot"></param>
    public void SavePreset(int personID,int slot)
    {
        // A negative slot is ignored. The snapshot holds every item the person carries, with Food
        // objects stored alongside their Food data.
        if (slot<0)
        {
            return;
        }
        DungeonItemPresets p =new DungeonItemPresets();
        foreach (var item in GetProperty(personID))
        {
            if(item is Food food)
                p.stockInfo.Add(item.ID,item.GoodsCout,"Food",food);
            else
                p.stockInfo.AddCheckType(item.ID,item.GoodsCout);
        }

        // A slot at or past the end is appended with the next number instead of that slot, so with
        // 2 presets slot 7 becomes index 2 with the number 3 in its name. An existing slot is
        // replaced but keeps its name.
        if (slot>=_dungeons.presets.Count)
        {
            p.name = Localization.Instance.GetText("DungeonCityManager_Preset") + (_dungeons.presets.Count + 1);
            _dungeons.presets.Add(p);
        }
        else
        {
            p.name = _dungeons.presets[slot].name;
            _dungeons.presets[slot] = p;
        }
    }
    
    /// <summary>
    /// 将特定条目的小队配置装载到特定成员
    /// </summary>
    /// <param name="personID"></param>
    /// <param name="slot"></param>
    public void PastePreset(int personID,int slot)
    {
        // A slot outside the list is ignored. Everything the person carries goes back to the pool
        // first, then each preset stack is pulled from owner -1 by ID and count.
        if (slot<0||slot>=_dungeons.presets.Count)
        {
            return;
        }
        foreach (var item in GetProperty(personID))
        {
            ExchangePersonalProperty(item,item.GoodsCout,personID,-1);
        }
        foreach (var item in _dungeons.presets[slot].stockInfo.items)
        {
            GameMgr.Get<IItemManager>().ExchangePersonalGoods(item.ID,item.GoodsCout,-1,personID);
        }
    }
    #endregion

    public void ResetAllDungeons()
    {
        // Calls ResetDungeon on every stored dungeon; the presets are left as they are.
        foreach (var valuePair in _dungeons.allDungeons)
        {
            valuePair.Value.ResetDungeon();
        }
    }
}
