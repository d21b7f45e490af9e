/*
 * Runs a panel of part slots. SetChoice builds one button per slot, Update redraws every slot each
 * frame from the ItemData parts list, and Dismantle moves an equipped part back to the spare list.
 * The slot count is a table base value plus the saved PartsNumPlus, and Upgrade raises
 * PartsNumPlus by one after spending item 1013. PartsPositon maps each slot index to its
 * Transform. SetChoice replaces it and Update reads it, so SetChoice has to run before Update has
 * any slots to fill.
 */
using System.Collections.Generic;
using App.Common;
using IxraTor.Core;
using UnityEngine;
using UnityEngine.UI;

public class PartsPanel : UIBase
{
    /// <summary>   
    /// 保存配件面板所有orderInfoSlot的Transform
    /// </summary>
    Dictionary<int, Transform> PartsPositon;

    /// <summary>
    /// Buttons are looked up by name in _gos, so CollectObject has to bind the nodes first.
    /// </summary>
    void Awake()
    {
        //绑定节点
        CollectObject();
        //添加button点击事件
        _gos["Close"].GetComponent<Button>().onClick.AddListener(Close);
        _gos["Upgrade"].GetComponent<Button>().onClick.AddListener(Upgrade);
    }

    public override void OnDisplay(object args)
    {
        // Slots are rebuilt before the base display logic runs, so each opening shows the current
        // slot count.
        SetChoice();
        base.OnDisplay(args);
    }

