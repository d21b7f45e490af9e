using System.Collections.Generic;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选择装备的界面：参数为 { 成员, 装备部位 }，列出仓库中该部位的装备，选中后穿上（原有的放回仓库）
/// </summary>
public class EquipWindow : UIBase
{
	private Personal _people;
	private string _equipType;

	public override void OnDisplay(object args)
	{
		base.OnDisplay(args);
		var par = (object[])args;
		_people = (Personal)par[0];
		_equipType = (string)par[1];
		Get<Button>("Close").onClick.SetListener(() => MonoSingleton<UIManager>.Instance.Close(this));
		UpdateUI();
	}

	private void UpdateUI()
	{
		GameMgr.Get<IItemManager>().RefreshPackages();
		var equips = MonoSingleton<Data>.Instance.Get<ItemData>().sparesequips.FindAll(e => e.Type == _equipType && e.GoodsCout > 0);
		Get<Text>("Title").text = _people.Name;
		_gos["NoEquip"].SetActive(equips.Count == 0);
		BuildMultipleItem(Get<Transform>("EquipList"), equips, (child, equip) =>
		{
			child.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + equip.ImgID);
			child.transform.Find("Text").GetComponent<Text>().text = equip.Name;
			child.transform.Find("Info").GetComponent<Text>().text = equip.Description;
			child.transform.Find("Count").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("Common_Remain", equip.GoodsCout.ToString());
			child.transform.Find("Button").GetComponent<Button>().onClick.SetListener(() => Wear(equip));
		});
	}

	/// <summary>
	/// 穿上一件装备，替下的放回仓库
	/// </summary>
	private void Wear(Equip equip)
	{
		if (_people.Equip.TryGetValue(_equipType, out Equip old))
		{
			GameMgr.Get<IItemManager>().AddEquip(old, 1);
			_people.Equip.Remove(_equipType);
		}
		_people.Equip.Add(_equipType, new Equip(equip, 1));
		GameMgr.Get<IItemManager>().AddGoods(equip.ID, -1);
		GameMgr.Get<IPeopleEvent>().CalPeople(_people);
		MonoSingleton<UIManager>.Instance.Close(this);
	}
}
