/*
 * Holds a list of items with counts and merges additions by ID, or by ID and exact runtime type
 * when a concrete item is given. Copies come from the Equip and Food copy constructors or a
 * shallow member-wise clone. Convert and the + and - operators build their results from such
 * copies, so the items of the operands are not altered. Counts can sink to 0 or below until
 * Refresh drops those entries and sorts by ID. The comparison operators compare per-ID totals and
 * read > as a covering b.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IxraTor.Utilities;

/// <summary>
/// 库存：一组物品和数量（城市仓库、产出、原料、战利品、修路所需物资等）
/// </summary>
[Serializable]
public class StockInfo
{
    /// <summary>
    /// Reflection handle to the protected MemberwiseClone, which Copy uses for types other than
    /// Equip and Food; the clone is shallow, so reference fields are shared.
    /// </summary>
    private static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

    public List<Items> items = new List<Items>();

    #region 增减

    /// <summary>
    /// 加（count为负则减）按ID记的物品（Objects表）
    /// </summary>
    public void Add(int id, int count)
    {
        // Matches the first entry with this ID whatever its subtype. A new entry is built from the
        // ID alone, so a negative count on a missing ID adds an entry with that negative count,
        // which stays until Refresh.
        Items item = items.Find(i => i.ID == id);
        if (item != null)
        {
            item.GoodsCout += count;
        }
        else
        {
            items.Add(new Items(id, count));
        }
    }

    /// <summary>
    /// 加入一件物品：已有同样的物品则加数量，否则放入这件物品
    /// </summary>
    public void Add(Items item)
    {
        // Passing an instance already in the list matches itself and doubles its count, e.g. 3
        // becomes 6.
        Items same = FindSame(item);
        if (same != null)
        {
            same.GoodsCout += item.GoodsCout;
        }
        else
        {
            // The passed instance is stored as is, so later changes to it show here.
            items.Add(item);
        }
    }

    /// <summary>
    /// 加（count为负则减）某种物品。args为具体的物品（装备、食物等）时按它加入，否则按ID的类型生成物品
    /// </summary>
    /// <param name="type">物品所在的表</param>
    public void Add(int id, int count, string type, object args)
    {
        if (args is Items origin)
        {
            Items same = FindSame(origin);
            if (same != null)
            {
                // Adds count rather than origin's own GoodsCout.
                same.GoodsCout += count;
            }
            else
            {
                // The stored entry is a copy carrying count, leaving origin untouched.
                items.Add(Copy(origin, count));
            }
        }
        else if (type == nameof(Objects))
        {
            Add(id, count);
        }
        else
        {
            AddCheckType(id, count);
        }
    }

    /// <summary>
    /// 按ID的范围生成对应类型的物品（物品、零件、装备、材料、食物）后加入
    /// </summary>
    public void AddCheckType(int id, int count)
    {
        Items item = items.Find(i => i.ID == id);
        if (item != null)
        {
            item.GoodsCout += count;
            return;
        }
        // A new entry comes from the item table; when GetGoodsFromCsv returns null, nothing is
        // added.
        item = GameMgr.Get<IItemManager>().GetGoodsFromCsv(id);
        if (item != null)
        {
            item.GoodsCout = count;
            items.Add(item);
        }
    }

    /// <summary>
    /// 去掉数量不大于0的物品，按ID排序
    /// </summary>
    public void Refresh()
    {
        items.RemoveAll(i => i.GoodsCout <= 0);
        // List.Sort is not stable, so entries sharing an ID may change order.
        items.Sort((a, b) => a.ID.CompareTo(b.ID));
    }

    /// <summary>
    /// 减去某种物品，从前往后扣
    /// </summary>
    private void Remove(int id, int count)
    {
        // Entries A with 2 and B with 5 of the same ID, minus 4, end as A 0 and B 3; emptied
        // entries stay until Refresh.
        foreach (Items item in items.Where(i => i.ID == id))
        {
            int used = Math.Min(item.GoodsCout, count);
            item.GoodsCout -= used;
            count -= used;
            if (count <= 0)
            {
                break;
            }
        }
    }

    private Items FindSame(Items item)
    {
        // Matches the same instance, or the same ID with exactly the same runtime type, so an
        // Equip and a base Items with one ID stay separate.
        return items.Find(i => i == item || (i.ID == item.ID && i.GetType() == item.GetType()));
    }

    /// <summary>
    /// 复制一件物品并设数量
    /// </summary>
    private static Items Copy(Items item, int count)
    {
        if (item is Equip equip)
        {
            return new Equip(equip, count);
        }
        if (item is Food food)
        {
            return new Food(food, count);
        }
        // Any other type is cloned member-wise and given the new count.
        Items copy = (Items)CloneMethod.Invoke(item, null);
        copy.GoodsCout = count;
        return copy;
    }

    #endregion

    #region 查询

    public int GetItemCount(int id)
    {
        // Totals every entry with the ID, so split stacks add up and negative counts subtract.
        return items.Where(i => i.ID == id).Sum(i => i.GoodsCout);
    }

    public bool HasItem(int id, int count = 1)
    {
        return GetItemCount(id) >= count;
    }

    public bool TryGet(int id, out Items item)
    {
        // Gives only the first entry with the ID.
        item = items.Find(i => i.ID == id);
        return item != null;
    }

    public bool IsEmpty()
    {
        // True for an empty list and for a list whose counts are all 0 or below.
        return !items.Exists(i => i.GoodsCout > 0);
    }

    /// <summary>
    /// 总重量
    /// </summary>
    public int Weight()
    {
        // Unit weight times count, summed over all entries, including non-positive counts.
        return items.Sum(i => i.Weight * i.GoodsCout);
    }

    /// <summary>
    /// “名字 x数量”，以逗号分隔；名字从给出的表里取，表里没有则用物品自己的名字
    /// </summary>
    public string ToString(string tableName)
    {
        var names = new List<string>();
        foreach (Items item in items.Where(i => i.GoodsCout > 0))
        {
            string name = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString(tableName, item.ID.ToString(), "Name");
            // An empty or missing table name falls back to the item's own Name; entries with
            // counts of 0 or below are skipped.
            names.Add((string.IsNullOrEmpty(name) ? item.Name : name) + " x" + item.GoodsCout);
        }
        return string.Join(Singleton<Localization>.Instance.GetText("Common_Comma"), names);
    }

    #endregion

    #region 转换与运算

    /// <summary>
    /// 由物品列表生成库存（复制物品，不改原列表）
    /// </summary>
    public static StockInfo Convert(IEnumerable<Items> list)
    {
        var stock = new StockInfo();
        foreach (Items item in list)
        {
            stock.items.Add(Copy(item, item.GoodsCout));
        }
        return stock;
    }

    public static StockInfo operator +(StockInfo a, StockInfo b)
    {
        // The items of a are copied first, and copies of b's items are merged in by FindSame; no
        // Refresh runs here.
        StockInfo result = Convert(a.items);
        foreach (Items item in b.items)
        {
            result.Add(Copy(item, item.GoodsCout));
        }
        return result;
    }

    /// <summary>
    /// 从a中扣去b的物品（不够的扣到0为止）
    /// </summary>
    public static StockInfo operator -(StockInfo a, StockInfo b)
    {
        StockInfo result = Convert(a.items);
        foreach (Items item in b.items)
        {
            // With 5 of X in a and 7 in b, X drops to 0 and Refresh removes it.
            result.Remove(item.ID, item.GoodsCout);
        }
        result.Refresh();
        return result;
    }

    /// <summary>
    /// a中每种物品的数量都不少于b中的（a够b用）
    /// </summary>
    public static bool operator >(StockInfo a, StockInfo b)
    {
        // Every ID in b needs an equal or larger total in a, so equal stocks give true and an
        // empty b gives true.
        return b.items.All(i => a.GetItemCount(i.ID) >= b.GetItemCount(i.ID));
    }

    /// <summary>
    /// a不够b用
    /// </summary>
    public static bool operator <(StockInfo a, StockInfo b)
    {
        // As the negation of >, it is true as soon as one ID in b falls short in a, and false for
        // equal stocks.
        return !(a > b);
    }

    #endregion
}
