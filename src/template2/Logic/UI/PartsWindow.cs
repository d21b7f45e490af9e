using System.Collections.Generic;
using App.Common;
using IxraTor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选择配件的界面：参数为配件槽位，列出备用配件，选中后装到该槽位
/// </summary>
public class PartsWindow : UIBase
{
    private int _position;

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        _position = (int)args;
        _gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(Close);
        UpdateUI();
    }

    private void UpdateUI()
    {
        GameMgr.Get<IItemManager>().RefreshPackages();
        List<Parts> spares = Data.Instance.Get<ItemData>("Default").sparesparts.FindAll(p => p.GoodsCout > 0);
        _gos["NoItem"].SetActive(spares.Count == 0);
        _gos["NoItem"].GetComponent<Text>().text = Localization.Instance.GetText("PartsPanelScript_NoItem");
        BuildMultipleItem(_gos["PartsList"].transform, spares, (child, part) =>
        {
            child.transform.Find("Image").GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/property/" + part.ID, false);
            child.transform.Find("Name").GetComponent<Text>().text = part.Name;
            child.transform.Find("Description").GetComponent<Text>().text = part.Description;
            child.transform.Find("Count").GetComponent<Text>().text = string.Format(Localization.Instance.GetText("Common_Remain"), part.GoodsCout);
            child.transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
            child.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() => Install(part));
        });
    }

    /// <summary>
    /// 从备用配件中取一件装到槽位上
    /// </summary>
    private void Install(Parts part)
    {
        Data.Instance.Get<ItemData>("Default").parts.Add(new Parts(part.ID) { Positon = _position });
        GameMgr.Get<IItemManager>().AddGoods(part.ID, -1);
        GameMgr.Get<IAutoEvent>().DataLinkageFormula();
        Debug.Log("安装配件" + part.Name);
        Close();
    }

    private void Close()
    {
        UIManager.Instance.Close(this);
    }
}
