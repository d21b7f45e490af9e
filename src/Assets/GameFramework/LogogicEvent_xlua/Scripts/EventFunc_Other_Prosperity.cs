/*
 * Defines two event-logic conditions that compare a city's prosperity with a threshold. Each
 * declares its parameters in GetParams. Run reads those values back by list index in the same
 * order. GetItemName and GetDescription give a menu path and a display text. CurrentCityProsperity
 * checks the current city, while CityProsperity finds a city from given map and city ids.
 */
using System.Collections.Generic;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace EventLogicSystem
{
    public class CurrentCityProsperity : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("繁荣度", typeof(int), 0));
            l.Add(new ParamDefinition("大于/小于", typeof(bool), 0));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Returns false when there is no current city, or when the self-city manager holds no
            // data for it on the current map, so only a city with data is compared.
            if (!GameMgr.Get<ICityManager>().TryGetCurrent(out var curCity) || GameMgr.Get<ISelfCityManager>()
                    .GetCityData(curCity.CityId, MonoSingleton<App.Common.Data>.Instance.CurrentMap) == null)
            {
                return false;
            }

            // The bool parameter picks the test: true means strictly less than, false means
            // strictly greater than. Equal values fail both, so prosperity 50 against threshold 50
            // returns false.
            if ((bool) list[1].Value)
            {
                return GameMgr.Get<ISelfCityManager>().GetCityProsperity(curCity.CityId) < (int) list[0].Value;
            }
            else
            {
                return GameMgr.Get<ISelfCityManager>().GetCityProsperity(curCity.CityId) > (int) list[0].Value;
            }
        }

        public override string GetItemName()
        {
            return "判断/任务/城市繁荣度";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            // The indices follow GetParams, with list[1] as the bool and list[0] as the threshold.
            return Localization.Instance.GetText("Key_Prosperity") + " " + (((bool) list[1].Value ? "<" : ">")) +
                   $" {list[0].Value} ";
        }

        }

    public class CityProsperity : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("地图Id", typeof(int), 0));
            l.Add(new ParamDefinition("城市Id", typeof(int), 0));
            l.Add(new ParamDefinition("繁荣度", typeof(int), 0));
            l.Add(new ParamDefinition("大于/小于", typeof(bool), 0));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // The map id must be a known map key and FindCity must succeed, or else the condition
            // is false. Indices: 0 map, 1 city, 2 threshold, 3 bool.
            if (GameMgr.Get<IMapSystem>().AllMapDatas().ContainsKey((int) list[0].Value) &&
                GameMgr.Get<ICityManager>().FindCity((int) list[1].Value, (int) list[0].Value, out var curCity))
            {
                if ((bool) list[3].Value)
                {
                    return GameMgr.Get<ISelfCityManager>()
                        .GetCityProsperity(curCity.CityId, (int) list[0].Value) < (int) list[2].Value;
                }
                else
                {
                    return GameMgr.Get<ISelfCityManager>()
                        .GetCityProsperity(curCity.CityId, (int) list[0].Value) > (int) list[2].Value;
                }
            }

            return false;
        }

        public override string GetItemName()
        {
            return "判断/任务/指定城市繁荣度";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            // The text leaves out the map and city ids.
            return "城市繁荣度" + (((bool) list[3].Value ? "小于" : "大于")) + $" {list[2].Value} ";
        }
    }
}