    void Upgrade()
    {
        // At ten extra slots or more, only an information dialog is shown and nothing is spent.
        if (Data.Instance.Get<AutoData>("Default")._autoMain.PartsNumPlus >= 10)
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("PartsPanelScript_MaxSlot"), null, "Confirm_WoZhiDaoLe",
                   () =>
                   {
                       //确认
                       return;
                   },
                   -1));
            return;
        }

        // The cost in item 1013 rises by one every two upgrades. PartsNumPlus 0 or 1 costs 1, 3
        // costs 2, and 9 costs 5.
        int Count = Data.Instance.Get<AutoData>("Default")._autoMain.PartsNumPlus / 2 + 1;
        UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("PartsPanelScript_AddSlot"), Count), null, "Confirm_ShiDe", "Deny_No",
                   () =>
                   {
                       //确认
                       if (GameMgr.Get<IItemManager>().GetGoodsCout(1013) < Count)
                       {
                           // With too few items the handler returns here, so neither the item
                           // count nor PartsNumPlus changes.
                           UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("PartsPanelScript_NoItem"), null, "Confirm_WoZhiDaoLe",
                               () =>
                               {
                                   //确认
                                   return;
                               }, -1));
                           return;
                       }
                       else
                       {
                           UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("PartsPanelScript_UpgradeOver"), null, "Confirm_WoZhiDaoLe",
                               () =>
                               {
                                   //确认
                                   return;
                               }, -1));
                       }

                       // Items are taken by adding a negative count. Then the slot total goes up
                       // by one and SetChoice recreates the buttons.
                       GameMgr.Get<IItemManager>().AddGoods(1013, -Count);
                       Data.Instance.Get<AutoData>("Default")._autoMain.PartsNumPlus++;
                       SetChoice();
                   },
                   -1));
    }

    /// <summary>
    /// 配置配件选个数
    /// </summary>
    public void SetChoice()
    {
        // Unity's Destroy takes effect at the end of the frame, so the old children are still
        // present for the rest of this frame.
        CollectObject();
        //清空
        foreach (Transform child in _gos["Content"].transform)
        {
            Destroy(child.gameObject);
        }

        Debug.Log("设置合成物品");
        //初始化
        PartsPositon = new Dictionary<int, Transform>();
        PartsPositon.Clear();
        //生成位置槽
        var parts_count = Data.Instance.TableAgent.GetInt("Base", "PartsQuantity", "Value") + Data.Instance.Get<AutoData>("Default")._autoMain.PartsNumPlus;//得到可以生产多少配件的值
        for (int i = 0; i < parts_count; i++)
        {
            GameObject c = Instantiate(ResourceManager.Instance.Load<GameObject>("Prefabs/UI/PartsPanelButton", false), _gos["Content"].transform);
            c.name = "Parts_" + i;
            PartsPositon.Add(i, c.transform);

            // A per-iteration copy of i lets each click handler open PartsWindow with its own slot
            // index instead of the loop's final value.
            var x = i;
            c.GetComponent<Button>().onClick.AddListener(() =>
            {
                UIManager.Instance.Open("PartsWindow", 0, "PartsWindow", x);//打开这个面板
            });
        }
        Debug.Log("位置初始化完毕");
    }

    private void Update()
    {
        // Each frame, all slots are first reset to the empty look and then only occupied slots are
        // filled, so a dismantled part vanishes on the next frame.
        foreach (KeyValuePair<int, Transform> keyValuePair in PartsPositon)
        {
            keyValuePair.Value.Find("RemoveButton").gameObject.SetActive(false);//默认关闭
            keyValuePair.Value.Find("PartsDescription").gameObject.SetActive(false);//默认关闭
        }
        //清空配件槽
        foreach (Transform transform in PartsPositon.Values)
        {
            transform.Find("NameBG/Name").GetComponent<Text>().text = Localization.Instance.GetText("PartsPanelScript_NoEquipment");
            //删除部分数据组件
            transform.Find("Image").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        }
        //扫描当前所有的配件
        var ItemData = Data.Instance.Get<ItemData>("Default");
        var temp = new Parts();
        var haveBug = false;
        foreach (Parts parts in Data.Instance.Get<ItemData>("Default").parts)
        {
            //通过id遍历出绑定器
            //遍历存储的trans
            Parts parts1 = parts;
            // A Positon of -1 marks a part that is not in a slot. The slot's own click listeners
            // are removed here, so a filled slot does not open PartsWindow until SetChoice
            // rebuilds the buttons.
            if (parts.Positon != -1)
            {
                //清空容器
                PartsPositon[parts.Positon].GetComponent<Button>().onClick.RemoveAllListeners();
                //填入配件信息
                PartsPositon[parts.Positon].Find("NameBG/Name").GetComponent<Text>().text = parts.Name;
                PartsPositon[parts.Positon].Find("Image").GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/property/" + parts.ID, false);
                //激活配件贴图
                PartsPositon[parts.Positon].Find("Image").GetComponent<Image>().color = new Color(1, 1, 1, 1);
                //激活移除按钮
                PartsPositon[parts.Positon].transform.Find("RemoveButton").gameObject.SetActive(true);//
                PartsPositon[parts.Positon].Find("PartsDescription").gameObject.SetActive(true);//
                PartsPositon[parts.Positon].Find("PartsDescription").gameObject.GetComponent<Text>().text = parts.Description;//描述
                //清除上一次添加监听事件
                PartsPositon[parts.Positon].transform.Find("RemoveButton").GetComponent<Button>().onClick.RemoveAllListeners();
                // parts1 is captured so the remove button passes this exact Parts object, which
                // Dismantle matches by reference.
                PartsPositon[parts.Positon].transform.Find("RemoveButton").GetComponent<Button>().onClick.AddListener(() =>
                {
                    //移除配件逻辑
                    Dismantle(parts1);
                });
            }
            else 
            {
                // Only the last unplaced part seen is kept, so at most one such entry leaves the
                // list per frame. Removing it after the loop avoids changing the list while it is
                // being enumerated.
                haveBug = true;
                temp = parts;
            }
        }
        if (haveBug) 
        {
            Data.Instance.Get<ItemData>("Default").parts.Remove(temp);
        }
    }


    /// <summary>
    /// The part is removed from the equipped list by reference, not by ID, so another entry with
    /// the same ID stays equipped.
    /// </summary>
    public void Dismantle(Parts part) 
    {
        var parts = Data.Instance.Get<ItemData>("Default").parts;
        //找到其在当前手上的配件，移出，并且加到备用配件上
        part.Positon = -1;

        for (int i = Data.Instance.Get<ItemData>("Default").parts.Count - 1; i >= 0; i--) 
        {
            if (object.ReferenceEquals(Data.Instance.Get<ItemData>("Default").parts[i], part))
            {
                Data.Instance.Get<ItemData>("Default").parts.RemoveAt(i);
                var b = false;
                // Every spare entry with a matching ID gets its GoodsCout raised. If there is
                // none, the part object itself becomes a new spare with a count of 1.
                for (int c = Data.Instance.Get<ItemData>("Default").sparesparts.Count - 1; c >= 0; c--)
                {
                    if (Data.Instance.Get<ItemData>("Default").sparesparts[c].ID == part.ID)
                    {
                        b = true;
                        Data.Instance.Get<ItemData>("Default").sparesparts[c].GoodsCout++;
                    }
                }
                if (!b)
                {
                    part.GoodsCout = 1;
                    Data.Instance.Get<ItemData>("Default").sparesparts.Add(part);
                }

                Debug.Log("拆除配件" + part.Name);
                // Rebuilding restores the click handlers that Update stripped from filled slots.
                // The break stops the search because the list has just changed.
                SetChoice();
                break;
            }
        }
    }

    public void Close()
    {
        UIManager.Instance.Close("PartsPanel", "");
    }
}
