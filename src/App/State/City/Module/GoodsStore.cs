/*
 * City module that holds a stock record and renders it as rich text for display. GetDescription
 * writes a localized heading at size 25, then the stock's text at size 20, and closes the size tag
 * with a newline.
 */
using System.Collections.Generic;
using System.Text;
using IxraTor.Utilities;

/// <summary>
///     商品库存。
/// </summary>
[System.Serializable]
[EditorName("存储")]
public class GoodsStore : CityModule
{
    [EditorName("仓库等级")]
    public int StoreLvl;

    /// <summary>
    /// Marked obsolete; GetDescription reads only storeData.
    /// </summary>
    [System.Obsolete]
    [EditorName("[废弃]生产商品类型")]
    public List<int> GoodsDataType = new List<int>();

    [System.Obsolete]
    [EditorName("[废弃]商品库存")]
    public List<int> GoodsDataStore = new List<int>();

    [EditorName("物品库存")]
    public StockInfo storeData = new StockInfo();

    public override string GetDescription()
    {
        StringBuilder str = new StringBuilder();

        str.Append("<size=25>" + Localization.Instance.GetText("TCity_GoodsStore") + "</size>" + "<size=20>");

        string temStr = storeData.ToString("Objects");
        // If the stock text is empty, the localized none label replaces it so the line is never
        // blank, and both branches close the size tag.
        if (string.IsNullOrEmpty(temStr))
            temStr = Localization.Instance.GetText("Key_None") + "</size>" + "\n";
        else
            temStr += "</size>" + "\n";

        str.Append(temStr);

        return str.ToString();
    }
}
