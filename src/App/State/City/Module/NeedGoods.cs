/*
 * An editable city module listing the goods types that a city demands.
 */
using System.Collections.Generic;

/// <summary>
///     需求商品。
/// </summary>
[System.Serializable]
[EditorName("需求商品")]
public class NeedGoods : CityModule
{
    [EditorName("需求商品类型")]
    public List<int> NeedGoodsType = new List<int>();
}
