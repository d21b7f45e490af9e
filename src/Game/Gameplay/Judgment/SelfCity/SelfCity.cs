/*
 * Holds the state of player-owned cities and derives their figures from job assignments. Each
 * SelfCity keeps job slots grouped under string keys, and each CityJob may hold a worker and a
 * craft ID. Health, battle, defence, output and output text are all computed on demand from those
 * slots and from table data. CityJob reads its raw materials and products from the SelfCityCraft
 * table and scales output by the worker's stat through GetOutputRate. CurrentSelfCityData stores
 * all cities under keys of the form MapID_CityID, which LoseRandomPeople splits to address the
 * city manager.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using App.Common;
using IxraTor.Utilities;
/// <summary>
/// 自己的城市
/// </summary>
public class SelfCity
{
    [Obsolete]
    public Dictionary<string, Personal> CityPeople;                         //人员
    /// <summary>
    /// Jobs are grouped under a string key. Most methods here read the job name from each CityJob
    /// rather than from the key; GetCityHealth is the one that parses the key.
    /// </summary>
    public Dictionary<string, List<CityJob>> CityJobs;                      //工作
    public bool TradeByMoney;                             //用钱交易
    public GameDateTime LastAttackTime;                 //上次被攻击的时间
    public GameDateTime LastTradeTime;                  //上次交易的时间
    public List<TradeCityData> TradeCityDatas = new List<TradeCityData>();
    public int cityHealth;
    #region 方法
    public int GetCityHealth()
    {
        // Uses the first key encountered that contains "Defences", read as Name_Level:
        // "Defences_2" with SelfCityHealthMul 100 gives (2 + 1) * 100 = 300. Without such a key,
        // health is 0.
        foreach (string job in CityJobs.Keys)
        {
            if (job.Contains("Defences"))
            {
                return (int.Parse(job.Split('_')[1]) + 1) * Data.Instance.TableAgent.GetInt("Base", "SelfCityHealthMul");
            }
        }
        return 0;
    }
    public int GetCityBattle()
    {
        int battle = 0;
        foreach (Personal personal in GetCityPeople("Defence"))
        {
            // Only Defence workers with state 0, not drunk, and below their fatigue, hunger and
            // thirst maxima add their Battle value.
            if (personal.PeopleState == 0 && personal.PeopleDrunk == 0 && personal.Fatigue < HardCode.Get_People_Fatigue_Max(personal)
                && personal.Hungry < HardCode.Get_People_Hungry_Max(personal) && personal.Thirsty < HardCode.Get_People_Thirsty_Max(personal))
            {
                battle += personal.Battle;
            }
        }
        return battle;
    }
    public int GetCityDefence()
    {
        int addDefence = 0;
        foreach (var personal in GetCityPeople("Repair"))
        {
            // The worker stat is read by reflection from the property named in the Repair row's
            // NeedStatus column, and it must be an int. Example: RepairJob 10, NeedStatusNum 50
            // and a stat of 75 give 10 * 1.5 = 15.
            addDefence += Mathf.RoundToInt(Data.Instance.TableAgent.GetInt("Base", "RepairJob") * CityJob.GetOutputRate(Data.Instance.TableAgent.GetInt("Jobs", "Repair", "NeedStatusNum"), ((int)personal.GetType().GetProperty(Data.Instance.TableAgent.GetString("Jobs", "Repair", "NeedStatus")).GetValue(personal))));
        }
        return addDefence;
    }
    /// <summary>
    /// Picks a random assigned worker, clears their state and drunk flags, and fires them from the
    /// job that holds them. Returns that worker, or null when the city has none.
    /// </summary>
    public Personal LoseRandomPeople()
    {
        var list = GetCityPeople();
        if (list.Count > 0)
        {
            var rand = UnityEngine.Random.Range(0, list.Count);
            foreach (var job in CityJobs)
            {
                foreach (var cityJob in job.Value)
                {
                    // Workers are matched by reference, so the first job slot holding that worker
                    // is the one fired.
                    if (cityJob.personal == list[rand])
                    {
                        cityJob.personal.PeopleState = cityJob.personal.PeopleDrunk = 0;
                        // Finds this city's own key by reference among the saved cities; part 1 is
                        // passed as the city ID and part 0 as the map ID.
                        var cityKey = MonoSingleton<Data>.Instance.Get<CurrentSelfCityData>("Default").SelfCities.Find(keypair => keypair.Value == this).Key;
                        GameMgr.Get<ISelfCityManager>().FirePeople(
                            int.Parse(cityKey.Split('_')[1]), int.Parse(cityKey.Split('_')[0]),
                            cityJob, false
                            );
                        return list[rand];
                    }
                }
            }
        }
        return null;
    }
    /// <summary>
    /// An empty jobName returns every assigned worker; otherwise only workers whose CityJob.jobName
    /// equals it are returned. Empty slots are skipped either way.
    /// </summary>
    public List<Personal> GetCityPeople(string jobName = "")
    {
        if (string.IsNullOrEmpty(jobName))
        {
            var people = new List<Personal>();
            foreach (var job in CityJobs)
            {
                foreach (var personal in job.Value)
                {
                    if (personal.personal != null) people.Add(personal.personal);
                }
            }
            return people;
        }
        else
        {
            var people = new List<Personal>();
            foreach (var job in CityJobs)
            {
                foreach (var personal in job.Value)
                {
                    if (personal.personal != null && personal.jobName == jobName) people.Add(personal.personal);
                }
            }
            return people;
        }
    }
    /// <summary>
    /// 获取总产出
    /// </summary>
    /// <param name="countPersonProperty"></param>
    public StockInfo GetAllOutput(bool countPersonProperty = true)
    {
        StockInfo output = new StockInfo();
        foreach (var job in CityJobs)
        {
            foreach (var item in job.Value)
            {
                // Sums with StockInfo's + operator; with countPersonProperty set, slots without a
                // worker add nothing.
                output += item.GetOutput(countPersonProperty);
            }
        }
        return output;
    }

    public String GetOutputText(string name)
    {
        var text = new StringBuilder();
        // The city's GoodsStore module supplies the stock that is compared against each job's raw
        // materials.
        var store = (GameMgr.Get<ISelfCityManager>().GetCityBySelf(this).Modules.Find(m => m is GoodsStore) as GoodsStore).storeData;
        var craftInfo = new Dictionary<int, StockInfo>();   //用于去相同产物的Key
        foreach (var job in CityJobs)
        {
            foreach (var item in job.Value)
            {
                var itemOutput = item.GetOutput(true);
                //获取原材料与成品Text
                if (store > item.GetRawMaterial())
                {
                    if (craftInfo.ContainsKey(item.craftId))
                    {
                        craftInfo[item.craftId] += itemOutput;
                    }
                    else
                    {
                        craftInfo[item.craftId] = itemOutput;
                    }
                }
            }
        }
        // Entries whose text for name is empty are counted out first, so separators go only
        // between printed entries: three crafts with one empty print two entries and one comma.
        int outputCount = 0;
        int outputAllCount = craftInfo.Count;
        foreach (var info in craftInfo)
        {
            if (string.IsNullOrEmpty(info.Value.ToString(name)))
            {
                outputAllCount--;
            }
        }
        foreach (var info in craftInfo)
        {
            var outputText = info.Value.ToString(name);
            if (!string.IsNullOrEmpty(outputText))
            {
                text.Append(outputText);
                // Each entry is followed by a slash and the craft's Time in minutes, written as a
                // duration string with the spaces removed.
                text.Append("/" + GameDateTime.ByMinutes(Data.Instance.TableAgent.GetInt("SelfCityCraft", info.Key.ToString(), "Time")).ToDurationString().Replace(" ", ""));
                if (outputCount < outputAllCount - 1)
                {
                    text.Append(Localization.Instance.GetText("Common_Comma"));
                }
                outputCount++;
            }
        }
        string _return = text.ToString();
        // Falls back to the Key_None text when nothing was printed.
        if (string.IsNullOrEmpty(_return))
        {
            _return = Localization.Instance.GetText("Key_None");
        }
        return _return;
    }
    #endregion
}

#region 工作
/// <summary>
/// 建筑工作对象
/// </summary>
[System.Serializable]
public class CityJob
{
    /// <summary>
    /// Row key into the Jobs table, used for its Craft, NeedStatus and NeedStatusNum columns.
    /// </summary>
    public string jobName;
    public Personal personal;                     //使用者
    public int craftId;                 //生产种类
    public GameDateTime nextOutputTime;         //下次生产时间
    #region 方法
    /// <summary>
    /// craftId comes from the first entry of the job's Craft column, or -1 when that entry is not
    /// an integer. With -1, both the material and the output lookups return empty stock.
    /// </summary>
    public CityJob(string jobName)
    {
        this.jobName = jobName;
        if (int.TryParse(Data.Instance.TableAgent.GetStrings("Jobs", jobName, "Craft")[0], out int _id))
        {
            craftId = _id;
        }
        else
        {
            craftId = -1;
        }
    }
    /// <summary>
    /// Passing -1 uses this job's own craftId.
    /// </summary>
    public StockInfo GetRawMaterial(int craftId = -1)
    {
        StockInfo rawMaterial = new StockInfo();
        if (craftId == -1) craftId = this.craftId;
        if (craftId == -1) return rawMaterial;
        // Need entries are "id" for one unit or "id_count": "101_3" adds 3 of item 101. Empty
        // entries are skipped, and an entry with more parts throws ArgumentException.
        foreach (var input in Data.Instance.TableAgent.GetStrings("SelfCityCraft", craftId + "", "Need"))
        {
            var inputSplit = input.Split('_');
            if (inputSplit.Length == 1)
            {
                if (!string.IsNullOrEmpty(inputSplit[0]))
                    rawMaterial.Add(int.Parse(inputSplit[0]), 1);
            }
            else if (inputSplit.Length == 2)
            {
                rawMaterial.Add(int.Parse(inputSplit[0]), int.Parse(inputSplit[1]));
            }
            else throw new ArgumentException();
        }
        return rawMaterial;
    }
    public StockInfo GetOutput(bool countPersonProperty = true, int craftId = -1)
    {
        StockInfo rawOutput = new StockInfo();
        // When the worker's stat is counted, an empty slot produces nothing.
        if (countPersonProperty && personal == null) return rawOutput;
        if (craftId == -1) craftId = this.craftId;
        if (craftId == -1) return rawOutput;
        foreach (var output in Data.Instance.TableAgent.GetStrings("SelfCityCraft", craftId + "", "Output"))
        {
            var outputSplit = output.Split('_');
            if (outputSplit.Length == 1)
            {
                if (!string.IsNullOrEmpty(outputSplit[0]))
                    rawOutput.Add(int.Parse(outputSplit[0]), Mathf.RoundToInt(1f * (
                        countPersonProperty ? GetOutputRate(Data.Instance.TableAgent.GetInt("Jobs", jobName, "NeedStatusNum"),
                            ((int)personal.GetType().GetProperty(Data.Instance.TableAgent.GetString("Jobs", jobName, "NeedStatus")).GetValue(personal))) : 1f))
                    );
            }
            else if (outputSplit.Length == 2)
            {
                // Amounts are scaled by the worker's rate and rounded: "205_4" at rate 0.5 adds 2
                // of item 205. With countPersonProperty false, the table amount is used unchanged.
                rawOutput.Add(int.Parse(outputSplit[0]), Mathf.RoundToInt(int.Parse(outputSplit[1]) * (
                    countPersonProperty ? GetOutputRate(Data.Instance.TableAgent.GetInt("Jobs", jobName, "NeedStatusNum"),
                            ((int)personal.GetType().GetProperty(Data.Instance.TableAgent.GetString("Jobs", jobName, "NeedStatus")).GetValue(personal))) : 1f))
                    );
            }
            else throw new ArgumentException();
        }
        return rawOutput;
    }
    public static float GetOutputRate(int need, int people)
    {
        // The ratio of the worker's stat to the requirement, clamped to 0–2: need 40 and stat 100
        // give 2.5, which is held at 2.
        return Mathf.Clamp((float)people / need, 0f, 2f);
    }
    /// <summary>
    /// Builds "materials=&gt;products", or the production title when no materials are needed,
    /// followed by the time text and the craft duration. Products are shown without worker scaling.
    /// </summary>
    public override string ToString()
    {
        StringBuilder text = new StringBuilder();
        var rawText = GetRawMaterial().ToString("Objects");
        if (string.IsNullOrEmpty(rawText))
        {
            text.Append(Localization.Instance.GetText("Common_ProductionTitle"));
        }
        else
        {
            text.Append(rawText);
            text.Append("=>");
        }
        text.Append(GetOutput(false).ToString("Objects"));
        text.Append(Localization.Instance.GetText("SelfCityManger_SpendTime"));
        text.Append(GameDateTime.ByMinutes(Data.Instance.TableAgent.GetInt("SelfCityCraft", craftId + "", "Time")).ToDurationString());
        return text.ToString();
    }
    #endregion
}
#endregion

#region 贸易城市信息
/// <summary>
/// 交易的城市信息
/// </summary>
public class TradeCityData
{
    /// <summary>
    /// Plain data for a trade partner city; NeedGoods maps an int key to an int level.
    /// </summary>
    public float Distance;                              //距离
    public CityData TradeCity = new CityData();           //城市 
    public Dictionary<int, int> NeedGoods = new Dictionary<int, int>();  //需要的货物等级
    public bool Signed;
    public string CityOwnerID;
    public string CityOwner;
    public int CityOwnerFriendShip;
}
#endregion

/// <summary>
/// 自己的城市
/// </summary>
[Serializable]
[XLua.LuaCallCSharp(XLua.GenFlag.No)]
public class CurrentSelfCityData : GameDataBase
{
    /// <summary>
    /// 自有城市
    /// </summary>
    public Dictionary<string, SelfCity> SelfCities;
    public GameDateTime NextOutputTime;
    public List<int> ArrivedMap = new List<int>();
}

/// <summary>
/// 生产
/// </summary>
[Serializable]
[Obsolete]
[EditorName("生产")]
public class GoodsOutput : CityModule
{
    [Obsolete]
    [EditorName("生产商品类型")]
    public List<int> GoodsOutputDataType;
    [Obsolete]
    [EditorName("生产商品数量")]
    public List<int> GoodsOutputDataProduce;
    [Obsolete]
    [EditorName("商品库存")]
    public List<int> GoodsOutputDataStore;
    /// <summary>
    /// Copies the three lists index by index over the length of goodsOutputDataType, so the other
    /// two lists must be at least that long.
    /// </summary>
    public GoodsOutput(List<int> goodsOutputDataType, List<int> goodsOutputDataProduce, List<int> goodsOutputDataStore)
    {
        GoodsOutputDataType = new List<int>();
        GoodsOutputDataProduce = new List<int>();
        GoodsOutputDataStore = new List<int>();
        for (int i = 0; i < goodsOutputDataType.Count; i++)
        {
            GoodsOutputDataType.Add(goodsOutputDataType[i]);
            GoodsOutputDataProduce.Add(goodsOutputDataProduce[i]);
            GoodsOutputDataStore.Add(goodsOutputDataStore[i]);
        }
    }
    public GoodsOutput()
    {
    }
    public override string GetDescription()
    {
        // Returns an empty string every time.
        return new StringBuilder().ToString();
    }
}
