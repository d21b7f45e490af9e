/*
 * Keeps each city's tavern roster, left-behind members and street looks in CityPeopleData, keyed
 * by current map and city ID so equal city IDs on different maps stay apart. A roster is created
 * on first request and rebuilt every RefreshDays days; the rebuild keeps left-behind members and
 * draws new people only from those not listed in any city. Leaving a member in a city removes them
 * from the team and people lists, files them under that city and marks them with the mate type.
 * Calling a member back moves them into the team if the car has room. Recruit counts in
 * HairedCityData are keyed by city ID alone.
 */
using System.Collections.Generic;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// 城市人物管理：各城市酒馆里的人物（从还没入队的人物中来，定期换新）、留在城里的队友、城市街上居民的形象
/// 人物在城里的类型：0 待业（可招募） 1 拾荒者 2 赏金猎人 3 商会成员（委托） 4 寻欢者 5 留在城里的队友
/// </summary>
public class CityPeopleManager : LogicModuleBase, ICityPeopleManager
{
    /// <summary>
    /// 留在城里的队友的类型
    /// </summary>
    private const int MateType = 5;

    /// <summary>
    /// 类型0到4出现的权重
    /// </summary>
    private static readonly int[] TypeWeights = { 4, 1, 1, 2, 1 };

    /// <summary>
    /// 一座城的酒馆里最多的人数
    /// </summary>
    private const int MaxCityPeople = 6;

    /// <summary>
    /// 酒馆里的人物换新的间隔（天）
    /// </summary>
    private const int RefreshDays = 7;

    /// <summary>
    /// 居民形象的种数，每处显示其中的三种
    /// </summary>
    private const int SeedKinds = 6;
    /// <summary>
    /// SeedCount must not exceed SeedKinds, or GetRange in GetCityPeopleSeed throws.
    /// </summary>
    private const int SeedCount = 3;

    private CityPeopleData _cityPeopleData;

    public override void Init()
    {
        base.Init();
        RegisterData(out _cityPeopleData);
    }

    private static string Key(int cityId)
    {
        // Map 2 and city 15 give the key 2_15; because CurrentMap is used, every lookup is for the
        // map the player is on.
        return MonoSingleton<Data>.Instance.CurrentMap + "_" + cityId;
    }

    #region 城里的人物

    public CityPeopleData GetCityPeopleDatas()
    {
        return _cityPeopleData;
    }

    /// <summary>
    /// 当前地图上某城酒馆里的人物；第一次来或隔了RefreshDays天后换一批（留在城里的队友不变，招募次数清零）
    /// </summary>
    public CityPeole GetCityPeopleData(int cityId)
    {
        // Only whole days count, so the refresh interval is measured in days.
        int today = GameMgr.Get<IGameTimer>().GetNow().Days;
        if (!_cityPeopleData.CityPeoples.TryGetValue(Key(cityId), out CityPeole cityPeople))
        {
            cityPeople = new CityPeole();
            _cityPeopleData.CityPeoples.Add(Key(cityId), cityPeople);
            FillCity(cityPeople, cityId, today);
        }
        else if (today - cityPeople.RefreshDay >= RefreshDays)
        {
            // A roster refreshed on day 3 is rebuilt from day 10 on, since 10 - 3 = 7 reaches
            // RefreshDays; left-behind members (MateType) are collected first so they survive the
            // clear.
            var mates = new List<int>();
            foreach (KeyValuePair<int, int> pair in cityPeople.CityPeoplePair)
            {
                if (pair.Value == MateType)
                {
                    mates.Add(pair.Key);
                }
            }
            cityPeople.CityPeoplePair.Clear();
            foreach (int mate in mates)
            {
                cityPeople.CityPeoplePair.Add(mate, MateType);
            }
            // This store is keyed by city ID without the map, so the reset covers that ID whatever
            // the map.
            _cityPeopleData.HairedCityData.Remove(cityId);
            // People cleared above are no longer in any city and can be drawn again.
            FillCity(cityPeople, cityId, today);
        }
        return cityPeople;
    }

