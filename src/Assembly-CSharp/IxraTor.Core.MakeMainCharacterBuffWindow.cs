/*
 * Lets the player pick buffs for the character being built, spending the buffPoint and buffCount
 * budgets held on the MakeMainCharacter window. On display it reads that window's character data
 * and records the groups and conflict IDs of the buffs already held. One frame later it draws the
 * panel, and one frame after that it wires the close button. RefreshUI rebuilds two button lists
 * from scratch: held buffs, each offering deletion, and makeable buffs not blocked by a held group
 * or conflict, each offering addition. AddBuff and RemoveBuff mirror each other in how they adjust
 * the budgets, the two blocking lists and the character's buff collection, and each dialog action
 * calls RefreshUI afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Attribute;
using IxraTor.Core;
using UnityEngine.Events;
using IxraTor.MVC;
using System.Text;
using System;
using Lotto;
using LitJson;
using IxraTor.Const;
using IxraTor.Event;
using IxraTor.Utilities;
using DG.Tweening.Core;
using App.Common;

public class MakeMainCharacterBuffWindow : UIBase
{
	/// <summary>
	/// Groups of the buffs already held. A makeable buff whose group appears here is not offered,
	/// so a second buff from a held group cannot be added through this window.
	/// </summary>
	private readonly List<int> _typePointList = new List<int>();
	/// <summary>
	/// Conflict IDs listed by every held buff, with duplicates kept. Removing a buff takes out one
	/// occurrence per listed ID, so an ID listed by two held buffs stays blocked until both are
	/// gone.
	/// </summary>
	private readonly List<string> _conflictList = new List<string>();
	private MakeMainCharacter _makeMainCharacter;
	private MakeMainCharacter.MainCharacterData _person;

	public override void OnDisplay(object args)
	{
		base.OnDisplay(args);
		Init();
	}

	private void Init()
	{
		_typePointList.Clear();
		_conflictList.Clear();
		_makeMainCharacter = UIManager.Instance.GetUI(nameof(MakeMainCharacter)).GetComponent<MakeMainCharacter>();
		_person = _makeMainCharacter.MainCharacter;
		StartCoroutine(InitPanel());
	}

	private IEnumerator InitPanel()
	{
		if (_person.PlayerBuff.Count > 0)
		{
			foreach (var key in _person.PlayerBuff.Keys)
			{
				if (!_typePointList.Contains(
					    Data.Instance.TableAgent.GetInt("PeopleBuff", key, "Group")))
				{
					_typePointList.Add(
						Data.Instance.TableAgent.GetInt("PeopleBuff", key, "Group"));
				}

				var cont = Data.Instance.TableAgent.GetStrings("PeopleBuff", key, "Conflict");

				foreach (var t in cont)
				{
					_conflictList.Add(t);
				}
			}
		}

		// Each yield waits one frame: the first defers building the lists, and the second defers
		// wiring the close button.
		yield return 0;
		RefreshUI();
		yield return 0;
		// Listeners are cleared first so that displaying the window again does not stack a second
		// close handler.
		_gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
		_gos["Close"].GetComponent<Button>().onClick.AddListener(() =>
																{
																	// Adding buffs never checks points, so the balance
																	// can drop below zero. The check happens here
																	// instead: the window stays open with a notice until
																	// the balance is zero or more.
																	if (_makeMainCharacter.buffPoint < 0)
																	{
																		UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("MakeMainCharacterBuffWindowScript_NoPoint"), null, "Confirm_HaoDe", () => { }));
																		return;
																	}
																	UIManager.Instance.Close(this);
																	_makeMainCharacter.MainCharacter = _person;
																	_makeMainCharacter.InitPanel();
																});
	}

	private void RefreshUI()
	{
		_gos["buffPoint"].GetComponent<Text>().text = Localization.Instance.GetText("MakeMainCharacterBuffWindowScript_RemainPoint") + _makeMainCharacter.buffPoint;
		_gos["buffNumber"].GetComponent<Text>().text = Localization.Instance.GetText("MakeMainCharacterBuffWindowScript_RemainNum") + _makeMainCharacter.buffCount;

		var buffKeys = Data.Instance.TableAgent.CollectKey1("PeopleBuff");

		// Both containers are emptied and refilled on every refresh, which is how an add or a
		// delete becomes visible.
		foreach (Transform child in _gos["BG3"].transform)
		{
			Destroy(child.gameObject);
		}
		foreach (Transform child in _gos["BG2"].transform.Find("Scroll View/Viewport/Content").transform)
		{
			Destroy(child.gameObject);

		}

		var prefab = Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/PlayerBuff");
		foreach (var buff in _person.PlayerBuff.Values)
		{
			GameObject btn = Instantiate(prefab, _gos["BG3"].transform);
			// A Positive of -999 is treated as having no point value. The number and its color tag
			// are left off here, and AddBuff and RemoveBuff skip the point change for it.
			if (buff.Positive != -999)
			{
				btn.GetComponentInChildren<Text>().text = string.Format("{0} {1}{2}</color>", buff.Name, GetBuffColorStr(buff), buff.Positive);
			}
			else
			{
				btn.GetComponentInChildren<Text>().text = buff.Name;
			}
			btn.GetComponent<Button>().onClick.RemoveAllListeners();
			btn.GetComponent<Button>().onClick.AddListener(() =>
															{
																string message = buff.Description;
																message += "\n";
																if (buff.Positive != -999)
																{
																	message += string.Format("{0}{1}{2}</color>", GetBuffColorStr(buff), Localization.Instance.GetText("MakeMainCharacterBuffWindowScript_PointValue"), buff.Positive);

																}
																// Delete runs RemoveBuff and then RefreshUI, with no
																// point or slot check.
																UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", message, null, new List<string>() { Localization.Instance.GetText("MakeMainCharacterBuffWindowScript_Delete"), Localization.Instance.GetText("Common_Cancel") }, new List<Action>() { () => {  RemoveBuff(buff.ID); RefreshUI();  }, () => { } }));

															});
		}

		foreach (var id in buffKeys)
		{
			if (Data.Instance.TableAgent.GetString("PeopleBuff", id, "CanMake") == "1")
			{
				int group = Data.Instance.TableAgent.GetInt("PeopleBuff", id, "Group");
				// A buff is hidden when a held buff already uses its group or lists its ID as a
				// conflict.
				if (!_typePointList.Contains(group)
					&& !_conflictList.Contains(id))
				{
					GameObject btn = Instantiate(prefab, _gos["BG2"].transform.Find("Scroll View/Viewport/Content").transform);
					var buff = new PeopleBuff(Convert.ToInt32(id));
					if (buff.Positive != -999)
					{
						btn.GetComponentInChildren<Text>().text = string.Format("{0} {1}{2}</color>", buff.Name, GetBuffColorStr(buff), buff.Positive);
					}
					else
					{
						btn.GetComponentInChildren<Text>().text = buff.Name;
					}
					btn.GetComponent<Button>().onClick.RemoveAllListeners();
					btn.GetComponent<Button>().onClick.AddListener(() =>
																	{
																		string message = buff.Description;
																		message += "\n";
																		if (buff.Positive != -999)
																		{
																			message += string.Format("{0}{1}{2}</color>", GetBuffColorStr(buff), Localization.Instance.GetText("MakeMainCharacterBuffWindowScript_PointValue"), buff.Positive);

																		}
																		UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", message, null, new List<string>() { Localization.Instance.GetText("Key_Add"), Localization.Instance.GetText("Common_Cancel") }, new List<Action>() {
																			() =>
																			{
																				// buffCount is the number of slots left, and at zero
																				// the add is refused. Points are not checked here
																				// but when the window is closed.
																				if (_makeMainCharacter.buffCount == 0)
																				{
																					UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("MakeMainCharacterBuffWindowScript_TooManyBuff"), null, "Confirm_HaoDe", () => { }));
																					return;
																				}
																				AddBuff(buff.ID);
																				RefreshUI();
																			},
																			() =>
																			{
																			}
																			}));

																	});
				}
			}
		}
	}

	/// <summary>
	/// Returns only an opening color tag, picked by the sign of Positive: one tag for zero, one for
	/// above zero and one for below. Callers must append &lt;/color&gt; after the value.
	/// </summary>
	private string GetBuffColorStr(PeopleBuff buff)
	{
		var colorStr = "<color=#F8F4CB>";
		if (buff.Positive != 0)
		{
			colorStr = buff.Positive > 0 ? "<color=#00FF29>" : "<color=#E60012>";
		}
		return colorStr;
	}

	/// <summary>
	/// 增加BUFF
	/// </summary>
	/// <param name="key"></param>
	private void AddBuff(int key)
	{
		var buff = new PeopleBuff(Convert.ToInt32(key));
		// Positive is subtracted from buffPoint: with 5 points, a buff of 2 leaves 3 and a buff of
		// -2 leaves 7. The buff's group and conflicts are then recorded so that RefreshUI stops
		// offering it and whatever it excludes.
		if (Data.Instance.TableAgent.GetInt("PeopleBuff", key.ToString(), "Positive") != -999)
		{
			_makeMainCharacter.buffPoint = _makeMainCharacter.buffPoint - Data.Instance.TableAgent.GetInt("PeopleBuff", key.ToString(), "Positive");
		}
		// One slot is used whether or not the buff has a point value.
		_makeMainCharacter.buffCount--;
		_typePointList.Add(
			Data.Instance.TableAgent.GetInt("PeopleBuff", key.ToString(), "Group"));

		var cont = Data.Instance.TableAgent.GetStrings("PeopleBuff", key.ToString(), "Conflict");

		foreach (var t in cont)
		{
			_conflictList.Add(t);
		}
		_person.PlayerBuff.Add(key.ToString(), buff);
	}

	/// <summary>
	/// 删除BUFF
	/// </summary>
	/// <param name="key"></param>
	private void RemoveBuff(int key)
	{
		// Undoes AddBuff step for step: the point value is added back, the slot is returned, and
		// one occurrence of the group and of each conflict ID is removed.
		if (Data.Instance.TableAgent.GetInt("PeopleBuff", key.ToString(), "Positive") != -999)
		{
			_makeMainCharacter.buffPoint = _makeMainCharacter.buffPoint + Data.Instance.TableAgent.GetInt("PeopleBuff", key.ToString(), "Positive");
		}
		_makeMainCharacter.buffCount++;
		_typePointList.Remove(
			Data.Instance.TableAgent.GetInt("PeopleBuff", key.ToString(), "Group"));

		var cont = Data.Instance.TableAgent.GetStrings("PeopleBuff", key.ToString(), "Conflict");

		foreach (var t in cont)
		{
			_conflictList.Remove(t);
		}
		_person.PlayerBuff.Remove(key.ToString());
	}
}
