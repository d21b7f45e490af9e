using System;
using App.Common;
using App.Common.ClickEvent;
using App.LogicCore;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// Logic module for the party (NowPeople), the pool outside it (AllPeople), and their stats, buffs,
/// likes, hates and couples. Party methods mostly take list indexes; relationship methods take
/// Personal objects.
/// </summary>
public class PeopleManager : LogicModuleBase, IPeopleManager
{
	//人物实时的改变，包括地图事件

	public PeopleData Peoples;

	/// <summary>
	/// Base mood step for CalmPeople and the mood onlookers get in TryMakeLove.
	/// </summary>
	private const int TalkBaseMood = 36;

	/// <summary>
	/// When RegisterData returns false, the roster is built from the People table. The name pool is
	/// filled afterwards either way, and only while empty.
	/// </summary>
	public override void Init()
	{
		base.Init();
		if (!RegisterData(out Peoples, "Default"))
		{
			InitPeople();
		}

		InitNamePool();
	}

	public PeopleData Getpeople()
	{
		return this.Peoples;
	}

	/// <summary>
	/// Searches the party, then AllPeople, then every self city. If none match, a new Personal is
	/// built from the People row for id and returned without being stored. Changes to it are lost,
	/// and repeated calls return different objects.
	/// </summary>
	public Personal GetPeopleByID(int id)
	{
		foreach (var item in this.Peoples.NowPeople)
		{
			if (item.PeopleID == id)
			{
				return item;
			}
		}
		foreach (var item in this.Peoples.AllPeople)
		{
			if (item.PeopleID == id)
			{
				return item;
			}
		}
		foreach (SelfCity city in GameMgr.Get<ISelfCityManager>().GetAllSelfcity().SelfCities.Values)
		{
			foreach (Personal p in city.GetCityPeople(""))
			{
				if (id == p.PeopleID)
				{
					return p;
				}
			}
		}
		return InitPeople(id.ToString());
	}
	public void Addpeople(int id)
	{

	}

	/// <summary>
	/// id and the target are list indexes, not PeopleIDs. Moving past either end wraps: with four
	/// members, index 3 "next" swaps with 0, and index 0 "previous" swaps with 3.
	/// </summary>
	public void MovePeople(int id, bool next)
	{
		int Targetid = id + (next ? 1 : -1);

		if (Targetid >= GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count)
		{
			Targetid = 0;
		}
		else if (Targetid < 0)
		{
			Targetid = GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count - 1;
		}
		Personal p = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople[id];
		MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople[id] = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople[Targetid];
		MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople[Targetid] = p;
	}

	/// <summary>
	/// index is a list position. Method 0 puts the person back into AllPeople, and any other value
	/// drops them. The Add must come before RemoveAt, which shifts later indexes.
	/// </summary>
	public void Deletepeople(int index, int method = 0)
	{

		MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople[index].PeopleState = 0;
		if (method == 0)
		{
			MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").AllPeople.Add(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople[index]);
		}
		MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople.RemoveAt(index);
	}
	/// <summary>
	/// Matches by PeopleID, removes only the first match, and returns false when the person is not
	/// in the party.
	/// </summary>
	public bool TryDeletePeople(int peopleId, int method = 0)
	{
		for (int i = 0; i < MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople.Count; i++)
		{
			if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople[i].PeopleID == peopleId)
			{
				MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople[i].PeopleState = 0;
				if (method == 0)
				{
					MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").AllPeople.Add(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople[i]);
				}
				MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Builds a person from the People table row keyed by a.
	/// </summary>
	public Personal InitPeople(string a)
	{
		Personal person = new Personal();
		// A null or empty key gives a default Personal without any table reads.
		if (string.IsNullOrEmpty(a))
		{
			return person;
		}

		person.FractionID = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("People", a.ToString(), "Fraction");
		person._battle = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Battle");
		person.Gender = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Gender");
		person.Body = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Body");
		person.Body2 = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Body2");
		person.Defence = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Defence");
		person.Attention = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Attention");
		person.Eloquence = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Eloquence");
		person.Craft = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Craft");
		person.Intelligence = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Intelligence");
		person.Morality = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Morality");
		person.Farm = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Farm");
		person.Cook = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Cook");
		person.Cultivation = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Cultivation");
		person.Fishing = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Fishing");
		person.Collect = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Collect");
		person.Charm = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Charm");
		person.Hunt = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Hunt");
		person.Taste = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("People", a.ToString(), "Taste");

		// Rows whose Fraction is "-1" keep their table values; all others get random jitter on the
		// listed skills.
		if (person.FractionID != "-1")
		{
			// Integer Random.Range excludes its upper bound. Each skill moves by -3..2 (Morality
			// -2..1) and is then floored at 0.
			person.Attention += UnityEngine.Random.Range(-3, 3);
			person.Attention = Mathf.Max(0, person.Attention);

			person.Eloquence += UnityEngine.Random.Range(-3, 3);
			person.Eloquence = Mathf.Max(0, person.Eloquence);

			person.Craft += UnityEngine.Random.Range(-3, 3);
			person.Craft = Mathf.Max(0, person.Craft);

			person.Intelligence += UnityEngine.Random.Range(-3, 3);
			person.Intelligence = Mathf.Max(0, person.Intelligence);

			person.Morality += UnityEngine.Random.Range(-2, 2);
			person.Morality = Mathf.Max(0, person.Morality);

			person.Farm += UnityEngine.Random.Range(-3, 3);
			person.Farm = Mathf.Max(0, person.Farm);

			person.Cook += UnityEngine.Random.Range(-3, 3);
			person.Cook = Mathf.Max(0, person.Cook);

			person.Cultivation += UnityEngine.Random.Range(-3, 3);
			person.Cultivation = Mathf.Max(0, person.Cultivation);

			person.Fishing += UnityEngine.Random.Range(-3, 3);
			person.Fishing = Mathf.Max(0, person.Fishing);

			person.Collect += UnityEngine.Random.Range(-3, 3);
			person.Collect = Mathf.Max(0, person.Collect);

			person.Hunt += UnityEngine.Random.Range(-3, 3);
			person.Hunt = Mathf.Max(0, person.Hunt);
		}
		person.Fatigue = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Fatigue");
		person.PeopleState = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "PeopleState");
		person.PeopleID = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "PeopleID");
		person.Rarity = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Rarity");
		person.Hungry = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Hungry");
		person.Appetite = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "Appetite");

		person.Shoot = 0;
		// "-1" or an empty string means no starting buffs. Otherwise the column is a '|'-separated
		// list of PeopleBuff IDs, each of which must parse as an int and appear once, or int.Parse
		// or Dictionary.Add throws.
		if (MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("People", a.ToString(), "InitBuff") is string initBuff && initBuff != "-1" && initBuff.Length > 0)
		{
			string[] Buff = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("People", a.ToString(), "InitBuff").Split('|');
			for (int i = 0; i < Buff.Length; i++)
			{
				person.PeopleBuff.Add(Buff[i].ToString(), CreateBuff(int.Parse(Buff[i])));
			}
		}


		MathUtil.GetSeedFromPool(0, 100, person.seedPool.BuffSeedPool);
		MathUtil.GetSeedFromPool(1, 3, person.seedPool.BuffPointPool);
		// Random buffs come after the starting ones, so GetBuffSelections already sees their
		// groups and conflicts.
		if (MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", a.ToString(), "RandomBuff") == 1)
		{
			InitCreatePeopleBuff(person);
		}

		
		return person;
	}


	/// <summary>
	/// Runs only when there is no roster yet. Every non-empty People key becomes a person in
	/// AllPeople, in key order.
	/// </summary>
	public void InitPeople()
	{
		if (this.Peoples.NowPeople != null)
		{
			return;
		}
		this.Peoples.NowPeople = new System.Collections.Generic.List<Personal>();
		this.Peoples.AllPeople = new System.Collections.Generic.List<Personal>();

		foreach (string key1 in MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey1("People"))
		{
			if (!string.IsNullOrEmpty(key1))
			{
				Personal personal = InitPeople(key1);
				this.Peoples.AllPeople.Add(personal);
			}
		}
		// On map 0 the first People row becomes the starting member and leaves the pool, so the
		// table needs at least one row. Other maps leave the party empty and open the choose
		// window instead.
		if (MonoSingleton<App.Common.Data>.Instance.CurrentMap == 0)
		{
			this.Peoples.NowPeople.Add(this.Peoples.AllPeople[0]);
			this.Peoples.NowPeople[0].Identity = 1;
			this.Peoples.NowPeople[0].PeopleState = 0;
			this.Peoples.NowPeople[0].PeopleDrunk = 0;
			// Arrived cities are stored as (map, city id).
			this.Peoples.NowPeople[0].Experience.ArrivedCityWithMap.Add(new Vector2Int(0, 3));


			this.Peoples.NowPeople[0].RealName = Localization.Instance.GetText("PeopleRealName_Map0Chara");
			this.Peoples.AllPeople.Remove(this.Peoples.AllPeople[0]);
		}
		else
		{
			MonoSingleton<UIManager>.Instance.Open("ChoosePeopleWindow");
		}
	}

	private void InitNamePool()
	{
		// Filled only while empty, so a saved pool is not reshuffled.
		if (Peoples.NamePool.Count == 0)
		{
			var names = MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey1("NamePool");
			names = MathUtil.Shuffle(names);
			for (int i = 0; i < names.Count; i++)
			{
				Peoples.NamePool.Add(names[i]);
			}
		}
	}

	public void InitCreatePeopleBuff(Personal b)
	{
		System.Collections.Generic.List<int> buffids;
		CreatePeopleBuff(b, this.GetAPointList(b), out buffids);
	}

	/// <summary>
	/// Builds a zero-sum list of buff strengths: a draw, a negated draw, and a third entry that
	/// balances them. Draws 2 and 1 give [2, -1, -1]; equal draws give only two entries.
	/// </summary>
	private System.Collections.Generic.List<int> GetAPointList(Personal b)
	{
		var ans = new System.Collections.Generic.List<int>();
		ans.Add(MathUtil.GetSeedFromPool(1, 3, b.seedPool.BuffPointPool));
		ans.Add(-MathUtil.GetSeedFromPool(1, 3, b.seedPool.BuffPointPool));
		int minus = -(ans[0] + ans[1]);
		if (minus != 0)
		{
			ans.Add(minus);
		}
		return ans;
	}

	//通过pointlist传进来的加成来生成一个BuffID并赋给BuffIDs
	public void CreatePeopleBuff(Personal b, System.Collections.Generic.List<int> pointList, out System.Collections.Generic.List<int> BuffIDs)
	{
		System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<int>> dic;
		GetBuffSelections(b, pointList, 1, out dic);
		BuffIDs = dic[0];
		GenBuff(b, BuffIDs);
	}

	public void GenBuff(Personal b, System.Collections.Generic.List<int> BuffIDs)
	{
		for (int i = 0; i < BuffIDs.Count; i++)
		{
			AddBuff(b, BuffIDs[i]);
		}
	}

