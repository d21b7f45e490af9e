/*
 * Lets the player pick a spare part for one slot. OnDisplay reads the slot from its argument and
 * lists the spares still in stock. Each row's button calls Install, which swaps the part on that
 * slot and closes the window.
 */
using System.Linq;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选择配件：参数为配件槽位，列出备用配件，选中的装到这个槽上（槽上原有的拆回备用配件）
/// </summary>
public class PartsWindow : UIBase
{
    private int position;

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        // args must be a boxed int, or this cast throws after the base display has already run.
        position = (int)args;
        Utils.SetListener(Get<Button>("Close").onClick, () => MonoSingleton<UIManager>.Instance.Close(this));

        // Spares with a count of zero or less are dropped, so NoParts shows only when none remain.
        var spares = Data.Instance.Get<ItemData>("Default").sparesparts.Where(p => p.GoodsCout > 0).ToList();
        _gos["NoParts"].SetActive(spares.Count == 0);
        Get<Text>("NoParts").text = Localization.Instance.GetText("PartsPanelScript_NoItem");
        BuildMultipleItem(Get<Transform>("Content"), spares, (child, spare) =>
        {
            child.transform.Find("Image").GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/property/" + spare.ID, false);
            child.transform.Find("Name").GetComponent<Text>().text = spare.Name;
            child.transform.Find("Description").GetComponent<Text>().text = spare.Description;
            child.transform.Find("Count").GetComponent<Text>().text = Localization.Instance.Format("Common_Remain", spare.GoodsCout.ToString());
            Utils.SetListener(child.transform.Find("Button").GetComponent<Button>().onClick, () => Install(spare));
        });
    }

    /// <summary>
    /// 装上一个备用配件
    /// </summary>
    private void Install(Parts spare)
    {
        var parts = Data.Instance.Get<ItemData>("Default").parts;
        // Only the first part at this slot is swapped out, and it is given back as +1 goods. A
        // fresh Parts built from the spare's ID takes its place, and the spare's count goes down
        // by one.
        Parts old = parts.Find(p => p.Positon == position);
        if (old != null)
        {
            parts.Remove(old);
            GameMgr.Get<IItemManager>().AddGoods(old.ID, 1);
        }
        Parts part = new Parts(spare.ID);
        part.Positon = position;
        parts.Add(part);
        GameMgr.Get<IItemManager>().AddGoods(spare.ID, -1);
        MonoSingleton<UIManager>.Instance.Close(this);
    }
}