    /// <summary>
    /// 城里来一批人：人数按城市的规模，类型随机（第一张地图的酒馆只显示待业的人，那里只来待业的人）
    /// </summary>
    private void FillCity(CityPeole cityPeople, int cityId, int today)
    {
        cityPeople.RefreshDay = today;
        // Roster size follows the BaseCommand count clamped to 1..6, e.g. 9 commands give 6; a
        // city that FindCity cannot find gets 1.
        int count = GameMgr.Get<ICityManager>().FindCity(cityId, out CityData city) ? Mathf.Clamp(city.BaseCommand.Count, 1, MaxCityPeople) : 1;
        foreach (Personal people in FreePeople(count))
        {
            // Add would throw on a repeated ID; FreePeople avoids this by skipping anyone already
            // listed in a city.
            cityPeople.CityPeoplePair.Add(people.PeopleID, MonoSingleton<Data>.Instance.CurrentMap == 0 ? 0 : RandomType());
        }
    }

    /// <summary>
    /// 随机取count个还没入队、不在任何城里的人物（稀有度为0的特殊人物除外）
    /// </summary>
    private List<Personal> FreePeople(int count)
    {
        var free = new List<Personal>();
        foreach (Personal people in GameMgr.Get<IPeopleManager>().Getpeople().AllPeople)
        {
            // People with Rarity 0 never come to a tavern, and anyone in a city roster on any map
            // is skipped.
            if (people.Rarity != 0 && !InAnyCity(people.PeopleID))
            {
                free.Add(people);
            }
        }
        free = MathUtil.Shuffle(free);
        // Fewer free people than count gives all of them, and a negative count gives none.
        return free.GetRange(0, Mathf.Clamp(count, 0, free.Count));
    }

    private bool InAnyCity(int peopleId)
    {
        // Scans every roster on every map, so the cost grows with rosters times people.
        foreach (CityPeole cityPeople in _cityPeopleData.CityPeoples.Values)
        {
            if (cityPeople.CityPeoplePair.ContainsKey(peopleId))
            {
                return true;
            }
        }
        return false;
    }

    private static int RandomType()
    {
        int total = 0;
        foreach (int weight in TypeWeights)
        {
            total += weight;
        }
        // The weights sum to 9: value 0-3 gives type 0, 4 gives type 1, 5 gives type 2, 6-7 gives
        // type 3, and 8 gives type 4.
        int value = Random.Range(0, total);
        for (int type = 0; type < TypeWeights.Length; type++)
        {
            value -= TypeWeights[type];
            // For value 5: 5-4=1, then 1-1=0, then 0-1=-1, so type 2 is returned.
            if (value < 0)
            {
                return type;
            }
        }
        return 0;
    }

    /// <summary>
    /// 在自建城召来某一类人（拾荒者、商会成员等）；没有可来的人时isNull为true
    /// </summary>
    public void PutTypePeopleToCity(int type, int cityId, int count, out bool isNull)
    {
        // Free people are picked before GetCityPeopleData may refresh the roster. The indexer
        // below overwrites rather than adds, so a person a refresh just placed here does not cause
        // a throw. isNull is true when nobody was free, even though the roster is still fetched.
        List<Personal> peoples = FreePeople(count);
        isNull = peoples.Count == 0;
        CityPeole cityPeople = GetCityPeopleData(cityId);
        foreach (Personal people in peoples)
        {
            cityPeople.CityPeoplePair[people.PeopleID] = type;
        }
    }

    /// <summary>
    /// 人物离开各城的酒馆（已见过、招募或打发走了）
    /// </summary>
    public void RemovePeopleFromList(int peopleId)
    {
        foreach (CityPeole cityPeople in _cityPeopleData.CityPeoples.Values)
        {
            // Removing an absent ID does nothing, so this can be called for anyone.
            cityPeople.CityPeoplePair.Remove(peopleId);
        }
    }

    #endregion

    #region 留在城里的队友

