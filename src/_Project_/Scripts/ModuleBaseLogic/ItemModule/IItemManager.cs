/*
 * Declares the item operations: category tests by id, lookups, adding, exchanging and discarding
 * goods, food and equipment, stock conversion, and package refresh.
 */
using System.Collections.Generic;

public interface IItemManager
{
    Items GetGoods(int ID);
    bool GoodsIsObject(int id);
    bool GoodsIsParts(int id);
    bool GoodsIsEquip(int id);
    bool GoodsIsSource(int id);
    bool GoodsIsFood(int id);
    Items GetGoodsFromCsv(int ID);
    void AddEquip(int ID, int Plus, out int PlusLevel);
    void AddEquip(Equip newequip, int count = 1);
    /// <summary>
    /// TradeManager also calls this with a negative count to take items away from the player.
    /// </summary>
    void AddGoods(int ID, int _count);
    void AddGoods(StockInfo stock);
    void AddPersonalGoods(Items origin, int _count, int personalID);
    void ExchangePersonalGoods(int ID, int Amount, int From, int To);
    void ExchangePersonalGoods(Items item, int Amount, int From, int To);
    void DiscardPersonalGoods(int ID, int Amount, int personalId);
    void AddFood(Food food);
    void AddFood(Food food, int count);
    void RefreshPackages();
    int GetGoodsCout(int ID);
    int DiscardGoods(int ID, int Amount);
    List<Items> FindItemsWithTag(string tag);
    List<Items> GetAllFood();
    /// <summary>
    /// AutoEvent sums cargo weight over this list on every recalculation.
    /// </summary>
    List<Items> GetAllGoodsInCar();
    bool SellRandomItems(string type, int Rate, out List<string> AllSells, out int TotalPrice);
    StockInfo ToStock(string type);
}
