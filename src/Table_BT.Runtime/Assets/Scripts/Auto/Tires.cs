/*
 * A mounted tire claims a free wheel slot when it is constructed and starts its mileage at 0 if
 * the item data gave none. The parameterless constructor skips both steps.
 */
using System.Collections.Generic;
using App.Common;
using IxraTor.Utilities;

/// <summary>
/// 装在车上的轮胎：物品1001，Characteristic中有报废里程ScrapMileage与已行驶里程Distance，Position为所在轮位
/// </summary>
public class Tires : Items
{
    /// <summary>
    /// 轮位数
    /// </summary>
    public const int PositionCount = 10;

    /// <summary>
    /// 轮位（0到PositionCount-1）
    /// </summary>
    public int Position;

    /// <summary>
    /// 读档用
    /// </summary>
    public Tires()
    {
    }

    /// <summary>
    /// 装在第一个空轮位
    /// </summary>
    public Tires(int ID, int GoodsCout) : base(ID, GoodsCout)
    {
        Position = FreePosition(0);
        Mount();
    }

    /// <summary>
    /// 装在指定轮位；该轮位已有轮胎时装在其后第一个空轮位
    /// </summary>
    public Tires(int ID, int GoodsCout, int Position) : base(ID, GoodsCout)
    {
        this.Position = FreePosition(Position);
        Mount();
    }

    /// <summary>
    /// 新装上的轮胎：表中未给出已行驶里程时从0开始
    /// </summary>
    private void Mount()
    {
        // A Distance already present in the item data is kept, so only fresh tires start at 0.
        if (!Characteristic.ContainsKey("Distance"))
        {
            Characteristic["Distance"] = 0;
        }
    }

    private static int FreePosition(int from)
    {
        List<Tires> tires = MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain.AutoTires;
        for (int i = 0; i < PositionCount; i++)
        {
            // The scan moves forward and wraps past the last slot. Example: starting from 8 with
            // slots 8 and 9 taken, it tries 8, 9 and then 0, and returns 0.
            int position = (from + i) % PositionCount;
            if (tires == null || !tires.Exists(t => t.Position == position))
            {
                return position;
            }
        }
        // When every slot is taken, the requested slot is returned unchanged.
        return from;
    }
}