	//选出相应数量的可以加上去的加成组
	public void GetBuffSelections(Personal b, System.Collections.Generic.List<int> pointList, int Count, out System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> BuffIDsPrepare)
	{
		BuffIDsPrepare = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>>();
		for (int m = 0; m < Count; m++)
		{
			System.Collections.Generic.List<int> buffids = new System.Collections.Generic.List<int>();

			System.Collections.Generic.List<int> usedgroups = new System.Collections.Generic.List<int>();

			System.Collections.Generic.List<string> buffnum = MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey1("PeopleBuff");

			// The groups of owned buffs are seeded here, so a new buff never shares a group with
			// an existing one.
			if (b.PeopleBuff.Count > 0)
			{
				foreach (string key in b.PeopleBuff.Keys)
				{
					usedgroups.Add(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("PeopleBuff", key.ToString(), "Group"));
				}
			}
			for (int i = 0; i < pointList.Count; i++)
			{
				int Point = 0;

				int group = 0;

				int BuffID = -1;

				bool isAddAdnormal = false;

				// The loop stops only when such a buff exists in PeopleBuff. The table must offer
				// one for every point and free group.
				while ((Point != pointList[i] || usedgroups.Contains(group) || b.PeopleBuff.ContainsKey(BuffID.ToString())) || isAddAdnormal)
				{
					isAddAdnormal = false;

					BuffID = MathUtil.GetSeedFromPool(0, buffnum.Count, b.seedPool.BuffSeedPool);
					Point = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("PeopleBuff", BuffID.ToString(), "Positive");
					group = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("PeopleBuff", BuffID.ToString(), "Group");
					string[] Conflict = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetStrings("PeopleBuff", BuffID.ToString(), "Conflict");
					for (int l = 0; l < Conflict.Length; l++)
					{
						if (b.PeopleBuff.ContainsKey(Conflict[l]))
						{
							isAddAdnormal = true;
						}
					}

					foreach (System.Collections.Generic.List<int> q in BuffIDsPrepare.Values)
					{
						q.Contains(BuffID);
					}
				}

				buffids.Add(BuffID);
				usedgroups.Add(group);
			}
			BuffIDsPrepare.Add(m, buffids);
		}
	}

	/// <summary>
	/// Returns false and changes nothing when the person already owns the ID.
	/// </summary>
	public bool AddBuff(Personal b, int BuffID)
	{

		if (b.PeopleBuff.ContainsKey(BuffID.ToString()))
		{
			return false;
		}
		else
		{
			b.PeopleBuff.Add(BuffID.ToString(), CreateBuff(BuffID));
			return true;
		}
	}

	//输入PeopleBuff表中的ID，返回对应生成的加成
	private PeopleBuff CreateBuff(int ID)
	{
		return new PeopleBuff
		{
			ID = ID,
			Buffid = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("PeopleBuff", ID.ToString(), "BuffID")
		};
	}

	public override void Update()
	{
		GameMgr.Get<IArchivementManager>().GetArchivementRoundData().PlayerRoundStatus.PeopleCount = Peoples.NowPeople.Count;
		base.Update();
	}


