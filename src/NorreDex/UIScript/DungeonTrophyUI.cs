/*
 * Drives a dungeon loot-sharing window. It lists each team member with their equipment, pet,
 * carried weight and backpack, shows the shared trophy stock, and lets the player move items
 * between the stock and members. Clicking an item in either list stores it in currentSelectItem
 * and records where it came from, then UpdateUI rebuilds every section. Member buttons send the
 * item to one person, and the average buttons spread it over the other members, starting with the
 * one who has the most free capacity. Quantities come from the slider fraction times _totalCount,
 * so the slider must be set before TransferItem or AverageItem runs.
 */
using System;
using System.Collections.Generic;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DungeonTrophyUI : UIBase
{
	/// <summary>
	/// The item whose transfer is being prepared; null, or a count of zero, puts the exchange
	/// sector back into its "choose an item" state.
	/// </summary>
	[HideInInspector]
	public Items currentSelectItem;
	/// <summary>
	/// True when the selection came from a member's backpack rather than the trophy stock; it picks
	/// which hint text is shown.
	/// </summary>
	private bool fromTeamMember;
	private string fromMemberName = null;
	/// <summary>
	/// Set by OpenChooseAmountPanel; Confirm reads it at click time to choose between TransferItem
	/// and AverageItem, and Update uses it for the title.
	/// </summary>
	private bool average;
	private Slider slider;
	/// <summary>
	/// Upper bound of the amount slider; the chosen quantity is RoundToInt(slider.value *
	/// _totalCount), e.g. 0.4 * 10 gives 4.
	/// </summary>
	private int _totalCount;
	/// <summary>
	/// Receiver of a single-target transfer, or -1 when there is none (the average mode). This
	/// value decides whether the overweight check in Update runs.
	/// </summary>
	private int personTo;
	private DungeonTrophyArgs args;
	private List<Personal> membersList;
	public override int UILayer
	{
		get
		{
			return -1;
		}
	}
	/// <summary>
	/// personTo starts at -1 so the overweight warning stays hidden until a member is picked as the
	/// target.
	/// </summary>
	private void Awake()
	{
		personTo = -1;
		this.slider = this.Get<Slider>("Slider");
	}
	private void Update()
	{
		// Every frame while the amount panel is open, the title is rewritten with the current
		// count, because the slider can move without calling any handler here.
		if (this.Get<Transform>("ChooseAmountPanel").gameObject.activeInHierarchy)
		{
			this.Get<Text>("TitleText").text = (this.average ? Singleton<Localization>.Instance.GetText("DungeonTrophyUIScript_ChooseEqual") : (Singleton<Localization>.Instance.GetText("Key_SelectQuantity") + "：")) + Mathf.RoundToInt(this.slider.value * (float)this._totalCount);
			if (this.personTo != -1)
			{
				// Confirm is disabled when count * item weight would overload the target. For
				// example, 4 items of weight 3 are checked as 12 against personTo.
				this.Get<Transform>("ChooseAmountPanel").Find("Panel/Confirm").GetComponent<Button>().interactable = !GameMgr.Get<IDungeonCityManager>().CheckOverload(Mathf.RoundToInt(this.slider.value * (float)this._totalCount) * this.currentSelectItem.Weight, this.personTo);
				this.Get<Transform>("OverweightAttention").gameObject.SetActive(true);
				if (GameMgr.Get<IDungeonCityManager>().CheckOverload(Mathf.RoundToInt(this.slider.value * (float)this._totalCount) * this.currentSelectItem.Weight, this.personTo))
				{
					this.Get<Text>("OverweightAttention").color = Color.red;
					return;
				}
				this.Get<Text>("OverweightAttention").color = Color.white;
				return;
			}
			else
			{
				this.Get<Transform>("OverweightAttention").gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Reads the team id from the DungeonTrophyArgs, resolves that team's member ids to Personal
	/// objects once, and keeps them in membersList for all later rebuilds.
	/// </summary>
	public override void OnDisplay(object _args)
	{
		base.OnDisplay(this.args);
		this.currentSelectItem = null;
		this.args = (_args as DungeonTrophyArgs);
		this.membersList = new List<Personal>();
		foreach (int personID in GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allTeams[this.args.teamId].MembersIdList)
		{
			this.membersList.Add(GameMgr.Get<IPeopleManager>().GetPeopleByID(personID));
		}
		this.UpdateUI();
		this.Get<Transform>("ChooseAmountPanel").gameObject.SetActive(false);
		// Finishing closes the window and then asks the dungeon manager to update the chest with
		// whatever is left in the trophy stock.
		Utils.SetListener(this.Get<Button>("FinishBtn").onClick, delegate()
		{
			MonoSingleton<UIManager>.Instance.Close(this, "");
			GameMgr.Get<IDungeonCityManager>().UpdateChest();
		});
		// Lets outside DungeonMsg.UpdateUI messages trigger the same full rebuild as a local
		// change.
		Singleton<MessageManager>.Instance.Get<DungeonMsg>(true).RegisterHandler(DungeonMsg.UpdateUI, new EventHandler<EventArgs>(this.OnUpdateUI));
	}
	private void OnUpdateUI(object sender, EventArgs e)
	{
		this.UpdateUI();
	}
	/// <summary>
	/// Order is members, trophy stock, then exchange sector. The last step may clear
	/// currentSelectItem if its count has reached zero.
	/// </summary>
	public void UpdateUI()
	{
		this.UpdateHero();
		this.UpdateTrophy();
		this.UpdateExchangeSector();
	}
	/// <summary>
	/// Builds one row per member. Each row gets a nested list built from that member's property, so
	/// every call refreshes every backpack.
	/// </summary>
	private void UpdateHero()
	{
		base.BuildMultipleItem<Personal>(this.Get<Transform>("Content_Members"), this.membersList, delegate(GameObject child, Personal personal)
		{
			child.transform.Find("Hero/HeroImage/").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + personal.ImageId, false);
			// Listeners are cleared before one is added, so each button ends up with just the
			// current handler.
			child.transform.Find("Hero/HeroBtn/").GetComponent<Button>().onClick.RemoveAllListeners();
			Utils.SetListener(child.transform.Find("Hero/HeroBtn/").GetComponent<Button>().onClick, delegate()
			{
				MonoSingleton<UIManager>.Instance.Open("HeroWindowTemp", 2, "", personal);
			});
			child.transform.Find("Hero/HeroName").GetComponent<Text>().text = personal.Name;
			Equip equip;
			// A member without a "Pet" equip entry gets a placeholder name, a hidden image and a
			// disabled button.
			if (personal.Equip.TryGetValue("Pet", out equip))
			{
				child.transform.Find("Pet/PetImage").GetComponent<Image>().gameObject.SetActive(true);
				child.transform.Find("Pet/PetBtn").GetComponent<Button>().interactable = true;
				child.transform.Find("Pet/PetName").GetComponent<Text>().text = equip.Name;
				child.transform.Find("Pet/PetImage").GetComponent<Image>().sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(equip);
				child.transform.Find("Pet/PetBtn").GetComponent<Button>().onClick.RemoveAllListeners();
				child.transform.Find("Pet/PetBtn").GetComponent<Button>().onClick.AddListener(delegate()
				{
					MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_ItemInfo", equip.Description, null, "Common_Confirm", delegate
					{
					}, -1));
				});
			}
			else
			{
				child.transform.Find("Pet/PetName").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Key_NoPet");
				child.transform.Find("Pet/PetImage").GetComponent<Image>().gameObject.SetActive(false);
				child.transform.Find("Pet/PetBtn").GetComponent<Button>().interactable = false;
			}
			// Each of the three fixed slots is drawn by UpdateEquip, which receives whether the
			// key exists so it can show or hide the slot.
			this.UpdateEquip(child.transform, personal, "Gun", personal.Equip.ContainsKey("Gun"));
			this.UpdateEquip(child.transform, personal, "HandFight", personal.Equip.ContainsKey("HandFight"));
			this.UpdateEquip(child.transform, personal, "Throw", personal.Equip.ContainsKey("Throw"));
			// Shown as "current weight/capacity", using the dungeon manager's total weight for
			// this person.
			child.transform.Find("Capacity/CapacityRate").GetComponent<Text>().text = string.Format("{0}/{1}", GameMgr.Get<IDungeonCityManager>().GetTotalWeight(personal), personal.Capacity);
			// OverloadState 1 and 2 show different warning texts. State 0, and any other value,
			// hides the hint.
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
			base.BuildMultipleItem<Items>(child.transform.Find("Backpack/BPScrollView/Viewport/Content_Property"), GameMgr.Get<IDungeonCityManager>().GetProperty(personal.PeopleID), delegate(GameObject propertyGo, Items personalProperty)
			{
				// Backpack entries with a count of zero or less are destroyed instead of drawn.
				// Clicking a drawn entry selects it as coming from this member.
				if (personalProperty.GoodsCout > 0)
				{
					propertyGo.transform.Find("PropertyImage").GetComponent<Image>().sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(personalProperty);
					propertyGo.transform.Find("PropertyAmount").GetComponent<Text>().text = personalProperty.GoodsCout.ToString();
					propertyGo.transform.Find("PropertyButton").GetComponent<Button>().onClick.RemoveAllListeners();
					propertyGo.transform.Find("PropertyButton").GetComponent<Button>().onClick.AddListener(delegate()
					{
						this.currentSelectItem = personalProperty;
						this.fromTeamMember = true;
						this.fromMemberName = personal.Name;
						this.UpdateUI();
					});
					return;
				}
				UnityEngine.Object.Destroy(propertyGo);
			}, Array.Empty<string>());
		}, Array.Empty<string>());
	}
	/// <summary>
	/// isExist must match personal.Equip.ContainsKey(type), because the indexer on the next line is
	/// only reached when it is true.
	/// </summary>
	private void UpdateEquip(Transform childTransform, Personal personal, string type, bool isExist)
	{
		if (isExist)
		{
			Equip equip = personal.Equip[type];
			childTransform.Find("Equip/" + type + "/EquipImage").GetComponent<Image>().gameObject.SetActive(true);
			childTransform.Find("Equip/" + type + "/EquipBtn").GetComponent<Button>().interactable = true;
			childTransform.Find("Equip/" + type + "/EquipImage").GetComponent<Image>().sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(equip);
			childTransform.Find("Equip/" + type + "/EquipBtn").GetComponent<Button>().onClick.RemoveAllListeners();
			childTransform.Find("Equip/" + type + "/EquipBtn").GetComponent<Button>().onClick.AddListener(delegate()
			{
				MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_ItemInfo", equip.Description, null, "Common_Confirm", delegate
				{
				}, -1));
			});
			return;
		}
		childTransform.Find("Equip/" + type + "/EquipImage").GetComponent<Image>().gameObject.SetActive(false);
		childTransform.Find("Equip/" + type + "/EquipBtn").GetComponent<Button>().interactable = false;
	}
	public void UpdateTrophy()
	{
		// The stock lives in the display args, so TransferItem and AverageItem change it in place,
		// and the next rebuild shows the new counts.
		StockInfo allTrophy = this.args.allTrophy;
		// Packages are refreshed before the stock list is built on every rebuild.
		GameMgr.Get<IItemManager>().RefreshPackages();
		base.BuildMultipleItem<Items>(this.Get<Transform>("Content_Trophy"), allTrophy.items, delegate(GameObject child, Items property)
		{
			child.transform.Find("ItemIcon").GetComponent<Image>().sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(property);
			child.transform.Find("Amount").GetComponent<Text>().text = property.GoodsCout.ToString();
			child.transform.Find("Weight").GetComponent<Text>().text = property.Weight.ToString();
			child.transform.Find("ItemBtn").GetComponent<Button>().onClick.RemoveAllListeners();
			child.transform.Find("ItemBtn").GetComponent<Button>().onClick.AddListener(delegate()
			{
				this.currentSelectItem = property;
				this.fromTeamMember = false;
				this.fromMemberName = null;
				this.UpdateUI();
			});
		}, Array.Empty<string>());
	}
	private void UpdateExchangeSector()
	{
		// A spent selection is treated the same as none, so an item moved away to zero drops out
		// of the exchange sector.
		if (this.currentSelectItem == null || this.currentSelectItem.GoodsCout == 0)
		{
			this.currentSelectItem = null;
			this.Get<Text>("ExchangeStateHint").gameObject.SetActive(true);
			this.Get<Text>("ExchangeStateHint").text = Singleton<Localization>.Instance.GetText("DungeonUIScript_ChooseAnItem");
			this.Get<Text>("ExchangeItemName").text = Singleton<Localization>.Instance.GetText("Key_None");
			this.Get<Image>("ExchangeItemIcon").gameObject.SetActive(false);
			this.Get<Transform>("ExchangeBtns").gameObject.SetActive(false);
			this.Get<Button>("AverageBtn").gameObject.SetActive(false);
			// Distributing everything is only offered when nothing is selected and the stock still
			// has items.
			this.Get<Button>("AverageAllBtn").gameObject.SetActive(this.args.allTrophy.items.Count > 0);
			this.Get<Button>("AverageAllBtn").onClick.RemoveAllListeners();
			this.Get<Button>("AverageAllBtn").onClick.AddListener(delegate()
			{
				// The loop runs over a copy because AverageItem removes fully distributed items
				// from allTrophy.items while the loop is still running.
				foreach (Items items in new List<Items>(this.args.allTrophy.items.ToArray()))
				{
					this.currentSelectItem = items;
					this.fromTeamMember = false;
					this.fromMemberName = null;
					// The slider is forced to 1 and _totalCount to the whole count, so AverageItem
					// tries to hand out every unit of each item.
					this.slider.value = 1f;
					this._totalCount = this.currentSelectItem.GoodsCout;
					this.AverageItem();
					this.UpdateUI();
				}
			});
			return;
		}
		this.Get<Text>("ExchangeStateHint").gameObject.SetActive(true);
		if (!this.fromTeamMember)
		{
			this.Get<Text>("ExchangeStateHint").text = string.Format(Singleton<Localization>.Instance.GetText("DungeonTrophyUIScript_Give1"), this.currentSelectItem.Name);
		}
		else
		{
			this.Get<Text>("ExchangeStateHint").text = string.Format(Singleton<Localization>.Instance.GetText("DungeonTrophyUIScript_Give2"), this.fromMemberName, this.currentSelectItem.Name);
		}
		this.Get<Text>("ExchangeItemName").text = this.currentSelectItem.Name;
		this.Get<Image>("ExchangeItemIcon").gameObject.SetActive(true);
		this.Get<Image>("ExchangeItemIcon").sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(this.currentSelectItem);
		this.Get<Transform>("ExchangeBtns").gameObject.SetActive(true);
		this.Get<Transform>("SelectTarget").gameObject.SetActive(true);
		// Possible targets are all members except the one whose id equals the item's DPersonalId.
		List<int> memberIdList = new List<int>();
		foreach (Personal personal in this.membersList)
		{
			if (personal.PeopleID != this.currentSelectItem.DPersonalId)
			{
				memberIdList.Add(personal.PeopleID);
			}
		}
		base.BuildMultipleItem<int>(this.Get<Transform>("SelectTarget"), memberIdList, delegate(GameObject child, int personId)
		{
			child.transform.Find("ButtonText").GetComponent<Text>().text = GameMgr.Get<IPeopleManager>().GetPeopleByID(personId).Name;
			child.transform.GetComponent<Button>().onClick.RemoveAllListeners();
			child.transform.GetComponent<Button>().onClick.AddListener(delegate()
			{
				this._totalCount = this.currentSelectItem.GoodsCout;
				// A single unit skips the amount panel. The slider is set to 1 so the quantity
				// works out to 1 * 1 = 1.
				if (this._totalCount > 1)
				{
					this.OpenChooseAmountPanel(this.currentSelectItem.GoodsCout, true, this.currentSelectItem.DPersonalId, personId, false);
				}
				else
				{
					this.slider.value = 1f;
					this.TransferItem(this.currentSelectItem.DPersonalId, personId);
				}
				this.UpdateUI();
			});
		}, Array.Empty<string>());
		this.Get<Button>("AverageBtn").gameObject.SetActive(true);
		this.Get<Button>("AverageBtn").onClick.RemoveAllListeners();
		this.Get<Button>("AverageBtn").onClick.AddListener(delegate()
		{
			this._totalCount = this.currentSelectItem.GoodsCout;
			if (this._totalCount > 1)
			{
				this.OpenChooseAmountPanel(this.currentSelectItem.GoodsCout, true, this.currentSelectItem.DPersonalId, -1, true);
			}
			else
			{
				this.slider.value = 1f;
				this.AverageItem();
			}
			this.UpdateUI();
		});
		this.Get<Button>("AverageAllBtn").gameObject.SetActive(false);
	}
	/// <summary>
	/// The panel is reused for both modes. It records the target and the mode, rewires the step
	/// buttons and the Confirm button, and resets the slider to 0, so the player must raise the
	/// amount before confirming.
	/// </summary>
	private void OpenChooseAmountPanel(int TotalCount, bool toBackpack, int IdFrom, int IdTo = -1, bool average = false)
	{
		this.personTo = IdTo;
		this.average = average;
		this.Get<Text>("TitleText").text = (average ? Singleton<Localization>.Instance.GetText("DungeonTrophyUIScript_ChooseEqual") : Singleton<Localization>.Instance.GetText("Key_SelectQuantity"));
		this.Get<Button>("Plus").onClick.RemoveAllListeners();
		this.Get<Button>("Plus").onClick.AddListener(delegate()
		{
			this.ChangeCount(1);
		});
		this.Get<Button>("PlusMuch").onClick.RemoveAllListeners();
		this.Get<Button>("PlusMuch").onClick.AddListener(delegate()
		{
			this.ChangeCount(10);
		});
		this.Get<Button>("Minus").onClick.RemoveAllListeners();
		this.Get<Button>("Minus").onClick.AddListener(delegate()
		{
			this.ChangeCount(-1);
		});
		this.Get<Button>("MinusMuch").onClick.RemoveAllListeners();
		this.Get<Button>("MinusMuch").onClick.AddListener(delegate()
		{
			this.ChangeCount(-10);
		});
		// Cancel only hides the panel; nothing is moved.
		this.Get<Transform>("ChooseAmountPanel").Find("Panel/Cancle").GetComponent<Button>().onClick.RemoveAllListeners();
		this.Get<Transform>("ChooseAmountPanel").Find("Panel/Cancle").GetComponent<Button>().onClick.AddListener(delegate()
		{
			this.Get<Transform>("ChooseAmountPanel").gameObject.SetActive(false);
		});
		this._totalCount = TotalCount;
		this.Get<Transform>("ChooseAmountPanel").gameObject.SetActive(true);
		this.slider.value = 0f;
		this.Get<Transform>("ChooseAmountPanel").Find("Panel/Confirm").GetComponent<Button>().onClick.RemoveAllListeners();
		this.Get<Transform>("ChooseAmountPanel").Find("Panel/Confirm").GetComponent<Button>().onClick.AddListener(delegate()
		{
			if (!this.average)
			{
				this.TransferItem(IdFrom, IdTo);
				return;
			}
			this.AverageItem();
		});
	}
	/// <summary>
	/// The amount is added to IdTo first and then taken from the source. Source ids -1 and -2 are
	/// treated as the trophy stock, and any other id as a member's property list; an entry that
	/// reaches zero is removed from whichever list holds it.
	/// </summary>
	private void TransferItem(int idFrom, int IdTo)
	{
		GameMgr.Get<IItemManager>().AddPersonalGoods(this.currentSelectItem, Mathf.RoundToInt(this.slider.value * (float)this._totalCount), IdTo);
		if (idFrom == -2 || idFrom == -1)
		{
			Items items;
			if (this.args.allTrophy.TryGet(this.currentSelectItem.ID, out items))
			{
				items.GoodsCout -= Mathf.RoundToInt(this.slider.value * (float)this._totalCount);
				if (items.GoodsCout <= 0)
				{
					this.args.allTrophy.items.Remove(items);
				}
			}
		}
		else
		{
			// Looks up the member's entry by item ID, so the count is taken from that member's
			// stored entry.
			Items items = GameMgr.Get<IDungeonCityManager>().GetProperty(idFrom).Find((Items item) => item.ID == this.currentSelectItem.ID);
			items.GoodsCout -= Mathf.RoundToInt(this.slider.value * (float)this._totalCount);
			if (items.GoodsCout <= 0)
			{
				GameMgr.Get<IDungeonCityManager>().GetProperty(idFrom).Remove(items);
			}
		}
		// If the selected item is spent, the selection is cleared so the rebuild shows the "choose
		// an item" state.
		if (this.currentSelectItem.GoodsCout <= 0)
		{
			this.currentSelectItem = null;
		}
		this.UpdateUI();
		this.Get<Transform>("ChooseAmountPanel").gameObject.SetActive(false);
		this.personTo = -1;
	}
	/// <summary>
	/// Sorts the other members by free capacity, most free first, and then deals one unit at a time
	/// to them in turn, starting again from the first after the last.
	/// </summary>
	private void AverageItem()
	{
		List<int> list = new List<int>();
		foreach (Personal personal in this.membersList)
		{
			if (personal.PeopleID != this.currentSelectItem.DPersonalId)
			{
				int num = personal.Capacity - GameMgr.Get<IDungeonCityManager>().GetTotalWeight(personal);
				// This is an insertion sort where ties go after the existing entries. Free
				// capacities 5, 3, 8 become [5], then [5,3], then [8,5,3].
				if (list.Count == 0)
				{
					list.Add(personal.PeopleID);
				}
				else
				{
					for (int i = 0; i < list.Count; i++)
					{
						Personal peopleByID = GameMgr.Get<IPeopleManager>().GetPeopleByID(list[i]);
						int num2 = peopleByID.Capacity - GameMgr.Get<IDungeonCityManager>().GetTotalWeight(peopleByID);
						if (num > num2)
						{
							list.Insert(i, personal.PeopleID);
							break;
						}
						if (i == list.Count - 1)
						{
							list.Add(personal.PeopleID);
							break;
						}
					}
				}
			}
		}
		// Quantity from the slider. Every pass counts toward it, even when the receiver would be
		// overloaded and gets nothing.
		int num3 = Mathf.RoundToInt(this.slider.value * (float)this._totalCount);
		int num4 = 0;
		bool flag = true;
		for (int j = 0; list.Count > 0 && j < num3; j++)
		{
			int personIDTo = list[num4];
			// A unit is only given when it would not overload the receiver. The count is then
			// lowered directly on currentSelectItem.
			if (!GameMgr.Get<IDungeonCityManager>().CheckOverload(this.currentSelectItem.Weight, personIDTo))
			{
				GameMgr.Get<IItemManager>().AddPersonalGoods(this.currentSelectItem, 1, personIDTo);
				Items items = this.currentSelectItem;
				int goodsCout = items.GoodsCout;
				items.GoodsCout = goodsCout - 1;
			}
			num4++;
			if (num4 == list.Count)
			{
				num4 = 0;
			}
			// flag is cleared as soon as any listed member carries no more than twice their
			// capacity. The loop can then only stop early when the item runs out.
			foreach (int personID in list)
			{
				if (GameMgr.Get<IDungeonCityManager>().GetTotalWeight(GameMgr.Get<IPeopleManager>().GetPeopleByID(personID)) <= GameMgr.Get<IPeopleManager>().GetPeopleByID(personID).Capacity * 2)
				{
					flag = false;
					break;
				}
			}
			// When the item is used up, it is removed from the trophy stock, the selection is
			// cleared and the loop ends.
			if (this.currentSelectItem.GoodsCout <= 0)
			{
				this.args.allTrophy.items.Remove(this.currentSelectItem);
				this.currentSelectItem = null;
				flag = true;
			}
			if (flag)
			{
				break;
			}
		}
		this.UpdateUI();
		this.Get<Transform>("ChooseAmountPanel").gameObject.SetActive(false);
		this.personTo = -1;
	}
	/// <summary>
	/// Moves the slider by a whole number of units, clamped to 0.._totalCount. With a total of 25
	/// and 20 chosen, +10 adds only 5, so the slider reaches 1. With 3 chosen, -10 removes 3,
	/// giving 0.
	/// </summary>
	protected void ChangeCount(int value)
	{
		// A total of zero returns early, which also avoids dividing by zero below.
		if (this._totalCount == 0)
		{
			return;
		}
		int num = Mathf.RoundToInt(this.slider.value * (float)this._totalCount);
		num += ((num + value > this._totalCount) ? (this._totalCount - num) : ((num + value < 0) ? (0 - num) : value));
		this.slider.value = (float)num / (float)this._totalCount;
	}
}
