/*
 * Lists, for the goods ID passed as the display argument, each AreaType row whose cell in that
 * goods column isn't "0_0", and shows the row's Name with the cell value. The Close button closes
 * this view through UIManager.
 */
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;
using System.Linq;

public class Area : UIBase
{
    public int AreaID;
    public int Snacks;
    public int Food;
    public int Gas;
    public int Tire;
    public int Gear;
    public int Bullet;
    public int Gun;
    public int Knife;

    /// <summary>
    /// 地区类型界面（合成界面点材料打开）：这种材料能在哪些地区类型搜到，各搜到多少（AreaType表里不为0_0的）
    /// </summary>
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        var table = MonoSingleton<App.Common.Data>.Instance.TableAgent;
        string goodsId = args.ToString();
        Get<Text>("Title").text = GameMgr.Get<IItemManager>().GetGoodsFromCsv(int.Parse(goodsId)).Name;
        // The column check comes first, so GetString is not called for a goods column AreaType
        // lacks. In that case an empty list is passed to BuildMultipleItem.
        var areas = table.CollectKey2(nameof(AreaType)).Contains(goodsId)
            ? table.CollectKey1(nameof(AreaType)).Where(area => table.GetString(nameof(AreaType), area, goodsId) != "0_0").ToList()
            : new System.Collections.Generic.List<string>();
        BuildMultipleItem(Get<Transform>("Content"), areas, (item, area) =>
        {
            item.transform.Find("Name").GetComponent<Text>().text = table.GetString(nameof(AreaType), area, "Name");
            // The cell is shown with underscores turned into hyphens, so "2_5" reads "2-5".
            item.transform.Find("Amount").GetComponent<Text>().text = table.GetString(nameof(AreaType), area, goodsId).Replace('_', '-');
        });
        Utils.SetListener(Get<Button>("Close").onClick, () => MonoSingleton<UIManager>.Instance.Close(this));
    }
}
