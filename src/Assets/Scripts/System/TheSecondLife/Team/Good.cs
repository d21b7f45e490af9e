using App.Event;
using UnityEngine;

/// <summary>
/// Market entry for one good: its object, id, base price, current stock, timing and shortage flags.
/// </summary>
public class Goods
{
    public Objects Object;
    public int Id;//物品的唯一id               
    public float Price;//物品的基础价格
    public int Updatetime;
    public int Count;//当前物资的库存
    public int Purchase;
    public GameDateTime time = GameDateTime.ByMinutes(99999999);
    public bool IsLack;//是否紧缺
    public bool IsSpecial;//是否稀缺
}
