/*
 * Shows and edits one member of the current party, picked by the index `hero` into NowPeople, and
 * sends player actions to GameMgr services and UIManager dialogs. OnDisplay parses the index it is
 * given and InitPannel sets `hero`, toggles panels, rebuilds buffs and resets the real-name
 * editor. Start binds the fixed buttons once. Update then re-reads NowPeople[hero] every frame,
 * refreshes slots, stats, sliders, status texts and relationships, and rebinds the listeners that
 * capture that frame's person. The `hero` index and the `isChangingName` flag are shared by every
 * handler; Pre/Next, the move buttons and the arrow keys step the index with wrap-around.
 */
using App.Common;
using Newtonsoft.Json;
using IxraTor.Core;
using IxraTor.Core.Effect.Behaviours;
using IxraTor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static DialogListWindowUI;
using Utilities = IxraTor.Utilities;
//人物信息界面
public class HeroWindow : UIBase
{
	/// <summary>
	/// Index into NowPeople for the person shown. Every handler reads NowPeople[hero], so it has to
	/// stay within 0..Count-1. SetPeopleID wraps it, while InitPannel takes whatever value it is
	/// given.
	/// </summary>
	public int hero = 0;
	/// <summary>
	/// Binds the buttons whose targets never change. The per-person listeners are bound in Update
	/// instead, because those closures need the current Personal object.
	/// </summary>
	protected void Start()
	{
		// Called before any `_gos` lookup below, since each button is fetched from `_gos` by its
		// child name.
		CollectObject();
		_gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
		_gos["Close"].GetComponent<Button>().onClick.AddListener(Close);

		_gos["Set"].GetComponent<Button>().onClick.RemoveAllListeners();
		_gos["Set"].GetComponent<Button>().onClick.AddListener(Set);

		_gos["Cure"].GetComponent<Button>().onClick.RemoveAllListeners();
		_gos["Cure"].GetComponent<Button>().onClick.AddListener(CureMan);

		_gos["Fix"].GetComponent<Button>().onClick.RemoveAllListeners();
		_gos["Fix"].GetComponent<Button>().onClick.AddListener(Fix);

		// These slot strings are the same keys Update checks in peopleData.Equip and that
		// DischargeButton removes. Clicking EquipGun, for example, passes "Gun" to EquipWindow.
		_gos["EquipHead"].GetComponent<Button>().onClick.AddListener(() => Equip("Head"));
		_gos["EquipBody"].GetComponent<Button>().onClick.AddListener(() => Equip("Body"));
		_gos["EquipHandFight"].GetComponent<Button>().onClick.AddListener(() => Equip("HandFight"));
		_gos["EquipHandShoot"].GetComponent<Button>().onClick.AddListener(() => Equip("HandShoot"));
		_gos["EquipGun"].GetComponent<Button>().onClick.AddListener(() => Equip("Gun"));
		_gos["EquipThrow"].GetComponent<Button>().onClick.AddListener(() => Equip("Throw"));
		_gos["EquipPet"].GetComponent<Button>().onClick.AddListener(() => Equip("Pet"));

		// Update shows a discharge button only while its slot key is in Equip, so
		// DischargeButton's indexer normally finds the item.
		_gos["DischargeButtonHead"].GetComponent<Button>().onClick.AddListener(() => DischargeButton("Head"));
		_gos["DischargeButtonBody"].GetComponent<Button>().onClick.AddListener(() => DischargeButton("Body"));
		_gos["DischargeButtonHandFight"].GetComponent<Button>().onClick.AddListener(() => DischargeButton("HandFight"));
		_gos["DischargeButtonHandShoot"].GetComponent<Button>().onClick.AddListener(() => DischargeButton("HandShoot"));
		_gos["DischargeButtonGun"].GetComponent<Button>().onClick.AddListener(() => DischargeButton("Gun"));
		_gos["DischargeButtonThrow"].GetComponent<Button>().onClick.AddListener(() => DischargeButton("Throw"));
		_gos["DischargeButtonPet"].GetComponent<Button>().onClick.AddListener(() => DischargeButton("Pet"));

		_gos["GetOffTheCarSet"].GetComponent<Button>().onClick.AddListener(GetOffTheCarSet);

		_gos["Eat"].GetComponent<Button>().onClick.RemoveAllListeners();
		_gos["Eat"].GetComponent<Button>().onClick.AddListener(Eat);

		_gos["DrinkWater"].GetComponent<Button>().onClick.RemoveAllListeners();
		_gos["DrinkWater"].GetComponent<Button>().onClick.AddListener(DrinkWater);

		_gos["DrinkOil"].GetComponent<Button>().onClick.RemoveAllListeners();
		_gos["DrinkOil"].GetComponent<Button>().onClick.AddListener(DrinkOil);

		_gos["Coffee"].GetComponent<Button>().onClick.RemoveAllListeners();
		_gos["Coffee"].GetComponent<Button>().onClick.AddListener(Coffee);

		_gos["Drink"].GetComponent<Button>().onClick.RemoveAllListeners();
		_gos["Drink"].GetComponent<Button>().onClick.AddListener(Drink);

		_gos["Calm"].GetComponent<Button>().onClick.RemoveAllListeners();
		_gos["Calm"].GetComponent<Button>().onClick.AddListener(CalmPeople);

		// Pre/Next only change which person is shown; they do not reorder the list. The Move
		// buttons below do reorder it.
		_gos["Next"].GetComponent<Button>().onClick.RemoveAllListeners();//切换人物按钮
		_gos["Next"].GetComponent<Button>().onClick.AddListener(() => SetPeopleID(true));

		_gos["Pre"].GetComponent<Button>().onClick.RemoveAllListeners();//切换人物按钮
		_gos["Pre"].GetComponent<Button>().onClick.AddListener(() => SetPeopleID(false));

		_gos["ChangeName"].GetComponent<Button>().onClick.RemoveAllListeners();//更改真名
		_gos["ChangeName"].GetComponent<Button>().onClick.AddListener(ReadytoChangeName);

		// One bool drives both the manager's MovePeople and SetPeopleID. For true, the shown index
		// advances by one with wrap-around after the move.
		Get<Button>("MovePre").onClick.SetListener(() => MovePeople(true));
		Get<Button>("MoveNext").onClick.SetListener(() => MovePeople(false));

		// Help buttons are bound once here, because their texts do not depend on which person is
		// shown.
		SetQuestion();

        // Uses whatever `hero` holds when Start runs. Identity 1 hides the Set button and shows
        // SetText instead. Update repeats this check every frame.
        var personalData = Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero];
        if (personalData.Identity == 1)
        {
            _gos["Set"].SetActive(false);
            _gos["SetText"].SetActive(true);
        }
        else
        {
            _gos["Set"].SetActive(true);
            _gos["SetText"].SetActive(false);
        }