    /// <summary>
    /// 人物离队（或来不及上车）留在当前地图的某城，在那里的酒馆可以叫回
    /// </summary>
    public void PutPeopleToCity(Personal people, int cityId)
    {
        PeopleData peoples = GameMgr.Get<IPeopleManager>().Getpeople();
        // The person leaves both the team and the people list, which also keeps FreePeople from
        // drawing them.
        peoples.NowPeople.Remove(people);
        peoples.AllPeople.Remove(people);
        // Old roster entries are removed first, so the person ends up listed only in the city set
        // below.
        RemovePeopleFromList(people.PeopleID);
        if (!_cityPeopleData.CityPeopleLeaves.TryGetValue(Key(cityId), out List<Personal> leaves))
        {
            leaves = new List<Personal>();
            _cityPeopleData.CityPeopleLeaves.Add(Key(cityId), leaves);
        }
        leaves.Add(people);
        // GetCityPeopleData may create or refresh the roster first; the indexer then marks the
        // person as MateType.
        GetCityPeopleData(cityId).CityPeoplePair[people.PeopleID] = MateType;
    }

    /// <summary>
    /// 把人物留在离车队最近的有酒馆的城市
    /// </summary>
    public void PutPeopleToClosetCity(Personal people)
    {
        int cityId = -1;
        float closest = float.MaxValue;
        foreach (MapTrigger trigger in GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList)
        {
            // Only cities with a Tavern command count; the nearest by GetDisance wins, and a tie
            // keeps the first one found.
            if (trigger.TriggerController is TriggerCity city && city.City.BaseCommand.Contains("Tavern"))
            {
                float distance = GameMgr.Get<IMapSystem>().GetDisance(trigger.Id);
                if (distance < closest)
                {
                    closest = distance;
                    cityId = city.CityId;
                }
            }
        }
        // With no tavern city on the map, the person stays in the team.
        if (cityId != -1)
        {
            PutPeopleToCity(people, cityId);
        }
    }

    /// <summary>
    /// 叫回留在城里的队友：车上有空位时入队并返回true，否则提示车满
    /// </summary>
    public bool GetPeopleFromCity(int peopleId)
    {
        // Searches left-behind lists on every map, not only the current one.
        foreach (List<Personal> leaves in _cityPeopleData.CityPeopleLeaves.Values)
        {
            Personal people = leaves.Find(p => p.PeopleID == peopleId);
            if (people == null)
            {
                continue;
            }
            AutoMain car = MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain;
            PeopleData peoples = GameMgr.Get<IPeopleManager>().Getpeople();
            // Capacity is MaxPeople plus PeoplePlus: with 4 and 1, a team of 5 is full and a
            // dialog is shown instead.
            if (peoples.NowPeople.Count >= car.MaxPeople + car.PeoplePlus)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "BarWindowScript_CarFull", null, "Common_Confirm", () => { }));
                return false;
            }
            leaves.Remove(people);
            // The person returns to NowPeople only; they are not added back to AllPeople, and
            // their MateType entry in the city roster stays in place.
            peoples.NowPeople.Add(people);
            return true;
        }
        return false;
    }

    #endregion

    #region 其他

    /// <summary>
    /// 队伍能否看清人物的某项：队伍的注意力乘rate不低于该项
    /// </summary>
    public bool KnowPeople(float rate, int knowValue)
    {
        // Attention 12 with rate 0.5 gives 6, enough for a knowValue of 6 but not 7.
        return GameMgr.Get<ITeamManager>().GetTeamAttention() * rate >= knowValue;
    }

    /// <summary>
    /// 城市街上居民的形象（每座城固定）
    /// </summary>
    public CityPeopleSeed GetCityPeopleSeed(int cityId)
    {
        if (!_cityPeopleData.CityPeopleSeeds.TryGetValue(Key(cityId), out CityPeopleSeed seed))
        {
            var kinds = new List<int>();
            // Kinds 0 to SeedKinds-1 are shuffled twice, separately, so each list holds three
            // distinct kinds and the two lists may overlap.
            for (int i = 0; i < SeedKinds; i++)
            {
                kinds.Add(i);
            }
            seed = new CityPeopleSeed();
            seed.NormalSeed.AddRange(MathUtil.Shuffle(kinds).GetRange(0, SeedCount));
            seed.MainSeed.AddRange(MathUtil.Shuffle(kinds).GetRange(0, SeedCount));
            // Stored under the map and city key, so later calls return the same looks.
            _cityPeopleData.CityPeopleSeeds.Add(Key(cityId), seed);
        }
        return seed;
    }

    #endregion
}
