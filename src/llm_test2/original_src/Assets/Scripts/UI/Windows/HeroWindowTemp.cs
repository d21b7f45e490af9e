/*
 * Shows one character's profile window and keeps it current. OnDisplay stores the Personal passed
 * in, toggles the pay and dungeon panels and builds the buff list. After that, Update rewrites the
 * labels, slots, sliders and many button handlers from that Personal on every frame. Start wires
 * the close, equip and unequip buttons and the help icons once, while handlers that depend on live
 * data are re-registered in Update. Equip opens a separate equip window and unequipping hands the
 * slot's item back to the item manager; the next Update then redraws the slots. Closing refreshes
 * an open NewCityInfoWindow, and OnClose sends a dungeon UI update message.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;
using App.Common;

public class HeroWindowTemp : UIBase
{
    /// <summary>
    /// The character being shown. It is set only by OnDisplay and read by Update and the click
    /// handlers, so OnDisplay must have run with a Personal before the first Update draws. Lambdas
    /// that use this field read it when clicked, not when they were created.
    /// </summary>
    private Personal personal;

    public override int UILayer => -1;

    protected override void OnClose()
    {
        // Sends DungeonMsg.UpdateUI with this window as the sender and no payload, then lets the
        // base class finish closing.
        Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI, this, null);
        base.OnClose();
    }

    void Start()
    {
        // Called before the first _gos lookup, and every line that follows depends on those
        // lookups.
        CollectObject();
        // The close button is cleared first, so its only handler is this class's Close, which also
        // refreshes the city info window.
        _gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(Close);
        // Equip and unequip handlers are added without clearing. Unity runs Start once per
        // component, so each is registered a single time. Each slot string must match the keys
        // that Update and DischargeButton use in personal.Equip.
        _gos["EquipHead"].GetComponent<Button>().onClick.AddListener(() => { Equip("Head"); });
        _gos["EquipBody"].GetComponent<Button>().onClick.AddListener(() => { Equip("Body"); });
        _gos["EquipHandFight"].GetComponent<Button>().onClick.AddListener(() => { Equip("HandFight"); });
        _gos["EquipHandShoot"].GetComponent<Button>().onClick.AddListener(() => { Equip("HandShoot"); });
        _gos["EquipGun"].GetComponent<Button>().onClick.AddListener(() => { Equip("Gun"); });
        _gos["EquipThrow"].GetComponent<Button>().onClick.AddListener(() => { Equip("Throw"); });
        _gos["EquipPet"].GetComponent<Button>().onClick.AddListener(() => { Equip("Pet"); });
        // Update shows an unequip button only while its slot holds an item, so the dictionary
        // lookup in DischargeButton finds its key when the button is clicked.
        _gos["DischargeButtonHead"].GetComponent<Button>().onClick.AddListener(() => { DischargeButton("Head"); });
        _gos["DischargeButtonBody"].GetComponent<Button>().onClick.AddListener(() => { DischargeButton("Body"); });
        _gos["DischargeButtonHandFight"].GetComponent<Button>().onClick.AddListener(() => { DischargeButton("HandFight"); });
        _gos["DischargeButtonHandShoot"].GetComponent<Button>().onClick.AddListener(() => { DischargeButton("HandShoot"); });
        _gos["DischargeButtonGun"].GetComponent<Button>().onClick.AddListener(() => { DischargeButton("Gun"); });
        _gos["DischargeButtonThrow"].GetComponent<Button>().onClick.AddListener(() => { DischargeButton("Throw"); });
        _gos["DischargeButtonPet"].GetComponent<Button>().onClick.AddListener(() => { DischargeButton("Pet"); });
        SetQuestion();
    }

    /// <summary>
    /// Gives each stat row's child button named question a help dialog with that row's localized
    /// text. The row names are _gos keys.
    /// </summary>
    void SetQuestion()
    {
        SetQuestion("FightValue", Localization.Instance.GetText("HeroWindow_FightValue"));
        SetQuestion("Body", Localization.Instance.GetText("HeroWindow_Body"));
        SetQuestion("Hung", Localization.Instance.GetText("HeroWindow_Hung"));
        SetQuestion("Attention", Localization.Instance.GetText("HeroWindow_Attention"));
        SetQuestion("Eloquence", Localization.Instance.GetText("HeroWindow_Eloquence"));
        SetQuestion("Craft", Localization.Instance.GetText("HeroWindow_Craft"));
        SetQuestion("Intelligence", Localization.Instance.GetText("HeroWindow_Intelligence"));
        SetQuestion("Cultivation", Localization.Instance.GetText("HeroWindow_Cultivation"));
        SetQuestion("Hunt", Localization.Instance.GetText("HeroWindow_Hunt"));
        SetQuestion("Fishing", Localization.Instance.GetText("HeroWindow_Fishing"));
        SetQuestion("Collect", Localization.Instance.GetText("HeroWindow_Collect"));
        SetQuestion("Cook", Localization.Instance.GetText("HeroWindow_Cook"));
        SetQuestion("Morality", Localization.Instance.GetText("HeroWindow_Morality"));
        SetQuestion("Farm", Localization.Instance.GetText("HeroWindow_Farm"));
        SetQuestion("Hunger", Localization.Instance.GetText("HeroWindow_Hunger"));
        SetQuestion("Fatigue", Localization.Instance.GetText("HeroWindow_Fatigue"));
        SetQuestion("Mood", Localization.Instance.GetText("HeroWindow_Mood"));
        SetQuestion("Accuracy", Localization.Instance.GetText("HeroWindow_Accuracy"));
        SetQuestion("Shoot", Localization.Instance.GetText("HeroWindow_Shoot"));
        SetQuestion("Defend", Localization.Instance.GetText("HeroWindow_Defend"));
        SetQuestion("LikeData", Localization.Instance.GetText("HeroWindow_LikeData"));

        // The couple button shows a fixed explanation dialog whose confirm callback does nothing.
        Utils.SetListener(Get<Button>("CoupleBtn").onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(Localization.Instance.GetText("HeroWindow_Couple"), Localization.Instance.GetText("HeroWindow_CoupleDes"), null, "Common_Confirm", () => { }));
        });
    }

    /// <summary>
    /// The question button is cleared first, so calling this again for the same row still leaves a
    /// single handler. Help arrives already localized and is captured as a string, so the dialog
    /// text is fixed when this runs.
    /// </summary>
    void SetQuestion(string Name, string Help)
    {
        _gos[Name].transform.Find("question").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos[Name].transform.Find("question").GetComponent<Button>().onClick.AddListener(() => { MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Key_Help", Help, null, "Common_Confirm", () => { })); });
    }

    /// <summary>
    /// Runs every frame and redraws the whole view from personal. Changes made elsewhere, such as
    /// by the equip window or an unequip click, therefore appear on the next frame without an
    /// explicit refresh. The name turns red whenever PeopleState is not 0.
    /// </summary>
    void Update()
    {
        //信息界面刷新
        _gos["Name"].GetComponent<Text>().text = personal.PeopleState == 0 ? personal.Name : "<color=#EE040A>" + personal.Name + "</color>";
        //装备
        _gos["EquipHead"].GetComponent<Button>().interactable = !personal.Equip.ContainsKey("Head");
        // Each slot follows the same pattern. The equip button is disabled while the slot is
        // filled. The icon alpha is 1 when filled and 0 when empty, the sprite loads only when
        // filled, and the caption is the item name or the empty text. The unequip button is active
        // only when filled.
        _gos["EquipHead"].transform.Find("Image").GetComponent<Image>().color = personal.Equip.ContainsKey("Head") ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        // An empty slot keeps whatever sprite it had last, but the zero alpha set above hides it.
        if (personal.Equip.ContainsKey("Head"))
            _gos["EquipHead"].transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + personal.Equip["Head"].ImgID);
        _gos["EquipHead"].transform.Find("Description").GetComponent<Text>().text = personal.Equip.ContainsKey("Head") ? personal.Equip["Head"].Name : Localization.Instance.GetText("Key_NoEquip");
        _gos["DischargeButtonHead"].SetActive(personal.Equip.ContainsKey("Head"));
        _gos["EquipBody"].GetComponent<Button>().interactable = !personal.Equip.ContainsKey("Body");
        _gos["EquipBody"].transform.Find("Image").GetComponent<Image>().color = personal.Equip.ContainsKey("Body") ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        if (personal.Equip.ContainsKey("Body"))
            _gos["EquipBody"].transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + personal.Equip["Body"].ImgID);
        _gos["EquipBody"].transform.Find("Description").GetComponent<Text>().text = personal.Equip.ContainsKey("Body") ? personal.Equip["Body"].Name : Localization.Instance.GetText("Key_NoEquip");
        _gos["DischargeButtonBody"].SetActive(personal.Equip.ContainsKey("Body"));
        _gos["EquipHandShoot"].GetComponent<Button>().interactable = !personal.Equip.ContainsKey("HandShoot");
        _gos["EquipHandShoot"].transform.Find("Image").GetComponent<Image>().color = personal.Equip.ContainsKey("HandShoot") ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        if (personal.Equip.ContainsKey("HandShoot"))
            _gos["EquipHandShoot"].transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + personal.Equip["HandShoot"].ImgID);
        _gos["EquipHandShoot"].transform.Find("Description").GetComponent<Text>().text = personal.Equip.ContainsKey("HandShoot") ? personal.Equip["HandShoot"].Name : Localization.Instance.GetText("Key_NoEquip");
        _gos["DischargeButtonHandShoot"].SetActive(personal.Equip.ContainsKey("HandShoot"));
        _gos["EquipHandFight"].GetComponent<Button>().interactable = !personal.Equip.ContainsKey("HandFight");
        _gos["EquipHandFight"].transform.Find("Image").GetComponent<Image>().color = personal.Equip.ContainsKey("HandFight") ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        if (personal.Equip.ContainsKey("HandFight"))
            _gos["EquipHandFight"].transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + personal.Equip["HandFight"].ImgID);
        _gos["EquipHandFight"].transform.Find("Description").GetComponent<Text>().text = personal.Equip.ContainsKey("HandFight") ? personal.Equip["HandFight"].Name : Localization.Instance.GetText("Key_NoEquip");
        _gos["DischargeButtonHandFight"].SetActive(personal.Equip.ContainsKey("HandFight"));
        _gos["EquipGun"].GetComponent<Button>().interactable = !personal.Equip.ContainsKey("Gun");
        _gos["EquipGun"].transform.Find("Image").GetComponent<Image>().color = personal.Equip.ContainsKey("Gun") ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        if (personal.Equip.ContainsKey("Gun"))
            _gos["EquipGun"].transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + personal.Equip["Gun"].ImgID);
        _gos["EquipGun"].transform.Find("Description").GetComponent<Text>().text = personal.Equip.ContainsKey("Gun") ? personal.Equip["Gun"].Name : Localization.Instance.GetText("Key_NoEquip");
        _gos["DischargeButtonGun"].SetActive(personal.Equip.ContainsKey("Gun"));
        _gos["EquipThrow"].GetComponent<Button>().interactable = !personal.Equip.ContainsKey("Throw");
        _gos["EquipThrow"].transform.Find("Image").GetComponent<Image>().color = personal.Equip.ContainsKey("Throw") ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        if (personal.Equip.ContainsKey("Throw"))
            _gos["EquipThrow"].transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + personal.Equip["Throw"].ImgID);
        _gos["EquipThrow"].transform.Find("Description").GetComponent<Text>().text = personal.Equip.ContainsKey("Throw") ? personal.Equip["Throw"].Name : Localization.Instance.GetText("Key_NoEquip");
        _gos["DischargeButtonThrow"].SetActive(personal.Equip.ContainsKey("Throw"));
        _gos["EquipPet"].GetComponent<Button>().interactable = !personal.Equip.ContainsKey("Pet");
        _gos["EquipPet"].transform.Find("Image").GetComponent<Image>().color = personal.Equip.ContainsKey("Pet") ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        if (personal.Equip.ContainsKey("Pet"))
            _gos["EquipPet"].transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + personal.Equip["Pet"].ImgID);
        // The pet slot uses its own empty text, Key_NoPet, instead of Key_NoEquip.
        _gos["EquipPet"].transform.Find("Description").GetComponent<Text>().text = personal.Equip.ContainsKey("Pet") ? personal.Equip["Pet"].Name : Localization.Instance.GetText("Key_NoPet");
        _gos["DischargeButtonPet"].SetActive(personal.Equip.ContainsKey("Pet"));
        //数值
        _gos["FightValueNumber"].GetComponent<Text>().text = personal.Battle.ToString();
        _gos["BodyNumber"].GetComponent<Text>().text = personal.Body.ToString();
        // The Hung row shows personal.Body2.
        _gos["HungNumber"].GetComponent<Text>().text = personal.Body2.ToString();
        _gos["AttentionNumber"].GetComponent<Text>().text = personal.Attention.ToString();
        _gos["EloquenceNumber"].GetComponent<Text>().text = personal.Eloquence.ToString();
        _gos["CollectNumber"].GetComponent<Text>().text = personal.Collect.ToString();
        _gos["CookNumber"].GetComponent<Text>().text = personal.Cook.ToString();
        _gos["FishingNumber"].GetComponent<Text>().text = personal.Fishing.ToString();
        _gos["HuntNumber"].GetComponent<Text>().text = personal.Hunt.ToString();
        _gos["CraftNumber"].GetComponent<Text>().text = personal.Craft.ToString();
        _gos["IntelligenceNumber"].GetComponent<Text>().text = personal.Intelligence.ToString();
        _gos["MoralityNumber"].GetComponent<Text>().text = personal.Morality.ToString();
        _gos["CultivationNumber"].GetComponent<Text>().text = personal.Cultivation.ToString();
        _gos["FarmNumber"].GetComponent<Text>().text = personal.Farm.ToString();
        // Shoot is placed into the HeroWindow_PerRound template instead of being shown as a bare
        // number.
        _gos["ShootNumber"].GetComponent<Text>().text = Localization.Instance.Format("HeroWindow_PerRound", personal.Shoot.ToString());
        // Accuracy gets a leading plus and a trailing percent, so 15 shows +15%. Defence below
        // gets only the percent, so 20 shows 20%.
        _gos["AccuracyNumber"].GetComponent<Text>().text = "+"+ personal.Accuracy.ToString()+"%";
        _gos["DefendNumber"].GetComponent<Text>().text = personal.Defence.ToString()+"%";
        _gos["Charm"].GetComponent<Text>().text = personal.Charm.ToString();
        // Sprite paths are built from the raw values, so ImageId 7 loads Pic/Hero/7.
        _gos["Gender"].GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/item/" + personal.Gender);
        _gos["Hero"].GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + personal.ImageId);
        //滑动条
        SliderChange();
        //配偶
        _gos["CoupleImg"].GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + GameMgr.Get<IPeopleManager>().GetPeopleByID(personal.Couple).ImageId);
        // A Couple of 0 is treated as having no spouse. The portrait is hidden and the name shows
        // Key_None instead of a People table lookup.
        _gos["CoupleImg"].SetActive(personal.Couple != 0);
        _gos["Couple"].GetComponent<Text>().text = personal.Couple == 0 ? Localization.Instance.GetText("Key_None") : MonoSingleton<Data>.Instance.TableAgent.GetString("People", personal.Couple.ToString(), "Name");
        //经验
        _gos["RedPoint"].SetActive(personal.Experience.SpecialPoint > 0);
        // Format arguments go in this order: level, current experience, and the value the upgrade
        // manager returns for this person.
        _gos["BG3"].transform.Find("Text").GetComponent<Text>().text = string.Format(Localization.Instance.GetText("HeroWindow_XPLevel"), personal.Experience.level, personal.Experience.CurrentExp, GameMgr.Get<IPeopleUpgradeManager>().GetCurrentUpdateExpNeed(personal));
        _gos["BG3"].transform.Find("UpgradeBtn/Text").GetComponent<Text>().text = string.Format(Localization.Instance.GetText("HeroWindow_AddPoint"), personal.Experience.SpecialPoint);
        // Cleared every frame before re-adding, so a click opens one upgrade window, which
        // receives the Personal itself as its argument.
        _gos["BG3"].transform.Find("UpgradeBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BG3"].transform.Find("UpgradeBtn").GetComponent<Button>().onClick.AddListener(() => { MonoSingleton<UIManager>.Instance.Open("HeroUpgradeWindow", 0, "", personal); });
        _gos["BG3"].transform.Find("ExpBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        // The dialog text is built at click time, not per frame. Visited cities come first, then
        // the names of people met, and each name is followed by two spaces.
        _gos["BG3"].transform.Find("ExpBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            string desc = Localization.Instance.GetText("HeroWindow_CityVisited");
            foreach (var item in personal.Experience.ArrivedCityWithMap)
            {
                CityData city;
                // FindCity is given y before x. A position where no city is found adds nothing to
                // the text.
                if (GameMgr.Get<ICityManager>().FindCity(item.y, item.x, out city))
                {
                    desc += city.CityName + "  ";
                }
                
            }
            desc += Localization.Instance.GetText("HeroWindow_PeopleKnow");
            foreach (var item in personal.Experience.MeetPeople)
            {
                desc += GameMgr.Get<IPeopleManager>().GetPeopleByID(item).Name + "  ";
            }
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Exp", desc, null, "Common_Confirm", () => { }));
        });
        //喜好厌恶
        Get<Button>("LikeBtn").onClick.RemoveAllListeners();
        // Same layout as the experience dialog, but read from LikeExperience, with a third section
        // that lists liked events by their template names.
        Get<Button>("LikeBtn").onClick.AddListener(() =>
        {
            string desc = Localization.Instance.GetText("HeroWindow_PlaceLike");
            foreach (var item in personal.LikeExperience.ArrivedCityWithMap)
            {
                CityData city;
                if (GameMgr.Get<ICityManager>().FindCity(item.y, item.x, out city))
                {
                    desc += city.CityName + "  ";
                }

            }
            desc += Localization.Instance.GetText("HeroWindow_PeopleLike");
            foreach (var item in personal.LikeExperience.MeetPeople)
            {
                desc += GameMgr.Get<IPeopleManager>().GetPeopleByID(item).Name + "  ";
            }
            desc += Localization.Instance.GetText("HeroWindow_ExperienceLike");
            foreach (var item in personal.LikeExperience.MeetEvent)
            {
                desc += GameMgr.Get<IEventManager>().GetTemplateName(item) + "  ";
            }
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Prefer", desc, null, "Common_Confirm", () => { }));
        });

        Get<Button>("HateBtn").onClick.RemoveAllListeners();
        // Mirrors the like dialog, using HateExperience and the hate headings.
        Get<Button>("HateBtn").onClick.AddListener(() =>
        {
            string desc = Localization.Instance.GetText("HeroWindow_PlaceHate");
            foreach (var item in personal.HateExperience.ArrivedCityWithMap)
            {
                CityData city;
                if (GameMgr.Get<ICityManager>().FindCity(item.y, item.x, out city))
                {
                    desc += city.CityName + "  ";
                }

            }
            desc += Localization.Instance.GetText("HeroWindow_PeopleHate");
            foreach (var item in personal.HateExperience.MeetPeople)
            {
                desc += GameMgr.Get<IPeopleManager>().GetPeopleByID(item).Name + "  ";
            }
            desc += Localization.Instance.GetText("HeroWindow_ExperienceHate");
            foreach (var item in personal.HateExperience.MeetEvent)
            {
                desc += GameMgr.Get<IEventManager>().GetTemplateName(item) + "  ";
            }
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Disgust", desc, null, "Common_Confirm", () => { }));
        });
        //地城技能
        int skillId = -1;
        // skillId stays -1 unless the People table lists a DungeonSpecialSkill column and this
        // person's cell in it is non-empty. Because of the &&, GetString is only asked about that
        // column once the column test passes.
        if (MonoSingleton<Data>.Instance.TableAgent.CollectKey2("People").Contains("DungeonSpecialSkill") && MonoSingleton<Data>.Instance.TableAgent.GetString("People", personal.PeopleID.ToString(), "DungeonSpecialSkill") != "")
        {
            skillId = MonoSingleton<Data>.Instance.TableAgent.GetInt("People", personal.PeopleID.ToString(), "DungeonSpecialSkill");
        }
        Get<Button>("DungeonSkillBtn").onClick.RemoveAllListeners();
        Get<Button>("DungeonSkillBtn").onClick.AddListener(() =>
        {
            // The DungeonSkill lookup runs even when skillId is -1, but its result is then
            // replaced by the no-skill text, so the dialog shows that text instead.
            string show = MonoSingleton<Data>.Instance.TableAgent.GetString("DungeonSkill", skillId.ToString(), "Description");
            if (skillId == -1) show = Localization.Instance.GetText("HeroWindow_NoDungeonSkill");
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_SkillInfo", show, null, "Common_Confirm", () => { }));
        });
        // Same order as in the click handler: the name is looked up first, then overwritten with
        // Key_NoSkill when skillId is -1.
        Get<Text>("DungeonSkillText").text = MonoSingleton<Data>.Instance.TableAgent.GetString("DungeonSkill", skillId.ToString(), "SkillName");
        if (skillId == -1) Get<Text>("DungeonSkillText").text = Localization.Instance.GetText("Key_NoSkill");
        //工资
        Get<Toggle>("AutoPay").isOn = personal.payData.autoPay;
        Get<Toggle>("AutoPay").onValueChanged.RemoveAllListeners();
        Get<Toggle>("AutoPay").onValueChanged.AddListener((bool v) => { personal.payData.autoPay = v; });
        // The mode text depends on prePayMonth. At 0 it is Key_Normal. A positive value gives the
        // advance text with that count, and a negative value gives the hold text with the count
        // negated, so -2 shows 2.
        string payModeStr = Localization.Instance.GetText("Key_Normal");
        if (personal.payData.prePayMonth > 0) payModeStr = string.Format(Localization.Instance.GetText("HeroWindow_WageAdvance"), personal.payData.prePayMonth);
        else if (personal.payData.prePayMonth < 0) payModeStr = string.Format(Localization.Instance.GetText("HeroWindow_WageHold"), -personal.payData.prePayMonth);
        Get<Text>("CurrentPay").text = string.Format(Localization.Instance.GetText("HeroWindow_WageMonth"), personal.Pay, payModeStr);
        // Days left are counted against a fixed 30, so a leftPayDays of 12 shows 18.
        Get<Text>("NextPay").text = string.Format(Localization.Instance.GetText("HeroWindow_WageDeadline"), 30 - personal.payData.leftPayDays);
        Utils.SetListener(Get<Button>("PayButton").onClick, () =>
        {
            int cost;
            int creditCost;
            // CheckPay fills in cost and creditCost and returns a request. req.Confirm turns two
            // callbacks, one reporting the money lost and one reporting lack of credit, into the
            // dialog's confirm action.
            var req = GameMgr.Get<IPeopleEvent>().CheckPay(personal, out cost, out creditCost);
            // A zero or positive prePayMonth uses the advance message with both money and credit
            // cost. A negative one uses the held-pay message with money only.
            if (personal.payData.prePayMonth >= 0)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("HeroWindow_SalaryPaidAdvance"), cost, creditCost), null, "Common_Confirm", "Common_Cancel", req.Confirm(() => { MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("Common_LoseMoney"), cost))); }, () => { MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("HeroWindow_LackCredit"))); })));
            }
            else
            {
                // Here the lost-money notice goes through Localization.Format with a string
                // argument, while the branch above uses string.Format on the raw text with an int.
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("HeroWindow_PayHold"), cost), null, "Common_Confirm", "Common_Cancel", req.Confirm(() => { MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.Format("Common_LoseMoney", cost.ToString()))); }, () => { MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("HeroWindow_LackCredit"))); })));

            }
        });
        // The attitude list, the orientation list and CalPeople also run every frame, so those
        // lists are rebuilt through BuildMultipleItem each time. CalPeople is called after the
        // labels above are drawn, so they show values from before this call.
        SetAttitude();
        SetOrientation(personal);
        GameMgr.Get<IPeopleEvent>().CalPeople(personal);
    }


    /// <summary>
    /// At least one item is always built. An empty Orientations list is replaced by a single
    /// placeholder of -1, so the list shows its TextNone entry instead of being blank.
    /// </summary>
    protected void SetOrientation(Personal personal)
    {
        if (personal.Orientations.Count > 0)
        {
            this.BuildMultipleItem(Get<Transform>("OrientationList"), personal.Orientations, (GameObject GO, int orientation) =>
            {
                GO.transform.Find("TextNone").gameObject.SetActive(false);
                GO.transform.Find("OrientationImage").gameObject.SetActive(true);
                // Each orientation value picks its icon by path, so 3 loads Pic/item/3.
                GO.transform.Find("OrientationImage").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/item/" + orientation);
            });
        }
        else
        {
            List<int> list = new List<int>() { -1 };
            this.BuildMultipleItem(Get<Transform>("OrientationList"), list, (GameObject GO, int orientation) =>
            {
                GO.transform.Find("TextNone").gameObject.SetActive(true);
                GO.transform.Find("OrientationImage").gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Lists every other person in NowPeople, matched by PeopleID, with both directions of opinion.
    /// A missing attitude entry is added as 0 in both people's dictionaries, so drawing this window
    /// writes neutral entries into the shared people data.
    /// </summary>
    protected void SetAttitude()
    {
        string FavorDetailText = Localization.Instance.GetText("HeroWindow_FavorDetail");
        // Self is held in a local, so the click handlers built below keep the person shown at
        // build time.
        Personal Self = personal;
        List<Personal> list = new List<Personal>();
        foreach (Personal paux in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
        {
            if(Self.PeopleID != paux.PeopleID)
            {
                list.Add(paux);
            }
        }
        this.BuildMultipleItem(Get<Transform>("HeroAttitudeContainer"), list, (GameObject go, Personal other) =>
        {
            if (!other.PeoplaAttitude.ContainsKey(Self.PeopleID)) other.PeoplaAttitude.Add(Self.PeopleID, 0);
            if (!Self.PeoplaAttitude.ContainsKey(other.PeopleID)) Self.PeoplaAttitude.Add(other.PeopleID, 0);
            // valueA is how the other person rates Self, and valueB is how Self rates them.
            // Positive values get an explicit plus and negative values keep the int's own minus,
            // so 5 shows as green +5, -3 as red -3 and 0 as grey 0.
            int valueA = other.PeoplaAttitude[Self.PeopleID];
            string signA = GetValueColor(valueA);
            string valueAStr = valueA > 0 ? string.Format("{0}+{1}</color>",signA,valueA) : string.Format("{0}{1}</color>",signA, valueA);
            int valueB = Self.PeoplaAttitude[other.PeopleID];
            string signB = GetValueColor(valueB);
            string valueBStr = valueB > 0 ? string.Format("{0}+{1}</color>", signB,valueB) : string.Format("{0}{1}</color>", signB,valueB);
            // The label reads the other person's name, then their view of Self, then Self's view
            // of them.
            go.transform.Find("Text").GetComponent<Text>().text = other.Name + "\n[" + valueAStr + "][" + valueBStr + "]";

            string AttitudeDetail = "";
            // The first line is Self's view using valueB and the second is the other person's view
            // using valueA. Each line gets a relation clause from GetAttitudeAddtionalStr, and the
            // finished text is captured for the click dialog.
            AttitudeDetail += Localization.Instance.Format("HeroWindow_OpinionAboutOther", Self.Name, other.Name, valueBStr, GetAttitudeAddtionalStr(Self, other)) + "\n";
            AttitudeDetail += Localization.Instance.Format("HeroWindow_OpinionAboutOther", other.Name, Self.Name, valueAStr, GetAttitudeAddtionalStr(other, Self));
            Utils.SetListener(go.GetComponent<Button>().onClick, () =>
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("HeroWindow_Opinions", AttitudeDetail, null, "Common_Confirm", () => { }));
            });
        });
    }

    /// <summary>
    /// Picks one clause, checking in this order: a mutual couple (each Couple field names the
    /// other), then one's liked people, then one's hated people, else normal. Only one's own lists
    /// are checked, so the two directions can differ, and a one-sided Couple value falls through to
    /// the later checks.
    /// </summary>
    private string GetAttitudeAddtionalStr(Personal one, Personal other)
    {
        if(one.Couple == other.PeopleID && other.Couple == one.PeopleID)
        {
            return Localization.Instance.Format("HeroWindow_OpinionCouple", one.Name, other.Name);
        }
        if (one.LikeExperience.MeetPeople.Contains(other.PeopleID))
        {
            return Localization.Instance.Format("HeroWindow_OpinionLike", one.Name, other.Name);
        }
        if (one.HateExperience.MeetPeople.Contains(other.PeopleID))
        {
            return Localization.Instance.Format("HeroWindow_OpinionDislike", one.Name, other.Name);
        }
        return Localization.Instance.Format("HeroWindow_OpinionNormal", one.Name, other.Name);


    }

    /// <summary>
    /// Returns the opening rich-text color tag by sign: red below zero, green above zero, grey at
    /// zero. Callers close it with &lt;/color&gt;.
    /// </summary>
    private string GetValueColor(int value)
    {
        if (value < 0)
        {
            return "<color=#FF4747>";
        }
        if (value > 0)
        {
            return "<color=#04EA00>";
        }
        return "<color=#D3D1BA>";
    }

    /// <summary>
    /// Each slider's maxValue is set before its value because Unity's Slider clamps value into its
    /// range, and assigning against an older, smaller maximum would cut the value off. The labels
    /// truncate to int, so 37.8 out of 100 shows 37/100.
    /// </summary>
    void SliderChange()
    {
        Slider Hunger = _gos["HungerSlider"].GetComponent<Slider>(); Hunger.maxValue = HardCode.Get_People_Hungry_Max(personal);
        Slider Fatigue = _gos["FatigueSlider"].GetComponent<Slider>(); Fatigue.maxValue = HardCode.Get_People_Fatigue_Max(personal);
        Slider Mood = _gos["MoodSlider"].GetComponent<Slider>(); Mood.maxValue = HardCode.Get_People_Mood_Max(personal);
        Slider Thist = _gos["ThistSlider"].GetComponent<Slider>(); Thist.maxValue = HardCode.Get_People_Thirsty_Max(personal);
        Hunger.value = personal.Hungry;
        Fatigue.value = personal.Fatigue;
        Mood.value = personal.Mood;
        Thist.value = personal.Thirsty;
        Get<Text>("HungerValue").text = (int)Hunger.value + "/" + (int)Hunger.maxValue;
        Get<Text>("FatigueValue").text = (int)Fatigue.value + "/" + (int)Fatigue.maxValue;
        Get<Text>("MoodValue").text = (int)Mood.value + "/" + (int)Mood.maxValue;
        Get<Text>("ThirstValue").text = (int)Thist.value + "/" + (int)Thist.maxValue;
    }

    /// <summary>
    /// Base handling runs first, then args is taken as the Personal for all later drawing. The pay
    /// panel needs both the map's PayMode and this person's needPay, and the dungeon panel follows
    /// HasDungeon. Buffs are built only here, not per frame, so a buff change after opening shows
    /// only when OnDisplay or SetBuff runs again.
    /// </summary>
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        personal = args as Personal;
        _gos["PayPanel"].SetActive(MonoSingleton<Data>.Instance.Get<MapDatas>().GameModes.PayMode && personal.payData.needPay);
        _gos["DungeonPanel"].SetActive(MonoSingleton<Data>.Instance.HasDungeon());
        SetBuff();
    }


    /// <summary>
    /// Unity defers Destroy to the end of the frame, so enumerating BG4's children while destroying
    /// them still visits every child. The new buff buttons sit alongside the old ones until that
    /// cleanup happens.
    /// </summary>
    public void SetBuff()
    {
        var prefab = Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/PlayerBuff");
        foreach (Transform obj in _gos["BG4"].transform)
        {
            Destroy(obj.gameObject);
        }
        foreach (var item in personal.PeopleBuff.Values)
        {
            var obj = Instantiate(prefab, _gos["BG4"].transform);
            obj.GetComponentInChildren<Text>().text = item.Name;
            obj.GetComponent<Button>().onClick.RemoveAllListeners();
            // Since C# 5, foreach gives each pass its own item variable, so each button's dialog
            // shows the name and description of its own buff.
            obj.GetComponent<Button>().onClick.AddListener(() => { MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(item.Name, item.Description, null, "Common_Confirm", () => { })); });
        }
    }

    private void Close()
    {
        // Closes through the UI manager, then tells a NewCityInfoWindow to refresh if the manager
        // returns one.
        MonoSingleton<UIManager>.Instance.Close(this);
        NewCityInfoWindow miniMapWindowTemp5;
        if ((miniMapWindowTemp5 = (MonoSingleton<UIManager>.Instance.GetUI("NewCityInfoWindow") as NewCityInfoWindow)) != null)
        {
            miniMapWindowTemp5.UpdateAll();
        }
    }

    private void Equip(string equipType)
    {
        // Pet equipping is refused with an informational dialog when the special effect status
        // contains 12. The dialog's callback does nothing, and the method returns without opening
        // the equip window.
        if (equipType == "Pet" && personal.characterEffect.SpecialEffect.status.Contains(12))
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("HeroWindow_RobotPet"), null, "Common_Confirm", "Common_Cancel", () => { }));
            return;
        }
        // The equip window receives the person and the slot name packed into an object array in
        // that order, so both sides must agree on that layout.
        object[] par = { personal, equipType };
        MonoSingleton<UIManager>.Instance.Open("EquipWindow", 0, "EquipWindow", par);
    }
    private void DischargeButton(string equipType)
    {
        // The item is handed back before the slot entry is removed, because removing it first
        // would lose the reference. The slot must be filled, and Update shows this button only
        // when it is.
        GameMgr.Get<IItemManager>().AddEquip(personal.Equip[equipType]);
        personal.Equip.Remove(equipType);
    }
}