        var personal = personalData;
        // While PeopleState is nonzero, both names are wrapped in a rich-text colour tag; state 0
        // shows them plain. InitPannel applies the same rule after a switch.
        _gos["Name"].GetComponent<Text>().text = personal.PeopleState == 0 ? personal.Name : $"<color=#EE040A>{personal.Name}</color>";
        _gos["RealName"].GetComponent<Text>().text = personal.PeopleState == 0? personal.RealName : $"<color=#EE040A>{personal.RealName}</color>";
    }

	/// <summary>
	/// Asks the manager to move the person at `hero`, then steps the index the same way so the
	/// window follows.
	/// </summary>
	protected void MovePeople(bool Next)
	{
		GameMgr.Get<IPeopleManager>().MovePeople(hero, Next);
		SetPeopleID(Next);
	}

	/// <summary>
	/// Steps `hero` with wrap-around. With 5 people, Next from 4 gives 5, which resets to 0; Pre
	/// from 0 gives -1, which becomes Count-1 = 4. InitPannel then refreshes the name and buff
	/// widgets for the new index.
	/// </summary>
	protected void SetPeopleID(bool Next)
	{
		if (Next)
		{
			hero++;
			if (hero >= GameMgr.Get <IPeopleManager>().Getpeople().NowPeople.Count)
			{
				hero = 0;
			}
		}
		else
		{
			hero--;
			if (hero < 0)
			{
				hero = GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count -1;
			}
		}
		InitPannel(hero);
	}

	/// <summary>
	/// Each name here must be a `_gos` key whose object has a child called "question". The help
	/// text is resolved from Localization at bind time.
	/// </summary>
	protected void SetQuestion()
	{
		//说明
		//吃饭
		SetQuestion("Eat", Singleton<Localization>.Instance.GetText("HeroWindow_Eat"));
		//喝水
		SetQuestion("DrinkWater", Singleton<Localization>.Instance.GetText("HeroWindow_DrinkWater"));
		//饮用（疗伤药剂）
		SetQuestion("Drink", Singleton<Localization>.Instance.GetText("HeroWindow_Drink"));
		//使其喝下咖啡（正常人）
		SetQuestion("Coffee", Singleton<Localization>.Instance.GetText("HeroWindow_Coffee"));
		//驾驶指令
		SetQuestion("Set", Singleton<Localization>.Instance.GetText("HeroWindow_Set"));
		//治疗指令
		SetQuestion("Cure", Singleton<Localization>.Instance.GetText("HeroWindow_Cure"));
		//下车（单独）
		SetQuestion("GetOffTheCarSet", Singleton<Localization>.Instance.GetText("HeroWindow_GetOfftheCar"));
		//战力
		SetQuestion("FightValue", Singleton<Localization>.Instance.GetText("HeroWindow_FightValue"));
		//体魄
		SetQuestion("Body", Singleton<Localization>.Instance.GetText("HeroWindow_Body"));
		//饱腹度
		SetQuestion("Hung", Singleton<Localization>.Instance.GetText("HeroWindow_Hung"));

		//眼界
		SetQuestion("Attention", Singleton<Localization>.Instance.GetText("HeroWindow_Attention"));
		//口才
		SetQuestion("Eloquence", Singleton<Localization>.Instance.GetText("HeroWindow_Eloquence"));
		//手工
		SetQuestion("Craft", Singleton<Localization>.Instance.GetText("HeroWindow_Craft"));
		//知性
		SetQuestion("Intelligence", Singleton<Localization>.Instance.GetText("HeroWindow_Intelligence"));
		//修养
		SetQuestion("Cultivation", Singleton<Localization>.Instance.GetText("HeroWindow_Cultivation"));
		//狩猎
		SetQuestion("Hunt", Singleton<Localization>.Instance.GetText("HeroWindow_Hunt"));
		//钓鱼
		SetQuestion("Fishing", Singleton<Localization>.Instance.GetText("HeroWindow_Fishing"));
		//采集
		SetQuestion("Collect", Singleton<Localization>.Instance.GetText("HeroWindow_Collect")); 
		//烹饪
		SetQuestion("Cook", Singleton<Localization>.Instance.GetText("HeroWindow_Cook"));
		//道德
		SetQuestion("Morality", Singleton<Localization>.Instance.GetText("HeroWindow_Morality"));
		//农业
		SetQuestion("Farm", Singleton<Localization>.Instance.GetText("HeroWindow_Farm"));
		//饥饿度
		SetQuestion("Hunger", Singleton<Localization>.Instance.GetText("HeroWindow_Hunger"));
		//口渴度
		SetQuestion("Thirst", Singleton<Localization>.Instance.GetText("HeroWindow_Thirst"));
		//疲劳度
		SetQuestion("Fatigue", Singleton<Localization>.Instance.GetText("HeroWindow_Fatigue"));
		//心情值
		SetQuestion("Mood", Singleton<Localization>.Instance.GetText("HeroWindow_Mood"));
		//命中率
		SetQuestion("Accuracy", Singleton<Localization>.Instance.GetText("HeroWindow_Accuracy"));
		//射击次数
		SetQuestion("Shoot", Singleton<Localization>.Instance.GetText("HeroWindow_Shoot"));
		//防御力
		SetQuestion("Defend", Singleton<Localization>.Instance.GetText("HeroWindow_Defend"));
        //偏好
        SetQuestion("LikeData", Singleton<Localization>.Instance.GetText("HeroWindow_LikeData"));
        //状态指标
        SetQuestion("StatusQues", Singleton<Localization>.Instance.GetText("HeroWindow_StatusQues"));

        //配对按钮
        Get<Button>("CoupleBtn").onClick.SetListener(() => {
			// The couple help dialog takes its title and body from two localization keys.
			Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
				Singleton<Localization>.Instance.GetText("HeroWindow_Couple"),
				Singleton<Localization>.Instance.GetText("HeroWindow_CoupleDes")
                ));
        });
    }

	/// <summary>
	/// Replaces the question button's listeners with a single one. The Help text is already
	/// localized when it is captured, while the title is passed as the raw "Key_Help" key.
	/// </summary>
	protected void SetQuestion(string Name, string Help)
	{
		_gos[Name].transform.Find("question").GetComponent<Button>().onClick.RemoveAllListeners();
		_gos[Name].transform.Find("question").GetComponent<Button>().onClick.AddListener(() => IxraTor.Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Key_Help", Help)));
	}


	/// <summary>
	/// Asks for confirmation first. The confirm callback reads NowPeople[hero] when it runs, not
	/// when the dialog opens.
	/// </summary>
	protected void GetOffTheCarSet()
	{
		Utilities.MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("HeroWindow_Dismiss"), null, "Common_Confirm", "Common_Cancel",
			() =>
			{
				// The list holds state first and index second: a person at index 2 with
				// PeopleState 1 produces [1, 2]. The four numeric arguments are passed unchanged.
				var aa = new List<int>();
				aa.Add(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].PeopleState);
				aa.Add(hero);
				GameMgr.Get<IPeopleEvent>().GetOffTheCar(50, 50, 25, 25, aa);
				// Closing goes through Close, so the real-name editor is also reset.
				Close();
				Debug.Log("下车");
			}));
	}
	/// <summary>
	/// Full refresh every frame. CalPeople runs first, then every widget is rewritten from
	/// `peopleData`. Listeners are removed and re-added each frame, so their closures always hold
	/// the person shown in the latest frame, including right after `hero` changes.
	/// </summary>
	protected void Update()
	{
		var personal = Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero];
        if (personal.Identity == 1)
        {
            _gos["Set"].SetActive(false);
            _gos["SetText"].SetActive(true);
        }
        else
        {
            _gos["Set"].SetActive(true);
            _gos["SetText"].SetActive(false);
        }
        var peopleData = personal;
		// Runs before any stat below is read, so the displayed numbers are the values after this
		// call.
		GameMgr.Get<IPeopleEvent>().CalPeople(peopleData);//检查装备与特质的数值
		// Each slot block follows one pattern. A filled slot makes the button non-interactable,
		// shows the icon at full alpha with the sprite from "Pic/property/" + ImgID, uses the item
		// Name as its label, and shows the discharge button. An empty slot is clickable, its icon
		// gets alpha 0 and its label becomes Key_NoEquip.
		_gos["EquipHead"].GetComponent<Button>().interactable = !peopleData.Equip.ContainsKey("Head");
		// Alpha 0 hides the image without clearing its sprite. That is why the sprite is only
		// loaded when the slot is filled.
		_gos["EquipHead"].transform.Find("Image").GetComponent<Image>().color = peopleData.Equip.ContainsKey("Head") ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 0);
		if (peopleData.Equip.ContainsKey("Head"))
		{
			_gos["EquipHead"].transform.Find("Image").GetComponent<Image>().sprite = IxraTor.Utilities.Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + peopleData.Equip["Head"].ImgID);
		}
		_gos["EquipHead"].transform.Find("Description").GetComponent<Text>().text = peopleData.Equip.ContainsKey("Head") ? peopleData.Equip["Head"].Name : Singleton<Localization>.Instance.GetText("Key_NoEquip");
		_gos["DischargeButtonHead"].SetActive(peopleData.Equip.ContainsKey("Head"));


		_gos["EquipBody"].GetComponent<Button>().interactable = !peopleData.Equip.ContainsKey("Body");
		_gos["EquipBody"].transform.Find("Image").GetComponent<Image>().color = peopleData.Equip.ContainsKey("Body") ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 0);
		if (peopleData.Equip.ContainsKey("Body"))
		{
			_gos["EquipBody"].transform.Find("Image").GetComponent<Image>().sprite = IxraTor.Utilities.Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + peopleData.Equip["Body"].ImgID);
		}
		_gos["EquipBody"].transform.Find("Description").GetComponent<Text>().text = peopleData.Equip.ContainsKey("Body") ? peopleData.Equip["Body"].Name : Singleton<Localization>.Instance.GetText("Key_NoEquip");
		_gos["DischargeButtonBody"].SetActive(peopleData.Equip.ContainsKey("Body"));


		_gos["EquipHandShoot"].GetComponent<Button>().interactable = !peopleData.Equip.ContainsKey("HandShoot");
		_gos["EquipHandShoot"].transform.Find("Image").GetComponent<Image>().color = peopleData.Equip.ContainsKey("HandShoot") ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 0);
		if (peopleData.Equip.ContainsKey("HandShoot"))
		{
			_gos["EquipHandShoot"].transform.Find("Image").GetComponent<Image>().sprite = IxraTor.Utilities.Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + peopleData.Equip["HandShoot"].ImgID);
		}
		_gos["EquipHandShoot"].transform.Find("Description").GetComponent<Text>().text = peopleData.Equip.ContainsKey("HandShoot") ? peopleData.Equip["HandShoot"].Name : Singleton<Localization>.Instance.GetText("Key_NoEquip");
		_gos["DischargeButtonHandShoot"].SetActive(peopleData.Equip.ContainsKey("HandShoot"));


		_gos["EquipHandFight"].GetComponent<Button>().interactable = !peopleData.Equip.ContainsKey("HandFight");
		_gos["EquipHandFight"].transform.Find("Image").GetComponent<Image>().color = peopleData.Equip.ContainsKey("HandFight") ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 0);
		if (peopleData.Equip.ContainsKey("HandFight"))
		{
			_gos["EquipHandFight"].transform.Find("Image").GetComponent<Image>().sprite = IxraTor.Utilities.Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + peopleData.Equip["HandFight"].ImgID);
		}
		_gos["EquipHandFight"].transform.Find("Description").GetComponent<Text>().text = peopleData.Equip.ContainsKey("HandFight") ? peopleData.Equip["HandFight"].Name : Singleton<Localization>.Instance.GetText("Key_NoEquip");
		_gos["DischargeButtonHandFight"].SetActive(peopleData.Equip.ContainsKey("HandFight"));


		_gos["EquipGun"].GetComponent<Button>().interactable = !peopleData.Equip.ContainsKey("Gun");
		_gos["EquipGun"].transform.Find("Image").GetComponent<Image>().color = peopleData.Equip.ContainsKey("Gun") ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 0);
		if (peopleData.Equip.ContainsKey("Gun"))
		{
			_gos["EquipGun"].transform.Find("Image").GetComponent<Image>().sprite = IxraTor.Utilities.Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + peopleData.Equip["Gun"].ImgID);
		}
		_gos["EquipGun"].transform.Find("Description").GetComponent<Text>().text = peopleData.Equip.ContainsKey("Gun") ? peopleData.Equip["Gun"].Name : Singleton<Localization>.Instance.GetText("Key_NoEquip");
		_gos["DischargeButtonGun"].SetActive(peopleData.Equip.ContainsKey("Gun"));


		_gos["EquipThrow"].GetComponent<Button>().interactable = !peopleData.Equip.ContainsKey("Throw");
		_gos["EquipThrow"].transform.Find("Image").GetComponent<Image>().color = peopleData.Equip.ContainsKey("Throw") ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 0);
		if (peopleData.Equip.ContainsKey("Throw"))
		{
			_gos["EquipThrow"].transform.Find("Image").GetComponent<Image>().sprite = IxraTor.Utilities.Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + peopleData.Equip["Throw"].ImgID);
		}
		_gos["EquipThrow"].transform.Find("Description").GetComponent<Text>().text = peopleData.Equip.ContainsKey("Throw") ? peopleData.Equip["Throw"].Name : Singleton<Localization>.Instance.GetText("Key_NoEquip");
		_gos["DischargeButtonThrow"].SetActive(peopleData.Equip.ContainsKey("Throw"));


		_gos["EquipPet"].GetComponent<Button>().interactable = !peopleData.Equip.ContainsKey("Pet");
		_gos["EquipPet"].transform.Find("Image").GetComponent<Image>().color = peopleData.Equip.ContainsKey("Pet") ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 0);
		if (peopleData.Equip.ContainsKey("Pet"))
		{
			_gos["EquipPet"].transform.Find("Image").GetComponent<Image>().sprite = IxraTor.Utilities.Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + peopleData.Equip["Pet"].ImgID);
		}
		// The pet slot uses the Key_NoPet text for its empty label instead of Key_NoEquip.
		_gos["EquipPet"].transform.Find("Description").GetComponent<Text>().text = peopleData.Equip.ContainsKey("Pet") ? peopleData.Equip["Pet"].Name : Singleton<Localization>.Instance.GetText("Key_NoPet");
		_gos["DischargeButtonPet"].SetActive(peopleData.Equip.ContainsKey("Pet"));

		_gos["FightValueNumber"].GetComponent<Text>().text = peopleData.Battle.ToString();
		_gos["BodyNumber"].GetComponent<Text>().text = peopleData.Body.ToString();
		// The HungNumber label is fed from Body2, while the hunger slider in SliderChange uses
		// Hungry.
		_gos["HungNumber"].GetComponent<Text>().text = peopleData.Body2.ToString();
		_gos["AttentionNumber"].GetComponent<Text>().text = peopleData.Attention.ToString();
		_gos["EloquenceNumber"].GetComponent<Text>().text = peopleData.Eloquence.ToString();
		_gos["CollectNumber"].GetComponent<Text>().text = peopleData.Collect.ToString();
		_gos["CookNumber"].GetComponent<Text>().text = peopleData.Cook.ToString();
		_gos["FishingNumber"].GetComponent<Text>().text = peopleData.Fishing.ToString();
		_gos["HuntNumber"].GetComponent<Text>().text = peopleData.Hunt.ToString();
		_gos["CraftNumber"].GetComponent<Text>().text = peopleData.Craft.ToString();
		_gos["IntelligenceNumber"].GetComponent<Text>().text = peopleData.Intelligence.ToString();
		_gos["MoralityNumber"].GetComponent<Text>().text = peopleData.Morality.ToString();
		_gos["CultivationNumber"].GetComponent<Text>().text = peopleData.Cultivation.ToString();
		_gos["FarmNumber"].GetComponent<Text>().text = peopleData.Farm.ToString();
		// Shoot goes through the HeroWindow_PerRound format. Accuracy gets a "+" prefix and "%"
		// suffix, so 15 shows as "+15%". Defence only gets the suffix, so 30 shows as "30%".
		_gos["ShootNumber"].GetComponent<Text>().text = Singleton<Localization>.Instance.Format("HeroWindow_PerRound", peopleData.Shoot.ToString());
		_gos["AccuracyNumber"].GetComponent<Text>().text = "+" + peopleData.Accuracy.ToString() + "%";
		_gos["DefendNumber"].GetComponent<Text>().text = peopleData.Defence.ToString() + "%";
		_gos["Charm"].GetComponent<Text>().text = peopleData.Charm.ToString();
		// Gender is appended to "Pic/item/" and ImageId to "Pic/Hero/" to form the resource paths.
		_gos["Gender"].GetComponent<Image>().sprite = IxraTor.Utilities.Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/item/" + peopleData.Gender);
		_gos["Hero"].GetComponent<Image>().sprite = IxraTor.Utilities.Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" +peopleData.ImageId);

		// Status code 12 in SpecialEffect swaps the consumption buttons: DrinkOil shows alone when
		// it is present, and Eat plus DrinkWater show when it is absent. Exactly one of the two
		// groups is visible.
		_gos["DrinkOil"].SetActive(peopleData.characterEffect.SpecialEffect.status.Contains(12));
		_gos["Eat"].SetActive(!peopleData.characterEffect.SpecialEffect.status.Contains(12));
		_gos["DrinkWater"].SetActive(!peopleData.characterEffect.SpecialEffect.status.Contains(12));

		// Cure and Fix appear only when PeopleState is nonzero, and status 12 picks which one.
		// CureText appears only for state 0. For example, state 1 without code 12 shows Cure and
		// hides both Fix and CureText.
		_gos["Cure"].SetActive(peopleData.PeopleState != 0 && !peopleData.characterEffect.SpecialEffect.status.Contains(12));
		_gos["Fix"].SetActive(peopleData.PeopleState != 0 && peopleData.characterEffect.SpecialEffect.status.Contains(12));
		_gos["CureText"].SetActive(peopleData.PeopleState == 0);
		// Both helpers read NowPeople[hero] directly again rather than using `peopleData`.
		StatusBar();
		SliderChange();
        // The sprite is assigned before visibility is set. Couple 0 hides the image and labels it
        // Key_None. Any other id takes the partner's name from the People table's Name column,
        // keyed by the id as a string.
        _gos["CoupleImg"].GetComponent<Image>().sprite = IxraTor.Utilities.Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" 
			+ GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleData.Couple).ImageId);
        _gos["CoupleImg"].SetActive(peopleData.Couple != 0);
        _gos["Couple"].GetComponent<Text>().text = peopleData.Couple == 0 ? Singleton<Localization>.Instance.GetText("Key_None") : Data.Instance.TableAgent.GetString("People", peopleData.Couple.ToString(), "Name");
		// The red dot shows while SpecialPoint is above zero, the same count the upgrade button
		// text displays.
		_gos["RedPoint"].SetActive(peopleData.Experience.SpecialPoint > 0);
        // Fills the level text with three values: level, current experience and the amount the
        // upgrade manager reports as needed. Level 3 at 120 of 200, for example, passes (3, 120,
        // 200).
        _gos["BG3"].transform.Find("Text").GetComponent<Text>().text = string.Format(Singleton<Localization>.Instance.GetText("HeroWindow_XPLevel"), peopleData.Experience.level,
			peopleData.Experience.CurrentExp, GameMgr.Get<IPeopleUpgradeManager>().GetCurrentUpdateExpNeed(peopleData));
        _gos["BG3"].transform.Find("UpgradeBtn/Text").GetComponent<Text>().text = string.Format(Singleton<Localization>.Instance.GetText("HeroWindow_AddPoint"), peopleData.Experience.SpecialPoint);

        _gos["BG3"].transform.Find("UpgradeBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BG3"].transform.Find("UpgradeBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
			// Passes the Personal object itself, not the index, to HeroUpgradeWindow.
			Utilities.MonoSingleton<UIManager>.Instance.Open("HeroUpgradeWindow", 0, "", peopleData);
        });
        _gos["BG3"].transform.Find("ExpBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BG3"].transform.Find("ExpBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
			// Builds one text block: the visited-cities header, then city names, then the
			// known-people header and their names. Each name is followed by two spaces.
			var cityvisitedStr = Singleton<Localization>.Instance.GetText("HeroWindow_CityVisited");
			foreach (var pair in peopleData.Experience.ArrivedCityWithMap)
			{
				// FindCity gets y before x. Pairs with no matching city are skipped silently.
				if (GameMgr.Get<ICityManager>().FindCity(pair.y, pair.x, out var cityData))
				{
					cityvisitedStr += cityData.CityName + "  ";
				}
			}
			cityvisitedStr += Singleton<Localization>.Instance.GetText("HeroWindow_PeopleKnow");
			foreach (var peopleId in peopleData.Experience.MeetPeople)
			{
				cityvisitedStr += GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleId).Name + "  ";
            }
			Utilities.MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Exp", cityvisitedStr));
        });
		//喜好显示
        Get<Button>("LikeBtn").onClick.RemoveAllListeners();
        // Same pattern as the experience button, using LikeExperience and adding a third section
        // of event template names.
        Get<Button>("LikeBtn").onClick.AddListener(() =>
        {
            var cityvisitedStr = Singleton<Localization>.Instance.GetText("HeroWindow_PlaceLike");
            foreach (var pair in peopleData.LikeExperience.ArrivedCityWithMap)
            {
                if (GameMgr.Get<ICityManager>().FindCity(pair.y, pair.x, out var cityData))
                {
                    cityvisitedStr += cityData.CityName + "  ";
                }
            }
			cityvisitedStr += Singleton<Localization>.Instance.GetText("HeroWindow_PeopleLike");
            foreach (var peopleId in peopleData.LikeExperience.MeetPeople)
            {
                cityvisitedStr += GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleId).Name + "  ";
            }
			cityvisitedStr += Singleton<Localization>.Instance.GetText("HeroWindow_ExperienceLike");
            foreach (var eventId in peopleData.LikeExperience.MeetEvent)
            {
                cityvisitedStr += GameMgr.Get<IEventManager>().GetTemplateName(eventId) + "  ";
            }
            Utilities.MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Prefer", cityvisitedStr));
        });
		//厌恶显示
        Get<Button>("HateBtn").onClick.RemoveAllListeners();
        // Mirror of the like button, built from HateExperience with the hate headers.
        Get<Button>("HateBtn").onClick.AddListener(() =>
        {
            var cityvisitedStr = Singleton<Localization>.Instance.GetText("HeroWindow_PlaceHate");
            foreach (var pair in peopleData.HateExperience.ArrivedCityWithMap)
            {
                if (GameMgr.Get<ICityManager>().FindCity(pair.y, pair.x, out var cityData))
                {
                    cityvisitedStr += cityData.CityName + "  ";
                }
            }
            cityvisitedStr += Singleton<Localization>.Instance.GetText("HeroWindow_PeopleHate");
            foreach (var peopleId in peopleData.HateExperience.MeetPeople)
            {
                cityvisitedStr += GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleId).Name + "  ";
            }
            cityvisitedStr += Singleton<Localization>.Instance.GetText("HeroWindow_ExperienceHate");
            foreach (var eventId in peopleData.HateExperience.MeetEvent)
            {
                cityvisitedStr += GameMgr.Get<IEventManager>().GetTemplateName(eventId) + "  ";
            }
            Utilities.MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Disgust", cityvisitedStr));
        });

		// skillId stays -1 unless CollectKey2 for the People table contains DungeonSpecialSkill
		// and this person's cell text is not empty. Otherwise the cell is read as an int.
		int skillId = -1;
		if (Data.Instance.TableAgent.CollectKey2("People").Contains("DungeonSpecialSkill"))
		{
			if(Data.Instance.TableAgent.GetString("People", peopleData.PeopleID.ToString(), "DungeonSpecialSkill") == "")
			{
				skillId = -1;
			}
            else
            {
                skillId = Data.Instance.TableAgent.GetInt("People", peopleData.PeopleID.ToString(), "DungeonSpecialSkill");
            }
        }
        Get<Button>("DungeonSkillBtn").onClick.RemoveAllListeners();
        Get<Button>("DungeonSkillBtn").onClick.AddListener(() =>
        {
			// The description is looked up even for -1, then replaced with
			// HeroWindow_NoDungeonSkill in that case.
			string description = Data.Instance.TableAgent.GetString("DungeonSkill", skillId.ToString(), "Description");
			if(skillId == -1)
			{
				description = Singleton<Localization>.Instance.GetText("HeroWindow_NoDungeonSkill");
            }
			Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_SkillInfo", description));
        });
		// Same two-step pattern for the label: the table lookup first, then Key_NoSkill overrides
		// it when skillId is -1.
		Get<Text>("DungeonSkillText").text = Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("DungeonSkill", skillId.ToString(), "SkillName");
        if (skillId == -1)
        {
            Get<Text>("DungeonSkillText").text = Singleton<Localization>.Instance.GetText("Key_NoSkill");
        }


		// The toggle mirrors payData.autoPay, and its listener writes a changed value straight
		// back into the captured person.
		Get<Toggle>("AutoPay").isOn = peopleData.payData.autoPay;
		Get<Toggle>("AutoPay").onValueChanged.RemoveAllListeners();
		Get<Toggle>("AutoPay").onValueChanged.AddListener((v) =>
		{
			peopleData.payData.autoPay = v;
		});

		// prePayMonth above 0 formats the advance text with that count. Below 0 it uses the hold
		// text with the count negated, so -2 shows 2. Exactly 0 keeps Key_Normal.
		string prestring = Singleton<Localization>.Instance.GetText("Key_Normal");
		if (peopleData.payData.prePayMonth > 0) 
		{
			prestring = string.Format(Singleton<Localization>.Instance.GetText("HeroWindow_WageAdvance"), peopleData.payData.prePayMonth);
		}
		else if (peopleData.payData.prePayMonth < 0)
		{
			prestring = string.Format(Singleton<Localization>.Instance.GetText("HeroWindow_WageHold"), -peopleData.payData.prePayMonth);
        }

		Get<Text>("CurrentPay").text = string.Format(Singleton<Localization>.Instance.GetText("HeroWindow_WageMonth"), peopleData.Pay, prestring);
		// Shows 30 minus leftPayDays, so leftPayDays 12 displays 18.
		Get<Text>("NextPay").text = string.Format(Singleton<Localization>.Instance.GetText("HeroWindow_WageDeadline"), 30- peopleData.payData.leftPayDays);

		Get<Button>("PayButton").onClick.SetListener(() => {
			// CheckPay runs with `false` to get cost and precost. request.Confirm wraps the
			// success and failure callbacks that the confirm button triggers. A non-negative
			// prePayMonth shows the advance message with both amounts; a negative one shows the
			// hold message with cost alone.
			var request = GameMgr.Get<IPeopleEvent>().CheckPay(peopleData, out var cost, out var precost, false);
            if (peopleData.payData.prePayMonth >= 0)
            {
				Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("HeroWindow_SalaryPaidAdvance"), cost, precost), null, "Common_Confirm", "Common_Cancel",
					request.Confirm(() =>
					{
						Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("Common_LoseMoney"), cost), null, -1));
                    },()=>
					{
                        Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("HeroWindow_LackCredit"), null, -1));
                    })));
            }
            else
            {
                Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("HeroWindow_PayHold"), cost), null, "Common_Confirm", "Common_Cancel",
                    request.Confirm(() =>
                    {
                        Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.Format("Common_LoseMoney", cost.ToString()), null, -1));
                    }, () =>
                    {
                        Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("HeroWindow_LackCredit"), null, -1));
                    })));
            }
        });
		// Rebuilds the relationship list every frame, which also fills in missing attitude
		// entries.
		SetAttitude();

        // Arrow keys are ignored while the real-name editor is open, so the shown person cannot
        // change under the input field.
        if (Input.GetKeyDown(KeyCode.LeftArrow) && !isChangingName)
        {
            SetPeopleID(false);
        }

        if (Input.GetKeyDown(KeyCode.RightArrow) && !isChangingName)
        {
			SetPeopleID(true);
        }
		SetOrientation(personal);
    }

	/// <summary>
	/// With no orientations, a one-element list holding -1 is passed so a single entry is built,
	/// and that entry shows TextNone instead of an image.
	/// </summary>
	protected void SetOrientation(Personal personal)
	{
		if (personal.Orientations.Count > 0)
		{
			BuildMultipleItem(Get<Transform>("OrientationList"), personal.Orientations, (GO, orientation) =>
			{
				GO.transform.Find("TextNone").gameObject.SetActive(false);
				GO.transform.Find("OrientationImage").gameObject.SetActive(true);
                GO.transform.Find("OrientationImage").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/item/" + orientation);
            });
		}
		else
		{
			BuildMultipleItem(Get<Transform>("OrientationList"), new List<int> { -1 }, (GO, orientation) =>
			{
				GO.transform.Find("TextNone").gameObject.SetActive(true);
				GO.transform.Find("OrientationImage").gameObject.SetActive(false);
			});
		}
    }


	/// <summary>
	/// Lists everyone except the shown person, matched by PeopleID rather than index. Each entry
	/// reads "Name\n[their view of Self][Self's view of them]".
	/// </summary>
	protected void SetAttitude()
	{
		Personal Self = Data.Instance.Get<PeopleData>("Default").NowPeople[hero];
        List<Personal> attitudeWithOther = new List<Personal>();
        //先获得其余的人
        foreach (var other in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
        {
            if(Self.PeopleID != other.PeopleID) 
			{
				attitudeWithOther.Add(other);
			}
        }
        //build一个list用来显示态度
        BuildMultipleItem(Get<Transform>("HeroAttitudeContainer"), attitudeWithOther, (go, other) =>
        {
            //garantuee new people attitude matches
            if (!other.PeoplaAttitude.ContainsKey(Self.PeopleID))
            {
                // Missing attitude keys are added as 0 on both sides, changing the stored data.
                // This lets the indexers below, and the direct indexers in CalmPeople, find a
                // value.
                other.PeoplaAttitude.Add(Self.PeopleID, 0);
            }
            if (!Self.PeoplaAttitude.ContainsKey(other.PeopleID))
            {
                Self.PeoplaAttitude.Add(other.PeopleID, 0);
            }

            //前者
            int value = other.PeoplaAttitude[Self.PeopleID];
            // Only positive values get a "+" prefix: 5 shows "+5", -3 shows "-3", 0 shows "0".
            // Each is wrapped in the tag GetValueColor returns, then closed here.
            string otherToSelfValueStr = value > 0 ? $"{GetValueColor(value)}+{value}</color>" : $"{GetValueColor(value)}{value}</color>";
            //后者
            value = Self.PeoplaAttitude[other.PeopleID];
            string selfToOtherValueStr = value > 0 ? $"{GetValueColor(value)}+{value}</color>" : $"{GetValueColor(value)}{value}</color>";
            //显示
            go.transform.Find("Text").GetComponent<Text>().text =other.Name + "\n[" + otherToSelfValueStr + "][" + selfToOtherValueStr + "]"; 
            //详细显示用的
            var AttitudeDetail = "";
            // The detail text has two lines, Self's view of the other first, then the reverse.
            // Each line carries the extra phrase from GetAttitudeAddtionalStr for that direction.
            AttitudeDetail += Singleton<Localization>.Instance.Format("HeroWindow_OpinionAboutOther",Self.Name ,other.Name, selfToOtherValueStr,
                GetAttitudeAddtionalStr(Self, other))+"\n";

            AttitudeDetail += Singleton<Localization>.Instance.Format("HeroWindow_OpinionAboutOther",other.Name, Self.Name, otherToSelfValueStr,
                GetAttitudeAddtionalStr(other, Self));

            //按钮的响应
            go.GetComponent<Button>().onClick.SetListener(() => {
				Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("HeroWindow_Opinions", AttitudeDetail));
            });
        });
    }

	/// <summary>
	/// Returns only the opening tag, one per sign of the value, so callers must append the closing
	/// tag themselves.
	/// </summary>
	private string GetValueColor(int value)
	{
        if (value < 0)
            return "<color=#FF4747>";
        else if (value > 0)
            return "<color=#04EA00>";
        else
            return "<color=#D3D1BA>";
    }

    //获得态度值的附属文本,one是第一方 other是第二方
    private string GetAttitudeAddtionalStr(Personal one, Personal other)
    {
        // Checked in priority order: a mutual couple, where each side's Couple points at the
        // other, then like, then hate, then normal. An id listed in both like and hate therefore
        // gets the like text.
        if (one.Couple == other.PeopleID && other.Couple == one.PeopleID)
            return Singleton<Localization>.Instance.Format("HeroWindow_OpinionCouple",one.Name, other.Name);
        if (one.LikeExperience.MeetPeople.Contains(other.PeopleID))
            return Singleton<Localization>.Instance.Format("HeroWindow_OpinionLike",one.Name, other.Name);
        if (one.HateExperience.MeetPeople.Contains(other.PeopleID))
            return Singleton<Localization>.Instance.Format("HeroWindow_OpinionDislike",one.Name, other.Name);
        return Singleton<Localization>.Instance.Format("HeroWindow_OpinionNormal",one.Name, other.Name);
    }

    /// <summary>
    /// Each status text is a threshold on the current value against its max. MoodStatusText shows
    /// at 70% of max and MoodMaxStatusText at 90%, so with max 100 a mood of 92 shows both. Hungry
    /// and thirsty show only at or above the full max. Injured shows for PeopleState 1, drunk for
    /// any PeopleDrunk above 0.
    /// </summary>
    public void StatusBar()
	{
		// The delighted flag is on while Mood is below max × DelightedRate, read from the Base
		// table's Value column.
		_gos["StatusBar"].transform.Find("DelightedStatus").gameObject.SetActive(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].Mood < HardCode.Get_People_Mood_Max(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero]) * Utilities.MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "DelightedRate", "Value"));
		_gos["StatusBar"].transform.Find("MoodStatusText").gameObject.SetActive(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].Mood >= HardCode.Get_People_Mood_Max(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero]) * 0.7f);

		// The two fatigue thresholds overlap. With max 100, fatigue 96 shows both texts and 80
		// shows only FatigueStatusText. The 70% line is also the limit Set checks.
		_gos["StatusBar"].transform.Find("FatigueMaxStatusText").gameObject.SetActive(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].Fatigue >= HardCode.Get_People_Fatigue_Max(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero]) * 0.95f);
		_gos["StatusBar"].transform.Find("FatigueStatusText").gameObject.SetActive(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].Fatigue >= HardCode.Get_People_Fatigue_Max(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero]) * 0.7f);

		_gos["StatusBar"].transform.Find("MoodMaxStatusText").gameObject.SetActive(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].Mood >= HardCode.Get_People_Mood_Max(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero]) * 0.9f);
		_gos["StatusBar"].transform.Find("HungryStatusText").gameObject.SetActive(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].Hungry >= HardCode.Get_People_Hungry_Max(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero]));
		_gos["StatusBar"].transform.Find("ThirstyStatusText").gameObject.SetActive(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].Thirsty >= HardCode.Get_People_Thirsty_Max(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero]));
		_gos["StatusBar"].transform.Find("InjuredStatusText").gameObject.SetActive(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].PeopleState == 1);
		//醉酒后没救回来的状态显示
		_gos["StatusBar"].transform.Find("DrunkStatusText").gameObject.SetActive(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].PeopleDrunk > 0);
	}

	

	/// <summary>
	/// Each maxValue is set before its value, because the Slider clamps value into its current
	/// range and would otherwise cut it against the old max.
	/// </summary>
	protected void SliderChange()
	{
		Slider HungerSlider = _gos["HungerSlider"].GetComponent<Slider>();
		Slider FatigueSlider = _gos["FatigueSlider"].GetComponent<Slider>();
		Slider MoodSlider = _gos["MoodSlider"].GetComponent<Slider>();
		Slider ThistSlider = _gos["ThistSlider"].GetComponent<Slider>();
		HungerSlider.maxValue = HardCode.Get_People_Hungry_Max(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero]);
		ThistSlider.maxValue = HardCode.Get_People_Thirsty_Max(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero]);
		FatigueSlider.maxValue = HardCode.Get_People_Fatigue_Max(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero]);
		MoodSlider.maxValue = HardCode.Get_People_Mood_Max(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero]);
		HungerSlider.value = Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].Hungry;
		ThistSlider.value = Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].Thirsty;
		FatigueSlider.value = Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].Fatigue;
		MoodSlider.value = Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].Mood;

		// The int casts truncate, so a value of 45.7 against 100 reads "45/100".
		Get<Text>("HungerValue").text = (int)HungerSlider.value + "/" + (int)HungerSlider.maxValue;
		Get<Text>("ThirstValue").text = (int)ThistSlider.value + "/" + (int)ThistSlider.maxValue;
		Get<Text>("FatigueValue").text = (int)FatigueSlider.value + "/" + (int)FatigueSlider.maxValue;
		Get<Text>("MoodValue").text = (int)MoodSlider.value + "/" + (int)MoodSlider.maxValue;
	}

	/// <summary>
	/// The argument's ToString is parsed as the person index, so 3 or "3" both work. Text that is
	/// not numeric throws FormatException.
	/// </summary>
	public override void OnDisplay(object args)
	{
		CollectObject();
		int time = int.Parse(args.ToString());
		InitPannel(time);
	}

	/// <summary>
	/// Sets the index the rest of the window reads. PayPanel shows only when the map's PayMode is
	/// on and this person needs pay. DungeonPanel follows HasDungeon. The rename widgets return to
	/// display mode.
	/// </summary>
	protected void InitPannel(int id)
	{
		hero = id;

		PeopleData peopleData = Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default");
		_gos["PayPanel"].SetActive(Utilities.MonoSingleton<Data>.Instance.Get<MapDatas>("Default").GameModes.PayMode && peopleData.NowPeople[hero].payData.needPay);
		_gos["DungeonPanel"].SetActive(Utilities.MonoSingleton<Data>.Instance.HasDungeon());


		SetBuff();

		var personal = peopleData.NowPeople[hero];
		_gos["Name"].GetComponent<Text>().text = personal.PeopleState == 0 ? personal.Name : $"<color=#EE040A>{personal.Name}</color>";
		_gos["RealName"].GetComponent<Text>().text = personal.PeopleState == 0? personal.RealName : $"<color=#EE040A>{personal.RealName}</color>";
        InitRealNamePanel();
        RegrettoChange();

    }

	/// <summary>
	/// Clears every child of BG4 and creates one PlayerBuff prefab per entry in PeopleBuff. Each
	/// entry gets the buff name as its label and a button that opens its description.
	/// </summary>
	public void SetBuff()
	{
		var BuffPb = Utilities.Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/PlayerBuff");
		foreach (Transform i in _gos["BG4"].transform)
		{
			// Destroying while looping over the transform works because Unity defers Destroy until
			// the end of the frame.
			GameObject.Destroy(i.gameObject);
		}
		foreach (var i in Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].PeopleBuff.Values)
		{
			// C# gives each foreach iteration its own `i`, so each buff button opens the dialog
			// for its own buff.
			var buff = GameObject.Instantiate(BuffPb, _gos["BG4"].transform);
			buff.GetComponentInChildren<Text>().text = i.Name;
			buff.GetComponent<Button>().onClick.RemoveAllListeners();
			buff.GetComponent<Button>().onClick.AddListener(() =>
			{
				IxraTor.Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(i.Name, i.Description));
			});

		}
	}

	/// <summary>
	/// Resets the rename editor before the window closes, so an edit left open is discarded.
	/// </summary>
	protected void Close()
	{
		RegrettoChange();
		Utilities.MonoSingleton<UIManager>.Instance.Close(this);
	}

	/// <summary>
	/// Refuses to set the driver when Fatigue is at or above 70% of max. With max 100, fatigue 70
	/// is refused and 69 is passed to SetDriver.
	/// </summary>
	protected void Set()
	{
		if (Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].Fatigue >= HardCode.Get_People_Fatigue_Max(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero]) * 0.7f)
		{
			Utilities.MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("HeroWindow_ToTired")));
		}
		else
		{
			GameMgr.Get<IPeopleEvent>().SetDriver(hero);
		}
	}

	/// <summary>
	/// Hands the index, not the Personal object, to EatFoodUI.
	/// </summary>
	protected void Eat()
	{
		Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("EatFoodUI", 0, "", hero);
	}

	protected void DrinkWater()
	{
		GameMgr.Get<IPeopleEvent>().PeopleDrinkWater(hero);
	}

	/// <summary>
	/// The same OilDrink value goes into the dialog text and into DrinkOil, so the amount shown
	/// matches the amount applied. It can be changed per instance in the inspector.
	/// </summary>
	[SerializeField]
	private int OilDrink = 50;
	protected void DrinkOil()
	{
		Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", 
			new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("HeroWindow_DrinkOil"), OilDrink), null, "Common_Confirm", "Common_Cancel",
			() =>
		{
			GameMgr.Get<IPeopleEvent>().DrinkOil(hero,OilDrink);
		}));
	}

	protected void Coffee()
	{
		Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("HeroWindow_DrinkCoffee"), null, "Common_Confirm", "Common_Cancel", () =>
		{
			GameMgr.Get<IPeopleEvent>().PeopleCoffee(hero);
		}));
	}

	protected void CureMan()
	{
		Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("CurePeopleUI", 0, "", hero);
	}
	/// <summary>
	/// Like OilDrink, FixUse feeds both the confirmation text and the FixPeople call.
	/// </summary>
	[SerializeField]
	private int FixUse = 500;
	protected void Fix()//维修
	{
		Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("HeroWindow_FixRobot"), FixUse), null, "Common_Confirm", "Common_Cancel",
			() =>
		{
			GameMgr.Get<IPeopleEvent>().FixPeople(FixUse, hero);
		}));
	}

	protected void Drink()//饮用
	{
		Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DrinkPeopleUI", 0, "", hero);
	}

	/// <summary>
	/// For a person with status 12 the Pet slot shows only an inform dialog whose confirm does
	/// nothing. Every other case opens EquipWindow with [Personal, slot name].
	/// </summary>
	protected void Equip(string equipType)
	{
		if (equipType == "Pet" && Utilities.MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].characterEffect.SpecialEffect.status.Contains(12))
		{
			Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("HeroWindow_RobotPet"), null, "Common_Confirm", "Common_Cancel", () => { }));
		}
		else
		{
			var argss = new object[] { Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero], equipType };
			IxraTor.Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("EquipWindow", 0, "EquipWindow", argss);
		}

	}

	/// <summary>
	/// Builds two parallel lists, where entry i of `names` triggers entry i of `actionList`. Every
	/// other person gets one entry, and the final Deny_SuanLe entry is a no-op.
	/// </summary>
	protected void CalmPeople()
	{
		List<string> names = new List<string>();
		List<Action> actionList = new List<Action>();
		for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; ++i)
		{
			if (i == hero)
				continue;
			var other = GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i];
			var self = GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[hero];

			//人名+对主角的态度+主角对TA的态度
			int value = other.PeoplaAttitude[self.PeopleID];
			// Only the other person's view is coloured. Zero gets the same tag as negatives here,
			// unlike GetValueColor, and Self's view stays plain.
			string temp1 = value > 0 ? $"<color=#04EA00>+{value}</color>" : $"<color=#FF4747>{value}</color>";
			int value2 = self.PeoplaAttitude[other.PeopleID];
			string temp2 = value2 > 0 ? $"+{value2}" : $"{value2}";
			names.Add(other.Name + "\n" + "[" + temp1 + "]" + "[" + temp2 + "]");
			// `other` and `self` are declared inside the loop, so each lambda calms its own pair.
			actionList.Add(() =>
			{
                GameMgr.Get<IPeopleManager>().CalmPeople(other, self);
            });
		}
		names.Add(Singleton<Localization>.Instance.GetText("Deny_SuanLe"));
		actionList.Add(() =>
		{
			//do nothing
        });

		//选中某人就劝
		IxraTor.Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogPeople2WindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Comfort", Singleton<Localization>.Instance.GetText("HeroWindow_Comfort"), null, names,actionList));
    }

	/// <summary>
	/// Returns the item to the inventory with count 1, then empties the slot. The item is read
	/// before Remove because the indexer needs the key. Update shows the slot as empty on the next
	/// frame.
	/// </summary>
	protected void DischargeButton(string equipType)
	{
		GameMgr.Get<IItemManager>().AddEquip(Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].Equip[equipType], 1);
		Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].Equip.Remove(equipType);
	}

	//For 改名
    private bool isChangingName = false;
    /// <summary>
    /// Puts the rename widgets into display mode and clears the flag that blocks the arrow keys. It
    /// also hides RealNamePanel, which RegrettoChange does not touch.
    /// </summary>
    private void InitRealNamePanel()
    {
        isChangingName = false;
        Get<Button>("ChangeName").gameObject.SetActive(true);
        Get<Transform>("ConfirmAndCancel").gameObject.SetActive(false);
        Get<InputField>("RealNameInput").gameObject.SetActive(false);
        Get<Text>("RealName").gameObject.SetActive(true);
        Get<Transform>("RealNamePanel").gameObject.SetActive(false);

    }
    /// <summary>
    /// Sets the flag that blocks arrow-key switching and prefills the input with the current
    /// RealName. It then rebinds confirm and cancel for this edit.
    /// </summary>
    private void ReadytoChangeName()
    {
        isChangingName = true;
        Get<Button>("ChangeName").gameObject.SetActive(false);
        Get<Transform>("ConfirmAndCancel").gameObject.SetActive(true);

        Get<InputField>("RealNameInput").gameObject.SetActive(true);
        Get<InputField>("RealNameInput").text = Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero].RealName;
        Get<Text>("RealName").gameObject.SetActive(false);

        Get<Button>("NameChangeConfrim").onClick.SetListener(ChangeRealName);
        Get<Button>("NameChangeCancel").onClick.SetListener(RegrettoChange);
    }

    /// <summary>
    /// Accepts text of up to 20 UTF-16 characters, so 20 is saved and 21 is rejected. A save writes
    /// `_realname` directly and updates the label. On rejection the dialog's confirm runs
    /// RegrettoChange, and `isChangingName` stays true until then.
    /// </summary>
    private void ChangeRealName()
    {
        Get<Button>("ChangeName").gameObject.SetActive(true);

        InputField field = Get<InputField>("RealNameInput");
        if (field.text.Length <= 20)
        {
            //设置真名
            Utilities.MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hero]._realname = field.text;
            Get<Text>("RealName").text = field.text;
            RegrettoChange();
        }
        else
        {
            Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "字符数量超出上限，人物名称需不多于20个字符", null, "Common_Confirm", RegrettoChange));
        }

        // The input field and the confirm row are hidden in both branches.
        field.gameObject.SetActive(false);
        Get<Transform>("ConfirmAndCancel").gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns to display mode without touching the stored name, so a cancelled edit leaves
    /// RealName unchanged. It is also called after a save, on Close and from InitPannel.
    /// </summary>
    private void RegrettoChange()
    {
        isChangingName = false;
        Get<Transform>("ConfirmAndCancel").gameObject.SetActive(false);

        Get<Button>("ChangeName").gameObject.SetActive(true);
        Get<InputField>("RealNameInput").gameObject.SetActive(false);
        Get<Text>("RealName").gameObject.SetActive(true);
    }
    //改名等功能结束

}
