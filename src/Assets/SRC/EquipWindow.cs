/*
 * Lets the player pick a spare item for one equipment slot of a team member. OnDisplay unpacks the
 * member and slot type, then lists spares of that type with a count above zero, or shows NoEquip
 * when there are none. Each row's button calls Equip, which swaps items between the member and the
 * spare stock through IItemManager and closes the window.
 */
using System.Linq;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选择装备：参数为{队员, 装备部位}，列出仓库里该部位的备用装备，选中的穿到队员身上（原来的放回仓库）
/// </summary>
public class EquipWindow : UIBase
{
    private Personal personal;

    private string equipType;

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        // args must be an object[] with the Personal at 0 and the slot type string at 1.
        object[] par = (object[])args;
        personal = (Personal)par[0];
        equipType = (string)par[1];
        Get<Text>("Title").text = Singleton<Localization>.Instance.GetText("Common_Equip");
        Utils.SetListener(Get<Button>("Close").onClick, () => MonoSingleton<UIManager>.Instance.Close(this));

        var equips = MonoSingleton<Data>.Instance.Get<ItemData>().sparesequips.Where(e => e.GoodsCout > 0 && e.Type == equipType).ToList();
        _gos["NoEquip"].SetActive(equips.Count == 0);
        Get<Text>("NoEquip").text = Singleton<Localization>.Instance.GetText("Key_NoEquip");
        BuildMultipleItem(Get<Transform>("Content"), equips, (child, equip) =>
        {
            child.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + equip.ImgID);
            child.transform.Find("Name").GetComponent<Text>().text = equip.Name;
            child.transform.Find("Description").GetComponent<Text>().text = equip.Description;
            child.transform.Find("Count").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("Common_Remain", equip.GoodsCout.ToString());
            Utils.SetListener(child.transform.Find("Button").GetComponent<Button>().onClick, () => Equip(equip));
        });
    }

    /// <summary>
    /// 穿上一件：身上该部位已有的放回仓库
    /// </summary>
    private void Equip(Equip equip)
    {
        // A missing slot or a null entry returns nothing to stock.
        if (personal.Equip.TryGetValue(equipType, out Equip old) && old != null)
        {
            GameMgr.Get<IItemManager>().AddEquip(old, 1);
        }
        // Stores a new Equip with count 1 rather than the stock entry itself, then lowers that
        // stock by one.
        personal.Equip[equipType] = new Equip(equip, 1);
        GameMgr.Get<IItemManager>().AddEquip(equip, -1);
        MonoSingleton<UIManager>.Instance.Close(this);
    }
}
