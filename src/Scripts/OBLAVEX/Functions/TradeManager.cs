/*
 * Runs barter with tavern traders. Each trader is created the first time GetTrader sees its
 * character id and is then kept in the saved TradeData. A new trader gets a random pack of goods
 * drawn from the Parts, Equip and GameMaterials tables, plus a subset of those tables as wants.
 * CheckValueRate weighs what the player offers against the trader's asking price. TradeAction then
 * moves the items both ways, clamping each count to what the giver actually holds. Prices come
 * from the item's table, found through TableOf and FinalID.
 */
using System.Collections.Generic;
using App.Common;
using IxraTor.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// 以物易物：酒馆里的商人（人物ID）的交易包、想要的物品、交易双方的价值比与成交
/// </summary>
public class TradeManager : LogicModuleBase, ITradeManager
{
    /// <summary>
    /// 货币（齿轮）的物品ID：一个齿轮值1，商人总是想要
    /// </summary>
    private const int MoneyId = 1006;

    /// <summary>
    /// 商人不想要的物品只按价值的这一比例算
    /// </summary>
    private const float UnwantedRate = 0.5f;

    /// <summary>
    /// 交易包里物品的种数
    /// </summary>
    private const int MinGoodsKinds = 3;
    /// <summary>
    /// This is an inclusive upper bound, because GetTrader passes MaxGoodsKinds + 1 to the int
    /// overload of Random.Range.
    /// </summary>
    private const int MaxGoodsKinds = 6;

    /// <summary>
    /// 商人交易包里的物品所在的表，也是他可能想要的物品种类
    /// </summary>
    private static readonly string[] TradeTables = { "Parts", "Equip", "GameMaterials" };

    /// <summary>
    /// Every trader method reaches this field through GetTrader, so Init must have registered it
    /// before any trade call.
    /// </summary>
    private TradeData _tradeData;

    public override void Init()
    {
        base.Init();
        RegisterData(out _tradeData);
    }

    #region 商人

    /// <summary>
    /// 商人的交易包
    /// </summary>
    public List<Items> GetCurrentTraderData(int ID)
    {
        // Returns the trader's live list rather than a copy, so a caller's edits change the saved
        // pack; an id not seen before first creates the trader.
        return GetTrader(ID).Goods;
    }

    /// <summary>
    /// 商人是否想要这种物品
    /// </summary>
    public bool IsWant(int ID, int CurrentTrader)
    {
        // Money is always wanted, and any other item is wanted when its table is in WantTables;
        // GetTrader fills WantTables only from TradeTables, so Food and Objects items count as
        // unwanted for the traders it builds.
        return ID == MoneyId || GetTrader(CurrentTrader).WantTables.Contains(TableOf(ID));
    }

    /// <summary>
    /// 商人，第一次遇到时生成：几种零件、装备、材料，和他想要的一两种物品
    /// </summary>
    private TraderData GetTrader(int id)
    {
        // An existing trader is returned as saved, so its goods and wants stay fixed between
        // visits.
        if (_tradeData.Traders.TryGetValue(id, out TraderData trader))
        {
            return trader;
        }
        trader = new TraderData();
        var tables = new List<string>();
        foreach (string table in TradeTables)
        {
            // Tables without keys are left out, so the random pick below always has keys to draw
            // from.
            if (MonoSingleton<Data>.Instance.TableAgent.CollectKey1(table).Count > 0)
            {
                tables.Add(table);
            }
        }
        // If no table is usable, the trader gets an empty pack but still receives wants.
        if (tables.Count > 0)
        {
            // This gives 3 to 6 draws; a repeated item merges in AddToTrader, so the pack can hold
            // fewer distinct kinds than draws.
            int kinds = Random.Range(MinGoodsKinds, MaxGoodsKinds + 1);
            for (int i = 0; i < kinds; i++)
            {
                string table = MathUtil.GetRandom(tables);
                // Table keys are parsed as ints, so every key in these tables must be a whole
                // number or int.Parse throws.
                int itemId = int.Parse(MathUtil.GetRandom(MonoSingleton<Data>.Instance.TableAgent.CollectKey1(table)));
                // Equipment comes one at a time; other items come in stacks of 1 to 3.
                AddToTrader(trader, itemId, table == "Equip" ? 1 : Random.Range(1, 4));
            }
        }
        List<string> wants = MathUtil.Shuffle(TradeTables);
        // The upper bound of Random.Range(1, wants.Count) is excluded, so with three entries the
        // trader wants one or two tables.
        trader.WantTables.AddRange(wants.GetRange(0, Random.Range(1, wants.Count)));
        // The trader is stored before returning, so later calls for this id find it at the check
        // above instead of rolling a new one.
        _tradeData.Traders.Add(id, trader);
        return trader;
    }

    private static void AddToTrader(TraderData trader, int itemId, int count)
    {
        Items same = trader.Goods.Find(i => i.ID == itemId);
        if (same != null)
        {
            same.GoodsCout += count;
            return;
        }
        // An id that GetGoodsFromCsv cannot resolve comes back null and adds nothing.
        Items item = GameMgr.Get<IItemManager>().GetGoodsFromCsv(itemId);
        if (item != null)
        {
            item.GoodsCout = count;
            trader.Goods.Add(item);
        }
    }

    #endregion

    #region 交易

