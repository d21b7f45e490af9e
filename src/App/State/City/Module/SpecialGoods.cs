/*
 * A city module that holds specialty goods IDs and builds a rich-text description of them with
 * localized names.
 */
using System.Collections.Generic;
using System.Text;
using IxraTor.Utilities;

/// <summary>
///     特产商品。
/// </summary>
[System.Serializable]
[EditorName("特产商品")]
public class SpecialGoods : CityModule
{
    [EditorName("特产商品类型")]
    public List<int> SpecialGoodsType = new List<int>();

    public override string GetDescription()
    {
        StringBuilder str = new StringBuilder();
        // The heading is set at size 25 and the names at size 20, and the line ends with a
        // newline.
        str.Append("<size=25>" + Localization.Instance.GetText("TCity_SpecialGoods") + "</size>" + "<size=20>");
        str.Append(GoodsNames());
        str.Append("</size>" + "\n");
        return str.ToString();
    }

    /// <summary>
    /// 商品（Shop表的ID）的名字，以逗号分隔
    /// </summary>
    private string GoodsNames()
    {
        var names = new List<string>();
        foreach (int shopId in SpecialGoodsType)
        {
            // Each ID is a row in the Shop table. Its Object_ID cell selects the item, and a goods
            // lookup that returns null is skipped.
            Items goods = GameMgr.Get<IItemManager>().GetGoodsFromCsv(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Shop", shopId.ToString(), "Object_ID"));
            if (goods != null)
            {
                names.Add(goods.Name);
            }
        }
        // The separator comes from localization, so its punctuation follows the current language.
        return string.Join(Localization.Instance.GetText("Common_Comma"), names);
    }
}
