/*
 * Shows two lists of goods, one for the current city's store and one for the vehicle, and lets the
 * player move a chosen quantity between them. OnDisplay hides the quantity panel and calls
 * UpdateUI, which destroys and rebuilds every row and wires each row's button to
 * OpenChooseAmountPanel. That method stores the row's count in _totalCount and resets the shared
 * slider, and ChangeCount and Update both read that pair. On confirm, the quantity goes to
 * ExchangeItems on either the self-city manager or the city manager, depending on the state at
 * that moment, and UpdateUI rebuilds both lists.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class StoreExchangeWindow : UIBase {
    #region 字段
    /// <summary>
    /// Looked up once in Awake; its value runs from 0 to 1 and is scaled by _totalCount to give the
    /// chosen quantity.
    /// </summary>
    private Slider slider;
    /// <summary>
    /// Count of the row whose panel is open, set by OpenChooseAmountPanel; it is the upper bound in
    /// ChangeCount and the multiplier in Update and on confirm.
    /// </summary>
    private int _totalCount;
    #endregion

    #region 核心生命周期
    private void Awake() {
        // 初始化滑块引用
        slider = Get<Slider>("Slider");
    }

    public override void OnDisplay(object args) {
        CollectObject();
        base.OnDisplay(args);
        // 关闭按钮
        _gos["Close"].GetComponent<Button>().onClick.AddListener(() => Close());
        // The quantity panel starts hidden on each display and is shown only when a row's button
        // opens it.
        _gos["ChooseAmountPanel"].SetActive(false);
        UpdateUI();
    }
    #endregion

    #region 主要业务处理
    /// <summary>
    /// 更新UI界面
    /// </summary>
    private void UpdateUI() {
        // Filled once here and captured by the closures below, so the store button and every row
        // act on the city that was current when the lists were built.
        CityData tempCurrentCityData;
        GameMgr.Get<ICityManager>().TryGetCurrent(out tempCurrentCityData);
        _gos["CityPivot"].SetActive(false);
        // Negated test: the store level block is shown only when the state is not "CityState" or
        // the current city's appearance name lacks "SelfCity"; in the self-city case CityPivot
        // stays hidden.
        if (!(GameMgr.Get<IStateSceneManager>().GetCommandState() == "CityState" && GameMgr.Get<ICityManager>().TryGetCurrent(out var temp) && temp.AppearanceName.Contains("SelfCity"))) {
            // A city with no GoodsStore yet gets an empty one registered here, so the lookup in
            // the else branch below finds it and its list is simply empty.
            if (!GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(tempCurrentCityData.CityId, out var tempGoodsStore)) {
                tempGoodsStore = new GoodsStore();
                GameMgr.Get<ICityManager>().SetCityModule(tempCurrentCityData.CityId, tempGoodsStore);
            }

            _gos["CityPivot"].SetActive(true);
            string tempLevel = Singleton<Localization>.Instance.Format("Key_Level", tempGoodsStore.StoreLvl.ToString());
            _gos["CityPivot"].transform.Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("StoreExchangeWindowScript_StoreLevel", tempLevel);
            // Clearing first keeps a single handler on this button, since UpdateUI runs again
            // after every open and every confirm while CityPivot itself is never rebuilt.
            _gos["CityPivot"].transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
            _gos["CityPivot"].transform.Find("Button").GetComponent<Button>().onClick.AddListener(() => {
                GameMgr.Get<ICityManager>().UpdateCityStore(tempCurrentCityData.CityId);
            });
        }

        // Destroy is deferred to the end of the frame, so destroying children while iterating them
        // is allowed; the list is then rebuilt from scratch.
        foreach (Transform child in _gos["Content_City"].transform) {
            GameObject.Destroy(child.gameObject);
        }
        // Same test as above without the negation: the self-city case reads its capacity text from
        // CargoSituation, other cities show weight over limit.
        if (GameMgr.Get<IStateSceneManager>().GetCommandState() == "CityState" && GameMgr.Get<ICityManager>().TryGetCurrent(out var tempTest) && tempTest.AppearanceName.Contains("SelfCity")) {
            _gos["CityPanel"].transform.Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("StoreExchangeWindowScript_StoreCapacity", GameMgr.Get<ISelfCityManager>().CargoSituation(tempCurrentCityData.CityId));
            if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(tempCurrentCityData.CityId, out var tempGoodsStore)) {

                // In this branch every store item gets a row, including those with a count of
                // zero.
                for (int i = 0; i < tempGoodsStore.storeData.items.Count; i++) {
                    GameObject tempItem = GameObject.Instantiate(Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/StoreExchangeWindowItem"), _gos["Content_City"].transform);
                    GetDisplayData(tempGoodsStore.storeData.items[i], false, out Sprite goodsIcon, out string goodsName, out string goodsCount, out string goodsType);
                    int tempItemID = tempGoodsStore.storeData.items[i].ID;
                    int tempCount = tempGoodsStore.storeData.items[i].GoodsCout;
                    // A per-iteration copy of i; the for variable is shared across iterations, so
                    // a lambda capturing i would see its final value, one past the last index.
                    int tempIndex = i;
                    tempItem.transform.Find("Amount").GetComponent<Text>().text = goodsName;
                    tempItem.transform.Find("Amount (2)").GetComponent<Text>().text = goodsCount;
                    tempItem.transform.Find("ButtonBuy").GetComponent<Button>().onClick.RemoveAllListeners();
                    // City rows pass ToCity false, so on confirm the quantity is sent as a
                    // positive count; the row's count captured here caps the slider.
                    tempItem.transform.Find("ButtonBuy").GetComponent<Button>().onClick.AddListener(() => OpenChooseAmountPanel(tempCurrentCityData.CityId, tempItemID, tempCount, false, goodsType, goodsName, tempGoodsStore.storeData.items[tempIndex]));
                    tempItem.transform.Find("Image").GetComponent<Image>().sprite = goodsIcon;
                }
            }
        }
        else {
            // Built as current weight over limit, for example "35/100".
            string tempTotalWeight = $"{GameMgr.Get<ICityManager>().CountTotalWeight(tempCurrentCityData.CityId)}/{GameMgr.Get<ICityManager>().GetWeightLimit(tempCurrentCityData.CityId)}";
            _gos["CityPanel"].transform.Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("StoreExchangeWindowScript_StoreCapacity", tempTotalWeight);
            if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(tempCurrentCityData.CityId, out var tempGoodsStore)) {

                for (int i = 0; i < tempGoodsStore.storeData.items.Count; i++) {
                    int tempIndex = i;
                    int tempItemID = tempGoodsStore.storeData.items[i].ID;
                    int tempCount = tempGoodsStore.storeData.items[i].GoodsCout;
                    // Here rows with zero or negative counts are skipped, unlike the self-city
                    // branch.
                    if (tempCount <= 0)
                        continue;
                    GameObject tempItem = GameObject.Instantiate(Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/StoreExchangeWindowItem"), _gos["Content_City"].transform);
                    GetDisplayData(tempGoodsStore.storeData.items[i], false, out Sprite goodsIcon, out string goodsName, out string goodsCount, out string goodsType);
                    tempItem.transform.Find("Amount").GetComponent<Text>().text = goodsName;
                    tempItem.transform.Find("Amount (2)").GetComponent<Text>().text = goodsCount;
                    tempItem.transform.Find("ButtonBuy").GetComponent<Button>().onClick.RemoveAllListeners();
                    tempItem.transform.Find("ButtonBuy").GetComponent<Button>().onClick.AddListener(() => OpenChooseAmountPanel(tempCurrentCityData.CityId, tempItemID, tempCount, false, goodsType, goodsName, tempGoodsStore.storeData.items[tempIndex]));
                    tempItem.transform.Find("Image").GetComponent<Image>().sprite = goodsIcon;
                }
            }
        }

        // Called before the vehicle's SumWeight and Load are read for the capacity text below.
        GameMgr.Get<IAutoEvent>().DataLinkageFormula();
        string tempCarsWeight = $"{MonoSingleton<App.Common.Data>.Instance.Get<AutoData>("Default")._autoMain.SumWeight}/{MonoSingleton<App.Common.Data>.Instance.Get<AutoData>("Default")._autoMain.Load}";
        _gos["CarPanel"].transform.Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("StoreExchangeWindowScript_StoreCapacity", tempCarsWeight);
        foreach (Transform child in _gos["Content_Store"].transform) {
            GameObject.Destroy(child.gameObject);
        }
        // Vehicle rows are built only for goods with a positive count and pass ToCity true, which
        // makes the confirmed quantity negative in ExchangeItems.
        foreach (var item in GameMgr.Get<IItemManager>().GetAllGoodsInCar()) {
            if (item.GoodsCout > 0) {
                GameObject tempItem = GameObject.Instantiate(Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/StoreExchangeWindowItem"), _gos["Content_Store"].transform);
                int tempItemID = item.ID;
                int tempCount = item.GoodsCout;
                GetDisplayData(item, true, out Sprite goodsIcon, out string goodsName, out string goodsCount, out string goodsType);
                tempItem.transform.Find("Amount").GetComponent<Text>().text = goodsName;
                tempItem.transform.Find("Amount (2)").GetComponent<Text>().text = goodsCount;
                tempItem.transform.Find("Image").GetComponent<Image>().sprite = goodsIcon;
                tempItem.transform.Find("ButtonBuy").GetComponent<Button>().onClick.RemoveAllListeners();
                tempItem.transform.Find("ButtonBuy").GetComponent<Button>().onClick.AddListener(() => OpenChooseAmountPanel(tempCurrentCityData.CityId, tempItemID, tempCount, true, goodsType, goodsName, item));
            }
        }
    }

    /// <summary>
    /// 获取显示数据
    /// </summary>
    /// <param name="item"></param>
    /// <param name="carStore"></param>
    /// <param name="goodsIcon"></param>
    /// <param name="goodsName"></param>
    /// <param name="goodsCount"></param>
    private void GetDisplayData(Items item, bool carStore, out Sprite goodsIcon, out string goodsName, out string goodsCount, out string goodsType) {
        int id = item.ID;
        int count = item.GoodsCout;
        // The count text is a localized vehicle or city inventory label, a line break, then the
        // number, for example the label followed by "\n12".
        goodsCount = $"{(carStore ? Singleton<Localization>.Instance.GetText("StoreExchangeWindowScript_VehicleInventory") : Singleton<Localization>.Instance.GetText("StoreExchangeWindowScript_CityInventory"))}\n" + count;
        // Each branch sets the name, the icon and the type string that OpenChooseAmountPanel later
        // passes to ExchangeItems: Parts and unmatched items take their name from the "Parts" or
        // "Objects" table by ID, Equip and Source use Name, and Food uses FullName.
        if (item is Parts) {
            goodsName = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Parts", id.ToString(), "Name");
            goodsIcon = Singleton<ResourceManager>.Instance.Load<Sprite>($"Pic/property/{id}");
            goodsType = "Parts";
        }
        else if (item is Equip) {
            goodsName = item.Name;
            // Equip is the only case whose icon path uses ImgID rather than the item ID.
            goodsIcon = Singleton<ResourceManager>.Instance.Load<Sprite>($"Pic/property/{(item as Equip).ImgID}");
            goodsType = "Equip";
        }
        else if (item is Source) {
            goodsName = item.Name;
            goodsIcon = Singleton<ResourceManager>.Instance.Load<Sprite>($"Pic/property/{id}");
            goodsType = "GameMaterials";
        }
        else if (item is Food) {
            goodsName = (item as Food).FullName;
            goodsIcon = Singleton<ResourceManager>.Instance.Load<Sprite>($"Pic/property/{id}");
            goodsType = "Food";
        }
        else {
            goodsName = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Objects", id.ToString(), "Name");
            goodsIcon = Singleton<ResourceManager>.Instance.Load<Sprite>($"Pic/property/{id}");
            goodsType = "Objects";
        }
    }

    /// <summary>
    /// 打开选择商品数量面板
    /// </summary>
    /// <param name="ID"></param>
    /// <param name="TotalCount"></param>
    /// <param name="ToCity"></param>
    private void OpenChooseAmountPanel(int cityID, int ID, int TotalCount, bool ToCity, string type = "Objects", string name = "", object args = null) {
        //加号/减号/发车按钮 滑条对应发车.

        Get<Button>("Plus").onClick.RemoveAllListeners();
        // Listeners are cleared before adding because the same buttons serve every row; otherwise
        // each open would add another handler and one click would step several times.
        Get<Button>("Plus").onClick.AddListener(() => { ChangeCount(1); });
        Get<Button>("PlusMuch").onClick.RemoveAllListeners();
        Get<Button>("PlusMuch").onClick.AddListener(() => { ChangeCount(10); });
        Get<Button>("Minus").onClick.RemoveAllListeners();
        Get<Button>("Minus").onClick.AddListener(() => { ChangeCount(-1); });
        Get<Button>("MinusMuch").onClick.RemoveAllListeners();
        Get<Button>("MinusMuch").onClick.AddListener(() => { ChangeCount(-10); });
        _gos["ChooseAmountPanel"].transform.Find("Panel/Cancle").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["ChooseAmountPanel"].transform.Find("Panel/Cancle").GetComponent<Button>().onClick.AddListener(() => { 
            _gos["ChooseAmountPanel"].SetActive(false); 
        });
        // Set before the panel shows so that ChangeCount, Update and the confirm handler all scale
        // the slider by this row's count.
        _totalCount = TotalCount;
        _gos["ChooseAmountPanel"].SetActive(true);
        // Reset to zero on each open, so confirming without moving the slider exchanges zero
        // items.
        slider.value = 0;
        _gos["ChooseAmountPanel"].transform.Find("Panel/Confirm").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["ChooseAmountPanel"].transform.Find("Panel/Confirm").GetComponent<Button>().onClick.AddListener(() => {
            // The quantity is slider times count, rounded: with a count of 10 and the slider at
            // 0.34, 3.4 rounds to 3.
            int goodsCount = Mathf.RoundToInt(slider.value * _totalCount);
            // The self-city test is made again at click time and chooses between the self-city
            // manager and the general city manager.
            if (GameMgr.Get<IStateSceneManager>().GetCommandState() == "CityState" && GameMgr.Get<ICityManager>().TryGetCurrent(out var temp) && temp.AppearanceName.Contains("SelfCity")) {
                // ToCity true sends a negative count and false a positive one; the switch below
                // reads result.
                GameMgr.Get<ISelfCityManager>().ExchangeItems(cityID, ID, !ToCity ? goodsCount : -goodsCount, out bool result, type, args);
                GameMgr.Get<ICityManager>().TryGetCurrent(out var tempCurrentCityData);
                // Current city data is fetched again after the exchange and passed with the
                // current map to UpdateCityData.
                GameMgr.Get<ISelfCityManager>().UpdateCityData(tempCurrentCityData, MonoSingleton<App.Common.Data>.Instance.CurrentMap);

                // If NewCityInfoWindow is open, it is refreshed so it reflects the exchange.
                if (MonoSingleton<UIManager>.Instance.GetUI("NewCityInfoWindow") is NewCityInfoWindow currentUI) {
                    // 调用目标方法
                    currentUI.UpdateAll();
                }

                _gos["ChooseAmountPanel"].SetActive(false);
                // Rebuilding replaces every row and its captured count with post-exchange values.
                UpdateUI();
                // Only a false result opens the dialog, which names the goods and the absolute
                // quantity in a put-in or take-from message chosen by ToCity.
                switch (result) {
                    case false:
                        //弹窗界面
                        string tempResultText = "";
                        if (ToCity) {
                            tempResultText = Singleton<Localization>.Instance.Format("StoreExchangeWindow_PutInCity", name, Mathf.Abs(goodsCount).ToString());
                        }
                        else {
                            tempResultText = Singleton<Localization>.Instance.Format("StoreExchangeWindow_TakeFromCity", name, Mathf.Abs(goodsCount).ToString());
                        }

                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", tempResultText, (Sprite)null, "Common_Confirm", () => {
                                /*只是走个过场*/
                            }, -1));
                        _gos["ChooseAmountPanel"].SetActive(false);
                        break;
                    default:
                        break;
                }
            }
            else {
                // Other cities go through ICityManager.ExchangeItems with the same sign rule, and
                // the lists are rebuilt right after.
                GameMgr.Get<ICityManager>().ExchangeItems(cityID, ID, !ToCity ? goodsCount : -goodsCount, out bool result, type, args);
                UpdateUI();
                switch (result) {
                    case false:
                        //弹窗界面
                        GameMgr.Get<ICityManager>().TryGetCurrent(out var tempCurrentCityData);
                        string tempResultText = "";
                        if (ToCity) {
                            tempResultText = Singleton<Localization>.Instance.Format("StoreExchangeWindow_PutInCity", name, Mathf.Abs(goodsCount).ToString());
                        }
                        else {
                            tempResultText = Singleton<Localization>.Instance.Format("StoreExchangeWindow_TakeFromCity", name, Mathf.Abs(goodsCount).ToString());
                        }


                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", tempResultText, (Sprite)null, "Common_Confirm", () => {
                                /*只是走个过场*/
                            }, -1));
                        _gos["ChooseAmountPanel"].SetActive(false);
                        break;
                    default:
                        break;
                }
            }



        });
        // The lists are also rebuilt each time the panel opens.
        UpdateUI();
    }

    /// <summary>
    /// 更改数量
    /// </summary>
    /// <param name="value"></param>
    protected void ChangeCount(int value) {
        // A zero count leaves the slider untouched and keeps the division below from using a zero
        // divisor.
        if (_totalCount == 0)
            return;
        // Steps from the rounded current quantity and clamps to 0.._totalCount: with a count of 25
        // and the slider at 0.4, +10 gives 20 and slider 0.8; another +10 would be 30, so it
        // clamps to 25 and slider 1.
        int currentValue = Mathf.RoundToInt(slider.value * _totalCount);
        if (currentValue + value > _totalCount) {
            currentValue = _totalCount;
        }
        else if (currentValue + value < 0) {
            currentValue = 0;
        }
        else {
            currentValue += value;
        }
        slider.value = (float)currentValue / _totalCount;
    }

    /// <summary>
    /// 更新TotalText数字
    /// </summary>
    private void Update() {
        // Runs every frame, so the title follows the slider; with a count of 8 and the slider at
        // 0.5, it shows the label followed by 4.
        Get<Text>("TitleText").text = $"{Singleton<Localization>.Instance.GetText("Key_SelectQuantity")}{Mathf.RoundToInt(slider.value * _totalCount)}";
    }
    /// <summary>
    /// 关闭窗口
    /// </summary>
    private void Close() {
        MonoSingleton<UIManager>.Instance.Close(this);
    }
    #endregion
}