    /// <summary>
    /// 价值比：玩家给出的价值（商人不想要的打折）比玩家要的价值；只给不要时为1
    /// </summary>
    public float CheckValueRate(Dictionary<int, int> TradeSellContent, Dictionary<int, int> TradeBuyContent, int CurrentTrader)
    {
        float sellValue = 0;
        foreach (KeyValuePair<int, int> pair in TradeSellContent)
        {
            // Example: offering 10 gears plus one unwanted item priced 20 gives 10 + 20 × 0.5 =
            // 20.
            sellValue += Price(pair.Key) * pair.Value * (IsWant(pair.Key, CurrentTrader) ? 1 : UnwantedRate);
        }
        float buyValue = 0;
        foreach (KeyValuePair<int, int> pair in TradeBuyContent)
        {
            // Bought items always count at the full asking price, whether the trader wants them or
            // not.
            buyValue += AskPrice(pair.Key) * pair.Value;
        }
        if (buyValue <= 0)
        {
            // With nothing requested, a pure gift scores 1 and an empty offer scores 0; this also
            // avoids dividing by zero.
            return sellValue > 0 ? 1 : 0;
        }
        // Continuing the example, buying one item priced 10 at Level 7 asks 10 × 2 = 20, so the
        // rate is 20 / 20 = 1.
        return sellValue / buyValue;
    }

    /// <summary>
    /// 成交：玩家给出的物品进商人的交易包（齿轮归商人），商人交易包里的物品进玩家的车
    /// </summary>
    public void TradeAction(Dictionary<int, int> TradeSellContent, Dictionary<int, int> TradeBuyContent, int CurrentTraderID)
    {
        TraderData trader = GetTrader(CurrentTraderID);
        IItemManager items = GameMgr.Get<IItemManager>();
        foreach (KeyValuePair<int, int> pair in TradeSellContent)
        {
            // An offer is clamped to what the player holds, so an overstated count moves only the
            // available amount.
            int count = Mathf.Min(pair.Value, items.GetGoodsCout(pair.Key));
            if (count <= 0)
            {
                continue;
            }
            // Gears leave the player but are never put into the pack, so the trader cannot offer
            // them back.
            if (pair.Key != MoneyId)
            {
                // The item is stored under FinalID, so a rarity variant joins the pack under its
                // table ID.
                AddToTrader(trader, FinalID(pair.Key), count);
            }
            // A negative count removes the given items from the player.
            items.AddGoods(pair.Key, -count);
        }
        foreach (KeyValuePair<int, int> pair in TradeBuyContent)
        {
            Items goods = trader.Goods.Find(i => i.ID == pair.Key);
            // A request for an item missing from the pack, or for more than its stock, is cut to
            // what the trader has.
            int count = goods == null ? 0 : Mathf.Min(pair.Value, goods.GoodsCout);
            if (count <= 0)
            {
                continue;
            }
            goods.GoodsCout -= count;
            if (goods is Equip equip)
            {
                items.AddEquip(new Equip(equip, count), count);
            }
            else
            {
                items.AddGoods(goods.ID, count);
            }
        }
        // Emptied entries are dropped only after both loops, so a sold-out item does not stay in
        // the pack.
        trader.Goods.RemoveAll(i => i.GoodsCout <= 0);
        items.RefreshPackages();
    }

    #endregion

    #region 价值

    /// <summary>
    /// 物品的价格（物品所在表的Price）
    /// </summary>
    private static float Price(int id)
    {
        if (id == MoneyId)
        {
            return 1;
        }
        // This reads the Price column under the table ID, so rarity variants are priced like their
        // base equipment.
        return MonoSingleton<Data>.Instance.TableAgent.GetInt(TableOf(id), FinalID(id).ToString(), "Price");
    }

    /// <summary>
    /// 商人的要价：价格乘等级的三分之一（交易界面上显示的参考价），至少为价格
    /// </summary>
    private static float AskPrice(int id)
    {
        float level = MonoSingleton<Data>.Instance.TableAgent.GetFloat(TableOf(id), FinalID(id).ToString(), "Level");
        // Level / 3 is float division, and Max keeps the multiplier at least 1. Example: Level 7
        // gives 2.33, which rounds to 2 and doubles the price, while a whole Level of 4 or lower
        // asks just the price.
        return Price(id) * Mathf.Max(1, Mathf.RoundToInt(level / 3));
    }

    /// <summary>
    /// 物品所在的表
    /// </summary>
    private static string TableOf(int id)
    {
        // The checks run in this order, so an ID matching several categories gets the first match,
        // and an ID matching none falls back to Objects.
        IItemManager items = GameMgr.Get<IItemManager>();
        if (items.GoodsIsParts(id))
        {
            return "Parts";
        }
        if (items.GoodsIsEquip(id))
        {
            return "Equip";
        }
        if (items.GoodsIsSource(id))
        {
            return "GameMaterials";
        }
        if (items.GoodsIsFood(id))
        {
            return nameof(Food);
        }
        return nameof(Objects);
    }

    /// <summary>
    /// 带稀有度的装备换成表中的装备ID
    /// </summary>
    private static int FinalID(int id)
    {
        // Example: 9123 becomes 23 + 9000 = 9023; IDs outside 9000 to 10000 pass through
        // unchanged.
        if (id >= 9000 && id <= 10000)
        {
            id = id % 100 + 9000;
        }
        return id;
    }

    #endregion
}
