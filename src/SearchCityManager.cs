/*
 * Manages searching cities for goods, using the SearchPoint module a city carries. CityCanSearch
 * reports whether a city has such a module and what its grade is. UpdateCityMatrial raises the
 * grade of each city trigger's SearchPoint on every map by one, up to 3. ShowSearch spends grade:
 * it rolls goods from table ranges, adds them to the inventory, shows two result dialogs and
 * dispatches a Search hook. The material grade is the state these methods share, lowered by
 * searching and restored by updates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IxraTor.Core;
using UnityEngine;
using App.Common;
using App.Command;
using App.UI;
using App.Router.Command;
using IxraTor.Utilities;

public class SearchCityManager : LogicModuleBase, ISearchCityManager
{
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// The out grade is set on both paths, and is 0 when the city has no SearchPoint.
    /// </summary>
    public bool CityCanSearch(int cityId, out int grade)
    {
        SearchPoint searchPoint;
        //在获得的城市里检索
        if (GameMgr.Get<ICityManager>().TryGetCityModule<SearchPoint>(cityId, out searchPoint))
        {
            grade = searchPoint.MaterialGrade;
            return true;
        }
        grade = 0;
        return false;
    }

    public void UpdateCityMatrial()
    {
        foreach (KeyValuePair<int,MapData> d in GameMgr.Get<IMapSystem>().AllMapDatas())
        {
            foreach (MapTrigger tri in d.Value.TriggerList)
            {
                TriggerCity tc = tri.TriggerController as TriggerCity;
                if (tc != null)
                {
                    SearchPoint searchPoint;
                    // Looks the module up per map, passing the map key along with the city id.
                    if (GameMgr.Get<ICityManager>().TryGetCityModule<SearchPoint>(tc.City.CityId, d.Key,out searchPoint))
                    {
                        // The grade rises by one per call and stops at 3; a grade already above 3
                        // is left unchanged.
                        if(searchPoint.MaterialGrade < 3)
                            searchPoint.MaterialGrade += 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 搜索
    /// </summary>
    public void ShowSearch(int cityId,float mult)
    {
        SearchPoint searchPoint = null;
        if (!GameMgr.Get<ICityManager>().TryGetCityModule<SearchPoint>(cityId, out searchPoint))
        {
            return;
        }
        int grade = searchPoint.MaterialGrade;
        int areaType = searchPoint.AreaType;

        Debug.Log("获取到物资");

        //随机能搜到的东西
        //最简单的自动搜索的逻辑：
        //从【表 搜索地区类型_搜索到的物资】（数值用随机来算）
        Dictionary<int,int> goods1 = new Dictionary<int, int>();
        Dictionary<int,int> goods2 = new Dictionary<int, int>();
        // These are two '-' separated lists of goods-type ids, read from rows "0" and "1". Goods
        // in the first list scale by mult only; goods in the second also scale by the city's
        // material grade.
        string[] randomGoodsTypes1 = MonoSingleton<Data>.Instance.TableAgent.GetString(@"AreTypeGetGoodsType", "0", @"Value").Split('-');
        string[] randomGoodsTypes2 = MonoSingleton<Data>.Instance.TableAgent.GetString(@"AreTypeGetGoodsType", "1", @"Value").Split('-');

        foreach (string goodsType in randomGoodsTypes1)
        {
            int value = 0;
            //跟地区相关
            value = (int)(UnityEngine.Random.Range(int.Parse(MonoSingleton<Data>.Instance.TableAgent.GetString(@"AreaType", areaType.ToString(), goodsType).Split('_')[0]), int.Parse(MonoSingleton<Data>.Instance.TableAgent.GetString(@"AreaType", areaType.ToString(), goodsType).Split('_')[1])+1)*mult);
            // A goods type repeated in the list makes Dictionary.Add throw.
            goods1.Add(int.Parse(goodsType),value);
        }
        foreach (string goodsType in randomGoodsTypes2)
        {
            int value = 0;
            // With grade 0, every roll here becomes 0, so a drained city yields nothing from this
            // list.
            value = (int)(UnityEngine.Random.Range(int.Parse(MonoSingleton<Data>.Instance.TableAgent.GetString(@"AreaType", areaType.ToString(), goodsType).Split('_')[0]), int.Parse(MonoSingleton<Data>.Instance.TableAgent.GetString(@"AreaType", areaType.ToString(), goodsType).Split('_')[1])+1)*grade*mult);
            goods2.Add(int.Parse(goodsType), value);
        }

        string attrString = "";

        int realStatuCount = goods1.Count;
        foreach (KeyValuePair<int, int> goodStatu in goods1)
        {
            if (goodStatu.Value == 0)
            {
                realStatuCount--;
            }
        }
        // After subtracting the zero entries and one more, realStatuCount equals the number of
        // commas needed. For example, three goods with one zero leave one comma between the two
        // names shown.
        realStatuCount--;



        foreach (KeyValuePair<int, int> goodStatu in goods1)
        {
            if (goodStatu.Value != 0)
            {

                string goodName = GameMgr.Get<IItemManager>().GetGoodsFromCsv(int.Parse(goodStatu.Key.ToString())).Name;


                attrString += goodName + " x " + goodStatu.Value;
                if (realStatuCount > 0)
                {
                    attrString += Localization.Instance.GetText("Common_Comma");
                    realStatuCount -= 1;
                }

            }
        }
        attrString = attrString ?? "";

        foreach (KeyValuePair<int, int> goodStatu in goods1)
        {

            // Goods id 1001 is named in the first dialog but not added to the inventory, and it is
            // removed before the hook is raised.
            if(goodStatu.Key != 1001)
            {
                GameMgr.Get<IItemManager>().AddGoods(goodStatu.Key, goodStatu.Value);
            }

        }

        foreach (KeyValuePair<int, int> goodStatu in goods2)
        {
            GameMgr.Get<IItemManager>().AddGoods(goodStatu.Key, goodStatu.Value);
        }
        //显示给玩家看到底找到了什么
        string attrString2 = "";
        realStatuCount = goods2.Count;
        foreach (KeyValuePair<int, int> goodStatu in goods2)
        {
            if (goodStatu.Value == 0)
            {
                realStatuCount--;
            }
        }
        realStatuCount--;
        foreach (KeyValuePair<int, int> goodStatu in goods2)
        {
            if (goodStatu.Value != 0)
            {
                string goodName = GameMgr.Get<IItemManager>().GetGoodsFromCsv(int.Parse(goodStatu.Key.ToString())).Name;
                attrString2 += goodName + " x " + goodStatu.Value;
                if (realStatuCount > 0)
                {
                    attrString2 += Localization.Instance.GetText("Common_Comma");
                    realStatuCount -= 1;
                }
            }
        }

        // Each search lowers the grade by the Base table's MaterialGradeMinus value, floored at 0;
        // UpdateCityMatrial raises it again.
        searchPoint.MaterialGrade -= MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "MaterialGradeMinus", "Value");
        if (searchPoint.MaterialGrade < 0)
            searchPoint.MaterialGrade = 0;
        // Only the first message falls back to the found-nothing text; the second dialog is shown
        // even when its list is empty.
        if (attrString == "")
            attrString = Localization.Instance.GetText("SearchCityManager_FoundNothing");
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.Format("SearchCityManager_FoundSomething", attrString), null, "Common_Confirm", () =>
        {
            return;
        }));
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.Format("SearchCityManager_FoundSomething", attrString2), null, "Common_Confirm", () =>
        {
            return;
        }));

        // Merges both lists into goods1, summing amounts for ids present in both, so the hook
        // receives one total per goods id.
        goods1.Remove(1001);
        foreach (KeyValuePair<int, int> goodStatu in goods2)
        {
            if (goods1.ContainsKey(goodStatu.Key))
            {
                goods1[goodStatu.Key] += goodStatu.Value;
            }
            else
            {
                goods1[goodStatu.Key] = goodStatu.Value;
            }
        }
        HookArg hookArg = new HookArg(HookType.Search, new object[] { goods1 });
        Singleton<MessageManager>.Instance.Get<HookType>(true).DispatchMessage(HookType.Hook, this, hookArg, true);
    }

    public SearchCityManager()
    {
    }

}
