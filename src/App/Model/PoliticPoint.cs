/*
 * A saved count of politic points. The growth per payout is computed fresh from the Base table and
 * the self-built cities' prosperity.
 */
using System;
using IxraTor.Utilities;
using Newtonsoft.Json;

/// <summary>
/// 政治点：修路等花费；每次自建城产出时按自建城的繁荣度增长
/// </summary>
[Serializable]
public class PoliticPoint : GameDataBase
{
    public int CurrentPoliticPoint;

    /// <summary>
    /// 每次增长的政治点：自建城繁荣度之和除以Base表的PoliticPosperRate
    /// </summary>
    [JsonIgnore]
    public int PoliticPointGrowth
    {
        get
        {
            int rate = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "PoliticPosperRate", "Value");
            var selfCities = GameMgr.Get<ISelfCityManager>().GetAllSelfcity().SelfCities;
            // A rate of zero or less gives 0, which also avoids a division by zero.
            if (rate <= 0 || selfCities == null)
            {
                return 0;
            }
            int prosperity = 0;
            foreach (string key in selfCities.Keys)
            {
                //键为“地图ID_城市ID”
                string[] ids = key.Split('_');
                // For a key "2_15", city 15 on map 2 is queried, with the city ID passed first.
                prosperity += GameMgr.Get<ISelfCityManager>().GetCityProsperity(int.Parse(ids[1]), int.Parse(ids[0]));
            }
            // Integer division drops the remainder: prosperity 250 at rate 100 gives 2.
            return prosperity / rate;
        }
    }
}
