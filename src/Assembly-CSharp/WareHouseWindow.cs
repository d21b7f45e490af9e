/*
 * Runs the storage window: a sidebar of category tabs (the children of PageLayout, each named
 * after a type), a grid of item cards under WareHouse, and a popup ItemPanel with drop, describe
 * and auto-eat actions. UpdateUI rebuilds the whole view. It runs when the window opens, when a
 * tab is clicked, after each action, and whenever the global ItemChange event fires. ItemOption
 * stores the clicked item in selectItem and opens the popup; the action buttons then work on that
 * item. clickItemFlag lets LateUpdate tell the click that opened the popup apart from a later
 * click, which hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using IxraTor;
using IxraTor.Core;
using IxraTor.Utilities;
using System.Linq;
using IxraTor.Main;
using System.Collections.Generic;
using App.Common;

public class WareHouseWindow : UIBase
{
    /// <summary>
    /// Last category shown; UpdateUI with an empty string falls back to it, so refreshes stay on
    /// the current tab.
    /// </summary>
    string currentType;
    /// <summary>
    /// Set by ItemOption and checked once by LateUpdate, so the mouse-up of the click that opened
    /// the popup does not close it.
    /// </summary>
    bool clickItemFlag = false;  //是否点击物品
    /// <summary>
    /// Item the popup acts on; Litter and Description clear it when they finish, while AutoEat
    /// keeps it.
    /// </summary>
    Items selectItem;

    private void Awake()
    {
        // Registered in Awake, so any item change rebuilds whichever tab is current. If this fires
        // before OnDisplay, currentType is still null and the switch falls to its default case.
        IxraTor.Utilities.Singleton<MessageManager>.Instance.Get<GlobleEvent>().RegisterHandler(GlobleEvent.ItemChange, (sender, arg) =>
        {
            UpdateUI(string.Empty);
        });
    }

    public override void OnDisplay(object args)
    {
        // Refreshes packages first, so the counts that UpdateUI reads are current.
        GameMgr.Get<IItemManager>().RefreshPackages();
        base.OnDisplay(args);
        // Button listeners are rebound each time the window is displayed.
        Get<Button>("Close").onClick.SetListener(() => MonoSingleton<UIManager>.Instance.Close(this));
        Get<Button>("Litter").onClick.SetListener(Litter);
        Get<Button>("Description").onClick.SetListener(Description);
        Get<Button>("AutoEat").onClick.SetListener(AutoEat);
        Get<Button>("Cancel").onClick.SetListener(() => Get<Transform>("ItemPanel").gameObject.SetActive(false));

        // The popup starts hidden until an item card is clicked.
        Get<Transform>("ItemPanel").gameObject.SetActive(false);

        for (int i = 0; i < Get<Transform>("PageLayout").childCount; i++)
        {
            // Copies the name into a local, so each lambda captures its own tab name rather than
            // the shared loop variable i, which would equal childCount by the time a click
            // arrives.
            string t = Get<Transform>("PageLayout").GetChild(i).name;
            Get<Transform>("PageLayout").GetChild(i).Find("Source").GetComponent<Button>().onClick.SetListener(() => UpdateUI(t));
        }

        //Step1: DataLocate
        UpdateUI("Objects");
    }

    /// <summary>
    /// 此类需要一定灵活性，故不使用列表更新
    /// </summary>
    private void UpdateUI(string type)
    {
        // 数据更新 - 获取及刷新收集物总重量
        GameMgr.Get<IAutoEvent>().DataLinkageFormula();

        // Shows storage as SumWeight/Load, for example 35/100, read after the formula call above
        // has updated the totals.
        Get<Text>("TotalWeight").text = $"{Localization.Instance.GetText("WareHouseWindow_Storage")}{MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain.SumWeight}/{MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain.Load}";

        //看类型是否为空，决定是否使用currentType
        if (!string.IsNullOrEmpty(type))
        {
            // A non-empty type becomes the new current tab; an empty one means "refresh the
            // current tab".
            currentType = type;
        }
        else
            type = currentType;

        //根据类型刷新背包面板

        // 数据刷新 - 刷新侧边栏
        for (int i = 0; i < Get<Transform>("PageLayout").childCount; i++)
        {
            // A tab is highlighted by its child "Image" only when its name equals type, so tab
            // names must match the case labels below.
            if (Get<Transform>("PageLayout").GetChild(i).name == type)
            {
                Get<Transform>("PageLayout").GetChild(i).Find("Image").gameObject.SetActive(true);
            }
            else
            {
                Get<Transform>("PageLayout").GetChild(i).Find("Image").gameObject.SetActive(false);
            }
        }

        // 构建 - 根据内容刷新物品栏
        switch (type)
        {
            // 其他物品
            case "Objects":
                // Works on a copy, so the removals below leave ItemData's list untouched.
                List<Items> items = new List<Items>(MonoSingleton<Data>.Instance.Get<ItemData>().items);
                for (int i = 0; i < items.Count; i++)
                {      // 渲染时不呈现食物
                    // Food is left out here because the Food tab lists it.
                    if (items[i].tags.Contains("Food"))
                    {
                        items.RemoveAt(i);
                        // Decrementing i after RemoveAt re-checks the element that shifted into
                        // slot i; continue skips the count test for the removed entry.
                        i--;
                        continue;
                    }

                    // 只显示持有物品
                    if (items[i].GoodsCout <= 0)
                    {
                        // Items with a count of zero or less are not shown.
                        items.RemoveAt(i);
                        i--;
                    }
                }

                
                // BuildMultipleItem is given the card container, the list and a callback that
                // fills in each card for its item.
                BuildMultipleItem(Get<Transform>("WareHouse"), items, (child, item) =>
                {
                    /// Buff加载
                    var BuffIDs = new List<string>();
                    // Buff icons come from Characteristic keys that contain "ItemBuff" and split
                    // into exactly two parts on '_'. "ItemBuff_DontAutoEat" yields the icon
                    // "DontAutoEat", while "A_ItemBuff_B" has three parts and is skipped.
                    foreach (KeyValuePair<string, float> kvp in item.Characteristic)
                    {
                        if (kvp.Key.Contains("ItemBuff"))
                        {
                            string[] _StrArray = kvp.Key.Split('_');

                            if (_StrArray.Length == 2)
                            {
                                BuffIDs.Add(_StrArray[1]);
                            }
                        }
                    }

                    BuildMultipleItem<string>(child.transform.Find("BG/Buff"), BuffIDs, (go, str) =>
                        {
                            go.GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/ItemBuffIcon/" + str);
                        });
                    child.transform.Find("Text").GetComponent<Text>().text = item.Name;
                    // Shows the total weight as unit weight × count, for example 2.5 × 4 = 10.
                    child.transform.Find("Weight").GetComponent<Text>().text = $"{Localization.Instance.GetText("Common_TotWeight")}{item.Weight * item.GoodsCout}";
                    child.transform.Find("BG/Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + item.ID);
                    child.transform.Find("BG/Count").GetComponent<Text>().text = item.GoodsCout.ToString();
                    child.transform.Find("BG").GetComponent<Button>().onClick.SetListener(() =>
                    {
                        // The lambda captures this card's item, so the popup acts on the item that
                        // was clicked.
                        ItemOption(item);
                    });
                });

                break;

            // 被动来源
            case "Sources":
                // Sources are shown as stored, without the food or zero-count filtering used on
                // the Objects tab.
                BuildMultipleItem(Get<Transform>("WareHouse"), MonoSingleton<Data>.Instance.Get<ItemData>().sources, (child, item) =>
                {
                    // 加载Buff
                    var BuffIDs = new List<string>();
                    foreach (KeyValuePair<string, float> kvp in item.Characteristic)
                    {
                        if (kvp.Key.Contains("ItemBuff"))
                        {
                            string[] _StrArray = kvp.Key.Split('_');

                            if (_StrArray.Length == 2)
                            {
                                BuffIDs.Add(_StrArray[1]);
                            }
                        }
                    }

                    BuildMultipleItem<string>(child.transform.Find("BG/Buff"), BuffIDs, (go, str) =>
                    {
                        go.GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/ItemBuffIcon/" + str);
                    });

                    child.transform.Find("Text").GetComponent<Text>().text = item.Name;
                    child.transform.Find("Weight").GetComponent<Text>().text = $"{Localization.Instance.GetText("Common_TotWeight")}{item.Weight * item.GoodsCout}";
                    child.transform.Find("BG/Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + item.ID);
                    child.transform.Find("BG/Count").GetComponent<Text>().text = item.GoodsCout.ToString();

                    child.transform.Find("BG").GetComponent<Button>().onClick.SetListener(() =>
                    {
                        ItemOption(item);
                    });
                });
                break;

            // 装备来源
            case "Equip":
                // Equipment cards are filled the same way as the other tabs, apart from the icon
                // path.
                BuildMultipleItem(Get<Transform>("WareHouse"), MonoSingleton<Data>.Instance.Get<ItemData>().sparesequips, (child, item) =>
                {
                    // 加载Buff
                    var BuffIDs = new List<string>();
                    foreach (KeyValuePair<string, float> kvp in item.Characteristic)
                    {
                        if (kvp.Key.Contains("ItemBuff"))
                        {
                            string[] _StrArray = kvp.Key.Split('_');

                            if (_StrArray.Length == 2)
                            {
                                BuffIDs.Add(_StrArray[1]);
                            }
                        }
                    }

                    BuildMultipleItem<string>(child.transform.Find("BG/Buff"), BuffIDs, (go, str) =>
                    {
                        go.GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/ItemBuffIcon/" + str);
                    });

                    child.transform.Find("Text").GetComponent<Text>().text = item.Name;
                    child.transform.Find("Weight").GetComponent<Text>().text = $"{Localization.Instance.GetText("Common_TotWeight")}{item.Weight * item.GoodsCout}";
                    // Unlike the other tabs, the sprite path here uses ImgID rather than ID.
                    child.transform.Find("BG/Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + item.ImgID);  //这用来区分
                    child.transform.Find("BG/Count").GetComponent<Text>().text = item.GoodsCout.ToString();

                    child.transform.Find("BG").GetComponent<Button>().onClick.SetListener(() =>
                    {
                        ItemOption(item);
                    });
                });
                break;

            // 部件来源
            case "Part":
                // Parts come straight from ItemData.sparesparts, without filtering.
                BuildMultipleItem(Get<Transform>("WareHouse"), MonoSingleton<Data>.Instance.Get<ItemData>().sparesparts, (child, item) =>
                {
                    // 加载Buff
                    var BuffIDs = new List<string>();
                    foreach (KeyValuePair<string, float> kvp in item.Characteristic)
                    {
                        if (kvp.Key.Contains("ItemBuff"))
                        {
                            string[] _StrArray = kvp.Key.Split('_');

                            if (_StrArray.Length == 2)
                            {
                                BuffIDs.Add(_StrArray[1]);
                            }
                        }
                    }

                    BuildMultipleItem<string>(child.transform.Find("BG/Buff"), BuffIDs, (go, str) =>
                    {
                        go.GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/ItemBuffIcon/" + str);
                    });

                    child.transform.Find("Text").GetComponent<Text>().text = item.Name;
                    child.transform.Find("Weight").GetComponent<Text>().text = $"{Localization.Instance.GetText("Common_TotWeight")}{item.Weight * item.GoodsCout}";
                    child.transform.Find("BG/Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + item.ID);
                    child.transform.Find("BG/Count").GetComponent<Text>().text = item.GoodsCout.ToString();

                    child.transform.Find("BG").GetComponent<Button>().onClick.SetListener(() =>
                    {
                        ItemOption(item);
                    });
                });
                break;

            // 食物来源
            case "Food":
                // The food list comes from the item manager rather than from ItemData.
                var allFood = GameMgr.Get<IItemManager>().GetAllFood();
                BuildMultipleItem(Get<Transform>("WareHouse"), allFood, (child, item) =>
                {
                    // 加载Buff
                    var BuffIDs = new List<string>();
                    foreach (KeyValuePair<string, float> kvp in item.Characteristic)
                    {
                        if (kvp.Key.Contains("ItemBuff"))
                        {
                            string[] _StrArray = kvp.Key.Split('_');

                            if (_StrArray.Length == 2)
                            {
                                BuffIDs.Add(_StrArray[1]);
                            }
                        }
                    }

                    BuildMultipleItem<string>(child.transform.Find("BG/Buff"), BuffIDs, (go, str) =>
                    {
                        go.GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/ItemBuffIcon/" + str);
                    });

                    // Food instances show FullName; other items show Name.
                    child.transform.Find("Text").GetComponent<Text>().text = item is Food food ? food.FullName : item.Name;
                    child.transform.Find("Weight").GetComponent<Text>().text = $"{Localization.Instance.GetText("Common_TotWeight")}{item.Weight * item.GoodsCout}";
                    child.transform.Find("BG/Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + item.ID);
                    child.transform.Find("BG/Count").GetComponent<Text>().text = item.GoodsCout.ToString();

                    child.transform.Find("BG").GetComponent<Button>().onClick.SetListener(() =>
                    {
                        ItemOption(item);
                    });
                });
                break;

            default:
                // An unknown or null type builds an empty list.
                BuildMultipleItem(Get<Transform>("WareHouse"), new List<Items> { }, (child, item) =>
                {
                    return;
                });
                break;
        }
    }

    private void LateUpdate()
    {
        // Runs after the frame's Update calls, by which time a card click has already set
        // clickItemFlag.
        if (Input.GetMouseButtonUp(0))
        {
            if (clickItemFlag)
            {
                clickItemFlag = false;
                return;
            }
            // Any other mouse-up hides the popup, including clicks on its own buttons, which clear
            // the flag.
            Get<Transform>("ItemPanel").gameObject.SetActive(false);
        }
    }

    private void ItemOption(Items id)
    {
        clickItemFlag = true;
        selectItem = id;
        var rt = Get<RectTransform>("ItemPanel");
        rt.gameObject.SetActive(true);
        rt.position = Input.mousePosition;
        // AutoEat is offered only while the Food tab is current.
        Get<Button>("AutoEat").gameObject.SetActive(currentType == "Food");
        // The label depends on whether the item already carries the ItemBuff_DontAutoEat key.
        Get<Button>("AutoEat").transform.Find("Text").GetComponent<Text>().text = id.Characteristic.ContainsKey("ItemBuff_DontAutoEat") ? $"{Localization.Instance.GetText("WareHouseWindow_AutoFeed")}" : $"{Localization.Instance.GetText("WareHouseWindow_NoAutoFeed")}";
    }

    private void Litter()
    {
        clickItemFlag = false;
        Get<Transform>("ItemPanel").gameObject.SetActive(false);

        if (selectItem == null)
        {
            return;
        }

        // With a count of 1 or less, one unit is dropped at once, with no amount picker; the
        // notice is opened first and shows the current count.
        if (selectItem.GoodsCout <= 1)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg
            (
                "Common_Inform",
                $"{Localization.Instance.Format("Key_Dropped", $"{selectItem.Name} x{selectItem.GoodsCout}")}",
                null,
                "Common_Confirm",
                () => { }
            ));

            // Food is lowered by hand and then the packages are refreshed; other items go through
            // DiscardGoods with 1.
            if (GameMgr.Get<IItemManager>().GoodsIsFood(selectItem.ID)) //food因为没有丢弃的功能，需要手动设置物品个数，然后刷新背包
            {
                selectItem.GoodsCout -= 1;
                GameMgr.Get<IItemManager>().RefreshPackages();
            }
            else
            {
                GameMgr.Get<IItemManager>().DiscardGoods(selectItem.ID, 1);
            }

            // Rebuilds the current tab and clears the selection, so the next action needs a new
            // click.
            UpdateUI(string.Empty);
            selectItem = null;
        }
        else
        {
            // The amount picker is capped at the current count; its callback reads selectItem when
            // it runs.
            MonoSingleton<UIManager>.Instance.Open("ChooseAmountPanel", 2, "", new ChooseAmountUIArg(selectItem.GoodsCout, (count) =>
            {
                // Here equipment also takes the manual decrement path, unlike the single-item
                // branch above.
                if (GameMgr.Get<IItemManager>().GoodsIsFood(selectItem.ID) || GameMgr.Get<IItemManager>().GoodsIsEquip(selectItem.ID)) //food因为没有丢弃的功能，需要手动设置物品个数，然后刷新背包
                {
                    selectItem.GoodsCout -= count;
                    GameMgr.Get<IItemManager>().RefreshPackages();
                }
                else
                {
                    GameMgr.Get<IItemManager>().DiscardGoods(selectItem.ID, count);
                }

                // In this branch the notice opens after the drop and shows the chosen amount.
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg
                (
                    "Common_Inform",
                    $"{Localization.Instance.Format("Key_Dropped", $"{selectItem.Name} x{count}")}",
                    null,
                    "Common_Confirm",
                    () => { }
                ));

                UpdateUI(string.Empty);
                selectItem = null;
            }));
        }
    }

    private void Description()
    {
        clickItemFlag = false;

        if (selectItem == null)
        {
            return;
        }
        // Turns literal backslash-r-backslash-n sequences in the stored text into real line
        // breaks.
        string str = selectItem.Description.Replace("\\r\\n", "\r\n");
        // Food gets an extra eating-effect line, which reads the HungryReduce and MoodReduce keys;
        // the dictionary indexer throws if either is absent.
        if (selectItem.tags.Contains("Food"))
        {
            str += "\n";
            // A negative mood value is wrapped in red rich-text color, and the closing tag is
            // added only when the color was opened.
            string color = selectItem.Characteristic["MoodReduce"] < 0 ? "<color=#E70000>" : "";
            str += $"{Localization.Instance.Format("EatFoodUIScript_EatingAffect", $"{selectItem.Characteristic["HungryReduce"]}", $"{color}", $"{selectItem.Characteristic["MoodReduce"]}", $"{(color == "" ? "" : "</color>")}")}";
        }

        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg
         (
             selectItem.Name,
             str,
             null,
             "Common_Confirm",
             () => { }
         ));

        // Clears the selection, so the popup actions need another item click.
        selectItem = null;
    }

    //食物过滤食用功能
    private void AutoEat()
    {
        // Relies on selectItem having been set by ItemOption, which is what shows this button;
        // presence of the key is toggled, and the stored value 0 is not read here.
        if (selectItem.Characteristic.ContainsKey("ItemBuff_DontAutoEat"))
            selectItem.Characteristic.Remove("ItemBuff_DontAutoEat");
        else
        {
            selectItem.Characteristic.Add("ItemBuff_DontAutoEat", 0);
        }

        // The rebuild shows or hides the DontAutoEat buff icon on the card; the selection is kept,
        // so the item can be toggled again.
        UpdateUI(string.Empty);
    }
}
