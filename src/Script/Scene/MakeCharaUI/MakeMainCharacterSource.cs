/*
 * Runs the buy-and-return screen used while creating the main character, for either items or
 * equipment depending on the type string passed in. Init reads the character data from the
 * MakeMainCharacter UI and fills the shop list (Content_2). RefreshUI then shows money and load
 * and fills the carried list (Content_1). Clicking an entry opens the amount panel, where a slider
 * and ±1/±10 buttons pick a count. Confirm passes that count to UpdateTrade, which changes the
 * goods and money, and RefreshUI rebuilds the view. The shop list must be built first, because
 * carried entries look up the table key that the shop pass cached in _reserveDictionary.
 */
using System;
using App.Common;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using System.Collections.Generic;
using System.Linq;
using App.DataTable;

/// <summary>
/// 制作主角的买卖界面
/// </summary>
public class MakeMainCharacterSource : UIBase
{
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        // The argument's string form is the list type: "Item" selects the Objects table, and any
        // other value selects Equip.
        Init(args.ToString());
        // The amount panel starts hidden so that Update does not write the total while nothing is
        // being chosen.
        _gos["ChooseAmountPanel"].SetActive(false);
    }

    private MakeMainCharacter _makeMainCharacter;
    private MakeMainCharacter.MainCharacterData _person;

    private void Init(string type)
    {
        _makeMainCharacter = UIManager.Instance.GetUI("MakeMainCharacter").GetComponent<MakeMainCharacter>();
        _person = _makeMainCharacter.MainCharacter;
        _slider = Get<Slider>("Slider");

        // Row keys of the chosen table become the shop list; SetChooseList later filters them by
        // the InitChoose column.
        List<string> equipList = (type == "Item") ? Data.Instance.TableAgent.CollectKey1("Objects") : Data.Instance.TableAgent.CollectKey1("Equip");
        if (type == "Item")
        {
            SetChooseList<Items>(equipList, false, type); //初始化可选列表
        }
        else
        {
            SetChooseList<Equip>(equipList, false, type); //初始化可选列表
        }

        // RefreshUI runs after the shop pass because the carried list reads _reserveDictionary
        // entries added during that pass.
        RefreshUI(type);
    }

    private void RefreshUI(string type)
    {
        // The view is rebuilt after every trade, so old listeners are removed first to keep the
        // buy action from stacking.
        _gos["ButtonBuy"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["ButtonBuy"].GetComponent<Button>().onClick.AddListener(delegate
        {
            // Money can go below zero, because the buy count is rounded to the nearest whole
            // number. A negative balance blocks leaving, and the dialog's callback does nothing.
            if (_makeMainCharacter.money < 0)
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
                    ("Common_Inform", Singleton<Localization>.Instance.GetText("MakeMainCharacterSourceScript_NoPoint"), null, "Confirm_HaoDe", () =>
                    {
                        return;
                    }));
            }
            else
            {
                // The edited goods are written back to the character, and both lists are emptied
                // before the MakeMainCharacter panel rebuilds itself.
                UIManager.Instance.Close(this);
                _makeMainCharacter.MainCharacter = _person;
                foreach (Transform child in _gos["Content_1"].transform)
                {
                    Destroy(child.gameObject);
                }

                foreach (Transform child in _gos["Content_2"].transform)
                {
                    Destroy(child.gameObject);
                }

                _makeMainCharacter.InitPanel();
            }
        });

        _gos["textMoney"].GetComponent<Text>().text = _makeMainCharacter.money.ToString();

        int goodsWeight = 0;
        // Each carried stack weighs its table Weight times its count, read from Objects for ids
        // below 9000 and from Equip otherwise; e.g. id 1001 ×3 with weight 2 adds 6.
        foreach (var item in _person.Goods.Select(good => (good.Key < 9000)
                     ? Data.Instance.TableAgent.GetInt("Objects", good.Key.ToString(), "Weight") * good.Value
                     : Data.Instance.TableAgent.GetInt("Equip", good.Key.ToString(), "Weight") * good.Value))
        {
            goodsWeight += item;
        }

        // The initial warehouse contents from the InitWareHouse table also count toward the load.
        // Objects and Sources use the table's Value as their amount, while Parts and Equip use 1.
        StockInfo wareHouse = new StockInfo();
        foreach (string item in Data.Instance.TableAgent.CollectKey1("InitWareHouse"))
        {
            int goodsID = int.Parse(item.ToString());
            string itemValue = "Value";
            if (GameMgr.Get<IItemManager>().GoodsIsObject(goodsID))
            {
                Items items = new Items(int.Parse(item.ToString()), Data.Instance.TableAgent.GetInt("InitWareHouse", item, itemValue));
                wareHouse.Add(items);
            }
            else if (GameMgr.Get<IItemManager>().GoodsIsParts(goodsID))
            {
                Parts parts = new Parts(int.Parse(item.ToString()), 1);
                wareHouse.Add(parts);
            }
            else if (GameMgr.Get<IItemManager>().GoodsIsEquip(goodsID))
            {
                Equip equip = new Equip(int.Parse(item.ToString()), 0, 1);
                wareHouse.Add(equip);
            }
            else if (GameMgr.Get<IItemManager>().GoodsIsSource(goodsID))
            {
                Source source = new Source(int.Parse(item.ToString()), Data.Instance.TableAgent.GetInt("InitWareHouse", item, itemValue));
                wareHouse.Add(source);
            }
        }
        goodsWeight += wareHouse.Weight();


        // Shown as current weight over capacity, where capacity is the Auto table's Load row, in
        // the column "Value" followed by the selected car's model.
        _gos["textWeight"].GetComponent<Text>().text = goodsWeight + "/" + Data.Instance.TableAgent.GetInt("Auto", "Load", "Value" + _makeMainCharacter.choosePeopleWindow.InitCarModel[_makeMainCharacter.choosePeopleWindow.CurrentCarID]);

        //背包里面的东西
        List<string> myGoods = new List<string>();
        foreach (var key in _person.Goods.Keys)
        {
            // && binds tighter than ||, so the Item screen shows carried ids below 9000 and the
            // other screen shows 9000 and above.
            if (type == "Item" && key < 9000 || type != "Item" && key >= 9000)
            {
                myGoods.Add(key.ToString());
            }
        }

        if (type == "Item")
        {
            SetChooseList<Items>(myGoods, true, type); //初始化背包中的东西
        }
        else
        {
            SetChooseList<Equip>(myGoods, true, type); //初始化背包中的东西
        }
    }

    //可选列表内容初始化
    //isSell 购买位置还是主角身上，list 该位置的物品表种GoodID列表
    //若来自制作主角界面原始列表，加入_reserveDictionary
    private void SetChooseList<T>(List<string> list, bool isSell, string type) where T : Items, new()
    {
        // isSell true targets Content_1, the carried goods; false targets Content_2, the shop.
        foreach (Transform child in _gos[isSell ? "Content_1" : "Content_2"].transform)
        {
            Destroy(child.gameObject);
        }

        foreach (string listValue in list)
        {
            string itemValue = listValue;
            T goods = new T();
            goods.ID = Convert.ToInt32(itemValue);
            goods.Name = Data.Instance.TableAgent.GetString(GetPrice(goods.ID), itemValue, "Name");

            //增加缓存
            if (!isSell && !_reserveDictionary.ContainsKey(goods.ID))
            {
                _reserveDictionary.Add(goods.ID, itemValue);
            }
            // Carried entries with no remaining count are hidden. The indexer works here because
            // the list came from Goods keys.
            if (isSell == true && _person.Goods[goods.ID] <= 0)
                continue;

            // Id 1006 is never listed on either side.
            if (goods.ID == 1006)
                continue;

            string price = GetPrice(goods.ID);
            if (Data.Instance.TableAgent.GetString(price, itemValue, "InitChoose") != "1")
                continue;

            if (isSell == true)
            {
                // A carried entry uses the key string cached by the shop pass, so an id never
                // listed in the shop would throw KeyNotFoundException here.
                itemValue = _reserveDictionary[goods.ID];//如果是主角身上的物品，使用原始的列表ID
            }

            GameObject go = Instantiate(Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/BarginWindowItem"), _gos[isSell ? "Content_1" : "Content_2"].transform);
            go.transform.Find("Amount").GetComponent<Text>().text = goods.Name;
            go.transform.Find("Amount (1)").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Common_ReferencePrice") + Data.Instance.TableAgent.GetInt(price, itemValue, "Price");
            // Any entry the character holds, shop ones included, shows its remaining count;
            // otherwise the text is blank.
            go.transform.Find("Amount (2)").GetComponent<Text>().text = _person.Goods.TryGetValue(goods.ID, out int count) ? Singleton<Localization>.Instance.GetText("Common_ItemRemain") + count : "";
            go.transform.Find("Amount (3)").gameObject.SetActive(false);//不显示

            int imgId = goods.ID; //默认使用物品自带的Id,如果是装备，则指向层级二的Id
            // For equipment, the sprite comes from the matching ItemData entry's ImgID. If several
            // entries match, the last one wins.
            if (GameMgr.Get<IItemManager>().GoodsIsEquip(goods.ID))
            {
                foreach (var equip in Data.Instance.Get<ItemData>().sparesequips)
                {
                    if (goods.ID == equip.ID)
                    {
                        imgId = equip.ImgID;
                    }
                }
            }
            go.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + imgId); //设置物品图片
            go.transform.Find("Image").GetComponent<Button>().onClick.RemoveAllListeners();
            //点击物品显示物品信息
            go.transform.Find("Image").GetComponent<Button>().onClick.AddListener(delegate
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
                    ("Common_Inform", goods.Description, null, "Common_Confirm", () =>
                    {
                        return;
                    }));
            });
            go.GetComponentInChildren<Button>().onClick.RemoveAllListeners();

            //购买物品 处理交易界面
            go.GetComponentInChildren<Button>().onClick.AddListener(delegate
            {
                // Returning allows up to the held count, while buying allows money divided by
                // price, rounded to the nearest whole number. For example, money 100 at price 30
                // allows 3, and at price 60 it allows 2.
                int totalCount = isSell ? _person.Goods[goods.ID] : Mathf.RoundToInt(_makeMainCharacter.money / (float)Data.Instance.TableAgent.GetFloat(GetPrice(Convert.ToInt32(itemValue)), itemValue, "Price"));
                OpenChooseAmountPanel(isSell, Convert.ToInt32(itemValue), totalCount, type); //打开选择物品数量界面
                _gos["ChooseAmountPanel"].transform.Find("Panel/TitleText").GetComponent<Text>().text = isSell ? Singleton<Localization>.Instance.GetText("MakeMainCharacterSourceScript_ChooseNumSendBack")
                : Singleton<Localization>.Instance.GetText("Key_SelectQuantity");
            });
        }
    }

    private void Update()
    {
        // While the panel is open, the label follows the slider each frame, so 0.4 of a total of
        // 25 shows 10.
        if (_gos["ChooseAmountPanel"].activeSelf)
        {
            _gos["TotalAmount"].GetComponent<Text>().text = Mathf.RoundToInt(_slider.value * _totalCount).ToString();
        }
    }

    //物品表通过ID获得物品价格的表名
    private string GetPrice(int id)
    {
        string price = "";
        if (id < 5000)
        {
            price = "Objects";
        }
        else if (id >= 5000 && id <= 6000)
        {
            price = "Parts";
        }
        else if (id >= 9000 && id <= 10000)
        {
            price = "Equip";
        }
        else if (id >= 11000 && id <= 12000)
        {
            price = "GameMaterials";
        }
        return price;
    }

    //购物哪里请求----数值绑定 +1  +10  -1  - 10
    private Dictionary<int, string> _reserveDictionary = new Dictionary<int, string>();//备份物品ID对应的原始列表ID
    /// <summary>
    /// The current pick's maximum, which Update and ChangeCount use to turn the slider fraction
    /// into a count.
    /// </summary>
    private int _totalCount; //界面总数量

    private void OpenChooseAmountPanel(bool isSell, int id, int totalCount, string type)
    {
        // Listeners are reset on each open so the steps of earlier picks do not add up.
        Get<Button>("Plus").onClick.RemoveAllListeners();
        Get<Button>("Plus").onClick.AddListener(delegate
        {
            ChangeCount(1);
        });
        Get<Button>("PlusMuch").onClick.RemoveAllListeners();
        Get<Button>("PlusMuch").onClick.AddListener(delegate
        {
            ChangeCount(10);
        });
        Get<Button>("Minus").onClick.RemoveAllListeners();
        Get<Button>("Minus").onClick.AddListener(delegate
        {
            ChangeCount(-1);
        });
        Get<Button>("MinusMuch").onClick.RemoveAllListeners();
        Get<Button>("MinusMuch").onClick.AddListener(delegate
        {
            ChangeCount(-10);
        });
        _totalCount = totalCount;
        _gos["ChooseAmountPanel"].SetActive(true);
        // Each pick starts at zero.
        _slider.value = 0;

        //"确定"按钮
        _gos["ChooseAmountPanel"].transform.Find("Panel/Confirm").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["ChooseAmountPanel"].transform.Find("Panel/Confirm").GetComponent<Button>().onClick.AddListener(delegate
        {
            // The count is made negative for returns, so UpdateTrade takes goods back and refunds
            // money, then the lists are rebuilt with new counts.
            UpdateTrade
            (
                _person.Goods, 
                id,
                (isSell ? -1 : 1) * Mathf.RoundToInt(_slider.value * totalCount)
            );

            RefreshUI(type);
            _gos["ChooseAmountPanel"].SetActive(false);
        });

        //"取消"按钮
        _gos["ChooseAmountPanel"].transform.Find("Panel/Cancle").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["ChooseAmountPanel"].transform.Find("Panel/Cancle").GetComponent<Button>().onClick.AddListener(delegate
        {
            _gos["ChooseAmountPanel"].SetActive(false);
        });
    }

    //按钮改变数量，结果限制在0到总数之间
    private Slider _slider;
    /// <summary>
    /// Works on the rounded count, not the raw fraction. With a total of 25 at 20, +10 clamps to 25
    /// and sets the slider to 1.0.
    /// </summary>
    private void ChangeCount(int value)
    {
        // With a total of zero there is nothing to pick, and this return also avoids dividing by
        // zero below.
        if (_totalCount == 0)
        {
            return;
        }

        int count = Mathf.RoundToInt(_slider.value * _totalCount);
        if (count + value > _totalCount)
        {
            count = _totalCount;
        }
        else if (count + value < 0)
        {
            count = 0;
        }
        else
        {
            count += value;
        }

        // The float cast matters here, since integer division would give only 0 or 1.
        _slider.value = (float)count / _totalCount;//返回浮点
    }

    //更新主角身上物品列表
    //tradeContent 主角身上物品列表 id  物品id   count 变动数量（正加负减）
    private void UpdateTrade(Dictionary<int, int> tradeContent, int id, int count)
    {
        // A zero count leaves both the goods and the money unchanged.
        if (count == 0)
        {
            return;
        }

        if (count < 0)
        {

            // A return assumes the id is held. A stack that reaches exactly zero is removed rather
            // than kept at zero.
            if (tradeContent[id] + count == 0) //如果加上change后为零，则情况该物品
            {
                tradeContent.Remove(id);
            }
            else
            {
                tradeContent[id] += count;
            }
            // Money changes by the table price times the negated count, so returning 2 at price 30
            // adds 60.
            _makeMainCharacter.money += Data.Instance.TableAgent.GetInt(GetPrice(id), id.ToString(), "Price") * count * -1;

        }
        else
        {
            if (tradeContent.ContainsKey(id))
            {
                if (tradeContent[id] + count == 0) //如果加上change后为零，则情况该物品
                {
                    tradeContent.Remove(id);
                }
                else
                {
                    tradeContent[id] += count;
                }
            }
            else
            {
                // Buying an id not yet held adds a new stack.
                tradeContent.Add(id, count);
            }
            // Here the count is positive, so buying 3 at price 30 takes 90 from money.
            _makeMainCharacter.money += Data.Instance.TableAgent.GetInt(GetPrice(id), id.ToString(), "Price") * count * -1;
        }
    }

}
