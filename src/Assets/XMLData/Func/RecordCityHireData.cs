/*
 * Takes no parameters and counts one recruitment for the current city in the city people data's
 * HairedCityData map, keyed by city id.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using App.Common;

namespace EventLogicSystem
{
    public class RecordCityHireData : BaseFunc
    {
        public override string GetItemName()
        {
            return "次要功能/记录城市招募信息";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();

            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // When there is no current city nothing is recorded, yet Run still returns true,
            // unlike the influence function, which returns false in that case.
            if (GameMgr.Get<ICityManager>().TryGetCurrent(out CityData tmpCityData))
            {
                // The first record for a city inserts 1 and later runs increment it, so three runs
                // in the same city leave a count of 3.
                if (GameMgr.Get<ICityPeopleManager>().GetCityPeopleDatas().HairedCityData.ContainsKey(tmpCityData.CityId))
                {
                    GameMgr.Get<ICityPeopleManager>().GetCityPeopleDatas().HairedCityData[tmpCityData.CityId] += 1;
                }
                else
                {
                    GameMgr.Get<ICityPeopleManager>().GetCityPeopleDatas().HairedCityData.Add(tmpCityData.CityId, 1);
                }
            }

                return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("记录城市招募信息  ");

            return sb.ToString();
        }

    }
}
