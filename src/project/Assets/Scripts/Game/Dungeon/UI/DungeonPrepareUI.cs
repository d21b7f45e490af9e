/*
 * Runs the dungeon preparation screen, where items are moved between the shared stock and each
 * party member's pack before a run, and where item presets are saved and loaded. OnDisplay wires
 * the buttons and registers for DungeonMsg.UpdateUI. UpdateUI then redraws the member cards, the
 * stock list and the exchange panel. Picking an item sets currentSelectItem, and the exchange
 * panel turns it into target buttons. A target opens the amount panel, whose slider fraction times
 * _totalCount gives the count that TransferItem moves or AverageItem spreads. The preset view is
 * toggled by isPreset and works off the index selected into dungeonsData.presets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;
using App.Common;

/// <summary>
/// Screen component built on UIBase; every child is reached by name through Get&lt;T&gt;, so the
/// prefab's child names must match the strings used here.
/// </summary>
public class DungeonPrepareUI : UIBase
{
    /// <summary>
    /// Arguments passed to OnDisplay; OnStart reads cityId from it to start the dungeon, and
    /// OnLeave replaces it with a fresh DungeonArgs.
    /// </summary>
    private DungeonArgs args;
    /// <summary>
    /// Item shown in the exchange panel. Clicks in the stock list or in a member's backpack set it,
    /// and it is reset to null once its GoodsCout is zero or below.
    /// </summary>
    public Items currentSelectItem = null;
    /// <summary>
    /// Its value is read as a fraction of _totalCount, so the chosen amount is RoundToInt(value *
    /// _totalCount); for example, 0.35 of 20 gives 7.
    /// </summary>
    private Slider slider;
    /// <summary>
    /// Upper bound for the amount panel, taken from the selected item's GoodsCout when the panel
    /// opens; at zero, ChangeCount does nothing.
    /// </summary>
    private int _totalCount;
    /// <summary>
    /// CheckOverload looks the receiver up by this ID, so it only applies while the value is a
    /// person.
    /// </summary>
    private int personTo; // Receiver during exchange: If -1 means transfer to backpack, if is personal ID then transfer to certain one's pocket (should judge "all")
    /// <summary>
    /// Calling UpdateCarStore with an empty argument reuses this value.
    /// </summary>
    private string currentType; // Current filter type
    /// <summary>
    /// City dungeon data whose presets list backs the preset view; adding, removing and renaming
    /// act on this list directly.
    /// </summary>
    private DungeonsData dungeonsData;
    /// <summary>
    /// Index into dungeonsData.presets; UpdatePreset resets any out-of-range value to 0.
    /// </summary>
    private int selected; // Starts fron 0
    /// <summary>
    /// Which preset button last opened the person picker (0 save, 1 save new, 2 load), so a second
    /// click on the same button closes it.
    /// </summary>
    private int selectedButtonID;
    /// <summary>
    /// True while the rename input field is shown; the ChangeName button toggles it and commits the
    /// name on the click that turns it off.
    /// </summary>
    private bool changingName;
    /// <summary>
    /// Switches between the exchange view (false) and the preset view (true); OnDisplay always
    /// starts on false.
    /// </summary>
    private bool isPreset;
    /// <summary>
    /// Filled only when the receiver is a person; CheckOverload adds the pending weight to it.
    /// </summary>
    private int curTotalWeight; // Record current total weight before changing
    /// <summary>
    /// Layer value this screen reports to the UI manager.
    /// </summary>
    public override int UILayer { get { return -1; } }

    /// <summary>
    /// Sets the receiver to stock and caches the slider, which Update, ChangeCount and the transfer
    /// methods read later.
    /// </summary>
    private void Awake()
    {
        personTo = -1;
        slider = Get<Slider>("Slider");
    }
    /// <summary>
    /// Polls every frame while the amount panel is open, so the title and the overweight warning
    /// follow the slider without a change listener.
    /// </summary>
    void Update()
    {
        if (Get<Transform>("ChooseAmountPanel").gameObject.activeInHierarchy)
        {
            // The title shows the current rounded amount; slider 0.5 with 9 items gives 4.5, which
            // RoundToInt rounds to the even value 4.
            Get<Text>("TitleText").text = Singleton<Localization>.Instance.GetText("Key_SelectQuantity") + Mathf.RoundToInt(slider.value * _totalCount);
            // Only a person has a capacity, so for the stock receiver (-1) the warning is hidden
            // and Confirm is left alone.
            if (personTo != -1)
            {
                // Confirm is disabled when the chosen count times the item's unit Weight would
                // push the receiver past the limit.
                Get<Transform>("ChooseAmountPanel").Find("Panel/Confirm").GetComponent<Button>().interactable = !CheckOverload(Mathf.RoundToInt(slider.value * _totalCount) * currentSelectItem.Weight);
                Get<Transform>("OverweightAttention").gameObject.SetActive(true);
                // The same check colors the warning red when over the limit and white otherwise,
                // every frame.
                if (CheckOverload(Mathf.RoundToInt(slider.value * _totalCount) * currentSelectItem.Weight))
                {
                    Get<Text>("OverweightAttention").color = Color.red;

                }
                else
                {
                    Get<Text>("OverweightAttention").color = Color.white;
                }
            }
            else
            {
                Get<Transform>("OverweightAttention").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Adds the pending load to the receiver's weight captured in curTotalWeight. It compares the
    /// sum with the receiver's Capacity times the table value Base/DungeonMemberLoadMax/Value. For
    /// example, 30 carried plus 3 items of weight 4 gives 42, which is over a limit of 40 (capacity
    /// 20, multiplier 2). It reads personTo, so it should only be called while a person is the
    /// receiver.
    /// </summary>
    public bool CheckOverload(int additionalLoad)
    {
        int nowLoad = curTotalWeight + additionalLoad;
        var personal = GameMgr.Get<IPeopleManager>().GetPeopleByID(personTo).Capacity;
        int capacity = personal * MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "DungeonMemberLoadMax", "Value");
        return nowLoad > capacity;
    }

    /// <summary>
    /// Entry point each time the screen opens; the dungeon data and args are fetched again here
    /// rather than kept from a previous opening.
    /// </summary>
    public override void OnDisplay(object _args)
    {
        dungeonsData = GameMgr.Get<IDungeonCityManager>().GetDungeonsData();
        args = _args as DungeonArgs;

        // Clears any leftover selection and hides an amount panel that may still be open from a
        // previous opening.
        currentSelectItem = null;
        Get<Transform>("ChooseAmountPanel").gameObject.SetActive(false);
        // After this registration, exchanges reported through DungeonMsg.UpdateUI redraw the whole
        // screen through OnUpdateUI.
        Singleton<MessageManager>.Instance.Get<DungeonMsg>(true).RegisterHandler(DungeonMsg.UpdateUI, OnUpdateUI);
        // Listeners are removed before they are added, so reopening the screen does not stack
        // duplicate handlers on the same button.
        Get<Button>("StartBtn").onClick.RemoveAllListeners();
        Get<Button>("StartBtn").onClick.AddListener(OnStart);

        Get<Button>("LeaveBtn").onClick.RemoveAllListeners();
        Get<Button>("LeaveBtn").onClick.AddListener(OnLeave);

        // Each Filter child's name is used as the filter type, so these names must match the cases
        // in UpdateCarStore ("Objects", "Equip", "Food").
        for (int i = 0; i < Get<Transform>("Filter").childCount; i++) {
            // Declared inside the loop body, so each lambda captures its own name rather than the
            // last one.
            string typeName = Get<Transform>("Filter").GetChild(i).name;
            Utils.SetListener(Get<Transform>("Filter").GetChild(i).Find("Source").GetComponent<Button>().onClick, () => { UpdateCarStore(typeName); });
        }

        // Starts on Objects so that currentType is set before UpdateUI calls UpdateCarStore with
        // an empty type.
        UpdateCarStore("Objects");

        // Preset
        selected = 0;
        // Preset state is reset before UpdatePreset runs, so the screen opens on the exchange view
        // with the first preset selected.
        changingName = false;
        isPreset = false;

        UpdatePreset();
        UpdateUI();
        
    }

    /// <summary>
    /// Message handler signature; the sender and arguments are ignored and the whole screen is
    /// redrawn.
    /// </summary>
    private void OnUpdateUI(object sender,EventArgs e)
    {
        UpdateUI();
    }

    /// <summary>
    /// Redraws everything except the preset side; passing "" to UpdateCarStore keeps the current
    /// filter.
    /// </summary>
    public void UpdateUI()
    {
        // Update all
        UpdateHero();
        UpdateCarStore("");
        UpdateExchangeSector();
    }

    /// <summary>
    /// Rebuilds the whole preset side from isPreset, selected and the presets list. Every preset
    /// action ends by calling it again, so the view follows the data.
    /// </summary>
    public void UpdatePreset() {
        // With an empty list, 0 is still out of range; UpdatePresetContent checks the bounds again
        // and treats that case as no preset selected.
        if (selected < 0 || selected >= dungeonsData.presets.Count) {
            selected = 0;
        }

        // The two exchange panels and the two preset panels are shown exclusively of each other.
        Get<RectTransform>("Main_CarStore").gameObject.SetActive(!isPreset);
        Get<RectTransform>("Main_Exchange").gameObject.SetActive(!isPreset);
        Get<RectTransform>("PresetStore").gameObject.SetActive(isPreset);
        Get<RectTransform>("PresetHandle").gameObject.SetActive(isPreset);
        Get<Button>("OpenPreset").transform.Find("Text").GetComponent<Text>().text = isPreset ? Singleton<Localization>.Instance.GetText("DungeonPrepareUIScript_ClosePreset") : Singleton<Localization>.Instance.GetText("DungeonPrepareUIScript_OpenPreset");
        // Closing the preset view also runs UpdateUI, so the exchange panels are redrawn as they
        // become visible again.
        Utils.SetListener(Get<Button>("OpenPreset").onClick, () => {
            isPreset = !isPreset;
            if (isPreset) {
                UpdatePreset();
            } else {
                UpdatePreset();
                UpdateUI();
            }
        });

        UpdatePresetList();
        UpdatePresetContent();

    }

    /// <summary>
    /// One button per preset. The preset at index selected is drawn yellow and the rest white; a
    /// click stores the preset's index from IndexOf and redraws.
    /// </summary>
    private void UpdatePresetList() {

        this.BuildMultipleItem(Get<Transform>("PresetsList"), dungeonsData.presets, (go, preset) => {
            if ((selected >=0 && selected < dungeonsData.presets.Count) && dungeonsData.presets[selected] == preset) {
                go.GetComponent<Image>().color = Color.yellow;
            } else {
                go.GetComponent<Image>().color = Color.white;
            }
            Utils.SetListener(go.GetComponent<Button>().onClick, () => {
                selected = dungeonsData.presets.IndexOf(preset);
                UpdatePreset();
            });
            go.transform.Find("Text").GetComponent<Text>().text = preset.name;
        });
        // NoPreset appears only when the list is empty. Clicking it adds a preset with a localized
        // default name and redraws, which then selects index 0.
        Get<Button>("NoPreset").gameObject.SetActive(dungeonsData.presets.Count == 0);
        Utils.SetListener(Get<Button>("NoPreset").onClick, () => {
            dungeonsData.presets.Add(new DungeonItemPresets { name = Singleton<Localization>.Instance.GetText("DungeonPrepareUIScript_Prefab1") });
            UpdatePreset();
        });
    }

    /// <summary>
    /// Hides the person picker first. It then either fills the details and wires every action for
    /// the selected preset, or, without a valid selection, disables the actions and clears the item
    /// rows.
    /// </summary>
    private void UpdatePresetContent() {
        Get<RectTransform>("SelectPerson").gameObject.SetActive(false);
        
        if ((selected >= 0 && selected < dungeonsData.presets.Count)) {
            DungeonItemPresets preset = dungeonsData.presets[selected];
            Get<Text>("PresetName").text = preset.name;
            // The localized prefix is followed by the preset stock's total weight.
            Get<Text>("PresetWeight").text = Singleton<Localization>.Instance.GetText("Common_TotWeight") + preset.stockInfo.Weight();
            Get<InputField>("PresetNameChange").gameObject.SetActive(changingName);

            Get<Button>("DeletePreset").interactable = true;
            // Deletion asks for confirmation in a dialog. The captured preset object is removed
            // rather than the current index, and UpdatePreset then clamps selected if needed.
            Utils.SetListener(Get<Button>("DeletePreset").onClick, () => {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("DungeonPrepareUIScript_ConfirmDeletePrefab"), null, "Common_Confirm", "Common_Cancel", () => {
                    dungeonsData.presets.Remove(preset);
                    UpdatePreset();
                }));
            });

            Get<Button>("ChangeName").transform.Find("Text").GetComponent<Text>().text = changingName ? Singleton<Localization>.Instance.GetText("Key_Confirm") : Singleton<Localization>.Instance.GetText("DungeonPrepareUIScript_ChangePresetName");
            Get<Button>("ChangeName").interactable = true;
            // Two-step rename. The first click shows the input filled with the current name; the
            // second click hides it, copies its text into the preset and redraws.
            Utils.SetListener(Get<Button>("ChangeName").onClick, () => {
                if (changingName) {
                    changingName = false;
                    Get<Button>("ChangeName").transform.Find("Text").GetComponent<Text>().text = changingName ? Singleton<Localization>.Instance.GetText("Key_Confirm") : Singleton<Localization>.Instance.GetText("DungeonPrepareUIScript_ChangePresetName");
                    Get<InputField>("PresetNameChange").gameObject.SetActive(changingName);
                    preset.name = Get<InputField>("PresetNameChange").text; // 将选中的项修改为现有名字
                    UpdatePreset();
                } else {
                    changingName = true;
                    Get<Button>("ChangeName").transform.Find("Text").GetComponent<Text>().text = changingName ? Singleton<Localization>.Instance.GetText("Key_Confirm") : Singleton<Localization>.Instance.GetText("DungeonPrepareUIScript_ChangePresetName");
                    Get<InputField>("PresetNameChange").gameObject.SetActive(changingName);
                    Get<InputField>("PresetNameChange").text = preset.name;
                }
            });

            Get<Button>("SavePreset").interactable = true;
            // Picker button ID 0: the chosen member's items are saved into the preset at index
            // selected.
            Utils.SetListener(Get<Button>("SavePreset").onClick, () => {
                OpenSelectPerson(Get<Transform>("SavePreset"), 0, Singleton<Localization>.Instance.GetText("DungeonPrepareUIScript_WhoPrefab"), (int id) => {
                    GameMgr.Get<IDungeonCityManager>().SavePreset(id, selected);
                    Get<RectTransform>("SelectPerson").gameObject.SetActive(false);
                    UpdatePreset();
                });
            });

            Get<Button>("SaveNewPreset").interactable = true;
            // Picker button ID 1: the save targets index presets.Count, one past the last existing
            // index.
            Utils.SetListener(Get<Button>("SaveNewPreset").onClick, () => {
                OpenSelectPerson(Get<Transform>("SaveNewPreset"), 1, Singleton<Localization>.Instance.GetText("DungeonPrepareUIScript_WhoPrefab"), (int id) => {
                    GameMgr.Get<IDungeonCityManager>().SavePreset(id, dungeonsData.presets.Count);
                    Get<RectTransform>("SelectPerson").gameObject.SetActive(false);
                    UpdatePreset();
                });
            });

            Get<Button>("LoadPreset").interactable = true;
            // Picker button ID 2, the only picker with an All option. The per-person callback
            // pastes into one member, and the All callback pastes into every current member.
            Utils.SetListener(Get<Button>("LoadPreset").onClick, () => {
                OpenSelectPerson(Get<Transform>("LoadPreset"), 2, Singleton<Localization>.Instance.GetText("DungeonPrepareUIScript_PrefabToWho"), (int id) => {
                    //! 点击 人物 后触发
                    GameMgr.Get<IDungeonCityManager>().PastePreset(id, selected);
                    Get<RectTransform>("SelectPerson").gameObject.SetActive(false);
                    // UpdateUI redraws the exchange side with the pasted items, then UpdatePreset
                    // redraws the preset view and its stock colors.
                    UpdateUI();
                    UpdatePreset();
                }, () => {
                    //! 点击 全员 后触发
                    foreach (Personal person in MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople) {
                        GameMgr.Get<IDungeonCityManager>().PastePreset(person.PeopleID, selected);
                        Get<RectTransform>("SelectPerson").gameObject.SetActive(false);
                        UpdateUI();
                        UpdatePreset();
                    }
                });
            });

            // Select present items
            List<Items> allThing = GameMgr.Get<IDungeonCityManager>().GetProperty(-1); // 现有物品

            this.BuildMultipleItem(Get<Transform>("Content_PresetStore"), preset.stockInfo.items, (child, property) => {
                child.transform.Find("ItemIcon").GetComponent<Image>().sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(property);
                // The amount is white when the stock holds an item with the same ID and at least
                // that count, and red otherwise; for example, preset 5 against stock 3 shows red.
                child.transform.Find("Amount").GetComponent<Text>().color = allThing.Contains(item => item.ID == property.ID && item.GoodsCout >= property.GoodsCout) ? Color.white : Color.red;
                child.transform.Find("Amount").GetComponent<Text>().text = property.GoodsCout.ToString();
                child.transform.Find("Weight").GetComponent<Text>().text = property.Weight.ToString();
            });
        } else {
            // Without a selection, the name and weight show placeholders and every action button
            // is disabled below.
            Get<Text>("PresetName").text = Singleton<Localization>.Instance.GetText("DungeonPrepareUIScript_NoChosenPrefab");
            Get<Text>("PresetWeight").text = Singleton<Localization>.Instance.GetText("Common_TotWeight") + "0";

            Get<Button>("ChangeName").interactable = false;
            Get<Button>("ChangeName").transform.Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonPrepareUIScript_ChangePresetName");
            Get<Button>("DeletePreset").interactable = false;
            Get<Button>("SavePreset").interactable = false;
            Get<Button>("LoadPreset").interactable = false;
            Get<Button>("SaveNewPreset").interactable = false;

            // Destroy items
            this.BuildMultipleItem(Get<Transform>("Content_PresetStore"), new List<Items>(), (child, property) => {
                child.transform.Find("ItemIcon").GetComponent<Image>().sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(property);
                child.transform.Find("Amount").GetComponent<Text>().text = property.GoodsCout.ToString();
                child.transform.Find("Weight").GetComponent<Text>().text = property.Weight.ToString();
            });
        }
    }

    /// <summary>
    /// 在指定位置打开用于选择所保存角色的界面
    /// </summary>
    /// <param name="parent">挂载位置的父 UI 组件的 Transform</param>
    /// <param name="text">需要显示在标题栏的字符</param>
    /// <param name="personalAction">选择角色的回调函数</param>
    private void OpenSelectPerson(Transform parent, int id, string text, Action<int> personalAction, Action allAction = null) {
        RectTransform selectPerson = Get<RectTransform>("SelectPerson");
        if (selectPerson.gameObject.activeInHierarchy && selectedButtonID == id) {
            selectPerson.gameObject.SetActive(false);
            return;
        } else {
            selectedButtonID = id;
            selectPerson.gameObject.SetActive(true);
            // The single shared picker is reparented under the clicked button and centered on it
            // with a zero anchored position.
            selectPerson.SetParent(parent.transform);
            selectPerson.anchoredPosition = Vector2.zero;

            // One button per current member calls personalAction with that member's PeopleID; Text
            // and All are passed as except, naming the picker's fixed children.
            this.BuildMultipleItem(selectPerson, MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople, (go, people) => {
                Personal p = people;
                Utils.SetListener(go.GetComponent<Button>().onClick, () => {
                    personalAction.Invoke(p.PeopleID);
                });
                go.transform.Find("Text").GetComponent<Text>().text = people.Name;
            },
            except : new string[] { "Text", "All" });

            // All is shown only when an all-member callback was given.
            selectPerson.Find("All").gameObject.SetActive(allAction != null);
            Utils.SetListener(selectPerson.Find("All").GetComponent<Button>().onClick, () => {
                allAction.Invoke();
            });
            selectPerson.Find("Text").GetComponent<Text>().text = text;
            // The title is moved to the last sibling after the rows are built.
            selectPerson.Find("Text").SetAsLastSibling();
        }
    }

    /// <summary>
    /// Update all heroes, due to OnUpdateUI is always called when exchanging so it's ok to update the filter here
    /// </summary>
    private void UpdateHero()
    {
        // Copies NowPeople into a new list, then builds one card per member with portrait, pet,
        // equipment, capacity and backpack.
        List<Personal> personsList = new List<Personal>(GameMgr.Get<IPeopleManager>().Getpeople().NowPeople);
        this.BuildMultipleItem(Get<Transform>("Content_Members"), personsList, (child, personal) => {
            // Environment init
            child.transform.Find("Hero/HeroImage/").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + personal.ImageId);
            child.transform.Find("Hero/HeroBtn/").GetComponent<Button>().onClick.RemoveAllListeners();
            Utils.SetListener(child.transform.Find("Hero/HeroBtn/").GetComponent<Button>().onClick, () =>
            {
                // The hero button opens the hero window with this member as its argument.
                MonoSingleton<UIManager>.Instance.Open("HeroWindowTemp", 2, "", personal);
            });
            child.transform.Find("Hero/HeroName").GetComponent<Text>().text = personal.Name;

            // If the hero has a pet
            if (personal.Equip.ContainsKey("Pet"))
            {
                // A member with a Pet entry gets the pet's name and icon, and a button that opens
                // its description in an info dialog.
                Equip _Pet = personal.Equip["Pet"];
                child.transform.Find("Pet/PetImage").GetComponent<Image>().gameObject.SetActive(true);
                child.transform.Find("Pet/PetBtn").GetComponent<Button>().interactable = true;
                child.transform.Find("Pet/PetName").GetComponent<Text>().text = _Pet.Name;
                child.transform.Find("Pet/PetImage").GetComponent<Image>().sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(_Pet);
                child.transform.Find("Pet/PetBtn").GetComponent<Button>().onClick.RemoveAllListeners();
                child.transform.Find("Pet/PetBtn").GetComponent<Button>().onClick.AddListener(() =>
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_ItemInfo", _Pet.Description, null, "Common_Confirm", () => { }, -1));
                });
            } else {
                // Without a pet, the slot shows a localized no-pet label, hides the icon and
                // disables the button.
                child.transform.Find("Pet/PetName").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Key_NoPet");
                child.transform.Find("Pet/PetImage").GetComponent<Image>().gameObject.SetActive(false);
                child.transform.Find("Pet/PetBtn").GetComponent<Button>().interactable = false;
            }
            
            // Equip
            UpdateEquip(child.transform, personal, "Head", personal.Equip.ContainsKey("Head"));
            // These slot names, together with Head above, must match children under Equip/ in the
            // card prefab.
            UpdateEquip(child.transform, personal, "Body", personal.Equip.ContainsKey("Body"));
            UpdateEquip(child.transform, personal, "Gun", personal.Equip.ContainsKey("Gun"));
            UpdateEquip(child.transform, personal, "HandFight", personal.Equip.ContainsKey("HandFight"));
            UpdateEquip(child.transform, personal, "HandShoot", personal.Equip.ContainsKey("HandShoot"));
            UpdateEquip(child.transform, personal, "Throw", personal.Equip.ContainsKey("Throw"));

            // Capacity
            child.transform.Find("Capacity/CapacityRate").GetComponent<Text>().text = string.Format("{0}/{1}",GameMgr.Get<IDungeonCityManager>().GetTotalWeight(personal),personal.Capacity);
            // The line above shows carried weight over Capacity. OverloadState 0 hides the hint, 1
            // shows the overload text, 2 shows the heavy-overload text, and any other value hides
            // it.
            switch (personal.OverloadState)
            {
                case 0:
                    child.transform.Find("Capacity/CapacityHint").gameObject.SetActive(false);
                    break;
                case 1:
                    child.transform.Find("Capacity/CapacityHint").gameObject.SetActive(true);
                    child.transform.Find("Capacity/CapacityHint").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonUIScript_Overload");
                    break;
                case 2:
                    child.transform.Find("Capacity/CapacityHint").gameObject.SetActive(true);
                    child.transform.Find("Capacity/CapacityHint").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonUIScript_VeryOverload");
                    break;
                default:
                    child.transform.Find("Capacity/CapacityHint").gameObject.SetActive(false);
                    break;
            }

            // Personal properties update
            List<Items> personalsProperty = GameMgr.Get<IDungeonCityManager>().GetProperty(personal.PeopleID);

            // Property init
            this.BuildMultipleItem(child.transform.Find("Backpack/BPScrollView/Viewport/Content_Property"), personalsProperty, (propertyGO, personalProperty) =>
            {
                // Backpack rows come from GetProperty with the member's ID, and clicking one makes
                // that item the exchange selection.
                propertyGO.transform.Find("PropertyImage").GetComponent<Image>().sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(personalProperty);
                propertyGO.transform.Find("PropertyAmount").GetComponent<Text>().text = personalProperty.GoodsCout.ToString();
                propertyGO.transform.Find("PropertyButton").GetComponent<Button>().onClick.RemoveAllListeners();
                propertyGO.transform.Find("PropertyButton").GetComponent<Button>().onClick.AddListener(() =>
                {
                    // Selecting from a backpack redraws only the exchange panel, not the whole
                    // screen.
                    currentSelectItem = personalProperty;
                    UpdateExchangeSector();
                });
            });
        });
    }

    /// <summary>
    /// Update the equip of the certain personal
    /// </summary>
    /// <param name="childTransform">It refers to the personal, eaach personal has equips listed below</param>
    /// <param name="personal"></param>
    /// <param name="equipType"></param>
    /// <param name="isExist"></param>
    private void UpdateEquip(Transform childTransform, Personal personal, string type, bool isExist)
    {
        // isExist guards the dictionary indexer, so personal.Equip[type] is only read for a slot
        // the member actually has.
        if (isExist)
        {
            Equip equip = personal.Equip[type];
            // Child paths are built as Equip/<type>/EquipImage and Equip/<type>/EquipBtn.
            childTransform.Find("Equip/" + type + "/EquipImage").GetComponent<Image>().gameObject.SetActive(true);
            childTransform.Find("Equip/" + type + "/EquipBtn").GetComponent<Button>().interactable = true;
            childTransform.Find("Equip/" + type + "/EquipImage").GetComponent<Image>().sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(equip);
            childTransform.Find("Equip/" + type + "/EquipBtn").GetComponent<Button>().onClick.RemoveAllListeners();
            childTransform.Find("Equip/" + type + "/EquipBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                // The dialog shows the equipment's Description, with a single confirm button whose
                // callback is empty.
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_ItemInfo", equip.Description, null, "Common_Confirm", () => { }, -1));
            });
        }
        else
        {
            // An empty slot hides the icon and disables the button.
            childTransform.Find("Equip/" + type + "/EquipImage").GetComponent<Image>().gameObject.SetActive(false);
            childTransform.Find("Equip/" + type + "/EquipBtn").GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Get equipment(non-pet) and food from spare equipment list
    /// </summary>
    private void UpdateCarStore(string type)
    {
        // refresh package grid before select items to exchange
        GameMgr.Get<IItemManager>().RefreshPackages();
        // An empty type reuses currentType, and any other value becomes the new currentType; after
        // the user picks Food, UpdateUI's "" keeps Food.
        if (string.IsNullOrEmpty(type)) {
            type = this.currentType;
        } else {
            this.currentType = type;
        }

        // Highlight filter btn
        for (int i = 0; i < Get<Transform>("Filter").childCount; i++) {
            // Only the child whose name equals type shows its Image highlight.
            if (Get<Transform>("Filter").GetChild(i).name == type)
                Get<Transform>("Filter").GetChild(i).Find("Image").gameObject.SetActive(true);
            else
                Get<Transform>("Filter").GetChild(i).Find("Image").gameObject.SetActive(false);
        }

        // Each case gets a list and drops entries whose DPersonalId is not -1, meaning items not
        // in stock. It then builds rows whose click selects the item.
        switch (type) {
            case "Objects":
                // Copied into a new list, so the removals below leave ItemData's items list
                // untouched.
                List<Items> propList = new List<Items>(MonoSingleton<Data>.Instance.Get<ItemData>("Default").items);
                // Remove food
                for (int i = 0; i < propList.Count; i++) {
                    // Stepping i back after RemoveAt re-checks the element that shifted into slot
                    // i; removing index 2 moves index 3 to 2, which is checked next.
                    if (propList[i].tags.Contains("Food")) {
                        propList.RemoveAt(i);
                        i--;
                    }
                } 
                // Remove items that do not belong to stock (may belong to personal or house)
                for (int i = 0; i < propList.Count; i++) {
                    if (propList[i].DPersonalId != -1) {
                        propList.RemoveAt(i);
                        i--;
                    }
                }
                this.BuildMultipleItem(Get<Transform>("Content_CarStore"), propList, (child, property) => {
                    child.transform.Find("ItemIcon").GetComponent<Image>().sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(property);
                    child.transform.Find("Amount").GetComponent<Text>().text = property.GoodsCout.ToString();
                    child.transform.Find("Weight").GetComponent<Text>().text = property.Weight.ToString();

                    child.transform.Find("ItemBtn").GetComponent<Button>().onClick.RemoveAllListeners();
                    child.transform.Find("ItemBtn").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        currentSelectItem = property;
                        UpdateExchangeSector();
                    });
                });
                break;
            case "Equip":
                // Equipment comes from sparesequips rather than items, and is copied before
                // filtering.
                List<Equip> sparesEquipList = new List<Equip>(MonoSingleton<Data>.Instance.Get<ItemData>("Default").sparesequips);
                // Remove items that do not belong to stock (may belong to personal or house)
                for (int i = 0; i < sparesEquipList.Count; i++) {
                    if (sparesEquipList[i].DPersonalId != -1) {
                        sparesEquipList.RemoveAt(i);
                        i--;
                    }
                }

                this.BuildMultipleItem(Get<Transform>("Content_CarStore"), sparesEquipList, (child, property) =>
                {
                    child.transform.Find("ItemIcon").GetComponent<Image>().sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(property);
                    child.transform.Find("Amount").GetComponent<Text>().text = property.GoodsCout.ToString();
                    child.transform.Find("Weight").GetComponent<Text>().text = property.Weight.ToString();

                    child.transform.Find("ItemBtn").GetComponent<Button>().onClick.RemoveAllListeners();
                    child.transform.Find("ItemBtn").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        currentSelectItem = property;
                        UpdateExchangeSector();
                    });
                });
                break;
            case "Food":
                // Food comes from GetAllFood and is filtered with RemoveAt on the returned list.
                List<Items> foodList = GameMgr.Get<IItemManager>().GetAllFood();
                // Remove items that do not belong to stock (may belong to personal or house)
                for (int i = 0; i < foodList.Count; i++) {
                    if (foodList[i].DPersonalId != -1) {
                        foodList.RemoveAt(i);
                        i--;
                    }
                }
                this.BuildMultipleItem(Get<Transform>("Content_CarStore"), foodList, (child, property) =>
                {
                    child.transform.Find("ItemIcon").GetComponent<Image>().sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(property);
                    child.transform.Find("Amount").GetComponent<Text>().text = property.GoodsCout.ToString();
                    child.transform.Find("Weight").GetComponent<Text>().text = property.Weight.ToString();

                    child.transform.Find("ItemBtn").GetComponent<Button>().onClick.RemoveAllListeners();
                    child.transform.Find("ItemBtn").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        currentSelectItem = property;
                        UpdateExchangeSector();
                    });
                });
                break;
            // Any type without a case gets an empty stock list.
            default:
                this.BuildMultipleItem(Get<Transform>("Content_CarStore"), new List<Items>(), (child, item) =>
                {

                });
                break;
        }
    }

    /// <summary>
    /// The bot small window that let the user decide options
    /// </summary>
    private void UpdateExchangeSector()
    {
        // A null item or one with zero count resets the panel to its prompt state and hides the
        // target and average buttons.
        if (currentSelectItem == null || currentSelectItem.GoodsCout == 0)
        {
            currentSelectItem = null;
            Get<Text>("ExchangeStateHint").gameObject.SetActive(true);
            Get<Text>("ExchangeStateHint").text = Singleton<Localization>.Instance.GetText("DungeonUIScript_ChooseAnItem");
            Get<Text>("ExchangeItemName").text = Singleton<Localization>.Instance.GetText("Key_None");
            Get<Image>("ExchangeItemIcon").gameObject.SetActive(false);
            Get<Transform>("ExchangeBtns").gameObject.SetActive(false);
            Get<Button>("AverageBtn").gameObject.SetActive(false);
        }
        else
        {
            Get<Text>("ExchangeStateHint").gameObject.SetActive(true);
            string item = "";
            // DPersonalId -1 means the item is in stock; any other value is the owning member,
            // whose name is shown as the source.
            if (currentSelectItem.DPersonalId == -1)
            {
                item = Singleton<Localization>.Instance.GetText("Key_Inventory");
            }
            else
            {
                item = GameMgr.Get<IPeopleManager>().GetPeopleByID(currentSelectItem.DPersonalId).Name;
            }
            // The localized format receives the owner first and the item name second.
            Get<Text>("ExchangeStateHint").text = string.Format(Singleton<Localization>.Instance.GetText("DungeonPrepareUIScript_Give"), item, currentSelectItem.Name);
            Get<Text>("ExchangeItemName").text = currentSelectItem.Name;
            Get<Image>("ExchangeItemIcon").gameObject.SetActive(true);
            Get<Image>("ExchangeItemIcon").sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(currentSelectItem);
            Get<Transform>("ExchangeBtns").gameObject.SetActive(true);
            Get<Transform>("SelectTarget").gameObject.SetActive(true);

            // exchange to stock and others
            List<int> exchangeTargets = new List<int>();
            // add stock
            if (currentSelectItem.DPersonalId != -1)
            {
                // Stock is a target only for items a member holds, so stock items are never
                // offered back to stock.
                exchangeTargets.Add(-1);
            }
            //add people
            foreach (Personal persons in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
            {
                // Every member except the owner is a target, in NowPeople order; an item held by
                // member 3 in a party 1–4 gives targets -1, 1, 2, 4.
                if (persons.PeopleID != currentSelectItem.DPersonalId)
                {
                    exchangeTargets.Add(persons.PeopleID);
                }
            }
            this.BuildMultipleItem(Get<Transform>("SelectTarget"), exchangeTargets, (child, personId) =>
            {
                if (personId == -1)
                {
                    child.transform.Find("ButtonText").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonPrepareUIScript_Stock");
                }
                else
                {
                    child.transform.Find("ButtonText").GetComponent<Text>().text = GameMgr.Get<IPeopleManager>().GetPeopleByID(personId).Name;
                }
                child.transform.GetComponent<Button>().onClick.RemoveAllListeners();
                child.transform.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // The full GoodsCout becomes the slider's maximum, the owner is the source and
                    // personId is the receiver.
                    OpenChooseAmountPanel(currentSelectItem.GoodsCout, true, currentSelectItem.DPersonalId, personId);
                });
            });

            Get<Button>("AverageBtn").gameObject.SetActive(true);
            Get<Button>("AverageBtn").onClick.RemoveAllListeners();
            Get<Button>("AverageBtn").onClick.AddListener(() =>
            {
                // With more than one unit, the amount panel opens in average mode with no single
                // receiver. A single unit skips the panel: the slider is set to 1 so AverageItem
                // hands out exactly that unit.
                _totalCount = currentSelectItem.GoodsCout;
                if (_totalCount > 1)
                {
                    OpenChooseAmountPanel(currentSelectItem.GoodsCout, true, currentSelectItem.DPersonalId, -1, true);
                }
                else
                {
                    slider.value = 1;
                    AverageItem();
                }
                // The redraw runs in both branches; in the panel branch nothing has moved yet at
                // this point.
                UpdateUI();
            });

        }
    }

    /// <summary>
    /// Stores the receiver and rewires every amount button. It resets the slider to 0 and binds
    /// Confirm to TransferItem or AverageItem according to average.
    /// </summary>
    private void OpenChooseAmountPanel(int TotalCount, bool toBackpack, int IdFrom, int IdTo = -1, bool average = false) {
        personTo = IdTo;
        if (personTo != -1)
        {
            // For a person, their current weight is captured once here and reused by CheckOverload
            // on every frame while the panel is open.
            curTotalWeight = GameMgr.Get<IDungeonCityManager>().GetTotalWeight(GameMgr.Get<IPeopleManager>().GetPeopleByID(personTo));
        }

        // Plus and Minus step by 1 and the Much buttons step by 10, all clamped by ChangeCount.
        Get<Button>("Plus").onClick.RemoveAllListeners();
        Get<Button>("Plus").onClick.AddListener(() =>
        {
            ChangeCount(1);
        });
        Get<Button>("PlusMuch").onClick.RemoveAllListeners();
        Get<Button>("PlusMuch").onClick.AddListener(() =>
        {
            ChangeCount(10);
        });
        Get<Button>("Minus").onClick.RemoveAllListeners();
        Get<Button>("Minus").onClick.AddListener(() =>
        {
            ChangeCount(-1);
        });
        Get<Button>("MinusMuch").onClick.RemoveAllListeners();
        Get<Button>("MinusMuch").onClick.AddListener(() =>
        {
            ChangeCount(-10);
        });
        Get<Transform>("ChooseAmountPanel").Find("Panel/Cancle").GetComponent<Button>().onClick.RemoveAllListeners();
        Get<Transform>("ChooseAmountPanel").Find("Panel/Cancle").GetComponent<Button>().onClick.AddListener(() =>
        {
            Get<Transform>("ChooseAmountPanel").gameObject.SetActive(false);
        });

        _totalCount = TotalCount;
        Get<Transform>("ChooseAmountPanel").gameObject.SetActive(true);
        // The slider starts at 0, so confirming without moving it transfers nothing.
        slider.value = 0;

        Get<Transform>("ChooseAmountPanel").Find("Panel/Confirm").GetComponent<Button>().onClick.RemoveAllListeners();
        Get<Transform>("ChooseAmountPanel").Find("Panel/Confirm").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The closure captures IdFrom, IdTo and average from this call, replacing whatever the
            // previous opening bound.
            if (!average) {
                TransferItem(IdFrom, IdTo);
            } else {
                AverageItem();
            }
        });
    }

    private void TransferItem(int idFrom, int IdTo) {
        // Moves RoundToInt(slider * _totalCount) units of the selected item from idFrom to IdTo
        // through the city manager.
        GameMgr.Get<IDungeonCityManager>().ExchangePersonalProperty(currentSelectItem, Mathf.RoundToInt(slider.value * _totalCount), idFrom, IdTo);
        // Read after the exchange, so the count reflects what the manager left on this object.
        if (currentSelectItem.GoodsCout <= 0)
        {
            currentSelectItem = null;
        }
        //refresh package grid after exchange items
        GameMgr.Get<IItemManager>().RefreshPackages();

        UpdateUI();
        Get<Transform>("ChooseAmountPanel").gameObject.SetActive(false);
        // Restoring -1 also stops Update from evaluating overload for a receiver that no longer
        // applies.
        personTo = -1; // Finishing exchange, restore personTo
    }

    /// <summary>
    /// Average the items to all personal
    /// </summary>
    private void AverageItem() {
        // Builds personList of members other than the owner, ordered by free capacity (Capacity
        // minus carried weight) from most to least by insertion. Ties go after existing entries;
        // free values 10, 4, 7 give the order 10, 7, 4.
        List<int> personList = new List<int>();
        foreach (Personal personal in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople) {
            if (personal.PeopleID != currentSelectItem.DPersonalId) {
                int currentWeight = personal.Capacity - GameMgr.Get<IDungeonCityManager>().GetTotalWeight(personal);
                if (personList.Count == 0) {
                    personList.Add(personal.PeopleID);
                } else {
                    for (int i = 0; i < personList.Count; i++) {
                        Personal int_personal = GameMgr.Get<IPeopleManager>().GetPeopleByID(personList[i]);
                        int nextWeight = int_personal.Capacity - GameMgr.Get<IDungeonCityManager>().GetTotalWeight(int_personal);
                        if (currentWeight > nextWeight) {
                            personList.Insert(i, personal.PeopleID);
                            break;
                        } else {
                            if(i == personList.Count - 1) {
                                personList.Add(personal.PeopleID);
                                break;
                            }
                        }
                    }
                }
            }
        }
        // Hands out one unit per pass, round-robin through personList. A pass where the manager
        // reports overload for that member gives nothing but still counts toward number, and pos
        // wraps to 0 at the end of the list.
        int number = Mathf.RoundToInt(slider.value * _totalCount);
        int pos = 0;
        bool isOverLoad = true;
        for (int i = 0; i < number && personList.Count > 0; i++) {
            int _PeopleID = personList[pos];
            if (!GameMgr.Get<IDungeonCityManager>().CheckOverload(currentSelectItem.Weight, _PeopleID)) {
                GameMgr.Get<IItemManager>().AddPersonalGoods(currentSelectItem, 1, _PeopleID);
                currentSelectItem.GoodsCout--;
            }
            pos++;
            if (pos == personList.Count) {
                pos = 0;
            }

            // isOverLoad is cleared as soon as any listed member carries at most twice their
            // Capacity; it starts true before the loop.
            foreach(int peopleID in personList) {
                if(GameMgr.Get<IDungeonCityManager>().GetTotalWeight(GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID)) <= GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID).Capacity * 2) {
                    isOverLoad = false;
                    break;
                }
            }

            // Running out clears the selection and sets isOverLoad, so the loop breaks before
            // reading the null item on the next pass.
            if (currentSelectItem.GoodsCout <= 0) {
                currentSelectItem = null;
                isOverLoad = true;
            }
            GameMgr.Get<IItemManager>().RefreshPackages();

            // The loop stops on this flag, when number passes are done, or at once if personList
            // is empty.
            if (isOverLoad) {
                break;
            }
        }
        // After distribution the screen is redrawn, the panel is closed and the receiver is reset,
        // as in TransferItem.
        UpdateUI();
        Get<Transform>("ChooseAmountPanel").gameObject.SetActive(false);
        personTo = -1;

    }

    /// <summary>
    /// Converts the slider back to a count, adds value, clamps it to 0.._totalCount and stores it
    /// as a fraction. 7 of 20 plus 10 gives 17 and slider 0.85; another plus 10 clamps at 20 and
    /// slider 1.
    /// </summary>
    protected void ChangeCount(int value)
    {
        // Without this guard, the division below would be by zero.
        if (_totalCount == 0) return;
        int i = Mathf.RoundToInt(slider.value * _totalCount);
        if (i + value > _totalCount)
        {
            i = _totalCount;
        }
        else if (i + value < 0)
        {
            i = 0;
        }
        else
        {
            i += value;
        }
        slider.value = (float)i / (float)_totalCount;
    }

    private void OnStart()
    {
        // Collects members the manager reports as overloaded with no added weight.
        List<Personal> personalList = new List<Personal>();
        foreach (Personal people in MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople)
        {
            if (GameMgr.Get<IDungeonCityManager>().CheckOverload(0, people.PeopleID))
            {
                personalList.Add(people);
            }
        }

        string peopleName = "";
        foreach (Personal people in personalList)
        {
            peopleName += people.Name + Singleton<Localization>.Instance.GetText("Common_Comma");
        }
        // Trims the last character of the joined names to drop the trailing separator; this only
        // removes the whole separator when the localized comma is one character long.
        if (peopleName.Length > 0)
        {
            peopleName = peopleName.Substring(0, peopleName.Length - 1);
        }

        // Any overloaded member blocks the start with a dialog naming them; the dialog's confirm
        // callback does nothing.
        if (personalList.Count > 0)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
                "Common_Inform",
                peopleName + Singleton<Localization>.Instance.GetText("DungeonPrepareUIScript_OverLoad1"),
                null,
                "Common_Confirm",
                () => {

                },
                -1
            ));
        }
        else
        {
            // Otherwise the screen closes and the dungeon for args.cityId starts.
            MonoSingleton<UIManager>.Instance.Close(this);
            GameMgr.Get<IDungeonCityManager>().StartDungeon(args.cityId);
        }
    }

    private void OnLeave()
    {
        // Leaving resets args and returns all distributed property through ReturnAllProperty
        // before the screen closes.
        args = new DungeonArgs();
        GameMgr.Get<IDungeonCityManager>().ReturnAllProperty();
        MonoSingleton<UIManager>.Instance.Close(this);
    }

    protected override void OnClose()
    {
        base.OnClose();
    }
}
