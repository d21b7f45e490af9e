/*
 * Keeps the run's inventory in one ItemData object with separate lists for objects, spare parts,
 * spare equipment, sources and foods, and routes every operation to a list by numeric ID range:
 * 1–4999 objects, 5000–8999 parts, 9000–10999 equipment, 11000–15999 sources, 16000–20999 foods.
 * Init gets that data under the "Default" key and seeds a starting warehouse when registration
 * returns false. Most mutators end in RefreshPackages, which drops empty stacks, re-sorts each
 * list and broadcasts GlobleEvent.ItemChange. Equipment rarity lives in the ID itself, as base ID
 * plus 100 per step. Personal goods are ordinary stacks tagged with DPersonalId, so one list can
 * hold several owners' stacks of one ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using System;
using DG.Tweening;

/// <summary>
/// 物品管理中心，和PlayerBag同理，使用UIManager注册后，由GameMgr获取，管理物品，每局游戏都要初始化
/// </summary>
public class ItemManager : LogicModuleBase, IItemManager
{
    //定义一个ItemData实例，当初始化游戏的时候获
    //由Bag管理，之后每次游戏进行，都会由Bag对接游戏中所有物体的UI，游戏结束后交给PlayerInfo
    public ItemData AllItems;
    /// <summary>
    /// 初始化，注册，并且开始初始化物品
    /// </summary>
    public override void Init()
    {
        base.Init();
        // RegisterData fills AllItems under the "Default" key. Only when it returns false is the
        // starting warehouse seeded, and InitializationItems itself refuses to reseed if the items
        // list already exists.
        if (!RegisterData(out AllItems, "Default"))
        {
            //加入初始物品
            InitializationItems();
        }
    }

    /// <summary>
    /// 初始化物品
    /// </summary>
    private void InitializationItems()
    {
        // A non-null items list means the lists were already built, so returning here keeps an
        // existing inventory from being wiped and reseeded.
        if (AllItems.items != null)
        {
            return;
        }
        // Every list is created before seeding, so the Add calls below and all other methods can
        // rely on non-null lists.
        AllItems.parts = new List<Parts>();
        AllItems.sparesparts = new List<Parts>();
        AllItems.equips = new List<Equip>();
        AllItems.sparesequips = new List<Equip>();
        AllItems.sources = new List<Source>();
        AllItems.foods = new List<Food>();
        AllItems.items = new List<Items>();

        // Each key of the InitWareHouse table is parsed as an item ID; int.Parse below throws if a
        // key is not an integer.
        List<string> WareHouseItems = MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey1("InitWareHouse");
        // GoodsIsPersonalId.PartsPersonalId is reset to 0 on every fresh seed.
        GoodsPersonalId.PartsPersonalId = 0;

        foreach (var goods in WareHouseItems)
        {
            int ID = int.Parse(goods.ToString());
            // Map 0 reads starting quantities from the ValueToturial column, and any other map
            // reads from Value.
            string columnStr = MonoSingleton<App.Common.Data>.Instance.CurrentMap == 0 ? "ValueToturial" : "Value";
            // Classification goes through the manager registered in GameMgr. IDs in the food
            // range, or outside every range, match no branch and are not seeded.
            if (GameMgr.Get<IItemManager>().GoodsIsObject(ID))
            {
                // Objects and sources take their quantity from the table, while parts and
                // equipment below are constructed with a fixed 1.
                Items i = new Items(int.Parse(goods.ToString()), MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("InitWareHouse", goods, columnStr));
                AllItems.items.Add(i);
            }
            else if (GameMgr.Get<IItemManager>().GoodsIsParts(ID))
            {
                Parts p = new Parts(int.Parse(goods.ToString()), 1);
                AllItems.sparesparts.Add(p);
            }
            else if (GameMgr.Get<IItemManager>().GoodsIsEquip(ID))
            {
                // Rarity 0 keeps the base equipment ID unshifted.
                Equip e = new Equip(int.Parse(goods.ToString()), 0, 1);
                AllItems.sparesequips.Add(e);
            }
            else if (GameMgr.Get<IItemManager>().GoodsIsSource(ID))
            {
                Source s = new Source(int.Parse(goods.ToString()), MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("InitWareHouse", goods, columnStr));
                AllItems.sources.Add(s);
            }
        }
    }
    /// <summary>
    /// 以ID式获取商品列表中的物品
    /// </summary>
    /// <param name="ID">物品ID</param>
    /// <returns>Items类型的物品</returns>
    public Items GetGoods(int ID)
    {

        // This check has no lower bound, so IDs at or below zero also land here and get a
        // zero-count object entry.
        if (ID <= 4999)
        {

            foreach (Items i in AllItems.items)
            {
                if (ID == i.ID)
                {
                    return i;
                }
            }
            // A missing object is created at count 0 and stored, so callers can add to the
            // returned instance directly. RefreshPackages later drops it if it stays at 0.
            Items item = new Items(ID, 0);
            AllItems.items.Add(item);
            return item;
        }
        // Unlike objects, sources and foods, a missing part or piece of equipment is not created;
        // those branches fall through to the final null.
        if (ID <= 8999)
        {
            foreach (Parts p in AllItems.sparesparts)
            {
                if (ID == p.ID)
                {
                    return p;
                }
            }
        }
        else if (ID <= 10999)
        {
            // Rarity variants sit at ID, ID+100 and ID+200. Scanning in that order returns the
            // lowest rarity present, so for 9001 a 9001 stack wins over a 9101 stack.
            for (int j = 0; j < 3; j++)
            {
                foreach (Equip e in AllItems.sparesequips)
                {
                    if (ID + 100 * j == e.ID)
                    {
                        return e;
                    }
                }
            }
        }
        else if (ID <= 15999)
        {
            foreach (Source s in AllItems.sources)
            {
                if (ID == s.ID)
                {
                    return s;
                }
            }
            // As with objects, a missing source is created at count 0, so AddGoods can always add
            // onto the result.
            Source source = new Source(ID, 0);
            AllItems.sources.Add(source);
            return source;
        }
        else if (ID <= 20999)
        {
            foreach (Food f in AllItems.foods)
            {
                if (ID == f.ID)
                {
                    return f;
                }
            }
            // Foods are matched by ID alone, so the first stack wins even when several stacks
            // differ in characteristics.
            Food newFood = new Food(ID, 0);
            AllItems.foods.Add(newFood);
            return newFood;
        }
        // IDs above 20999 belong to no category.
        return null;
    }
    //获取个人物品
    public bool TryGetPersonalGoods(int ID, int personalID, out List<Items> items)
    {
        // The list is always allocated, so callers get an empty list rather than null when nothing
        // matches.
        items = new List<Items>();
        // A match needs both the exact ID and the owner's DPersonalId. Unlike GetGoods, equipment
        // is not widened to its +100/+200 rarity IDs.
        if (ID <= 4999)
        {
            foreach (Items i in AllItems.items)
            {
                if (ID == i.ID && personalID == i.DPersonalId)
                {
                    items.Add(i);
                }
            }
        }
        else if (ID <= 8999)
        {
            foreach (Parts p in AllItems.sparesparts)
            {
                if (ID == p.ID && personalID == p.DPersonalId)
                {
                    items.Add(p);
                }
            }
        }
        else if (ID <= 10999)
        {
            foreach (Equip e in AllItems.sparesequips)
            {
                if (ID == e.ID && personalID == e.DPersonalId)
                {
                    items.Add(e);
                }
            }
        }
        else if (ID <= 15999)
        {
            foreach (Source s in AllItems.sources)
            {
                if (ID == s.ID && personalID == s.DPersonalId)
                {
                    items.Add(s);
                }
            }
        }
        else if (ID <= 20999)
        {
            foreach (Food f in AllItems.foods)
            {
                if (ID == f.ID && personalID == f.DPersonalId)
                {
                    items.Add(f);
                }
            }
        }
        // True means at least one stack was collected. Several stacks can come back for one owner,
        // for example foods with differing characteristics.
        return items.Count > 0;
    }

    //检查物品类型
    public bool GoodsIsObject(int id)
    {
        // These five range checks define the category boundaries; any change must match the
        // hard-coded ranges in GetGoods and TryGetPersonalGoods.
        if (id > 0 && id <= 4999)
        {
            return true;
        }
        return false;
    }
    public bool GoodsIsParts(int id)
    {
        if (id > 4999 && id <= 8999)
        {
            return true;
        }
        return false;
    }
    public bool GoodsIsEquip(int id)
    {
        if (id > 8999 && id <= 10999)
        {
            return true;
        }
        return false;
    }
    public bool GoodsIsSource(int id)
    {
        if (id > 10999 && id <= 15999)
        {
            return true;
        }
        return false;
    }
    public bool GoodsIsFood(int id)
    {
        if (id > 15999 && id <= 20999)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 通过ID获取配置表中的物品
    /// </summary>
    /// <param name="ID">物品 ID</param>
    /// <returns>对应的物品</returns>
    public Items GetGoodsFromCsv(int ID)//从配置表中获取的是未初始化的原物品，COUT为0
    {
        // Builds a detached instance that is never added to AllItems. Parts and equipment are
        // constructed with count argument 1, and the other kinds with 0.
        if (GoodsIsObject(ID)) return new Items(ID, 0);
        else if (GoodsIsParts(ID)) return new Parts(ID, 1);
        else if (GoodsIsEquip(ID)) return new Equip(ID, 0, 1);
        else if (GoodsIsSource(ID)) return new Source(ID, 0);
        else if (GoodsIsFood(ID)) return new Food(ID, 0);
        else Debug.Log("没找到也是很奇怪呀" + ID);
        // IDs outside every range are logged and return null.
        return null;
    }

    /// <summary>
    /// 获取配置表中的装备，并且更改他的数量和等级
    /// </summary>
    /// <param name="ID">装备 ID</param>
    /// <param name="Plus">稀有度</param>
    /// <param name="PlusLevel">增幅等级</param>
    public void AddEquip(int ID, int Plus, out int PlusLevel)
    {
        // PlusLevel stays 0 unless a rarity variant with a function bonus is actually built.
        PlusLevel = 0;
        if (!GoodsIsEquip(ID)) return;
        // Rarity 0 is a plain base item and goes through AddGoods, which also refreshes the lists.
        if (Plus == 0)
        {
            AddGoods(ID, 1);
            return;
        }
        // The constructor receives the base ID, then the stored ID is shifted by 100 per rarity
        // step; for example, base 9001 at Plus 2 becomes 9201.
        Equip e = new Equip(ID, Plus, 1);
        e.ID += Plus * 100;
        e.InitEquipAttackRange();
        // Only variants whose FuncPlus is not None get the localized rarity suffix. Plus 1 uses
        // the first rarity text, and any other value uses the second.
        if (e.FuncPlus != EquipFuncPlus.None)
        {
            e.Name += " " + (Plus == 1 ? Localization.Instance.GetText("ItemManager_Rarity1") : Localization.Instance.GetText("ItemManager_Rarity2"));
            PlusLevel = Plus;
        }
        // If a stack with the shifted ID exists, the new instance is dropped and that stack gains
        // one unit. This overload never calls RefreshPackages, so no ItemChange message is sent.
        for (var i = 0; i < AllItems.sparesequips.Count; i++)
        {
            if (AllItems.sparesequips[i].ID == e.ID)
            {
                AllItems.sparesequips[i].GoodsCout++;
                return;
            }
        }
        AllItems.sparesequips.Add(e);
    }

    /// <summary>
    /// 加装备
    /// </summary>
    /// <param name="newequip">增加的装备</param>
    /// <param name="count">装备数量</param>
    public void AddEquip(Equip newequip, int count = 1)
    {
        // Merges by exact ID, so each rarity variant stacks separately. With no existing stack,
        // the passed instance itself is stored with its count overwritten, so the caller's object
        // becomes the inventory entry.
        for (var i = 0; i < AllItems.sparesequips.Count; i++)
        {
            if (AllItems.sparesequips[i].ID == newequip.ID)
            {
                AllItems.sparesequips[i].GoodsCout += count;
                return;
            }
        }
        newequip.GoodsCout = count;
        AllItems.sparesequips.Add(newequip);
    }

    /// <summary>
    /// 加装备
    /// </summary>
    /// <param name="ID"></param>
    /// <param name="level"></param>
    /// <param name="count"></param>
    public void AddEquip(int ID, int level, int count)
    {
        // Here ID already includes the rarity offset; level 0 leaves it unchanged and defers to
        // AddGoods.
        if (level == 0)
        {
            AddGoods(ID - level * 100, count);
            return;
        }

        // The base ID is recovered for the constructor and the offset reapplied; for example, 9101
        // at level 1 builds from 9001 and stores 9101.
        Equip newequip = new Equip(ID - level * 100, level, count);
        newequip.ID += level * 100;
        if (newequip.FuncPlus != EquipFuncPlus.None)
        {
            newequip.Name += (level == 1 ? Localization.Instance.GetText("ItemManager_Rarity1") : Localization.Instance.GetText("ItemManager_Rarity2"));
        }
        // An existing stack absorbs the whole count. Like the other AddEquip overloads, this ends
        // without RefreshPackages.
        for (int i = 0; i < AllItems.sparesequips.Count; i++)
        {
            if (AllItems.sparesequips[i].ID == newequip.ID)
            {
                AllItems.sparesequips[i].GoodsCout += count;
                return;
            }
        }
        AllItems.sparesequips.Add(newequip);
    }
    /// <summary>
    /// 向物品列表中增加物品，所有的改变都会调用
    /// </summary>
    /// <param name="ID">物品ID</param>
    /// <param name="_count">改变的数量</param>
    public void AddGoods(int ID, int _count)
    {
        // Positive gains of item 1006 are multiplied by 1.5 and truncated to int, so 3 becomes 4
        // and 41 becomes 61; losses are not scaled. Every caller of AddGoods, including
        // SellRandomItems and AddGoods(StockInfo), gets this bonus.
        if (ID == 1006 && _count > 0)
        {
            _count = (int)(_count * 1.5);
        }
        // This check comes after the multiplier, so a zero change leaves everything untouched and
        // sends no refresh.
        if (_count == 0)
        {
            return;
        }

        if (GoodsIsObject(ID))
        {
            // The first object stack with the ID is adjusted. A negative result is clamped to 0
            // with a warning, and RefreshPackages then removes the emptied entry.
            foreach (Items i in AllItems.items)
            {
                if (ID == i.ID)
                {
                    GetGoods(ID).GoodsCout += _count;
                    if (GetGoods(ID).GoodsCout < 0)
                    {
                        GetGoods(ID).GoodsCout = 0;
                        Debug.LogWarning("商品" + ID + "数量少于0");
                    }
                    RefreshPackages();
                    return;
                }
            }

            // A new object stack takes the full count even when it is negative; RefreshPackages
            // discards it at once in that case.
            Items item = new Items(ID, _count);
            AllItems.items.Add(item);
            RefreshPackages();
            return;
        }
        if (GoodsIsParts(ID))
        {
            // The part is built with count 1 before the search and is used only if no stack
            // matches.
            Parts part = new Parts(ID, 1);
            for (var i = 0; i < AllItems.sparesparts.Count; i++)
            {
                if (AllItems.sparesparts[i].ID == ID)
                {
                    AllItems.sparesparts[i].GoodsCout += _count;
                    if (AllItems.sparesparts[i].GoodsCout <= 0)
                    {
                        // Removing inside the loop is harmless because the method returns right
                        // after.
                        AllItems.sparesparts.RemoveAt(i);
                    }
                    RefreshPackages();
                    return;
                }
            }
            // The new part starts at 1 and then gains _count - 1, leaving exactly _count (5 gives
            // 1 + 4). Find returns this entry because the loop proved no earlier stack has the ID.
            // A negative _count yields a negative stack, which RefreshPackages removes.
            AllItems.sparesparts.Add(part);
            AllItems.sparesparts.Find(x => x.ID == ID).GoodsCout += _count - 1;
            RefreshPackages();
            return;
        }
        if (GoodsIsEquip(ID))
        {
            // Equipment added here is always the base rarity variant and follows the same
            // build-then-adjust pattern as parts.
            Equip eq = new Equip(ID, 0, 1);
            for (int i = 0; i < AllItems.sparesequips.Count; i++)
            {
                if (AllItems.sparesequips[i].ID == ID)
                {
                    AllItems.sparesequips[i].GoodsCout += _count;
                    if (AllItems.sparesequips[i].GoodsCout <= 0)
                    {
                        AllItems.sparesequips.RemoveAt(i);
                    }
                    RefreshPackages();
                    return;
                }
            }
            AllItems.sparesequips.Add(eq);
            AllItems.sparesequips.Find(x => x.ID == ID).GoodsCout += _count - 1;
            RefreshPackages();
            return;
        }
        if (GoodsIsSource(ID))
        {
            // GetGoods creates a zero-count source when one is missing, so the count is added onto
            // that entry.
            if (GetGoods(ID) != null)
            {
                GetGoods(ID).GoodsCout += _count;
                RefreshPackages();
                return;
            }
            Source s = new Source(ID, _count);
            AllItems.sources.Add(s);
            RefreshPackages();
            return;
        }
        if (GoodsIsFood(ID))
        {
            // Foods match by ID only here, so the change goes to the first food stack with that ID
            // regardless of its characteristics.
            foreach (Food f in AllItems.foods)
            {
                if (ID == f.ID)
                {
                    f.GoodsCout += _count;
                    RefreshPackages();
                    return;
                }
            }
            Food food = new(ID, _count);
            AllItems.foods.Add(food);
            RefreshPackages();
        }

    }

    /// <summary>
    /// 加个人物品
    /// </summary>
    public void AddPersonalGoods(Items origin, int _count, int personalID)
    {
        // Zero changes return before any search or refresh.
        if (_count == 0)
        {
            return;
        }

        if (GoodsIsObject(origin.ID))
        {
            // Exactly one owner stack is the expected case; it is adjusted and clamped at 0.
            // Several stacks are logged as an error and left unchanged, yet the lists are still
            // refreshed.
            if (TryGetPersonalGoods(origin.ID, personalID, out List<Items> items))
            {
                if (items.Count == 1)
                {
                    items[0].GoodsCout += _count;
                    if(items[0].GoodsCout < 0)
                    {
                        items[0].GoodsCout = 0;
                        Debug.LogError("商品" + origin.ID + "数量少于0");
                    }
                }
                else
                {
                    Debug.LogError("商品" + origin.ID + "数量有多组");
                }
                RefreshPackages();
                return;
            }

            //没找到先插入
            Items item = new Items(origin.ID, _count);
            // A missing owner stack is built from the ID alone with the full count and tagged with
            // the owner. A negative count produces a stack that RefreshPackages removes.
            item.DPersonalId = personalID;
            AllItems.items.Add(item);
            RefreshPackages();
            return;
        }

        if (GoodsIsParts(origin.ID))
        {
            if (TryGetPersonalGoods(origin.ID, personalID, out List<Items> items))
            {
                if (items.Count == 1)
                {
                    items[0].GoodsCout += _count;
                    if (items[0].GoodsCout < 0)
                    {
                        items[0].GoodsCout = 0;
                        Debug.LogError("商品" + origin.ID + "数量少于0");
                    }
                }
                else
                {
                    Debug.LogError("商品" + origin.ID + "数量有多组");
                }
                RefreshPackages();
                return;
            }
            //没找到先插入
            Parts part = new Parts(origin.ID, _count);
            part.DPersonalId = personalID;
            AllItems.sparesparts.Add(part);
            RefreshPackages();
            return;
        }

        if (GoodsIsEquip(origin.ID))
        {
            // Equipment is handled only when origin really is an Equip, because the new stack is
            // copied from it. Otherwise nothing is added and no refresh happens.
            if (origin is Equip eq)
            {
                if (TryGetPersonalGoods(origin.ID, personalID, out List<Items> items))
                {
                    if (items.Count == 1)
                    {
                        items[0].GoodsCout += _count;
                        if (items[0].GoodsCout < 0)
                        {
                            items[0].GoodsCout = 0;
                            Debug.LogError("商品" + origin.ID + "数量少于0");
                        }
                    }
                    else
                    {
                        Debug.LogError("商品" + origin.ID + "数量有多组");
                    }
                    RefreshPackages();
                    return;
                }
                //没找到先插入
                Equip equip = new Equip(eq, _count);
                equip.DPersonalId = personalID;
                AllItems.sparesequips.Add(equip);
                RefreshPackages();
                return;
            }

        }

        if (GoodsIsSource(origin.ID))
        {
            if (TryGetPersonalGoods(origin.ID, personalID, out List<Items> items))
            {
                if (items.Count == 1)
                {
                    items[0].GoodsCout += _count;
                    if (items[0].GoodsCout < 0)
                    {
                        items[0].GoodsCout = 0;
                        Debug.LogError("商品" + origin.ID + "数量少于0");
                    }
                }
                else
                {
                    Debug.LogError("商品" + origin.ID + "数量有多组");
                }
                RefreshPackages();
                return;
            }
            //没找到先插入
            Source s = new Source(origin.ID, _count);
            s.DPersonalId = personalID;
            AllItems.sources.Add(s);
            RefreshPackages();
            return;
        }

        if (GoodsIsFood(origin.ID))
        {
            // Foods also need a real Food origin. Unlike the other kinds, several owner stacks are
            // expected here, and the change goes to the first one that CheckSameFood accepts.
            if (origin is Food ofood)
            {
                if (TryGetPersonalGoods(origin.ID, personalID, out List<Items> items))
                {
                    bool f = false;
                    foreach (Items item in items)
                    {
                        if (item is not Food food) continue;

                        // 属性比对
                        if (CheckSameFood(ofood, food))
                        {
                            f = true;
                            item.GoodsCout += _count;
                            break;
                        }

                    }
                    // The refresh runs even when no stack matched, and then runs again after the
                    // new stack is appended below.
                    RefreshPackages();
                    if (f)
                    {
                        return;
                    }
                }
                // With no matching stack, a copy of the origin food carrying _count and the owner
                // ID is appended, keeping its characteristics.
                Food food2 = new Food(ofood, _count);
                food2.DPersonalId = personalID;
                AllItems.foods.Add(food2);
                RefreshPackages();
            }
        }
    }

    /// <summary>
    /// 转移个人物品
    /// </summary>
    public void ExchangePersonalGoods(int ID, int Amount, int From, int To)
    {
        // Walks the sender's stacks in list order, moving whole stacks while the remaining amount
        // covers them and part of the next one otherwise. For example, stacks of 3 and 5 with
        // Amount 6 move 3, then 3 of the 5, leaving 2. An Amount above the total moves everything.
        if (TryGetPersonalGoods(ID, From, out List<Items> items))
        {
            int l = Amount;
            foreach (Items i in items)
            {
                if (l >= i.GoodsCout)
                {
                    l -= i.GoodsCout;
                    // The credit is made before the stack is zeroed, so the full stack count
                    // reaches the receiver.
                    AddPersonalGoods(i, i.GoodsCout, To);
                    i.GoodsCout = 0;
                }
                else
                {
                    i.GoodsCout -= l;
                    AddPersonalGoods(i, l, To);
                    l = 0;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Amount is capped at the stack's count so the transfer never drives it negative. From is not
    /// consulted; the given item is debited directly.
    /// </summary>
    public void ExchangePersonalGoods(Items item, int Amount, int From, int To)
    {
        if (Amount > item.GoodsCout)
        {
            Amount = item.GoodsCout;
        }
        item.GoodsCout -= Amount;
        AddPersonalGoods(item, Amount, To);
    }

    /// <summary>
    /// 丢弃个人物品
    /// </summary>
    public void DiscardPersonalGoods(int ID, int Amount, int personalId)
    {
        // Uses the same stack-by-stack walk as ExchangePersonalGoods but credits no one. Emptied
        // stacks are dropped by the refresh at the end, which runs even when the owner had
        // nothing.
        if (TryGetPersonalGoods(ID, personalId, out List<Items> items))
        {
            int l = Amount;
            foreach (Items i in items)
            {
                if (l >= i.GoodsCout)
                {
                    l -= i.GoodsCout;
                    i.GoodsCout = 0;
                    continue;
                }
                i.GoodsCout -= l;
                l = 0;
                break;
            }
        }
        RefreshPackages();
    }

    /// <summary>
    /// //加仓库的货
    /// </summary>
    public void AddGoods(StockInfo stock)
    {
        // Each stock entry goes through AddGoods separately, so item 1006 gets its 1.5 bonus and
        // every entry triggers its own refresh.
        foreach (Items i in stock.items)
        {
            AddGoods(i.ID, i.GoodsCout);
        }
    }

    public void AddFood(Food food)
    {
        // Merges into the main food list by CheckSameFood without calling RefreshPackages.
        AddFood(AllItems.foods, food);
    }
    public void AddFood<T>(ICollection<T> list, Food food) where T : Items
    {
        foreach (T i in list)
        {
            if (i.ID == food.ID && i is Food eatable)
            {
                // 属性比对
                if (CheckSameFood(food, eatable))
                {
                    eatable.GoodsCout += food.GoodsCout;
                    return;
                }
            }
        }
        // Only a stack that is a Food, has the same ID and passes CheckSameFood absorbs the count;
        // otherwise the passed instance itself is appended, cast to T.
        list.Add(food as T);
    }

    public bool CheckSameFood(Food a, Food b)
    {
        // Foods are the same when IDs match and every characteristic of a, except keys containing
        // "ItemBuff", exists in b with an approximately equal value. The check is one-way: extra
        // keys in b are ignored, so CheckSameFood(a, b) can be true while CheckSameFood(b, a) is
        // false.
        if (a.ID != b.ID) return false;
        foreach (var item in a.Characteristic)
        {
            if (item.Key.Contains("ItemBuff"))
            {
                continue;
            }

            if (!b.Characteristic.TryGetValue(item.Key, out float valueBPart) || !Mathf.Approximately(valueBPart, item.Value))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Uses the same comparison with the direction reversed: each stored food's characteristics
    /// must appear in the incoming food. A match gains count; otherwise the incoming object is
    /// stored with its count set to count. No refresh follows.
    /// </summary>
    public void AddFood(Food food, int count)
    {
        foreach (Food f in AllItems.foods)
        {
            bool flag = true;
            foreach (var item in f.Characteristic)
            {
                if (item.Key.Contains("ItemBuff"))
                {
                    continue;
                }

                if (!food.Characteristic.TryGetValue(item.Key, out float valueBPart) || !Mathf.Approximately(valueBPart, item.Value))
                {
                    flag = false;
                    break;
                }
            }
            if (flag && f.ID == food.ID)
            {
                f.GoodsCout += count;
                return;
            }
        }
        food.GoodsCout = count;
        AllItems.foods.Add(food);
    }

    public void EatFood(Food food)
    {
        // Only an instance that List.Contains finds in the food list is decremented. An emptied
        // stack disappears in the refresh that always follows.
        if (food != null && AllItems.foods.Contains(food))
        {
            food.GoodsCout--;
        }
        RefreshPackages();
    }

    /// <summary>
    /// 按照品级随机确定物品
    /// </summary>
    /// <param name="type">type是一个int值，0装备，1零件</param>
    public void AddRandomGoods(int type)
    {
        // Type 0 adds one random equipment row, type 1 adds one random part, and any other value
        // adds nothing.
        if (type == 0)
        {
            List<string> ids = MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey1("Equip");
            int rand_equip = 0;
            // Random.Range with int bounds excludes the upper bound, so every table key can be
            // picked. An empty table gives index 0, and the indexing then throws.
            rand_equip = UnityEngine.Random.Range(0, ids.Count);
            int equipid = int.Parse(ids[rand_equip]);
            if (GoodsIsEquip(equipid))
            {
                Equip newequip = new Equip(equipid, 0, 1);
                // The new entry is appended without merging into an existing stack of the same ID,
                // and no refresh is sent.
                AllItems.sparesequips.Add(newequip);
            }
            else
            {
                Debug.LogError("ID有误" + equipid);
            }
        }
        else if (type == 1)
        {
            List<string> ids = MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey1("Parts");
            int rand_parts = 0;
            rand_parts = UnityEngine.Random.Range(0, ids.Count);
            int partsid = int.Parse(ids[rand_parts]);
            if (GoodsIsParts(partsid))
            {
                Parts newparts = new Parts(partsid, 1);
                AllItems.sparesparts.Add(newparts);
            }
            else
            {
                Debug.LogError("ID有误" + partsid);
            }
        }
    }
    /// <summary>
    /// 整理背包
    /// </summary>
    public void RefreshPackages()
    {
        // Decrementing i after RemoveAt re-checks the element that slid into the freed slot, so
        // consecutive empty stacks are all removed.
        for (int i = 0; i < AllItems.items.Count; i++)
        {
            if (AllItems.items[i].GoodsCout <= 0)
            {
                AllItems.items.RemoveAt(i);
                i--;
            }
        }
        // Item 1006 always sorts to the front of the objects list; the rest sort by ascending ID.
        AllItems.items.Sort((a, b) =>
        {
            if (a.ID == 1006 && b.ID != 1006)
                return -1;
            if (b.ID == 1006 && a.ID != 1006)
                return 1;
            return a.ID.CompareTo(b.ID);
        });

        for (int i = 0; i < AllItems.sparesparts.Count; i++)
        {
            if (AllItems.sparesparts[i].GoodsCout <= 0)
            {
                AllItems.sparesparts.RemoveAt(i);
                i--;
            }
        }
        // The other lists use plain ascending ID. Stacks sharing an ID keep no guaranteed relative
        // order, because List.Sort is unstable.
        AllItems.sparesparts.Sort((a, b) => a.ID.CompareTo(b.ID));

        for (int i = 0; i < AllItems.sparesequips.Count; i++)
        {
            if (AllItems.sparesequips[i].GoodsCout <= 0)
            {
                AllItems.sparesequips.RemoveAt(i);
                i--;
            }
        }
        AllItems.sparesequips.Sort((a, b) => a.ID.CompareTo(b.ID));

        for (int i = 0; i < AllItems.sources.Count; i++)
        {
            if (AllItems.sources[i].GoodsCout <= 0)
            {
                AllItems.sources.RemoveAt(i);
                i--;
            }
        }
        AllItems.sources.Sort((a, b) => a.ID.CompareTo(b.ID));

        for (int i = 0; i < AllItems.foods.Count; i++)
        {
            if (AllItems.foods[i].GoodsCout <= 0)
            {
                AllItems.foods.RemoveAt(i);
                i--;
            }
        }
        // Sorting finishes before the broadcast, so listeners redrawing on ItemChange see cleaned
        // and ordered lists.
        AllItems.foods.Sort((a, b) => a.ID.CompareTo(b.ID));
        //刷新UI 
        Singleton<MessageManager>.Instance.Get<GlobleEvent>().DispatchMessage(GlobleEvent.ItemChange, this);
    }
    /// <summary>
    /// 获取物品数量
    /// </summary>
    /// <param name="ID">物品ID</param>
    /// <returns></returns>
    public int GetGoodsCout(int ID)
    {
        // Objects, parts, sources and foods report only the first stack with the ID, so separate
        // personal or differently flavoured stacks are not added together.
        if (GoodsIsObject(ID))
        {
            foreach (Items i in AllItems.items)
            {
                if (ID == i.ID)
                {
                    return i.GoodsCout;
                }
            }
        }
        else if (GoodsIsParts(ID))
        {
            int sum = 0;
            foreach (Parts p in AllItems.sparesparts)
            {
                if (ID == p.ID)
                {

                    return p.GoodsCout;
                }
            }
            return sum;
        }
        else if (GoodsIsEquip(ID))
        {
            int sum = 0;
            // Equipment counts add up the base ID and its +100 and +200 rarity variants; for
            // example, 9001 x1 plus 9101 x2 reports 3 for 9001.
            for (int i2 = 0; i2 < 3; i2++)
            {
                foreach (Equip e in AllItems.sparesequips)
                {
                    if (ID + i2 * 100 == e.ID)
                    {
                        sum += e.GoodsCout;
                    }
                }
            }
            return sum;
        }
        else if (GoodsIsSource(ID))
        {
            foreach (Source s in AllItems.sources)
            {
                if (ID == s.ID)
                {
                    return s.GoodsCout;
                }
            }
        }
        else if (GoodsIsFood(ID))
        {
            foreach (Food s in AllItems.foods)
            {
                if (ID == s.ID)
                {
                    return s.GoodsCout;
                }
            }
        }
        // Unknown IDs and missing stacks both count as 0.
        return 0;
    }
    /// <summary>
    /// 丢弃
    /// </summary>
    /// <param name="ID">物品ID</param>
    /// <param name="Amount">丢弃数量</param>
    /// <returns>错误代码</returns>
    public int DiscardGoods(int ID, int Amount)
    {
        // Objects and sources subtract the whole Amount from every stack with the ID, without
        // clamping. The final refresh removes any stack that reaches 0 or below.
        if (GoodsIsObject(ID))
        {
            foreach (Items i in AllItems.items)
            {
                if (ID == i.ID)
                {
                    i.GoodsCout -= Amount;
                }
            }
        }
        else if (GoodsIsParts(ID))
        {
            bool GoodsNotNullOrNoNeed = true;
            // Parts are taken one unit per matching stack per pass, and passes repeat until Amount
            // is used up or a pass finds no stack with the ID. The inner i2 loop runs once, so
            // only the exact part ID is searched.
            while (Amount > 0 & GoodsNotNullOrNoNeed)
            {
                GoodsNotNullOrNoNeed = false;
                for (int i2 = 0; i2 < 1; i2++)
                {
                    for (int i = 0; i < AllItems.sparesparts.Count; i++)
                    {
                        if (AllItems.sparesparts[i].ID == ID + i2 * 100)
                        {
                            if (Amount > 0)
                            {
                                AllItems.sparesparts[i].GoodsCout -= 1;
                                if (AllItems.sparesparts[i].GoodsCout <= 0)
                                {
                                    AllItems.sparesparts.RemoveAt(i);
                                }
                                Amount -= 1;
                            }
                            GoodsNotNullOrNoNeed = true;
                        }
                    }
                }
            }
        }
        else if (GoodsIsEquip(ID))
        {
            bool GoodsNotNullOrNoNeed = true;
            // Equipment uses the same pass loop across the base ID and its +100 and +200 variants.
            // For example, discarding 2 of 9001 from stacks 9001 x1 and 9101 x2 takes the 9001
            // (removed), then one 9101, leaving 9101 x1.
            while (Amount > 0 & GoodsNotNullOrNoNeed)
            {
                GoodsNotNullOrNoNeed = false;
                for (int i2 = 0; i2 < 3; i2++)
                {
                    for (int i = 0; i < AllItems.sparesequips.Count; i++)
                    {
                        if (AllItems.sparesequips[i].ID == ID + i2 * 100)
                        {
                            if (Amount > 0)
                            {
                                AllItems.sparesequips[i].GoodsCout -= 1;
                                if (AllItems.sparesequips[i].GoodsCout <= 0)
                                {
                                    AllItems.sparesequips.RemoveAt(i);
                                }
                                Amount -= 1;
                            }
                            GoodsNotNullOrNoNeed = true;
                        }
                    }
                }
            }
        }
        else if (GoodsIsSource(ID))
        {
            foreach (Source s in AllItems.sources)
            {
                if (ID == s.ID)
                {
                    s.GoodsCout -= Amount;
                }
            }
        }
        else if (GoodsIsFood(ID))
        {
            // Foods are drained stack by stack in list order, never taking more than a stack
            // holds.
            foreach (Food s in AllItems.foods)
            {
                if (ID == s.ID && Amount > 0)
                {
                    int d = Mathf.Min(Amount, s.GoodsCout);
                    s.GoodsCout -= d;
                    Amount -= d;
                }
            }
        }
        RefreshPackages();
        // The result is always 0.
        return 0;
    }
    /// <summary>
    /// 获取对应tag的物品列表
    /// </summary>
    /// <param name="tag">tag</param>
    public List<Items> FindItemsWithTag(string tag)
    {
        // Builds throwaway zero-count objects from every key of the Objects table and keeps those
        // whose tags contain the tag. The inventory is neither read nor changed.
        List<Items> result = new List<Items>();
        List<string> ids = MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey1("Objects");
        foreach (var id in ids)
        {
            Items i = new Items(int.Parse(id), 0);
            if (i.tags.Contains(tag))
            {
                result.Add(i);
            }
        }
        return result;
    }

    /// <summary>
    /// 获取车架子可见物品
    /// </summary>
    /// <returns></returns>
    public List<Items> GetAllFood()
    {
        // Reads the ItemData registered as "Default" from the Data singleton, not the AllItems
        // field, and joins its foods with objects tagged "Food". The list is new but holds the
        // same item instances.
        List<Items> allFoods = new List<Items>(MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").foods);
        foreach (var obj in MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").items)
        {
            if (obj.tags.Contains("Food"))
            {
                allFoods.Add(obj);
            }
        }
        allFoods.Sort((a, b) =>
        {
            // 特殊排序规则：ID 16000 最后
            if (a.ID == 16000) return 1;
            // ID 16000 is pushed to the end before any other rule applies.
            if (b.ID == 16000) return -1;

            // 获取 Food 类型（非 Food 使用添加的 Characteristic）
            var foodA = a as Food;
            var foodB = b as Food;

            float aHunger, bHunger, aMood, bMood;
            if (foodA == null)
            {
                // Non-Food objects get HungryReduce and MoodReduce keys added at 0 when missing,
                // which writes into their Characteristic dictionaries during sorting.
                if (!a.Characteristic.ContainsKey("HungryReduce")) a.Characteristic.Add("HungryReduce", 0);
                if (!a.Characteristic.ContainsKey("MoodReduce")) a.Characteristic.Add("MoodReduce", 0);
                aHunger = a.Characteristic["HungryReduce"];
                aMood = a.Characteristic["MoodReduce"];
            }
            else
            {
                aHunger = foodA.HungryReduce;
                aMood = foodA.MoodReduce;
            }

            if (foodB == null)
            {
                if (!b.Characteristic.ContainsKey("HungryReduce")) b.Characteristic.Add("HungryReduce", 0);
                if (!b.Characteristic.ContainsKey("MoodReduce")) b.Characteristic.Add("MoodReduce", 0);
                bHunger = b.Characteristic["HungryReduce"];
                bMood = b.Characteristic["MoodReduce"];
            }
            else
            {
                bHunger = foodB.HungryReduce;
                bMood = foodB.MoodReduce;
            }

            // Food类型排在前面
            bool isAFood = foodA != null;
            bool isBFood = foodB != null;
            // Real Food stacks come before tagged objects. Within each group, item 1007 comes
            // before everything else.
            if (isAFood != isBFood)
            {
                return (!isAFood).CompareTo(!isBFood); // 非Food排在后面
            }

            if ((a.ID == 1007) != (b.ID == 1007))
            {
                return -(a.ID == 1007).CompareTo(b.ID == 1007);
            }
            // 情绪值优先
            if (aMood == bMood)
            {
                // 情绪值相同，按饱食度减少值升序
                return aHunger.CompareTo(bHunger);
            }

            // 情绪值正负分区
            if (aMood >= 0 && bMood >= 0)
                return aMood.CompareTo(bMood); // 都是加情绪的，按情绪值升序
            // Non-negative moods come first in ascending order; negative moods follow, closest to
            // zero first. For example, moods 5, 2, -1, -4 order as 2, 5, -1, -4. Equal moods fall
            // back to ascending HungryReduce.
            if (aMood < 0 && bMood < 0)
                return -aMood.CompareTo(bMood); // 都是减情绪的，按情绪值降序
            // 一个减情绪一个不减，减情绪的排后面
            return (aMood < 0).CompareTo(bMood < 0);
        });
        return allFoods;
    }
    /// <summary>
    /// 获得车架子上的可见物品，不包括可用物品
    /// </summary>
    /// <returns></returns>
    public List<Items> GetAllGoodsInCar()
    {
        // Concatenates the "Default" ItemData lists in the order objects, sources, parts,
        // equipment, foods. The entries are the live inventory instances, so changing them changes
        // the inventory.
        List<Items> outList = new List<Items>();
        foreach (Items i in MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").items)
        {
            outList.Add(i);
        }
        foreach (Source s in MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").sources)
        {
            outList.Add(s);
        }
        foreach (Parts p in MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").sparesparts)
        {
            outList.Add(p);
        }
        foreach (Equip e in MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").sparesequips)
        {
            outList.Add(e);
        }
        foreach (Food p in MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").foods)
        {
            outList.Add(p);
        }
        return outList;
    }
    /// <summary>
    /// 随机出售物品
    /// </summary>
    /// <param name="type">类型</param>
    /// <param name="Rate">频率</param>
    /// <param name="AllSells">出售物品集合</param>
    /// <param name="TotalPrice">总价格</param>
    public bool SellRandomItems(string type, int Rate, out List<string> AllSells, out int TotalPrice)
    {
        int maxReputation = 0;
        int currentReputation = 0;

        TotalPrice = 0;
        AllSells = new List<string>();
        // A negative Rate is replaced by the current city's BaseCommand count when a city is
        // available. Otherwise it stays negative, and every branch below breaks before selling
        // anything.
        if (Rate < 0 && GameMgr.Get<ICityManager>().TryGetCurrent(out var data))
        {
            Rate = data.BaseCommand.Count;
        }
        switch (type)
        {
            case "Food":
                maxReputation = Rate;
                // The copy is reordered by Shuffle, but its elements are the inventory's own Food
                // objects, so the decrements below hit real stacks.
                List<Food> candidates = new(AllItems.foods);
                candidates.Shuffle();
                for (var i = 0; i < candidates.Count; i++)
                {
                    if (maxReputation <= currentReputation)
                    {
                        break;
                    }
                    // One unit sells when MoodReduce beats a random threshold in [5*Rate,
                    // 20*Rate), the stack is non-empty and the ID is not 16000; at most Rate units
                    // sell. Each unit earns MoodReduce*3 + HungryReduce/2, truncated, so mood 12
                    // and hunger 10 give 41.
                    int RandomValue1 = UnityEngine.Random.Range(5 * Rate, 20 * Rate);
                    if (candidates[i].MoodReduce > RandomValue1 && candidates[i].GoodsCout > 0 && candidates[i].ID != 16000)
                    {
                        TotalPrice += (int)(candidates[i].MoodReduce * 3 + candidates[i].HungryReduce / 2);
                        AllSells.Add(candidates[i].Name);
                        currentReputation++;
                        candidates[i].GoodsCout--;
                    }
                }
                break;
            case "Materials":
                // Materials allow up to Rate*5 units. A source whose Level beats a random 6 to 19
                // sells a batch of 1 to 4 units, capped by stock. One batch can overshoot the
                // limit before the next check stops the loop.
                maxReputation = Rate * 5;
                for (var i = 0; i < AllItems.sources.Count; i++)
                {
                    if (maxReputation <= currentReputation)
                    {
                        break;
                    }
                    int RandomValue2 = UnityEngine.Random.Range(6, 20);
                    if (AllItems.sources[i].Level > RandomValue2 && AllItems.sources[i].GoodsCout > 0)
                    {
                        int RandomCount = UnityEngine.Random.Range(1, 5);
                        RandomCount = Mathf.Min(RandomCount, AllItems.sources[i].GoodsCout);
                        TotalPrice += AllItems.sources[i].Price * RandomCount;
                        AllSells.Add(AllItems.sources[i].Name + "x" + RandomCount);
                        currentReputation += RandomCount;
                        AllItems.sources[i].GoodsCout -= RandomCount;
                    }
                }
                break;
            case "PartsAndEquip":
                maxReputation = Rate;
                for (var i = 0; i < AllItems.sparesequips.Count; i++)
                {
                    if (maxReputation <= currentReputation)
                    {
                        break;
                    }
                    // The level bar rises with each sale: the first pick needs a level above a
                    // value in [0, 15), the second in [0, 30), and so on. Equipment is tried
                    // before parts, both share the Rate limit, and they earn Price/10 and Price/5
                    // with integer division.
                    int RandomValue3 = UnityEngine.Random.Range(0, (1 + currentReputation) * 15);
                    if (AllItems.sparesequips[i]._level > RandomValue3 && AllItems.sparesequips[i].GoodsCout > 0)
                    {
                        TotalPrice += AllItems.sparesequips[i].Price / 10;
                        AllSells.Add(AllItems.sparesequips[i].Name);
                        currentReputation++;
                        AllItems.sparesequips[i].GoodsCout--;
                    }
                }
                for (int i = 0; i < AllItems.sparesparts.Count; i++)
                {
                    if (maxReputation <= currentReputation)
                    {
                        break;
                    }
                    int RandomValue4 = UnityEngine.Random.Range(0, (1 + currentReputation) * 15);
                    if (AllItems.sparesparts[i].Level > RandomValue4 && AllItems.sparesparts[i].GoodsCout > 0)
                    {
                        TotalPrice += AllItems.sparesparts[i].Price / 5;
                        AllSells.Add(AllItems.sparesparts[i].Name);
                        currentReputation++;
                        AllItems.sparesparts[i].GoodsCout--;
                    }
                }
                break;
        }
        // If nothing sold, the method returns false without paying or refreshing.
        if (AllSells.Count <= 0)
        {
            return false;
        }
        // Payment goes through AddGoods as item 1006, so the total gets the 1.5 bonus (41 pays
        // 61). This call also refreshes, removing stacks sold down to zero.
        AddGoods(1006, TotalPrice);
        return true;
    }

    /// <summary>
    /// 转换为库存信息
    /// </summary>
    /// <param name="type">类型</param>
    /// <returns></returns>
    public StockInfo ToStock(string type)
    {
        switch (type)
        {
            case "Objects":
                return StockInfo.Convert(AllItems.items);
            case "Source":
                return StockInfo.Convert(AllItems.sources);
            case "Parts":
                return StockInfo.Convert(AllItems.sparesparts);
            case "Equip":
                return StockInfo.Convert(AllItems.sparesequips);
            case "Food":
                return StockInfo.Convert(AllItems.foods);
        }
        // Unrecognised type strings fall back to the objects list.
        return StockInfo.Convert(AllItems.items);
    }
}