	public void ChageStatus(bool IsSingle, int Type, int Value)
	{
		string AttributeText = "";
		string NameList = "";

		bool HasDone = false;

		while (!HasDone)
		{
			foreach (var person in this.Peoples.NowPeople)
			{
				// Random.Range(0, 10) > 5 skips a member on 6..9, 4 in 10. Earlier members are
				// picked more often: on the first pass the first gets 60% and the second 24%. The
				// outer while repeats passes until someone is picked, so IsSingle needs a
				// non-empty party.
				if (UnityEngine.Random.Range(0, 10) > 5 && IsSingle)
				{
					continue;
				}
				switch (Type)
				{
					case 0:
						person.Battle += Value;
						AttributeText = Localization.Instance.GetText("Key_Power");
						break;
					case 1:
						person.Body += Value;
						AttributeText = Localization.Instance.GetText("Key_Fitness");
						break;
					case 2:
						person.Attention += Value;
						AttributeText = Localization.Instance.GetText("Key_Attention");
						break;
					case 3:
						person.Eloquence += Value;
						AttributeText = Localization.Instance.GetText("Key_Eloquence");
						break;
					case 4:
						person.Craft += Value;
						AttributeText = Localization.Instance.GetText("Key_Handcraft");
						break;
					case 5:
						person.Intelligence += Value;
						AttributeText = Localization.Instance.GetText("Key_Intelligence");
						break;
					case 6:
						// Morality alone is held to 0..25 through FixedValue; the other stats take
						// Value as given.
						person.Morality += FixedValue(Value, person.Morality, 25, 0);
						// The moral event is tried once per affected member, and ResetMoralEvent
						// runs only after all of them.
						if (Mathf.Abs(Value) > 1)
						{
							GameMgr.Get<ITeamManager>().TryMoralEvent(Value > 0);
						}
						AttributeText = Localization.Instance.GetText("Key_Morality");
						break;
					case 7:
						person.Farm += Value;
						AttributeText = Localization.Instance.GetText("Key_Cultivation");
						break;
					case 8:
						person.Charm += Value;
						AttributeText = Localization.Instance.GetText("Key_Charm");
						break;
					case 9:
						person.Hunt += Value;
						AttributeText = Localization.Instance.GetText("Key_Hunt");
						break;

					// An unknown Type only logs; the dialog still opens with an empty attribute
					// name.
					default:
						Debug.LogError("ID错误");
						break;

				}
				if (IsSingle)
				{
					HasDone = true;
					NameList = person.Name;
					break;
				}
				else
				{
					NameList = Localization.Instance.GetText("Key_AllCrew");
				}

			}
			if (!IsSingle)
			{
				HasDone = true;
			}
		}

		GameMgr.Get<ITeamManager>().ResetMoralEvent();

		MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
			new DialogWindowUI.DialogWindowUIArg(
				"Common_Inform",
				Value > 0 ? Localization.Instance.Format("PeopleManager_AddAttribute", NameList, AttributeText, Value.ToString()) : Localization.Instance.Format("PeopleManager_MinusAttribute", NameList, AttributeText, Value.ToString()),
				null,
				"Common_Confirm",
				() =>
				{

				}
				)
			);
	}

	/// <summary>
	/// Returns the delta that keeps BaseValue inside [Min, Max] in the direction of change. Base
	/// 20, value 10, Max 25 gives 5; base 3, value -5, Min 0 gives -3. Changes that stay inside
	/// pass through.
	/// </summary>
	private int FixedValue(int value, int BaseValue, int Max, int Min)
	{
		int Answer = value;
		if (value + BaseValue >= Max && value > 0)
		{
			Answer = Max - BaseValue;
		}
		if (value + BaseValue <= Min && value < 0)
		{
			Answer = Min - BaseValue;
		}
		return Answer;
	}

	public bool TeamHasStatus(int ID)
	{
		foreach (var person in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
		{
			if (person.characterEffect.SpecialEffect.status.Contains(ID))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Scales an attitude change by the target's charm. Positive values add twice (Charm +
	/// CharmPlus), and negative values add it once and are capped at -1. A negative change
	/// therefore never becomes zero or positive, and zero stays zero.
	/// </summary>
	private int GetFinalAttitude(int value, Personal personalTo)
	{
		if (value == 0)
		{
			return value;
		}

		// Example with Charm 3 and CharmPlus 1: 5 becomes 5 + 8 = 13, and -10 becomes -6. With
		// Charm 8, -5 becomes -1.
		int finalValue = value + (value > 0 ? 2 : 1) * (personalTo.Charm + personalTo.characterEffect.SpecialEffect.CharmPlus);

		if (value < 0)
		{
			finalValue = Mathf.Min(-1, finalValue);
		}

		return finalValue;
	}

	public void CheckSpecialEffect()
	{
		foreach (var person in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
		{
			// Each call gives a member with status 18 and PeopleDrunk at or below zero a 3 in 100
			// chance to get PeopleDrunk 35.
			if (person.characterEffect.SpecialEffect.status.Contains(18) && UnityEngine.Random.Range(0, 100) < 3 && person.PeopleDrunk <= 0)
			{
				person.PeopleDrunk = 35;
				Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(Localization.Instance.Format("PeopleManager_ShortCircuited", person.Name)), true);
			}
		}
	}

	/// <summary>
	/// For each member whose Couple is set but absent from the party, attitude drops in both
	/// directions. The partner comes from GetPeopleByID, which also searches AllPeople and cities
	/// and can return a fresh unstored person.
	/// </summary>
	public void CheckLoveInDifferentPlace()
	{
		for (int i = 0; i < Getpeople().NowPeople.Count; i++)
		{
			bool Alone = true;
			for (int j = 0; j < Getpeople().NowPeople.Count; j++)
			{
				if (Getpeople().NowPeople[i].Couple == Getpeople().NowPeople[j].PeopleID)
				{
					Alone = false;
				}
			}
			if (Alone && Getpeople().NowPeople[i].Couple != 0)
			{
				int Change = -1;
				// 14400 minutes is ten days. After that the drift grows from -1 to -5 per call,
				// enough to pass the -2 threshold that lets a break-up be tried.
				if ((GameMgr.Get<IGameTimer>().GetNow() - Getpeople().NowPeople[i].CoupleTime).TotalMinutes > 14400)
				{
					Change = -5;
				}
				ChangePeopleToPeopleAttitute(Getpeople().NowPeople[i], GetPeopleByID(Getpeople().NowPeople[i].Couple), Change);
				ChangePeopleToPeopleAttitute(GetPeopleByID(Getpeople().NowPeople[i].Couple), Getpeople().NowPeople[i], Change);
			}
		}
	}

	public void PeopleTalk(int i, bool InCamp = false)
	{
		if (UnityEngine.Object.FindObjectOfType<MainUI>() == null)
		{
			return;
		}
		// The int upper bound is exclusive, so the topic is 0..3 outside camp and 0..2 in camp.
		// Skill topics never come up in camp.
		int TypeNumber = UnityEngine.Random.Range(0, InCamp? 3 : 4);
		int PeopleID = 0;
		Vector2Int WhichCity = new Vector2Int();
		int TopicID = 0;
		string TopicName = "";
		string Type = "";
		if (TypeNumber == 0)
		{
			Type = TypeNumber.ToString();
			// A speaker with nothing of the drawn kind ends the talk silently. There is no retry
			// with another kind, and the checks at the end are skipped too.
			if (Getpeople().NowPeople[i].Experience.ArrivedCityWithMap.Count <= 0)
			{
				return;
			}
			TopicID = UnityEngine.Random.Range(0, Getpeople().NowPeople[i].Experience.ArrivedCityWithMap.Count);
			int i2 = 0;
			foreach (Vector2Int c in Getpeople().NowPeople[i].Experience.ArrivedCityWithMap)
			{
				if (i2 == TopicID)
				{
					WhichCity = c;
					break;
				}
				else
				{
					i2++;
				}
			}
			CityData Cityd;
			// Entries are stored as (map, city id), as in TryLikeCity, and y and x are passed in
			// that swapped order.
			GameMgr.Get<ICityManager>().FindCity(WhichCity.y, WhichCity.x, out Cityd);
			TopicName = Cityd.CityName;
		}
		else if (TypeNumber == 1)
		{
			Type = TypeNumber.ToString();
			if (Getpeople().NowPeople[i].Experience.MeetPeople.Count <= 0)
			{
				return;
			}
			TopicID = UnityEngine.Random.Range(0, Getpeople().NowPeople[i].Experience.MeetPeople.Count);

			// A hated person who is present and was met overrides the random pick. With several,
			// the last in party order wins.
			for (int j = 0; j < Getpeople().NowPeople.Count; j++)
			{
				if (Getpeople().NowPeople[j].PeopleID != Getpeople().NowPeople[i].PeopleID && Getpeople().NowPeople[i].HateExperience.MeetPeople.Contains(Getpeople().NowPeople[j].PeopleID))
				{
					int meetIndex = Getpeople().NowPeople[i].Experience.MeetPeople.IndexOf(Getpeople().NowPeople[j].PeopleID);
					if (meetIndex >= 0)
					{
						TopicID = meetIndex;
					}
				}
			}

			PeopleID = Getpeople().NowPeople[i].Experience.MeetPeople[TopicID];
			TopicName = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("People", PeopleID.ToString(), "PeopleName");
		}
		else if (TypeNumber == 2)
		{
			Type = TypeNumber.ToString();
			if (Getpeople().NowPeople[i].Experience.MeetEvent.Count <= 0)
			{
				return;
			}
			TopicID = UnityEngine.Random.Range(0, Getpeople().NowPeople[i].Experience.MeetEvent.Count);//PeopleID作为EventID在这里用，因为事件ID是int，方便取用
			PeopleID = Getpeople().NowPeople[i].Experience.MeetEvent[TopicID];
			TopicName = GameMgr.Get<IEventManager>().GetTemplateName(PeopleID);
		}
		else
		{
			// TalkSkillType and TalkSkillContent are indexed together and must keep the same
			// length and order. The bubble key is "3_" plus the index.
			TypeNumber = 3;
			TopicID = UnityEngine.Random.Range(0, TalkSkillType.Length);
			Type = TypeNumber + "_" + TopicID;
			TopicName = TalkSkillContent[TopicID];
		}

		Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_StartTopic") , Getpeople().NowPeople[i].Name, TopicName)), true);

		UnityEngine.Object.FindObjectOfType<MainUI>().ShowTalkBubble(Type, i);

		for (int j = 0; j < Getpeople().NowPeople.Count; j++)
		{
			if (j == i)
			{
				continue;
			}
			
			if (TypeNumber == 0)
			{
				if (!Getpeople().NowPeople[j].Experience.ArrivedCityWithMap.Contains(WhichCity))
				{
					if (!InCamp)
					{
						Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_PlaceDonotKnow"), Getpeople().NowPeople[j].Name, TopicName, Getpeople().NowPeople[i].Name)), true);
					}
					else
					{
						ChangePeopleToPeopleAttitute(Getpeople().NowPeople[j], Getpeople().NowPeople[i], GetFinalAttitude(5, Getpeople().NowPeople[i]));
						Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_PlaceKnow"), Getpeople().NowPeople[j].Name, TopicName, Getpeople().NowPeople[i].Name, GetFinalAttitude(10, Getpeople().NowPeople[i]))), true);

						CityData Cityd;
						GameMgr.Get<ICityManager>().FindCity(WhichCity.y, WhichCity.x, out Cityd);
						GameMgr.Get<IPeopleUpgradeManager>().CheckArrivedCity(Cityd, true);
					}
				}
				else if (Getpeople().NowPeople[j].LikeExperience.ArrivedCityWithMap.Contains(WhichCity))
				{
					ChangePeopleToPeopleAttitute(Getpeople().NowPeople[j], Getpeople().NowPeople[i], GetFinalAttitude(5, Getpeople().NowPeople[i]));
					Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_PlaceLike"), Getpeople().NowPeople[j].Name, TopicName, Getpeople().NowPeople[i].Name, GetFinalAttitude(20, Getpeople().NowPeople[i]))), true);
				}
				else if (Getpeople().NowPeople[j].HateExperience.ArrivedCityWithMap.Contains(WhichCity))
				{
					ChangePeopleToPeopleAttitute(Getpeople().NowPeople[j], Getpeople().NowPeople[i], GetFinalAttitude(-5, Getpeople().NowPeople[i]));
					Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_PlaceHate"), Getpeople().NowPeople[j].Name, TopicName, Getpeople().NowPeople[i].Name, GetFinalAttitude(-20, Getpeople().NowPeople[i]))), true);
				}
				else
				{
					Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_PlaceNoFeel"), Getpeople().NowPeople[j].Name, TopicName)), true);
				}
			}
			else if (TypeNumber == 1)
			{
				if (Getpeople().NowPeople[j].PeopleID == PeopleID)
				{
					if (Getpeople().NowPeople[i].HateExperience.MeetPeople.Contains(PeopleID))
					{
						ChangePeopleToPeopleAttitute(Getpeople().NowPeople[j], Getpeople().NowPeople[i], GetFinalAttitude(-5, Getpeople().NowPeople[i]));
						Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_PeopleAngry"), Getpeople().NowPeople[j].Name, Getpeople().NowPeople[i].Name, GetFinalAttitude(-10, Getpeople().NowPeople[i]))), true);
						Getpeople().NowPeople[j].Mood += 100;
					}
					else
					{
						ChangePeopleToPeopleAttitute(Getpeople().NowPeople[j], Getpeople().NowPeople[i], GetFinalAttitude(5, Getpeople().NowPeople[i]));
						Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_PeopleHappy"), Getpeople().NowPeople[j].Name, Getpeople().NowPeople[i].Name, GetFinalAttitude(10, Getpeople().NowPeople[i]))), true);
					}
				}
				else
				{
					if (!Getpeople().NowPeople[j].Experience.MeetPeople.Contains(PeopleID))
					{
						if (!InCamp)
						{
							Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_PeopleDoNotKnow"), Getpeople().NowPeople[j].Name, TopicName, Getpeople().NowPeople[i].Name)), true);
						}
						else
						{
							ChangePeopleToPeopleAttitute(Getpeople().NowPeople[j], Getpeople().NowPeople[i], GetFinalAttitude(5, Getpeople().NowPeople[i]));
							Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_PeopleKnow"), Getpeople().NowPeople[j].Name, TopicName, Getpeople().NowPeople[i].Name, GetFinalAttitude(10, Getpeople().NowPeople[i]))), true);
							GameMgr.Get<IPeopleUpgradeManager>().CheckFirstMeetPeople(Getpeople().NowPeople[i].Experience.MeetPeople[TopicID], true);
						}
					}
					else if (Getpeople().NowPeople[j].LikeExperience.MeetPeople.Contains(PeopleID))
					{
						ChangePeopleToPeopleAttitute(Getpeople().NowPeople[j], Getpeople().NowPeople[i], GetFinalAttitude(10, Getpeople().NowPeople[i]));
						Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_PeopleLike"), Getpeople().NowPeople[j].Name, TopicName, Getpeople().NowPeople[i].Name, GetFinalAttitude(20, Getpeople().NowPeople[i]))), true);
					}
					else if (Getpeople().NowPeople[j].HateExperience.MeetPeople.Contains(PeopleID))
					{
						ChangePeopleToPeopleAttitute(Getpeople().NowPeople[j], Getpeople().NowPeople[i], GetFinalAttitude(-10, Getpeople().NowPeople[i]));
						Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_PeopleHate"), Getpeople().NowPeople[j].Name, TopicName, Getpeople().NowPeople[i].Name, GetFinalAttitude(-20, Getpeople().NowPeople[i]))), true);
					}
					else
					{
						Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_PeopleNoFeel"), Getpeople().NowPeople[j].Name, TopicName)), true);
					}
				}
			}
			else if (TypeNumber == 2)
			{
				if (!Getpeople().NowPeople[j].Experience.MeetEvent.Contains(PeopleID))
				{
					if (!InCamp)
					{
						Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_EventDoNotKnow"), Getpeople().NowPeople[j].Name, TopicName, Getpeople().NowPeople[i].Name)), true);
					}
					else
					{
						ChangePeopleToPeopleAttitute(Getpeople().NowPeople[j], Getpeople().NowPeople[i], GetFinalAttitude(10, Getpeople().NowPeople[i]));
						Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_EventKnow"), Getpeople().NowPeople[j].Name, TopicName, Getpeople().NowPeople[i].Name, GetFinalAttitude(10, Getpeople().NowPeople[i]))), true);

						GameMgr.Get<IPeopleUpgradeManager>().CheckFirstMeetEvent(Getpeople().NowPeople[i].Experience.MeetEvent[TopicID],GameMgr.Get<IEventManager>().GetTemplate(Getpeople().NowPeople[i].Experience.MeetEvent[TopicID]).Name, true);
					}
				}
				else if (Getpeople().NowPeople[j].LikeExperience.MeetEvent.Contains(PeopleID))
				{
					ChangePeopleToPeopleAttitute(Getpeople().NowPeople[j], Getpeople().NowPeople[i], GetFinalAttitude(10, Getpeople().NowPeople[i]));
					Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_EventLike"), Getpeople().NowPeople[j].Name, TopicName, Getpeople().NowPeople[i].Name, GetFinalAttitude(20, Getpeople().NowPeople[i]))), true);
				}
				else if (Getpeople().NowPeople[j].HateExperience.MeetEvent.Contains(PeopleID))
				{
					ChangePeopleToPeopleAttitute(Getpeople().NowPeople[j], Getpeople().NowPeople[i], GetFinalAttitude(-10, Getpeople().NowPeople[i]));
					Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_EventHate"), Getpeople().NowPeople[j].Name, TopicName, Getpeople().NowPeople[i].Name, GetFinalAttitude(-20, Getpeople().NowPeople[i]))), true);
				}
				else
				{
					Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_EventNoFeel"), Getpeople().NowPeople[j].Name, TopicName)), true);
				}
			}
			else
			{
				// Reflection reads a public property named by TalkSkillType and unboxes it as int.
				// Every entry must therefore name an int property of Personal; a field or a
				// property of another type throws here.
				int peopleScore = (int)Getpeople().NowPeople[i].GetType().GetProperty(TalkSkillType[TopicID]).GetValue(Getpeople().NowPeople[i]);
				int targetScore = (int)Getpeople().NowPeople[j].GetType().GetProperty(TalkSkillType[TopicID]).GetValue(Getpeople().NowPeople[j]);

				// A speaker above 25 pleases everyone, and for topics 1 and 2 any listener above 2
				// is pleased too. The next two branches need a gap of more than 5 in either
				// direction, with the listener above or below 12.
				if (peopleScore > 25 || ((TopicID == 1 || TopicID == 2) && targetScore > 2))
				{
					ChangePeopleToPeopleAttitute(Getpeople().NowPeople[j], Getpeople().NowPeople[i], GetFinalAttitude(5, Getpeople().NowPeople[i]));
					Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_SkillLike"), Getpeople().NowPeople[i].Name, TopicName, Getpeople().NowPeople[j].Name, GetFinalAttitude(10, Getpeople().NowPeople[i]))), true);
				}
				else if (peopleScore - targetScore < -5 && targetScore > 12)
				{
					ChangePeopleToPeopleAttitute(Getpeople().NowPeople[j], Getpeople().NowPeople[i], GetFinalAttitude(8, Getpeople().NowPeople[i]));
					Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_SkillFine"), Getpeople().NowPeople[j].Name, TopicName, Getpeople().NowPeople[i].Name, GetFinalAttitude(10, Getpeople().NowPeople[i]))), true);
				}
				else if (peopleScore - targetScore > 5 && targetScore < 12)
				{
					ChangePeopleToPeopleAttitute(Getpeople().NowPeople[j], Getpeople().NowPeople[i], GetFinalAttitude(-8, Getpeople().NowPeople[i]));
					Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_SkillHate"), Getpeople().NowPeople[j].Name, TopicName, Getpeople().NowPeople[i].Name, GetFinalAttitude(-15, Getpeople().NowPeople[i]))), true);
				}
				else
				{
					Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_SkillNoFeel"), Getpeople().NowPeople[j].Name, TopicName)), true);
				}
			}
		}

		CheckLoveInDifferentPlace();
		CheckSpecialEffect();
	}

	//调用前需要先判断 CityID 有无地点经历 否则可能出bug
	public bool TryLikeCity(int Poss, bool Like, string Reason, CityData cityData, int map = -1, int hero = -1)
	{
		// map -1 means the current map; keys are (map, CityId).
		if (map == -1)
		{
			map = MonoSingleton<App.Common.Data>.Instance.CurrentMap;
		}
		// Members roll in party order, and the first whose opinion changes ends the call, so at
		// most one member changes. An opposite opinion is only removed, not flipped.
		for (int i = 0; i < Getpeople().NowPeople.Count; i++)
		{
			if ((hero == -1 || hero == i))
			{
				SpecialEffect M_SpecialEffect = Getpeople().NowPeople[i].characterEffect.SpecialEffect;
				// The chance is Poss shifted by CityLike, up for liking and down for hating. Poss
				// 30 with CityLike 10 gives 40% to like and 20% to hate.
				if (UnityEngine.Random.Range(0, 100) < Poss + (Like ? 1 : -1) * M_SpecialEffect.CityLike)
				{
					if (Like)
					{
						if (!Getpeople().NowPeople[i].LikeExperience.ArrivedCityWithMap.Contains(new Vector2Int(map, cityData.CityId)))
						{
							if (Getpeople().NowPeople[i].HateExperience.ArrivedCityWithMap.Contains(new Vector2Int(map, cityData.CityId)))
							{
								Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_CityLessHate"), Getpeople().NowPeople[i].Name, Reason, cityData.CityName)), true);
								Getpeople().NowPeople[i].HateExperience.ArrivedCityWithMap.Remove(new Vector2Int(map, cityData.CityId));
								return true;
							}
							Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_CityLike"), Getpeople().NowPeople[i].Name, Reason, cityData.CityName)), true);
							Getpeople().NowPeople[i].LikeExperience.ArrivedCityWithMap.Add(new Vector2Int(map, cityData.CityId));
							return true;
						}
					}
					else
					{
						if (!Getpeople().NowPeople[i].HateExperience.ArrivedCityWithMap.Contains(new Vector2Int(map, cityData.CityId)))
						{
							if (Getpeople().NowPeople[i].LikeExperience.ArrivedCityWithMap.Contains(new Vector2Int(map, cityData.CityId)))
							{
								Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_CityLessLike"), Getpeople().NowPeople[i].Name, Reason, cityData.CityName)), true);
								Getpeople().NowPeople[i].LikeExperience.ArrivedCityWithMap.Remove(new Vector2Int(map, cityData.CityId));
								return true;
							}
							Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_CityHate"), Getpeople().NowPeople[i].Name, Reason, cityData.CityName)), true);
							Getpeople().NowPeople[i].HateExperience.ArrivedCityWithMap.Add(new Vector2Int(map, cityData.CityId));
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	public bool TryLikeCurCity(int Poss, bool Like, string Reason, int hero = -1)
	{
		CityData cityData;
		GameMgr.Get<ICityManager>().TryGetCurrent(out cityData);

		return TryLikeCity(Poss, Like, Reason, cityData, -1, hero);
	}


	/// <summary>
	/// Every member rolls separately, unlike TryLikeCity.
	/// </summary>
	public void TryLikeEvent(int TemplateID, bool Like, int Poss = 100)
	{
		for (int i = 0; i < Getpeople().NowPeople.Count; i++)
		{
			TryLikeEvent(TemplateID, i, Like, Poss);
		}
	}

	/// <summary>
	/// PeopleID here is a party index, not a PeopleID. Only members with the event in Experience
	/// react, and an opposite opinion is removed rather than flipped.
	/// </summary>
	public void TryLikeEvent(int TemplateID, int PeopleID, bool Like, int Poss = 100)
	{
		// Range(0,100) > Poss skips. Poss 100 never skips, and Poss 0 passes only on a roll of 0,
		// 1 in 100.
		if (UnityEngine.Random.Range(0, 100) > Poss)
		{
			return;
		}
		string EName = GameMgr.Get<IEventManager>().GetTemplateName(TemplateID);


		if (!Getpeople().NowPeople[PeopleID].Experience.MeetEvent.Contains(TemplateID))
		{
			return;
		}
		if (Like)
		{
			if (Getpeople().NowPeople[PeopleID].LikeExperience.MeetEvent.Contains(TemplateID))
			{
				return;
			}
			if (Getpeople().NowPeople[PeopleID].HateExperience.MeetEvent.Contains(TemplateID))
			{
				Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_TryEventLessHate"), Getpeople().NowPeople[PeopleID].Name, EName)), true);
				Getpeople().NowPeople[PeopleID].HateExperience.MeetEvent.Remove(TemplateID);
				return;
			}
			Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_TryEventLike"), Getpeople().NowPeople[PeopleID].Name, EName)), true);
			Getpeople().NowPeople[PeopleID].LikeExperience.MeetEvent.Add(TemplateID);
		}
		else
		{
			if (Getpeople().NowPeople[PeopleID].HateExperience.MeetEvent.Contains(TemplateID))
			{
				return;
			}
			if (Getpeople().NowPeople[PeopleID].LikeExperience.MeetEvent.Contains(TemplateID))
			{
				Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_TryEventLessLike"), Getpeople().NowPeople[PeopleID].Name, EName)), true);
				Getpeople().NowPeople[PeopleID].LikeExperience.MeetEvent.Remove(TemplateID);
				return;
			}
			Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_TryEventHate"), Getpeople().NowPeople[PeopleID].Name, EName)), true);
			Getpeople().NowPeople[PeopleID].HateExperience.MeetEvent.Add(TemplateID);
		}
	}

	//改变两个人的好感度值
	public void ChangePeopleToPeopleAttitute(Personal peopleFrom, Personal peopleTo, int Attitude)
	{
		if (Attitude == 0)
		{
			return;
		}
		// Entries are created in both directions even though only peopleFrom's value changes. This
		// lets later reads of the reverse value in TryBreakLove, CalmPeople and CanSell find a
		// key.
		if (!peopleFrom.PeoplaAttitude.ContainsKey(peopleTo.PeopleID))
		{
			peopleFrom.PeoplaAttitude.Add(peopleTo.PeopleID, 0);
		}
		if (!peopleTo.PeoplaAttitude.ContainsKey(peopleFrom.PeopleID))
		{
			peopleTo.PeoplaAttitude.Add(peopleFrom.PeopleID, 0);
		}

		peopleFrom.PeoplaAttitude[peopleTo.PeopleID] += Attitude;//此为改变person1对person2的好感度值而非相互改变
		// Stored values stay within -100..100; for example 95 + 20 is kept as 100.
		peopleFrom.PeoplaAttitude[peopleTo.PeopleID] = Mathf.Clamp(peopleFrom.PeoplaAttitude[peopleTo.PeopleID], -100, 100);

		// TryLikePeople runs before the bubble and the break check. A single change can therefore
		// open friend, hate or love dialogs before any break-up is considered.
		TryLikePeople(peopleFrom, peopleTo);


		// Shows a Pos or Neg bubble over peopleFrom's slot when that person is in the party, so a
		// MainUI must exist in the scene whenever an in-party person's attitude changes.
		for (int i = 0; i < Getpeople().NowPeople.Count; i++)
		{
			int hero = i;
			if (Getpeople().NowPeople[hero].PeopleID == peopleFrom.PeopleID)
			{
				UnityEngine.Object.FindObjectOfType<MainUI>().ShowTalkBubble(Attitude > 0 ? "Pos" : "Neg", hero);
			}
		}
		

		// Only drops of three or more can end a couple. Changes of -1 and -2, such as the
		// short-separation drift in CheckLoveInDifferentPlace, never reach TryBreakLove; its -5
		// does.
		if (Attitude < -2)
		{
			TryBreakLove(peopleFrom, peopleTo);
		}

	}


	/// <summary>
	/// Shows a notice and returns false when the two are already a couple in either direction.
	/// </summary>
	private bool CheckLoveEffective(Personal peopleFrom, Personal peopleTo)
	{
		if (peopleFrom.Couple == peopleTo.PeopleID || peopleTo.Couple == peopleFrom.PeopleID)
		{
			MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
				new DialogWindowUI.DialogWindowUIArg(
					"Common_Favorability",
					Localization.Instance.GetText("PeopleManager_IsCP"),
					null,
					"Common_Confirm",
					"Deny_No",
					() =>
					{

					}
					)
				);
			return false;
		}
		return true;
	}




	//尝试让两个人增进好感成为朋友
	private void TryLikePeople(Personal peopleFrom, Personal peopleTo)
	{
		if (peopleFrom.PeopleID == peopleTo.PeopleID)
		{
			return;
		}
		// With ints, Random.Range excludes the upper bound, so Pos is 40..99 and Neg 10..59.
		// Friendship needs an attitude above 40 and always triggers at 100. Hate needs one below
		// -10 and always triggers at -60 or lower.
		int Pos = UnityEngine.Random.Range(40, 100);
		int Neg = UnityEngine.Random.Range(10, 60);
		if (Pos < Mathf.Abs(peopleFrom.PeoplaAttitude[peopleTo.PeopleID]) && (peopleFrom.PeoplaAttitude[peopleTo.PeopleID] > 0))
		{
			// This runs before the friend check, so a pair already liking each other gets a new
			// love attempt on every further rise. Poss for that attempt is the current attitude.
			LikeToLovePeopleCheck(peopleFrom, peopleTo);
			if (!peopleFrom.LikeExperience.MeetPeople.Contains(peopleTo.PeopleID))
			{
				// When the player is either side and has not refused the other, a three-button
				// dialog decides. Try, Never (stored in RejectedPeople so the question stops), or
				// not now. Pairs without the player become friends with no prompt.
				if (peopleFrom.IsYou && !peopleFrom.RejectedPeople.Contains(peopleTo.PeopleID))
				{
					if (!peopleFrom.LikeExperience.MeetPeople.Contains(peopleTo.PeopleID))
					{
						System.Collections.Generic.List<string> texts = new System.Collections.Generic.List<string>() { Localization.Instance.GetText("Key_Try"), Localization.Instance.GetText("Key_Never"), Localization.Instance.GetText("Key_CurrentlyNo") };
						System.Collections.Generic.List<System.Action> actions = new System.Collections.Generic.List<System.Action>()
						{
							() =>
							{
								if (CheckLoveEffective(peopleFrom,peopleTo))
								{
									LikePeople(peopleFrom, peopleTo);
								}
							}
							,
							() =>
							{
								if (!peopleFrom.RejectedPeople.Contains(peopleTo.PeopleID))
								{
									peopleFrom.RejectedPeople.Add(peopleTo.PeopleID);
								}
							}
							,
							() =>
							{
								//none
							},
						};
						MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
						new DialogWindowUI.DialogWindowUIArg(
							"Common_Favorability",
							string.Format(Localization.Instance.GetText("PeopleManager_TryFriend"), peopleFrom.Name, peopleTo.Name),
							null,
							texts,
							actions
							)
						);
					}
				}
				else if (peopleTo.IsYou && !peopleTo.RejectedPeople.Contains(peopleFrom.PeopleID))
				{
					if (!peopleFrom.LikeExperience.MeetPeople.Contains(peopleTo.PeopleID))
					{
						System.Collections.Generic.List<string> texts = new System.Collections.Generic.List<string>() { Localization.Instance.GetText("Key_Try"), Localization.Instance.GetText("Key_Never"), Localization.Instance.GetText("Key_CurrentlyNo") };
						System.Collections.Generic.List<System.Action> actions = new System.Collections.Generic.List<System.Action>()
						{
							() =>
							{
								if (CheckLoveEffective(peopleFrom,peopleTo))
								{
									LikePeople(peopleFrom, peopleTo);
								}
							}
							,
							() =>
							{
								if (!peopleTo.RejectedPeople.Contains(peopleFrom.PeopleID))
								{
									peopleTo.RejectedPeople.Add(peopleFrom.PeopleID);
								}
							}
							,
							() =>
							{
								//none
							},
						};
						MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
						new DialogWindowUI.DialogWindowUIArg(
							"Common_Favorability",
							string.Format(Localization.Instance.GetText("PeopleManager_TryFriend2"), peopleFrom.Name, peopleTo.Name),
							null,
							texts,
							actions
							)
						);
					}
				}
				else
				{
					LikePeople(peopleFrom, peopleTo);
				}
			}
		}
		// Hate has no refusal list. Declining the dialog stores nothing, so the question can
		// return on the next negative change.
		if (Neg < Mathf.Abs(peopleFrom.PeoplaAttitude[peopleTo.PeopleID]) && (peopleFrom.PeoplaAttitude[peopleTo.PeopleID] < 0) && !peopleFrom.HateExperience.MeetPeople.Contains(peopleTo.PeopleID))
		{
			if (peopleFrom.IsYou)
			{
				if (!peopleFrom.HateExperience.MeetPeople.Contains(peopleTo.PeopleID))
				{
					MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
						new DialogWindowUI.DialogWindowUIArg(
							"Common_Favorability",
							string.Format(Localization.Instance.GetText("PeopleManager_TryHate"), peopleFrom.Name, peopleTo.Name),
							null,
							"Common_Confirm",
							"Deny_No",
							() =>
							{
								HatePeople(peopleFrom,peopleTo);
							}
							)
						);
				}
			}
			else
			{
				HatePeople(peopleFrom, peopleTo);
			}
		}

	}
	

	private void LikePeople(Personal peopleFrom, Personal peopleTo)
	{
		// Checked again because a dialog callback may run after later changes. Accepting once the
		// attitude is no longer positive does nothing.
		if (peopleFrom.PeoplaAttitude[peopleTo.PeopleID] > 0)
		{
			// Hate is lifted first and friendship needs a second trigger, so going from hated to
			// friend takes two passes.
			if (peopleFrom.HateExperience.MeetPeople.Contains(peopleTo.PeopleID))
			{
				Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_LessHate"), peopleFrom.Name, peopleTo.Name)), true);
				peopleFrom.HateExperience.MeetPeople.Remove(peopleTo.PeopleID);
				return;
			}
			Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_BeFriend"), peopleFrom.Name, peopleTo.Name)), true);
			peopleFrom.LikeExperience.MeetPeople.Add(peopleTo.PeopleID);
		}
	}
	/// <summary>
	/// Love is tried only when both already like each other and CanLovePeople agrees; Poss is the
	/// absolute attitude.
	/// </summary>
	private void LikeToLovePeopleCheck(Personal peopleFrom, Personal peopleTo)//尝试让两个人从喜欢变成喜爱的关系
	{

		if (peopleFrom.LikeExperience.MeetPeople.Contains(peopleTo.PeopleID))
		{
			if (peopleTo.LikeExperience.MeetPeople.Contains(peopleFrom.PeopleID) && CanLovePeople(peopleFrom, peopleTo))
			{
				TryLovePeople(peopleFrom, peopleTo, Mathf.Abs(peopleFrom.PeoplaAttitude[peopleTo.PeopleID]));
			}
		}
		else
		{
			return;
		}
	}

	private void HatePeople(Personal peopleFrom,Personal peopleTo)
	{
		if (peopleFrom.PeoplaAttitude[peopleTo.PeopleID] < 0)
		{
			if (peopleFrom.HateExperience.MeetPeople.Contains(peopleTo.PeopleID))
			{
				return;
			}
			// A friend who falls below zero is only dropped from the like list; becoming hated
			// needs a further trigger.
			if (peopleFrom.LikeExperience.MeetPeople.Contains(peopleTo.PeopleID))
			{
				for (int i = 0; i < peopleFrom.LikeExperience.MeetPeople.Count; i++)
				{
					if (peopleFrom.LikeExperience.MeetPeople[i] == peopleTo.PeopleID)
					{
						peopleFrom.LikeExperience.MeetPeople.RemoveAt(i);
					}
				}
				Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_NoMoreFriend") , peopleFrom.Name, peopleTo.Name)), true);
				return;
			}
			Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_StartHate"), peopleFrom.Name, peopleTo.Name)), true);
			peopleFrom.HateExperience.MeetPeople.Add(peopleTo.PeopleID);
		}
		
	}

	private bool CanLovePeople(Personal peopleFrom, Personal peopleTo, bool IgnoreLike = false)
	{
		// When anyone in the party has status 21, only pairs where one of the two has it may
		// become a couple.
		if (TeamHasStatus(21) && !peopleFrom.characterEffect.SpecialEffect.status.Contains(21) && !peopleTo.characterEffect.SpecialEffect.status.Contains(21))
		{
			return false;
		}
		// PeopleID 0 never takes part in a couple. The same rule appears in TryBreakLove,
		// ForceBreakLove and TryMakeLove.
		if (peopleTo.PeopleID == 0 || peopleFrom.PeopleID == 0 || peopleTo.Couple == peopleFrom.PeopleID || peopleFrom.Couple == peopleTo.PeopleID)
		{
			return false;
		}
		if (peopleFrom.characterEffect.SpecialEffect.status.Contains(23) || peopleTo.characterEffect.SpecialEffect.status.Contains(23))
		{
			return false;
		}

		if (!CheckGenderEffettive(peopleFrom, peopleTo))
		{
			return false;
		}
		if (!IgnoreLike)
		{
			// Love needs mutual friendship unless IgnoreLike is set. In that case the
			// out-parameter TryLovePeople adds the missing like entries on success.
			if (!peopleFrom.LikeExperience.MeetPeople.Contains(peopleTo.PeopleID) || !peopleTo.LikeExperience.MeetPeople.Contains(peopleFrom.PeopleID))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Asks the player first when the player is one of the two, showing Poss in the proposal text;
	/// the roll itself happens in the overload below.
	/// </summary>
	private void TryLovePeople(Personal peopleFrom, Personal peopleTo, int Poss, bool IgnoreLike = false)//IgnoreLike用于GM指令
	{
		if (peopleFrom.IsYou && !peopleFrom.RejectedPeople.Contains(peopleTo.PeopleID))
		{
			// With the player involved and Poss 1 or less, nothing happens at all. Pairs without
			// the player still roll in the overload below.
			if (Poss > 1)
			{
				System.Collections.Generic.List<string> texts = new System.Collections.Generic.List<string>() { Localization.Instance.GetText("Key_Try"), Localization.Instance.GetText("Key_Never"), Localization.Instance.GetText("Key_CurrentlyNo") };
				System.Collections.Generic.List<System.Action> actions = new System.Collections.Generic.List<System.Action>()
				{
					() =>
					{
						string Reason;
						TryLovePeople(peopleFrom, peopleTo, Poss,IgnoreLike,out Reason);
						if(Reason != "")
                        {
							MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
							new DialogWindowUI.DialogWindowUIArg(
								"Common_Inform",
								Reason,
								null,
								"Confirm_ZhiDaoLe",
								() =>
								{

								}
								)
							);
						}
					}
					,
					() =>
					{
						if (!peopleFrom.RejectedPeople.Contains(peopleTo.PeopleID))
						{
							peopleFrom.RejectedPeople.Add(peopleTo.PeopleID);
						}
					}
					,
					() =>
					{
						//none
					},
				};
				MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
				new DialogWindowUI.DialogWindowUIArg(
					"Common_Favorability",
					string.Format(Localization.Instance.GetText("PeopleManager_ShowLove"), peopleFrom.Name, peopleTo.Name, Poss),
					null,
					texts,
					actions
					)
				);
			}
		}
		else if (peopleTo.IsYou && !peopleTo.RejectedPeople.Contains(peopleFrom.PeopleID))
		{
			if (Poss > 1)
			{
				System.Collections.Generic.List<string> texts = new System.Collections.Generic.List<string>() { Localization.Instance.GetText("Key_Try"), Localization.Instance.GetText("Key_Never"), Localization.Instance.GetText("Key_CurrentlyNo") };
				System.Collections.Generic.List<System.Action> actions = new System.Collections.Generic.List<System.Action>()
				{
					() =>
					{
						string Reason;
						TryLovePeople(peopleFrom, peopleTo, Poss, IgnoreLike,out Reason);
						if (Reason != "")
						{
							MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
							new DialogWindowUI.DialogWindowUIArg(
								"Common_Inform",
								Reason,
								null,
								"Confirm_ZhiDaoLe",
								() =>
								{

								}
								)
							);
						}
					}
					,
					() =>
					{
						if (!peopleTo.RejectedPeople.Contains(peopleFrom.PeopleID))
						{
							peopleTo.RejectedPeople.Add(peopleFrom.PeopleID);
						}
					}
					,
					() =>
					{
						//none

					},
				};
				MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
				new DialogWindowUI.DialogWindowUIArg(
					"Common_Favorability",
					string.Format(Localization.Instance.GetText("PeopleManager_ShowLove"), peopleFrom.Name, peopleTo.Name, Poss),
					null,
					texts,
					actions
					)
				);
			}
		}
		else
		{
			string tmp;
			TryLovePeople(peopleFrom, peopleTo, Poss, IgnoreLike,out tmp);
		}
	}

	/// <summary>
	/// Does the actual roll. Reason stays empty on success and on the same-moment return. It holds
	/// a localized message when the charm roll or a loyalty roll fails.
	/// </summary>
	private void TryLovePeople(Personal peopleFrom, Personal peopleTo, int Poss, bool IgnoreLike, out string Reason)
	{
		Reason = "";
		// Rand is 25..99, and success needs Rand at most Poss plus the two love bonuses. With zero
		// bonuses, Poss 100 always passes and Poss 24 or less always fails. Poss 60 passes for 36
		// of the 75 rolls.
		int Rand = UnityEngine.Random.Range(25, 100);
		// The bonuses depend on who has less charm. When peopleFrom's charm is lower, peopleTo's
		// LoveSelf and peopleFrom's LoveOthers apply; otherwise, ties included, the mirrored pair
		// applies.
		if (peopleFrom.Charm < peopleTo.Charm)
		{
			if (Rand > Poss + peopleTo.characterEffect.SpecialEffect.LoveSelf + peopleFrom.characterEffect.SpecialEffect.LoveOthers)
			{
				//后者魅力更高，无法让对方有好感，不能成为情侣   
				Reason = string.Format(Localization.Instance.GetText("PeopleManager_LackCharm"), peopleFrom.Name);
				return;
			}
		}
		else
		{
			if (Rand > Poss + peopleFrom.characterEffect.SpecialEffect.LoveSelf + peopleTo.characterEffect.SpecialEffect.LoveOthers)
			{
				//对方没有意愿，不能成为情侣 
				Reason = string.Format(Localization.Instance.GetText("PeopleManager_NoInterest"), peopleTo.Name);
				return;
			}
		}
		// IgnoreLike makes the pair friends in both directions once the roll passes, so later love
		// checks see the mutual like.
		if (IgnoreLike)
		{
			if (!peopleFrom.LikeExperience.MeetPeople.Contains(peopleTo.PeopleID))
			{
				peopleFrom.LikeExperience.MeetPeople.Add(peopleTo.PeopleID);
			}
			if (!peopleTo.LikeExperience.MeetPeople.Contains(peopleFrom.PeopleID))
			{
				peopleTo.LikeExperience.MeetPeople.Add(peopleFrom.PeopleID);
			}
		}


		//两人可以成为情侣
		//情侣的处理规则：如果A是B的现任情侣，那么A要想成为C的情侣需要对B进行背叛，背叛会有好感度惩罚；如果B是C的现任情侣，则B对A的好感为负数；如果AB两人已经忽视，则也是负面惩罚
		if (peopleFrom.Couple != 0)//对A进行背叛
		{
			// A roll in -50..49 below Loyalty blocks the betrayal. Loyalty 0 fails half the time,
			// 50 or more always, -50 or less never.
			if (UnityEngine.Random.Range(-50, 50) < peopleFrom.characterEffect.SpecialEffect.Loyalty)
			{
				Reason = string.Format(Localization.Instance.GetText("PeopleManager_FailLoyalty"), peopleFrom.Name);
				return;
			}
			if (peopleTo.CoupleTime == GameMgr.Get<IGameTimer>().GetNow() || peopleFrom.CoupleTime == GameMgr.Get<IGameTimer>().GetNow())
			{
				//一次宴会内新成为情侣，不能被分手，不先判断的话会造成自己跟自己抱抱的结果
				return;
			}
			// If the old partner is in the party, both lose 20 towards each other. Otherwise the
			// leaver drops 100 and the old partner 20. When peopleTo is the old partner, no
			// penalty applies.
			bool HaveDone = false;
			Personal couple = GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleFrom.Couple);
			for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; i++)
			{
				if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].PeopleID == couple.PeopleID)
				{
					if (peopleTo.PeopleID != couple.PeopleID)
					{
						ChangePeopleToPeopleAttitute(peopleFrom, couple, -20);
						ChangePeopleToPeopleAttitute(couple, peopleFrom, -20);
						HaveDone = true;
						// The first button adds the pair to the ignore list. After that the same
						// notice arrives only as a hint.
						if (!CheckCPInIgnoreList(peopleFrom.PeopleID, couple.PeopleID))
						{
							MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
							new DialogWindowUI.DialogWindowUIArg(
								"Common_Favorability",
								string.Format(Localization.Instance.GetText("PeopleManager_Gotcha"), peopleFrom.Name, peopleTo.Name, couple.Name),
								null,
								"Key_LetemBe",
								"Key_ThatIsIt",
								() =>
								{
									TryAddToIgnoreCP(peopleFrom.PeopleID, couple.PeopleID);
								}
								)
							);
						}
						else
						{
							Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_Gotcha"), peopleFrom.Name, peopleTo.Name, couple.Name)), true);
						}
					}
				}
			}
			if (!HaveDone)//并非该成员的私情
			{
				if (peopleTo.PeopleID != couple.PeopleID)
				{
					ChangePeopleToPeopleAttitute(peopleFrom, couple, -100);
					ChangePeopleToPeopleAttitute(couple, peopleFrom, -20);
					if (!CheckCPInIgnoreList(peopleFrom.PeopleID, couple.PeopleID))
					{
						MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
						new DialogWindowUI.DialogWindowUIArg(
							"Common_Favorability",
							string.Format(Localization.Instance.GetText("PeopleManager_Abandon"), peopleFrom.Name, peopleTo.Name, couple.Name, couple.Name),
							null,
							"Key_LetemBe",
							"Key_ThatIsIt",
							() =>
							{
								TryAddToIgnoreCP(peopleFrom.PeopleID, couple.PeopleID);
							}
							)
						);
					}
					else
					{
						Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_Abandon"),peopleFrom.Name, peopleTo.Name, couple.Name, couple.Name)), true);
					}
				}
			}
			// The -20 or -100 penalties above reach TryBreakLove. That clears Couple on both sides
			// only when an attitude between the old pair ends below zero. If it stays at zero or
			// above, this return keeps the old couple and the new one is not formed.
			if (peopleFrom.Couple != 0)
			{
				return;//后注:此条件触发即代表玩家选择对原先的情侣不忠，所以玩家强制同时进行忠诚与不忠，此处是让AI不进行联姻通知。
			}
		}

		if (peopleTo.Couple != 0)//对方进行背叛
		{
			if (UnityEngine.Random.Range(-50, 50) < peopleTo.characterEffect.SpecialEffect.Loyalty)
			{
				Reason = string.Format(Localization.Instance.GetText("PeopleManager_FailLoyalty"), peopleTo.Name);
				return;
			}
			bool HaveDone = false;
			// If peopleTo's old partner is in the party, peopleFrom and that partner each lose 40.
			// When the partner is away, peopleTo and the partner take -100 and -20 instead. Only
			// that path checks the same-moment guard.
			Personal couple = GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleTo.Couple);
			for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; i++)
			{
				if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].PeopleID == couple.PeopleID)
				{
					ChangePeopleToPeopleAttitute(peopleFrom, couple, -40);
					ChangePeopleToPeopleAttitute(couple, peopleFrom, -40);
					HaveDone = true;
					if (!CheckCPInIgnoreList(peopleFrom.PeopleID, couple.PeopleID))
					{
						MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
						new DialogWindowUI.DialogWindowUIArg(
							"Common_Favorability",
							string.Format(Localization.Instance.GetText("PeopleManager_OhNo"), peopleTo.Name, peopleFrom.Name, couple.Name, couple.Name),
							null,
							"Key_LetemBe",
							"Key_ThatIsIt",
							() =>
							{
								TryAddToIgnoreCP(peopleFrom.PeopleID, couple.PeopleID);
							}
							)
						);
					}
					else
					{
						Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_OhNo"),peopleTo.Name, peopleFrom.Name, couple.Name, couple.Name)), true);
					}
				}
			}
			if (!HaveDone)
			{
				if (peopleTo.CoupleTime == GameMgr.Get<IGameTimer>().GetNow() || peopleFrom.CoupleTime == GameMgr.Get<IGameTimer>().GetNow())
				{
					//一次宴会内新成为情侣，不能被分手，不先判断的话会造成自己跟自己抱抱的结果
					return;
				}
				ChangePeopleToPeopleAttitute(peopleTo, couple, -100);
				ChangePeopleToPeopleAttitute(couple, peopleTo, -20);

				if (!CheckCPInIgnoreList(peopleFrom.PeopleID, couple.PeopleID))
				{
					MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
					new DialogWindowUI.DialogWindowUIArg(
						"Common_Favorability",
						string.Format(Localization.Instance.GetText("PeopleManager_Abandon1"), peopleFrom.Name, peopleTo.Name, peopleTo.Name, couple.Name, couple.Name),
						null,
						"Key_LetemBe",
						"Key_ThatIsIt",
						() =>
						{
							TryAddToIgnoreCP(peopleFrom.PeopleID, couple.PeopleID);
						}
						)
					);
				}
				else
				{
					Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Localization.Instance.GetText("PeopleManager_Abandon1"), peopleFrom.Name, peopleTo.Name, peopleTo.Name, couple.Name, couple.Name)), true);
				}
			}
			// As above, the new pair forms only if the penalties made TryBreakLove clear
			// peopleTo's old couple.
			if (peopleTo.Couple != 0)
			{
				return;
			}
		}

		// Both sides get the same timestamp. TryBreakLove and the betrayal branches compare it
		// with the current time, which stops a new couple being split within the same moment.
		peopleFrom.Couple = peopleTo.PeopleID;
		peopleTo.Couple = peopleFrom.PeopleID;
		peopleFrom.CoupleTime = GameMgr.Get<IGameTimer>().GetNow();
		peopleTo.CoupleTime = GameMgr.Get<IGameTimer>().GetNow();
		MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
			new DialogWindowUI.DialogWindowUIArg(
				"Common_Inform",
				string.Format(Localization.Instance.GetText("PeopleManager_Together"), IgnoreLike ? Localization.Instance.GetText("Key_LoveFirst") : Localization.Instance.GetText("Key_LoveTime"), peopleFrom.Name, peopleTo.Name),
				null,
				"Confirm_ZhiDaoLe",
				() =>
				{

				}
				)
				);

	}

	/// <summary>
	/// Pairs the first two singles that CanLovePeople allows while ignoring friendship. Poss 100
	/// passes the charm roll unless the love bonuses are negative. Returns true after one attempt.
	/// </summary>
	public bool PeopleLove_Debug()
	{
		if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople.Count >= 2)
		{
			foreach (var personFrom in MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople)
			{
				if (personFrom.Couple == 0)
				{
					foreach (var personTo in MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople)
					{
						if (personTo.Couple == 0)
						{
							if (personTo.PeopleID != personFrom.PeopleID)
							{
								if (CanLovePeople(personFrom, personTo, true))
								{
									string tmp;
									TryLovePeople(personFrom, personTo, 100, true,out tmp);
									return true;
								}
							}
						}
					}
				}
			}
		}
		return false;
	}


	/// <summary>
	/// Picks the first member with a partner; the couple is cleared only when the break-up dialog
	/// is confirmed.
	/// </summary>
	public bool PeopleBreakUp_Debug()
	{
		foreach (var personFrom in MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople)
		{
			if (personFrom.Couple != 0)
			{
				ForceBreakLove(personFrom, GameMgr.Get<IPeopleManager>().GetPeopleByID(personFrom.Couple));
				return true;
			}
		}
		return false;
	}

	public void PeopleChangeGender_Debug(Personal person)
	{
		// Any Gender other than 1 becomes 1.
		person.Gender = person.Gender == 1 ? 0 : 1;
		string tmp = person.Gender == 1 ? "男性" : "女性";
		MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
			new DialogWindowUI.DialogWindowUIArg(
				"Common_Inform",
				"将角色 " + person.Name + " 的性别变更为 " + tmp,
				null,
				"Confirm_ZhiDaoLe",
				() =>
				{

				}
				)
				);
	}

	public bool CheckCPInIgnoreList(int peopleID, int coupleID)
	{
		CP cp = new CP(peopleID, coupleID);
		return CheckCPInIgnoreList(cp);
	}

	/// <summary>
	/// A null list means nothing is ignored.
	/// </summary>
	public bool CheckCPInIgnoreList(CP _cp)
	{
		if (Peoples.ignoreCouple != null)
		{
			foreach(var cp in Peoples.ignoreCouple)
            {
				if (_cp == cp)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Creates the list on first use and skips duplicates; the overload below does the same.
	/// </summary>
	public void TryAddToIgnoreCP(int id, int coupleId)
	{
		if (Peoples.ignoreCouple == null)
		{
			Peoples.ignoreCouple = new System.Collections.Generic.List<CP>();
		}
		bool CheckAbandonCP = true;
		CP _cp = new CP(id, coupleId);
		foreach (CP cp in Peoples.ignoreCouple)
		{
			if (_cp == cp)
			{
				CheckAbandonCP = false;
			}
		}
		if (CheckAbandonCP)
		{
			Peoples.ignoreCouple.Add(_cp);
			Debug.Log("成功添加需要忽视的CP");
		}
		else
		{
			Debug.Log("已经添加过该CP");
		}
	}

	public void TryAddToIgnoreCP(CP _cp)
	{
		if (Peoples.ignoreCouple == null)
		{
			Peoples.ignoreCouple = new System.Collections.Generic.List<CP>();
		}
		bool CheckAbandonCP = true;
		foreach (CP cp in Peoples.ignoreCouple)
		{
			if (_cp == cp)
			{
				CheckAbandonCP = false;
			}
		}
		if (CheckAbandonCP)
		{
			Peoples.ignoreCouple.Add(_cp);
			Debug.Log("成功添加需要忽视的CP");
		}
		else
		{
			Debug.Log("已经添加过该CP");
		}
	}


	/// <summary>
	/// PeopleID 0 is never part of a break-up.
	/// </summary>
	private void TryBreakLove(Personal peopleFrom, Personal peopleTo)
	{
		if (peopleTo.PeopleID == 0 || peopleFrom.PeopleID == 0)
		{
			return;
		}
		if (peopleTo.CoupleTime == GameMgr.Get<IGameTimer>().GetNow() || peopleFrom.CoupleTime == GameMgr.Get<IGameTimer>().GetNow())
		{
			//一次宴会内新成为情侣，不能被分手，不先判断的话会造成自己跟自己抱抱的结果
			return;
		}
		// Both keys exist here because ChangePeopleToPeopleAttitute adds both directions before it
		// calls this method. A call from elsewhere without those entries makes these lookups
		// throw.
		if (peopleFrom.PeoplaAttitude[peopleTo.PeopleID] < 0 || peopleTo.PeoplaAttitude[peopleFrom.PeopleID] < 0)
		{
			if (peopleFrom.Couple == peopleTo.PeopleID && peopleTo.Couple == peopleFrom.PeopleID)
			{
				MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
				new DialogWindowUI.DialogWindowUIArg(
					"Common_Inform",
					string.Format(Localization.Instance.GetText("PeopleManager_BrokeUp"), peopleFrom.Name, peopleTo.Name),
					null,
					"Common_Confirm",
					() =>
					{
						ChangePeopleToPeopleAttitute(peopleFrom, peopleTo, -100);
						ChangePeopleToPeopleAttitute(peopleTo, peopleFrom, -100);
					}
					)
				);
				// Couple is cleared at once, before the dialog is confirmed; only the extra -100
				// in both directions waits for the button. Those nested calls come back here but
				// find Couple already zero.
				peopleFrom.Couple = 0;
				peopleTo.Couple = 0;
			}
		}
	}

	/// <summary>
	/// Couple is cleared only in the confirm callback, so the pair stays a couple until then;
	/// attitudes do not change.
	/// </summary>
	public void ForceBreakLove(Personal peopleFrom, Personal peopleTo)
	{
		if (peopleTo.PeopleID == 0 || peopleFrom.PeopleID == 0)
		{
			return;
		}
		MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
			new DialogWindowUI.DialogWindowUIArg(
				"Common_Inform",
				Localization.Instance.Format("PeopleManager_BrokeUp", peopleFrom.Name, peopleTo.Name),
				null,
				"Common_Confirm",
					() =>
					{
						peopleFrom.Couple = 0;
						peopleTo.Couple = 0;
					}
				)
				);
	}

	/// <summary>
	/// Sets the first-meeting attitude from buffs. Each pair of buffs in the same group (group -1
	/// excluded) counts as shared when their Positive values have the same sign. Otherwise,
	/// including when either value is zero, it counts as contrasting.
	/// </summary>
	public void PeopleFirstAttitude(Personal peopleFrom, Personal peopleTo, bool Hint = false)
	{
		System.Collections.Generic.Dictionary<string, string> PosComb = new System.Collections.Generic.Dictionary<string, string>();
		System.Collections.Generic.Dictionary<string, string> NegComb = new System.Collections.Generic.Dictionary<string, string>();

		foreach (string key1 in peopleFrom.PeopleBuff.Keys)
		{
			foreach (string key2 in peopleTo.PeopleBuff.Keys)
			{
				if (peopleTo.PeopleBuff[key2].Group == peopleFrom.PeopleBuff[key1].Group && peopleTo.PeopleBuff[key2].Group != -1)
				{
					if (peopleTo.PeopleBuff[key2].Positive * peopleFrom.PeopleBuff[key1].Positive > 0)
					{
						PosComb.Add(peopleTo.PeopleBuff[key2].Name, peopleFrom.PeopleBuff[key1].Name);
					}
					else
					{
						NegComb.Add(peopleTo.PeopleBuff[key2].Name, peopleFrom.PeopleBuff[key1].Name);
					}
				}
			}
		}



		string Poss = "";
		string Negs = "";

		foreach (string t in PosComb.Keys)
		{
			Poss += PosComb[t] + Localization.Instance.GetText("Common_Comma") + t + "; ";
		}
		foreach (string t in NegComb.Keys)
		{
			// Contrasting buff names of peopleTo show as ??? unless KnowPeople succeeds for
			// peopleTo's Attention.
			Negs += NegComb[t] + Localization.Instance.GetText("Common_Comma") + ( GameMgr.Get<ICityPeopleManager>().KnowPeople(0.75f, peopleTo.Attention) ? t : "???" ) + "; ";
		}
		// Example: two shared pairs and one contrasting, with peopleTo's Charm 3 and CharmPlus 0,
		// give PosF = 40 + 6 = 46 and NegF = -15 + 3 = -12. Both directions use peopleTo's charm.
		int PosF = GetFinalAttitude(PosComb.Count * 20, peopleTo);
		int NegF = GetFinalAttitude(-NegComb.Count * 15, peopleTo);
		// Each direction adds the viewer's own LoveSelf plus the other's LoveOthers.
		int Found = peopleFrom.characterEffect.SpecialEffect.LoveSelf + peopleTo.characterEffect.SpecialEffect.LoveOthers;
		int Found2 = peopleFrom.characterEffect.SpecialEffect.LoveOthers + peopleTo.characterEffect.SpecialEffect.LoveSelf;

		// The blank line goes in only when both parts have text. With no matches FinalText is
		// empty, and no dialog opens even when Hint is set.
		string FinalText = (PosComb.Count > 0 ? Localization.Instance.Format("PeopleManager_SameAttitude", Poss, peopleFrom.Name, peopleTo.Name, string.Format("{0}", PosF)) : "") + (PosComb.Count > 0 && NegComb.Count > 0 ? "\n\n" : "") + (NegComb.Count > 0 ? Localization.Instance.Format("PeopleManager_ConAttitude", Negs, peopleFrom.Name, peopleTo.Name, string.Format("{0}", NegF)) : "");

		if (Hint)
		{
			if (FinalText != "")
			{
				MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
					new DialogWindowUI.DialogWindowUIArg(
						"Common_Inform",
						FinalText,
						null,
						"Confirm_ZhiDaoLe",
						() =>
						{

						}
						,
						highlight: DialogWindowUI.DialogWindowUIArg.EHighlight.People
						)
					);
			}
		}
		// These changes apply whether or not the dialog was shown.
		ChangePeopleToPeopleAttitute(peopleFrom, peopleTo, PosF + NegF + Found);
		ChangePeopleToPeopleAttitute(peopleTo, peopleFrom, PosF + NegF + Found2);
		if (CanLovePeople(peopleFrom, peopleTo, true))
		{
			// Poss is PosF + NegF and can be zero or negative. The player is then not asked, and
			// other pairs fail the charm roll unless the love bonuses make up the difference.
			TryLovePeople(peopleFrom, peopleTo, PosF + NegF, true);
		}

	}

	/// <summary>
	/// pTo can be comforted at most once per 300 minutes of game time, stamped only when the result
	/// dialog is confirmed. Both PeoplaAttitude entries between the two must exist, since they are
	/// read without a check.
	/// </summary>
	public void CalmPeople(Personal pFrom, Personal pTo)
	{
		// 36, or 54 with status 17 (36 × 1.5).
		int TalkMood = TalkBaseMood;
		if (pFrom.characterEffect.SpecialEffect.status.Contains(17))
		{
			TalkMood = (int)(TalkMood * 1.5f);
		}
		if ((GameMgr.Get<IGameTimer>().GetNow() - pTo.CalmTime).TotalMinutes < 300)
		{
			MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
				new DialogWindowUI.DialogWindowUIArg(
					"Common_Comfort",
					Localization.Instance.GetText("PeopleManager_JustComfort"),
					null,
					"Common_Confirm",
					() =>
					{

					}
					)
				);
		}
		else
		{
			string Text = "";
			int Rand = UnityEngine.Random.Range(0, 100);
			System.Action action = () =>
			{

			};
			// Branches run in order: a grudge from pFrom wins over one from pTo, and any grudge
			// wins over friendship. The backfire chance equals the grudge. Attitude -30 backfires
			// on 30 of 100 rolls, and -100 always does.
			if (pFrom.PeoplaAttitude[pTo.PeopleID] < 0)
			{
				if (Mathf.Abs(pFrom.PeoplaAttitude[pTo.PeopleID]) > Rand)
				{
					Text = string.Format(Localization.Instance.GetText("PeopleManager_BadComfort"), pFrom.Name, pTo.Name, pFrom.Name, pTo.Name);
					action = () =>
					{
						ChangePeopleToPeopleAttitute(pTo, pFrom, GetFinalAttitude(-20, pFrom));
						ChangePeopleToPeopleAttitute(pFrom, pTo, GetFinalAttitude(-20, pTo));
						pFrom.Mood -= TalkMood * 3;
						pTo.Mood += TalkMood * 3;
					};
				}
				else
				{
					Text = string.Format(Localization.Instance.GetText("PeopleManager_NotComfort"), pFrom.Name, pTo.Name);
					action = () =>
					{
						ChangePeopleToPeopleAttitute(pTo, pFrom, GetFinalAttitude(10, pFrom));
						ChangePeopleToPeopleAttitute(pFrom, pTo, GetFinalAttitude(10, pTo));
						pTo.Mood -= TalkMood;
					};
				}
			}
			else if (pTo.PeoplaAttitude[pFrom.PeopleID] < 0)
			{
				if (Mathf.Abs(pTo.PeoplaAttitude[pFrom.PeopleID]) > Rand)
				{
					Text = string.Format(Localization.Instance.GetText("PeopleManager_ComfortToFight"), pTo.Name, pFrom.Name, pTo.Name, pFrom.Name);
					action = () =>
					{
						ChangePeopleToPeopleAttitute(pTo, pFrom, GetFinalAttitude(-20, pFrom));
						ChangePeopleToPeopleAttitute(pFrom, pTo, GetFinalAttitude(-20, pTo));
						pFrom.Mood += TalkMood;
						pTo.Mood -= TalkMood;
					};
				}
				else
				{
					Text = string.Format(Localization.Instance.GetText("PeopleManager_NotComfort"), pTo.Name, pFrom.Name);
					action = () =>
					{
						ChangePeopleToPeopleAttitute(pTo, pFrom, GetFinalAttitude(10, pFrom));
						ChangePeopleToPeopleAttitute(pFrom, pTo, GetFinalAttitude(10, pTo));
						pTo.Mood -= TalkMood;
					};
				}
			}
			else if (pFrom.LikeExperience.MeetPeople.Contains(pTo.PeopleID))
			{
				Text = string.Format(Localization.Instance.GetText("PeopleManager_LikeBeComfort"), pFrom.Name, pTo.Name, pTo.Name, pFrom.Name);
				action = () =>
				{
					ChangePeopleToPeopleAttitute(pFrom, pTo, -10);
					pTo.Mood -= TalkMood;
				};
			}
			else if (pTo.LikeExperience.MeetPeople.Contains(pFrom.PeopleID))
			{
				Text = string.Format(Localization.Instance.GetText("PeopleManager_LikeToComfort"), pTo.Name, pFrom.Name, pTo.Name, pFrom.Name);
				action = () =>
				{
					pTo.Mood -= TalkMood * 2;
					pFrom.Mood += TalkMood;
				};
			}
			else
			{
				Text = string.Format(Localization.Instance.GetText("PeopleManager_GoodComfort"), pTo.Name, pFrom.Name);
				action = () =>
				{
					ChangePeopleToPeopleAttitute(pTo, pFrom, 5);
					ChangePeopleToPeopleAttitute(pFrom, pTo, 5);
					pTo.Mood -= TalkMood;
					pFrom.Mood += TalkMood;
				};
			}
			MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
				new DialogWindowUI.DialogWindowUIArg(
					"Common_Comfort",
					Text,
					null,
					"Common_Confirm",
					() =>
					{
						// Effects apply only on confirm, together with the cooldown stamp.
						action();
						pTo.CalmTime = GameMgr.Get<IGameTimer>().GetNow();
					}
					)
				);
		}
	}

	/// <summary>
	/// A member counts as paired when their Couple is in the party and no exclusion applies. Each
	/// is listed once even though the check runs per pair.
	/// </summary>
	public bool TryMakeLove()
	{
		System.Collections.Generic.List<int> hero = new System.Collections.Generic.List<int>();
		for (int i = 0; i < Getpeople().NowPeople.Count; i++)
		{
			for (int j = 0; j < Getpeople().NowPeople.Count; j++)
			{
				// Exclusions are the member's own Aptitude 3, buff "79" on either side, and
				// PeopleID 0 on either side.
				if (Getpeople().NowPeople[i].Couple == Getpeople().NowPeople[j].PeopleID && !hero.Contains(i) && Getpeople().NowPeople[i].Aptitude !=3 && !Getpeople().NowPeople[i].PeopleBuff.ContainsKey("79") && !Getpeople().NowPeople[j].PeopleBuff.ContainsKey("79") && Getpeople().NowPeople[i].PeopleID != 0 && Getpeople().NowPeople[j].PeopleID != 0)
				{
					hero.Add(i);
				}
			}
		}
		if (hero.Count <= 0)
		{
			MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
				new DialogWindowUI.DialogWindowUIArg(
					"Common_MakeLove",
					Localization.Instance.GetText("PeopleManager_LoveNoCP"),
					null,
					"Common_Confirm",
					() =>
					{

					}
					)
				);
			return false;
		}
		
		for (int i = 0; i < Getpeople().NowPeople.Count; i++)
		{
			// If any paired member's Fatigue is above a third of their maximum (above 30 when the
			// maximum is 90), nothing happens for anyone.
			if (hero.Contains(i) && Getpeople().NowPeople[i].Fatigue > HardCode.Get_People_Fatigue_Max(Getpeople().NowPeople[i]) / 3)
			{
				MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
					new DialogWindowUI.DialogWindowUIArg(
						"Common_MakeLove",
						Localization.Instance.GetText("PeopleManager_LoveNeedVita"),
						null,
						"Common_Confirm",
						() =>
						{

						}
						)
					);
				return false;
			}
		}


		System.Collections.Generic.List<string> LoveName = new System.Collections.Generic.List<string>();
		System.Collections.Generic.List<string> NoLoveName = new System.Collections.Generic.List<string>();
		string TalkText = "";
		for (int i = 0; i < Getpeople().NowPeople.Count; i++)
		{
			if (hero.Contains(i))
			{
				GameMgr.Get<IPeopleEvent>().RecoverMood(-(180 + Getpeople().NowPeople[i].characterEffect.SpecialEffect.LoveOthers), Getpeople().NowPeople[i].PeopleID, 4);
				// Fatigue is set, not lowered: maximum 100, LoveSelf 5 and HappyEffect 2 give 50 -
				// 5 + 2 = 47.
				Getpeople().NowPeople[i].Fatigue = (int)(HardCode.Get_People_Fatigue_Max(Getpeople().NowPeople[i]) * 0.5f) - Getpeople().NowPeople[i].characterEffect.SpecialEffect.LoveSelf + Getpeople().NowPeople[i].characterEffect.MoodEffect.HappyEffect;
				LoveName.Add(Getpeople().NowPeople[i].Name);
			}
			else
			{
				GameMgr.Get<IPeopleEvent>().RecoverMood(TalkBaseMood, Getpeople().NowPeople[i].PeopleID, 4);

				NoLoveName.Add(Getpeople().NowPeople[i].Name);
			}
		}
		// The charm rolls run only when every member is paired; otherwise the onlookers are named
		// instead.
		if (NoLoveName.Count == 0)
		{
			for (int i = 0; i < Getpeople().NowPeople.Count; i++)
			{
				// The pair's charm sum times 5 is the chance of a good result. Sum 10 goes bad on
				// rolls 51..99, 49 in 100, and a sum of 20 or more never does. Each pair is rolled
				// from both sides, once per member.
				if (UnityEngine.Random.Range(0, 100) > (Getpeople().NowPeople[i].Charm + GetPeopleByID(Getpeople().NowPeople[i].Couple).Charm) * 5)
				{
					ChangePeopleToPeopleAttitute(Getpeople().NowPeople[i], GetPeopleByID(Getpeople().NowPeople[i].Couple), GetFinalAttitude(-(Getpeople().NowPeople[i].Charm + GetPeopleByID(Getpeople().NowPeople[i].Couple).Charm), GetPeopleByID(Getpeople().NowPeople[i].Couple)));
					TalkText += Localization.Instance.Format("PeopleManager_LoveBadSex", Getpeople().NowPeople[i].Name, GetPeopleByID(Getpeople().NowPeople[i].Couple).Name);
				}

				if (!Getpeople().NowPeople[i].characterEffect.SpecialEffect.status.Contains(11) && GetPeopleByID(Getpeople().NowPeople[i].Couple).characterEffect.SpecialEffect.status.Contains(11))
				{
					GameMgr.Get<IBattleManager>().TryAffectPeople(Getpeople().NowPeople[i]);
				}
			}
		}
		else
		{
			TalkText += string.Format(Localization.Instance.GetText("PeopleManager_SeeSex"), GenerateNameListStr(NoLoveName));
		}
		string Text = string.Format(Localization.Instance.GetText("PeopleManager_SexFun"), GenerateNameListStr(LoveName), TalkText);
		MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
			new DialogWindowUI.DialogWindowUIArg(
				"Common_MakeLove",
				Text,
				null,
				"Common_Confirm",
				() =>
				{

				}
				)
			);
		// Joins names as "A, B and C": a separator after all but the last two, " and " before the
		// last, and nothing for a single name.
		string GenerateNameListStr(System.Collections.Generic.List<string> names)
        {
			string t = "";
			for (int i = 0; i < names.Count; i++)
			{
				t += names[i];
				if (i < names.Count - 2)
				{
					t += Localization.Instance.GetText("Common_Comma");
				}
				else if (i == names.Count - 2)
				{
					t += " and ";
				}
			}
			return t;
		}
		return true;
	}


	/// <summary>
	/// Lists party members whose attitude towards peopleID, and back, are both above 20. Each name
	/// is wrapped in colour tags and followed by the comma text.
	/// </summary>
	public bool TryGetOldFriend(int peopleID, out System.Collections.Generic.List<int> friendsID, out string friendsNameList)
	{
		bool ans = false;
		friendsID = new System.Collections.Generic.List<int>();
		friendsNameList = "";
		for (int i = 0; i < Getpeople().NowPeople.Count; i++)
		{
			if(Getpeople().NowPeople[i].PeoplaAttitude.ContainsKey(peopleID) && Getpeople().NowPeople[i].PeoplaAttitude[peopleID] > 20 && GetPeopleByID(peopleID).PeoplaAttitude.ContainsKey(Getpeople().NowPeople[i].PeopleID) && GetPeopleByID(peopleID).PeoplaAttitude[Getpeople().NowPeople[i].PeopleID] > 20)
			{
				ans = true;
				friendsID.Add(Getpeople().NowPeople[i].PeopleID);
				friendsNameList += "<color=#F1D161>" + Getpeople().NowPeople[i].Name + $"</color>{Localization.Instance.GetText("Common_Comma")}" ;
			}
		}

		if (friendsNameList != "")
		{
			// One character is cut, which removes the trailing separator fully only when
			// Common_Comma is one character long.
			friendsNameList = friendsNameList.Substring(0, friendsNameList.Length - 1);
		}
		return ans;
	}

	/// <summary>
	/// Mutual: each one's Orientations must hold the other's Gender, and it is never true for the
	/// same person. CheckHappyEffective below checks only peopleFrom's side.
	/// </summary>
	public bool CheckGenderEffettive(Personal peopleFrom, Personal peopleTo)
	{
		if (peopleFrom.PeopleID != peopleTo.PeopleID)
		{
			if (peopleFrom.Orientations.Contains(peopleTo.Gender) && peopleTo.Orientations.Contains(peopleFrom.Gender))
			{
				return true;
			}
		}
		return false;
	}

	public bool CheckHappyEffective(Personal peopleFrom, Personal peopleTo)
	{
		if (peopleFrom.Orientations.Contains(peopleTo.Gender))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Offers every member except the player, and returns false without a dialog when none remain.
	/// Price is SellRate × Charm, shown green when Charm reaches the requirement.
	/// </summary>
	public bool SellPeople(string Text, int Charm, int SellRate, int Moral)
	{
		if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count <= 0)
		{
			return false;
		}
		System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
		System.Collections.Generic.List<System.Action> actions = new System.Collections.Generic.List<System.Action>();
		for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; i++)
		{
			// hero captures the index, not the person. The party order must not change between
			// opening the dialog and the choice.
			int i3 = i;
			if (!GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i3].IsYou)
			{
				int hero = i3;
				names.Add(GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[hero].Name + " \n<color=#" + (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i3].Charm >= Charm ? "2BEA2F" : "E9662B") + ">" + Localization.Instance.GetText("PeopleManager_SellPeopleCharm") + GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[hero].Charm + Localization.Instance.GetText("PeopleManager_SellPeoplePrice") + SellRate * GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i3].Charm + "</color>");
				actions.Add(() =>
				{
					if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[hero].Charm < Charm)
					{
						MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
								new DialogWindowUI.DialogWindowUIArg(
									"Common_Inform",
									Localization.Instance.GetText("PeopleManager_SellLackCharm"),
									null,
									"Common_Confirm",
									() =>
									{

									}
									)
								);
						return;
					}
					if (!CanSell(hero))
					{
						return;
					}
					// Only the morality change waits for the confirm button. The buff, the goods
					// and the removal happen as soon as a member is chosen.
					MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
						new DialogWindowUI.DialogWindowUIArg(
							"Common_Inform",
							string.Format(Localization.Instance.GetText("PeopleManager_SellPeople"), GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[hero].Name) + (Moral < 0 ? Localization.Instance.GetText("PeopleManager_SellMoral") : " "),
							null,
							"Common_Confirm",
							() =>
							{
								ChageStatus(false, 6, Moral);
							}
							)
						);
					// The buff is added before Deletepeople moves the record to AllPeople, so it
					// stays on the pooled record.
					if (!GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[hero].PeopleBuff.ContainsKey("75") && Moral == 0)
					{
						GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[hero].PeopleBuff.Add("75", CreateBuff(75));
					}
					GameMgr.Get<IItemManager>().AddGoods(1006, SellRate * GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[hero].Charm);
					Deletepeople(hero, 0);
				});
			}
		}
		if (names.Count <= 0)
		{
			return false;
		}
		names.Add(Localization.Instance.GetText("Deny_SuanLe"));
		actions.Add(() =>
		{

		});

		MonoSingleton<UIManager>.Instance.Open("DialogPeople2WindowUI", 0, "",
			new DialogWindowUI.DialogWindowUIArg(
				"PeopleManager_Sell",
				Localization.Instance.Format("PeopleManager_CharmRequired", Charm.ToString()),
				null,
				names,
				actions
				)
			);

		return true;
	}

	/// <summary>
	/// Refuses when any other member has buff "79", or when no other member has strictly higher
	/// Battle (a tie still counts as strongest). It also refuses when a non-player member has
	/// attitude above 50 towards the target or is their partner. The lookup assumes every other
	/// member has an entry for the target.
	/// </summary>
	private bool CanSell(int Index)
	{
		bool People_HasMaxBattle = true;
		for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; i++)
		{
			if (i == Index)
			{
				continue;
			}
			if (Getpeople().NowPeople[i].PeopleBuff.ContainsKey("79"))
			{
				MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
					new DialogWindowUI.DialogWindowUIArg(
						"Common_Inform",
						string.Format(Localization.Instance.GetText("PeopleManager_TooYoung"), Getpeople().NowPeople[i].Name),
						null,
						"Common_Confirm",
						() =>
						{

						}
						)
					);
				return false;
			}
			if (Getpeople().NowPeople[i].Battle > Getpeople().NowPeople[Index].Battle)
			{
				People_HasMaxBattle = false;
			}
			if (Getpeople().NowPeople[i].PeoplaAttitude[Getpeople().NowPeople[Index].PeopleID] > 50 || Getpeople().NowPeople[i].Couple == Getpeople().NowPeople[Index].PeopleID)
			{
				if (!Getpeople().NowPeople[i].IsYou)
				{
					MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
						new DialogWindowUI.DialogWindowUIArg(
							"Common_Inform",
							string.Format(Localization.Instance.GetText("PeopleManager_Objective"), Getpeople().NowPeople[i].Name, Getpeople().NowPeople[Index].Name),
							null,
							"Common_Confirm",
							() =>
							{

							}
							)
						);
					return false;
				}
			}
		}
		if (People_HasMaxBattle)
		{
			MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
				new DialogWindowUI.DialogWindowUIArg(
					"Common_Inform",
					string.Format(Localization.Instance.GetText("PeopleManager_Strongest"), Getpeople().NowPeople[Index].Name),
					null,
					"Common_Confirm",
					() =>
					{

					}
					)
				);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Field initializer: the texts are read when PeopleManager is constructed, so Localization
	/// must be ready then, and a later language change does not update them.
	/// </summary>
	private string[] TalkSkillContent = {
		Localization.Instance.GetText("Key_Food"),
		Localization.Instance.GetText("Key_Exercise"),
		Localization.Instance.GetText("Key_Combat"),
		Localization.Instance.GetText("Key_Planting"),
		Localization.Instance.GetText("Key_Morality"),
		Localization.Instance.GetText("Key_Math"),
		Localization.Instance.GetText("Key_Gossip"),
		Localization.Instance.GetText("Key_Handcraft"),
		Localization.Instance.GetText("Topic_Shoot")
	};

	/// <summary>
	/// Property names read by reflection in PeopleTalk, in the same order and length as
	/// TalkSkillContent.
	/// </summary>
	private string[] TalkSkillType =
	{
		"Body2",
		"Body",
		"Battle",
		"Farm",
		"Morality",
		"Intelligence",
		"Eloquence",
		"Craft",
		"Attention"
	};
}
