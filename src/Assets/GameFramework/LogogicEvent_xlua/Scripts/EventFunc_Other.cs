/*
 * Task conditions that succeed once the player is in a chosen city while the command state reads
 * CityState. Each Run first asks the task manager whether this template already has a target city.
 * Only when it does not does it pick one (through GetCityByDistanceSort, a fixed id, or a fixed id
 * on a given map) and store it, so the target is chosen once and reused. Descriptions show the
 * stored city's localized name when GameMgr is enabled and a target exists; otherwise they fall
 * back to text built from the parameters.
 */
using System.Collections.Generic;
using DG.Tweening;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace EventLogicSystem
{
    public class EnterRandomCityTask : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("最近城市", typeof(int), 0));
            l.Add(new ParamDefinition("最远城市", typeof(int), 0));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            if (!GameMgr.Get<ITaskManager>().TryGetTaskCity(context.TemplateId, out var id))
            {
                // Fills the same id variable through GetCityByDistanceSort using the two range
                // parameters, then stores it as the task target, so the arrival check below uses
                // the city just chosen.
                GameMgr.Get<ICityManager>().GetCityByDistanceSort((int) list[0].Value, (int) list[1].Value, out id);
                GameMgr.Get<ITaskManager>().SetTaskTargetCity(context.TemplateId, id);
            }

            // Both the city match and the CityState command state are required; being in the city
            // under another state still returns false.
            if (GameMgr.Get<ICityManager>().GetCityId() == id &&
                GameMgr.Get<IStateSceneManager>().GetCommandState() == "CityState")
            {
                return true;
            }

            return false;
        }

        public override string GetItemName()
        {
            return "判断/任务/生成并判断到达附近城市";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            if (GameMgr.Enable && GameMgr.Get<ITaskManager>().TryGetTaskCity(context.TemplateId, out var id))
            {
                GameMgr.Get<ICityManager>().FindCity(id, out var city);
                return Localization.Instance.Format("EventFunc_ArriveCity", city.CityName);
            }

            return $"到达最近的 {list[0].Value} 到 {list[1].Value} 城市";
        }
    }

    public class EnterTargetCityTask : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("城市CityId", typeof(int), 0));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            if (!GameMgr.Get<ITaskManager>().TryGetTaskCity(context.TemplateId, out var id))
            {
                // The stored id is not copied back into id here, so the check below uses whatever
                // TryGetTaskCity produced. The id != 0 guard keeps a zero id from counting as
                // arrival.
                GameMgr.Get<ITaskManager>().SetTaskTargetCity(context.TemplateId, (int) list[0].Value);
            }

            if (id != 0 && GameMgr.Get<ICityManager>().GetCityId() == id &&
                GameMgr.Get<IStateSceneManager>().GetCommandState() == "CityState")
            {
                return true;
            }

            return false;
        }

        public override string GetItemName()
        {
            return "判断/任务/生成并判断到达指定城市";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            if (GameMgr.Enable && GameMgr.Get<ITaskManager>().TryGetTaskCity(context.TemplateId, out var id))
            {
                GameMgr.Get<ICityManager>().FindCity(id, out var city);
                return Localization.Instance.Format("EventFunc_ArriveCity", city.CityName);
            }

            return $"到达CityId为 {list[0].Value} 的城市";
        }
    }

    public class EnterTargetCityTask_Maps : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("地图MapId", typeof(int), 0));
            l.Add(new ParamDefinition("城市CityId", typeof(int), 1));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Task city lookup and storage are keyed by the map id in list[0] as well as by the
            // template.
            if (!GameMgr.Get<ITaskManager>().TryGetTaskCity(context.TemplateId, (int) list[0].Value, out var id))
            {
                GameMgr.Get<ITaskManager>().SetTaskTargetCity(context.TemplateId, (int) list[0].Value, (int) list[1].Value);
            }

            // Adds a current-map check to the city test, so a city with the same id on another map
            // does not count.
            if (id != 0 &&MonoSingleton<App.Common.Data>.Instance.CurrentMap== (int) list[0].Value && GameMgr.Get<ICityManager>().GetCityId() == id &&
                GameMgr.Get<IStateSceneManager>().GetCommandState() == "CityState")
            {
                return true;
            }

            return false;
        }

        public override string GetItemName()
        {
            return "判断/任务/生成并判断到达_指定地图_的指定城市";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            if (GameMgr.Enable && GameMgr.Get<ITaskManager>().TryGetTaskCity(context.TemplateId, (int) list[0].Value, out var id))
            {
                GameMgr.Get<ICityManager>().FindCity(id, (int) list[0].Value,out var city);
                // Uses the map's name when the map system knows the map id; otherwise the raw map
                // id goes into a second localized format.
                if (GameMgr.Get<IMapSystem>().AllMapDatas().ContainsKey((int) list[0].Value))
                {
                    return Localization.Instance.Format("EventFunc_ArriveCity_Map",
                        GameMgr.Get<IMapSystem>().AllMapDatas()[(int) list[0].Value].mapName,
                        city.CityName);
                }
                else
                {
                    return Localization.Instance.Format("EventFunc_ArriveCity_MapId", list[0].Value.ToString(), city.CityName);
                }
                
            }

            return $"到达地图Id为{list[0].Value}，CityId为 {list[1].Value} 的城市";
        }
    }
}
