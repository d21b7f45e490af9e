using System;
using System.Collections.Generic;
using IxraTor.Core;
using UnityEngine;

/// <summary>
/// 物品模块数据存档
/// </summary>
[Serializable]
public class ItemData : GameDataBase
{
	/// <summary>
	/// 物品列表
	/// </summary>
	public List<Items> items;
	/// <summary>
	/// 零件
	/// </summary>
	public List<Parts> parts;
	/// <summary>
	/// 备用零件
	/// </summary>
	public List<Parts> sparesparts;
	/// <summary>
	/// 装备
	/// </summary>
	public List<Equip> equips;
	/// <summary>
	/// 备用装备
	/// </summary>
	public List<Equip> sparesequips;
	/// <summary>
	/// 材料
	/// </summary>
	public List<Source> sources;
	/// <summary>
	/// 食物
	/// </summary>
	public List<Food> foods = new List<Food>();
	/// <summary>
	/// 货币 通货
	/// </summary>
	public int Money = 100;



	public ItemData()
	{
	}
}
