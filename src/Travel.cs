/*
 * Simulates the vehicle's travel: per-minute timer callbacks advance distance, tire wear, fuel and
 * engine burden, and forecast routines look ahead in game minutes to schedule road, special,
 * people, engine and tire events. Init registers StateChange for driving minutes and StateNotDrive
 * for stopped minutes, and it loads the event ID pools from the Base table. Update then checks
 * tire wear each frame. On a map other than 0 it also regenerates a fixed event whenever
 * FixedEventList is empty and fires it through Monitor once the shared total distance reaches it.
 * The people, engine and tire forecasts step minute by minute, accumulate distance, and at each
 * randomized interval compare fatigue or burden against a draw from IRandomPro.
 */
using App.Common;
using BehaviorDesigner.Runtime.Tasks;
using WelriZo.FacilityRepair;
using DarkTonic.MasterAudio;
using I2.Loc;
using MoreMountains.NiceVibrations;
using MoreMountains.Tools;
using Newtonsoft.Json;
using IxraTor.Core;
using IxraTor.Extension;
using IxraTor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Travel : LogicModuleBase, ITravel
{
    #region 变量
    public int CorrectionValue = 0;


    /// <summary>
    /// Event ID strings parsed from the underscore-separated Base/RoadEvent value; FixedEvents
    /// picks fixed road events from them.
    /// </summary>
    public List<string> InitEvent { get; private set; } = new List<string>();
    /// <summary>
    /// ID strings from Base/SpecialEvent, filled once in Init; SpecialEvents returns with no event
    /// when this is empty.
    /// </summary>
    public List<string> InitSpecialEvent { get; private set; } = new List<string>();
    /// <summary>
    /// Filled by GetEngineEventList, which clears it first and adds at most one event, so callers
    /// receive this same instance each time.
    /// </summary>
    public List<AAEvent> AutoEngineEventList { get; private set; }
    /// <summary>
    /// Same contract as the engine list, filled by GetTireEventList.
    /// </summary>
    public List<AAEvent> AutoTireEventList { get; private set; }
    /// <summary>
    /// Same contract as the engine list, filled by GetPeopleEventList.
    /// </summary>
    public List<AAEvent> PersonnelEventList { get; private set; }
    /// <summary>
    /// Queue of upcoming road events checked by Monitor. Update regenerates it whenever it is
    /// empty, and Monitor clears it after firing one.
    /// </summary>
    private List<AAEvent> FixedEventList;
    private List<AAEvent> SpecialEventList;
    public Dictionary<int, int> RandomProTmp;
    private string EventListString;
    private string SpecialString;
    /// <summary>
    /// Not assigned anywhere in this class, so Update's gate only needs the clock to be past this
    /// initial value.
    /// </summary>
    private int TmpTime = 0;
    private int PeopleEventTime = 0;
    private int TmpPeopleTime = 0;
    /// <summary>
    /// Weather power carried between FixedEvents calls. It changes only when a weather starts
    /// exactly at a simulated minute; otherwise the last value keeps being added on each step.
    /// </summary>
    private int TmpWeatherPower = 0;
    /// <summary>
    /// Same role for SpecialEvents, kept separate so the two forecasts do not change each other's
    /// value.
    /// </summary>
    private int TmpWeatherPower2 = 0;
    #endregion

    #region 新手保护
    private bool NewerProtect_gas = true;
    private bool NewerProtect_food = true;
    #endregion

    /// <summary>
    /// Registers one-minute repeating callbacks, StateNotDrive under the OnlyNoDrive tag and
    /// StateChange under the Drive tag. It then builds the lists and loads both event ID pools; the
    /// lists must exist before Update runs FixedEvents or Monitor.
    /// </summary>
    public override void Init()
    {
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(StateNotDrive, GameDateTime.ByMinutes(1), GameTimerFuncTag.OnlyNoDrive);
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(StateChange, GameDateTime.ByMinutes(1), GameTimerFuncTag.Drive);
        base.Init();
        RandomProTmp = new Dictionary<int, int>();
        FixedEventList = new List<AAEvent>();
        SpecialEventList = new List<AAEvent>();

        AutoEngineEventList = new List<AAEvent>();
        PersonnelEventList = new List<AAEvent>();
        AutoTireEventList = new List<AAEvent>();

        EventListString = MonoSingleton<Data>.Instance.TableAgent.GetString("Base", "RoadEvent", "Value");
        SpecialString=MonoSingleton<Data>.Instance.TableAgent.GetString("Base", "SpecialEvent", "Value");
        InitEventList();
        // Special IDs are split on '_' the same way, so a value such as "a_b_c" yields three
        // entries.
        for (int i = 0; i < SpecialString.Split('_').Length; i++)
        {
            InitSpecialEvent.Add(SpecialString.Split('_')[i]);
        }
    }
    /// <summary>
    /// Clears before refilling, so calling it again (as FixedEvents does when the list is empty)
    /// never duplicates entries.
    /// </summary>
    private void InitEventList()
    {
        InitEvent.Clear();
        for (int i = 0; i < EventListString.Split('_').Length; i++)
        {
            InitEvent.Add(EventListString.Split('_')[i]);
        }
    }
    public void Calculation()
    {

    }
    /// <summary>
    /// Per-frame driver that runs only while the game clock is past TmpTime and not stopped. Tire
    /// wear is checked on every map, and fixed road events only when CurrentMap is not 0.
    /// </summary>
    public override void Update()
    {
        if (GameMgr.Get<IGameTimer>().GetNow().TotalMinutes > TmpTime && !GameMgr.Get<IGameTimer>().IsStop)
        {
            TireCheck();
            if (MonoSingleton<Data>.Instance.CurrentMap != 0)
            {
                if (FixedEventList.Count == 0)
                {
                    // Schedules the next fixed event only when none is pending; the argument 50 is
                    // passed as the correction value.
                    FixedEvents(50);
                }
                Monitor();
            }
        }
    }
    /// <summary>
    /// 路程监听器
    /// </summary>
    private void Monitor()
    {
        // Walks the queue from the end and fires the first entry whose DistanceValue the total
        // distance has reached. A failure in PickRandomEvent is logged and does not stop the rest:
        // driving and time are halted, the map UI is closed and the whole queue is cleared. At
        // most one event fires per call, and Update queues a new one on a later frame.
        for (int i = FixedEventList.Count - 1; i >= 0; i--)
        {
            if (FixedEventList[i].flag.DistanceValue <= MonoSingleton<Data>.Instance.AllDistance)
            {
                Debug.Log("触发了这玩意的事件" + FixedEventList[i].flag.DistanceValue + "第" + (i + 1) + "个事件");
                try
                {
                    GameMgr.Get<IEventManager>().PickRandomEvent("行驶");
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                }
                Debug.Log("你到底执行了多少次");
                GameMgr.Get<IMapSystem>().StopDriveAndTime();

                NewMapUI.Close();
                FixedEventList.Clear();
                return;
            }
        }
    }
    /// <summary>
    /// 检测轮胎
    /// </summary>
    private void TireCheck()
    {
        // Iterates backwards because TireEvent removes the tire at index i, which leaves the
        // indices still to be visited unchanged. Each worn-out tire triggers its own event.
        for (int i = MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.AutoTires.Count - 1; i >= 0; i--)
        {

            // Scrap mileage scales the tire's base value by the percent bonuses. For example, base
            // 5000 with TirePlus 10 and TireLifeEffect 10 gives 5000 * 1.2 = 6000, so the tire
            // fails once its Distance exceeds 6000.
            float ScrapMileage = MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.AutoTires[i].Characteristic["ScrapMileage"] * (1 + (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.TirePlus + MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain._buffEffect.TireLifeEffect) / 100f);
            if (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.AutoTires[i].Characteristic["Distance"] > ScrapMileage)
            {
                TireEvent(i);
            }
        }
    }
    /// <summary>
    /// 爆胎事件
    /// </summary>
    public int TireEvent(int index)
    {
        // Removes the tire first. It then either stops driving and hands off to IAutoManager.Tire
        // when MainUI.AutoTire is set, or shows an info dialog. In both cases Logic.ChangeTime is
        // called with the accumulated ChangeTime_Distance. Always returns 1.
        Debug.Log("轮胎故障事件");
        LoseTire(index);
        if (MainUI.AutoTire)
        {
            GameMgr.Get<IMapSystem>().StopDriveAndTime();
            GameMgr.Get<IAutoManager>().Tire();
        }
        else
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("SystemEvent_TireEvent"), null, "Common_Confirm", delegate { }));
        }
        Debug.Log("到路程触发的");
        Logic.ChangeTime(Logic.ChangeTime_Distance);
        return 1;
    }
    /// <summary>
    /// 丢失一个轮胎
    /// </summary>
    /// <param name="ID"></param>
    public void LoseTire(int ID)
    {
        // Grants TireToolEffect units to goods 1006 before removing the tire at ID. The gain
        // dialog appears only when automatic tire handling is off, and ID must be a valid index
        // into AutoTires.
        GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout += MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain._buffEffect.TireToolEffect;
        if (!MainUI.AutoTire)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("LookTireScript_GainGear"), MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain._buffEffect.TireToolEffect.ToString()), null, "Common_Confirm", delegate { }));
        }
        MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.AutoTires.RemoveAt(ID);
    }
    /// <summary>
    /// 触发事件计算
    /// </summary>
    /// <returns></returns>
    public List<AAEvent> FixedEvents(int CorrectionValue)
    {
        #region 参数定义
        // Looks ahead up to 500 steps from the current minute, adding Speed / 8 plus the latest
        // weather power on each step. The interval is rerolled every step. When the distance
        // gained reaches it, one fixed event carrying that absolute distance is appended to
        // FixedEventList and an empty list is returned. If no interval is reached within 500
        // steps, nothing is queued and null is returned.
        List<AAEvent> events = new List<AAEvent>();
        int timeDistance = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "FixEventsDistance", "Value");//大事件出现间隔
        int FloatValue = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "FloatValue", "Value");//时间浮动值
        float NowDistance = MonoSingleton<Data>.Instance.AllDistance;//获取当前的路程
        float LogDistance = MonoSingleton<Data>.Instance.AllDistance;//获取当前的路程
        #endregion
        #region 初始化事件列表
        if (InitEvent.Count <= 0)
        {
            InitEventList();
        }
        string[] EventArray = InitEvent.ToArray();
        #endregion
        #region 计算当前对应的偏移值
        for (int i = GameMgr.Get<IGameTimer>().GetNow().TotalMinutes; i < GameMgr.Get<IGameTimer>().GetNow().TotalMinutes + 500; i++)
        {
            // Minute 0 is skipped for the weather lookup; a weather changes TmpWeatherPower only
            // when it starts at exactly this minute.
            if (i != 0)
            {
                foreach (Weather weather in GameMgr.Get<IWeatherManager>().GetWeathers())
                {
                    if (weather.allweather.Start.TotalMinutes == i)
                    {
                        TmpWeatherPower = weather.allweather.EffectPower;

                    }
                }
            }
            NowDistance += MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Speed / 8f + TmpWeatherPower;
            // Random.Range with ints excludes the upper bound. With FixEventsDistance 1000 and
            // FloatValue 10, the roll is -10..9 and the interval is 900..990.
            int sectionTime = (int)(timeDistance * ((100 + UnityEngine.Random.Range(-FloatValue, FloatValue)) / 100f));
            if (NowDistance - LogDistance >= sectionTime)
            {
                LogDistance = NowDistance;
                List<string> mes = new List<string>();
                mes.Add(LogDistance.ToString());
                // The event's flag distance is LogDistance cut to an int, which Monitor later
                // compares with AllDistance.
                FixedEventList.Add(Logic.InitializationEvent(Logic.RandomEvent(EventListType.FixedEvent, EventArray), "固定事件", 0, mes, 1, (int)LogDistance));
                Debug.Log($"固定事件触发的时间：{i}触发的事件：{NowDistance}大于这段距离：{sectionTime}");
                return events;
            }
        }
        #endregion
        return null;
    }
    /// <summary>
    /// 特殊事件触发计算
    /// </summary>
    /// <param name="CorrectionValue">修正值</param>
    /// <returns></returns>
    public List<AAEvent> SpecialEvents(int CorrectionValue)
    {
        #region 参数定义
        // Same look-ahead as FixedEvents, but over 1000 steps and using SpecialEventsDistance,
        // TmpWeatherPower2 and the special ID pool; the event is appended to SpecialEventList.
        // Returns an empty list on every path, including when the pool is empty.
        List<AAEvent> events = new List<AAEvent>();
        int timeDistance = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "SpecialEventsDistance", "Value");//大事件出现间隔
        int FloatValue = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "FloatValue", "Value");//时间浮动值
        float NowDistance = MonoSingleton<Data>.Instance.AllDistance;//获取当前的路程
        float LogDistance = MonoSingleton<Data>.Instance.AllDistance;//获取当前的路程
        #endregion
        #region 初始化事件列表
        if (InitSpecialEvent.Count <= 0)
        {
            return events;
        }
        string[] EventArray = InitSpecialEvent.ToArray();
        #endregion
        #region 计算当前对应的偏移值
        for (int i = GameMgr.Get<IGameTimer>().GetNow().TotalMinutes; i < GameMgr.Get<IGameTimer>().GetNow().TotalMinutes + 1000; i++)
        {
            if (i != 0)
            {
                foreach (Weather weather in GameMgr.Get<IWeatherManager>().GetWeathers())
                {
                    if (weather.allweather.Start.TotalMinutes == i)
                    {
                        TmpWeatherPower2 = weather.allweather.EffectPower;

                    }
                }
            }
            NowDistance += MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Speed / 8f + TmpWeatherPower2;
            int sectionTime = (int)(timeDistance * ((100 + UnityEngine.Random.Range(-FloatValue, FloatValue)) / 100f));
            if (NowDistance - LogDistance >= sectionTime)
            {
                LogDistance = NowDistance;
                List<string> mes = new List<string>();
                mes.Add(LogDistance.ToString());
                SpecialEventList.Add(Logic.InitializationEvent(Logic.RandomEvent(EventListType.SpecialEvent, EventArray), "特殊事件", 0, mes, 1, (int)LogDistance));
                Debug.Log($"特殊事件触发的时间：{i}触发的事件：{NowDistance}大于这段距离：{sectionTime}");
                return events;
            }
        }
        #endregion
        return events;
    }
    /// <summary>
    /// 人物事件触发计算
    /// </summary>
    /// <param name="CorrectionValue">修正值</param>
    /// <returns></returns>
    public List<AAEvent> GetPeopleEventList(float CorrectionValue)
    {
        #region 参数定义
        // For each person with Identity 1, simulates up to 1500 minutes of driving, during which
        // fatigue grows every 60 simulated minutes. Whenever the distance passed exceeds the
        // interval while fatigue is above BottomGuardFatigue, a draw from IRandomPro is logged and
        // recorded. The first draw that fatigue beats produces one people event at that minute and
        // returns.
        List<string> mes = new List<string>();
        PersonnelEventList.Clear();
        int timeDistance = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "PeopleEventDistance", "Value");//大事件出现间隔
        int FloatValue = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "FloatValue", "Value");//时间浮动值
        float NowDistance = 0;//获取当前的路程
        float LogDistance = 0;//获取当前的路程
        int BurdenValue = MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden;
        int EffectPowerValue = 0;//天气功率
        bool StopFloat = false;


        // Rolled once on the first step and then fixed. StopFloat is never reset, so later people
        // reuse the same interval.
        int sectionTime = timeDistance;//计算间隔值
        int weatherPower = MonoSingleton<Data>.Instance.Get<WeatherData>("Default").NowWeather.allweather.EffectPower;
        // Removes the current weather's power from the speed, so each simulated minute can add
        // back the power of whichever weather applies then. For example, Speed 80 with power 2
        // gives 64, and a later weather of power 1 makes the simulated speed 72.
        float NowSpeed = MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Speed - (weatherPower * 8);
        float ReallySpeed = 0;
        int TmpTime1 = 0;
        int TmpTime2 = 0;
        #endregion

        #region 行驶1500分钟计算疲劳事件
        foreach (Personal personal in MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople)
        {
            if (personal.Identity == 1)
            {
                int Fatigue = personal.Fatigue;

                for (int i = GameMgr.Get<IGameTimer>().GetNow().TotalMinutes; i < GameMgr.Get<IGameTimer>().GetNow().TotalMinutes + 1500; i++)
                {
                    //每隔1个小时恢复疲劳值
                    if ((TmpTime1 - TmpTime2) >= 60)
                    {
                        TmpTime2 = TmpTime1;
                        // Fatigue rises by DriverFatigue minus Body once TmpTime1 is 60 ahead, so
                        // the first rise happens on the 61st simulated minute; it is capped at the
                        // person's maximum.
                        Fatigue += Logic.SurfaceParameter.DriverFatigue - personal.Body;                       
                        if (Fatigue > HardCode.Get_People_Fatigue_Max(personal))
                        {
                            Fatigue = HardCode.Get_People_Fatigue_Max(personal);
                        }
                    }                   
                    if (!StopFloat)//如果是第一次循环，就进行随机偏移，以后不再进行
                    {
                        sectionTime = (int)(sectionTime * ((100 + UnityEngine.Random.Range(-FloatValue, FloatValue)) / 100f));//计算间隔值
                        StopFloat = true;//防止被重新赋值了
                    }
                    // Every weather that has started by minute i is visited, so the last one in
                    // list order sets the power.
                    foreach (Weather weather in GameMgr.Get<IWeatherManager>().GetWeathers())
                    {
                        if (weather.allweather.Start.TotalMinutes <= i)
                        {
                            BurdenValue += weather.allweather.EffectBurden;
                            EffectPowerValue = weather.allweather.EffectPower;
                        }
                    }
                    ReallySpeed = NowSpeed + EffectPowerValue * 8;//时速=实际时速+天气功率*8;
                    // Speed is treated as per 60 minutes, so each simulated minute adds one
                    // sixtieth; for example, 72 adds 1.2.
                    NowDistance += ReallySpeed / 60f;
                    // CorrectionValue shortens only the first check, because it is zeroed once a
                    // check happens. With interval 600 and correction 100, the first check comes
                    // at 500 and later ones every 600.
                    if ((NowDistance - LogDistance) > (sectionTime - CorrectionValue) && Fatigue > Logic.SurfaceParameter.BottomGuardFatigue)
                    {

                        LogDistance = NowDistance;
                        int TmpPro = GameMgr.Get<IRandomPro>().GetPro(1);
                        // The message list is not cleared between checks, so an event carries the
                        // records of every earlier failed draw as well as its own.
                        mes.Add("随机种子" + TmpPro.ToString());
                        mes.Add("疲劳值" + Fatigue.ToString());
                        mes.Add("总路程" + (NowDistance + MonoSingleton<Data>.Instance.AllDistance).ToString());
                        mes.Add(" " + (sectionTime - CorrectionValue).ToString());
                        mes.Add("***");
                        CorrectionValue = 0;
                        // Each draw is stored with the absolute distance at which it happened,
                        // whether or not an event follows.
                        GameMgr.Get<IRandomPro>().TakeAwayNumbers.Add(new RandomPro.RandomDistance((int)(NowDistance + MonoSingleton<Data>.Instance.AllDistance), TmpPro));

                        // An event needs fatigue strictly above the drawn number; otherwise the
                        // walk goes on from the new LogDistance.
                        if (Fatigue > TmpPro && Fatigue > Logic.SurfaceParameter.BottomGuardFatigue)
                        {
                            PersonnelEventList.Add(Logic.InitializationEvent((int)EventID.PeopleEvent, "人物事件", 0, mes, 0, i));
                            StopFloat = true;
                            return PersonnelEventList;
                        }
                    }
                    ReallySpeed = 0;
                    TmpTime1 += 1;
                }

            }
        }
        #endregion
        return PersonnelEventList;
    }
    /// <summary>
    /// 设备事件触发计算
    /// </summary>
    /// <param name="CorrectionValue">修正值</param>
    /// <returns></returns>
    public List<AAEvent> GetEngineEventList(float CorrectionValue)
    {
        #region 参数定义
        // Same forecast as the people one, but driven by engine burden instead of fatigue. Burden
        // starts at the car's current value and gains AutoBurden plus the active weather's
        // EffectBurden every 60 simulated minutes. Checks need burden above
        // BottomGuardBurdenEngine, and the first draw the burden beats yields one engine event.
        List<string> mes = new List<string>();
        AutoEngineEventList.Clear();
        int timeDistance = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "EngineFrequency", "Value");//大事件出现间隔
        int FloatValue = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "FloatValue", "Value");//时间浮动值
        float NowDistance = 0;//获取当前的路程
        float LogDistance = 0;//获取当前的路程
        int BurdenValue = MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden;
        int TmpTime1 = 0;
        int TmpTime2 = 0;
        int EffectBurdenValue = 0;//天气温度影响
        int EffectPowerValue = 0;//天气功率
        bool StopFloat = false;

        int sectionTime = timeDistance;//计算间隔值
        int weatherPower = MonoSingleton<Data>.Instance.Get<WeatherData>("Default").NowWeather.allweather.EffectPower;
        float NowSpeed = MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Speed - (weatherPower * 8);
        float ReallySpeed = 0;
        #endregion

        #region 行驶1500分钟计算温度事件
        for (int i = GameMgr.Get<IGameTimer>().GetNow().TotalMinutes; i < GameMgr.Get<IGameTimer>().GetNow().TotalMinutes + 1500; i++)
        {
            //每隔X分钟提高消耗
            if (!StopFloat)//如果是第一次循环，就进行随机偏移，以后不再进行
            {
                sectionTime = (int)(timeDistance * ((100 + UnityEngine.Random.Range(-FloatValue, FloatValue)) / 100f));//计算间隔值
                StopFloat = true;//防止被重新赋值了
            }
            // The last started weather in list order sets both the hourly burden bonus and the
            // power.
            foreach (Weather weather in GameMgr.Get<IWeatherManager>().GetWeathers())
            {
                if (weather.allweather.Start.TotalMinutes <= i)
                {
                    EffectBurdenValue = weather.allweather.EffectBurden;
                    EffectPowerValue = weather.allweather.EffectPower;
                }
            }
            if ((TmpTime1 - TmpTime2) >= 60)
            {
                TmpTime2 = TmpTime1;
                // For example, AutoBurden 3 and EffectBurden 2 raise burden by 5 per simulated
                // hour, first on the 61st minute.
                BurdenValue += (Logic.SurfaceParameter.AutoBurden + EffectBurdenValue);
            }
            ReallySpeed = NowSpeed + EffectPowerValue * 8;//时速=实际时速+天气功率*8;
            NowDistance += ReallySpeed / 60f;
            if ((NowDistance - LogDistance) > (sectionTime - CorrectionValue) && BurdenValue > Logic.SurfaceParameter.BottomGuardBurdenEngine)
            {
                LogDistance = NowDistance;
                int TmpPro = GameMgr.Get<IRandomPro>().GetPro(1);
                mes.Add("随机种子" + TmpPro.ToString());
                mes.Add("引擎温度" + BurdenValue.ToString());
                mes.Add("总路程" + (NowDistance + MonoSingleton<Data>.Instance.AllDistance).ToString());
                mes.Add((sectionTime - CorrectionValue).ToString());
                mes.Add("***");
                CorrectionValue = 0;
                GameMgr.Get<IRandomPro>().TakeAwayNumbers.Add(new RandomPro.RandomDistance((int)(NowDistance + MonoSingleton<Data>.Instance.AllDistance), TmpPro));

                // Burden has to exceed both the draw and the guard value for an event.
                if (BurdenValue > TmpPro && BurdenValue > Logic.SurfaceParameter.BottomGuardBurdenEngine)
                {
                    AutoEngineEventList.Add(Logic.InitializationEvent((int)EventID.Engine, "引擎事件", 0, mes, 0, i));
                    StopFloat = true;
                    return AutoEngineEventList;
                }
            }
            ReallySpeed = 0;
            TmpTime1 += 1;
        }
        #endregion
        return AutoEngineEventList;
    }
    /// <summary>
    /// 轮胎事件触发计算
    /// </summary>
    /// <param name="CorrectionValue">修正值</param>
    /// <returns></returns>
    public List<AAEvent> GetTireEventList(float CorrectionValue)
    {
        #region 参数定义
        // Same burden forecast as the engine one, but with TireFrequency as the base interval and
        // BottomGuardBurdenTire as the guard, and it produces a tire event. The interval is rolled
        // from sectionTime, which equals TireFrequency on the first step.
        List<string> mes = new List<string>();
        AutoTireEventList.Clear();
        int timeDistance = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "TireFrequency", "Value");//大事件出现间隔
        int FloatValue = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "FloatValue", "Value");//时间浮动值
        float NowDistance = 0;//获取当前的路程
        float LogDistance = 0;//获取当前的路程
        int BurdenValue = MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden;
        int TmpTime1 = 0;
        int TmpTime2 = 0;
        int EffectBurdenValue = 0;//天气温度影响
        int EffectPowerValue = 0;//天气功率
        int sectionTime = timeDistance;//计算间隔值
        int weatherPower = MonoSingleton<Data>.Instance.Get<WeatherData>("Default").NowWeather.allweather.EffectPower;
        float NowSpeed = MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Speed - (weatherPower * 8);
        float ReallySpeed = 0;
        bool StopFloat = false;
        #endregion

        #region 行驶1500分钟计算温度事件
        for (int i = GameMgr.Get<IGameTimer>().GetNow().TotalMinutes; i < GameMgr.Get<IGameTimer>().GetNow().TotalMinutes + 1500; i++)
        {
            //每隔X分钟提高消耗
            if (!StopFloat)//如果是第一次循环，就进行随机偏移，以后不再进行
            {
                sectionTime = (int)(sectionTime * ((100 + UnityEngine.Random.Range(-FloatValue, FloatValue)) / 100f));//计算间隔值
                StopFloat = true;//防止被重新赋值了
            }
            foreach (Weather weather in GameMgr.Get<IWeatherManager>().GetWeathers())
            {
                if (weather.allweather.Start.TotalMinutes <= i)
                {
                    EffectBurdenValue = weather.allweather.EffectBurden;
                    EffectPowerValue = weather.allweather.EffectPower;

                }
            }
            if ((TmpTime1 - TmpTime2) >= 60)
            {
                TmpTime2 = TmpTime1;
                BurdenValue += (Logic.SurfaceParameter.AutoBurden + EffectBurdenValue);
            }
            ReallySpeed = NowSpeed + (EffectPowerValue * 8);//时速=实际时速+天气功率*8;
            NowDistance += ReallySpeed / 60f;

            if ((NowDistance - LogDistance) > (sectionTime - CorrectionValue) && BurdenValue > Logic.SurfaceParameter.BottomGuardBurdenTire)
            {
                LogDistance = NowDistance;

                int TmpPro = GameMgr.Get<IRandomPro>().GetPro(1);
                mes.Add("随机种子" + TmpPro.ToString());
                mes.Add("引擎温度" + BurdenValue.ToString());
                mes.Add("总路程" + (NowDistance + MonoSingleton<Data>.Instance.AllDistance).ToString());
                mes.Add((sectionTime - CorrectionValue).ToString());
                mes.Add("***");
                CorrectionValue = 0;

                GameMgr.Get<IRandomPro>().TakeAwayNumbers.Add(new RandomPro.RandomDistance((int)(NowDistance + MonoSingleton<Data>.Instance.AllDistance), TmpPro));
                if (BurdenValue > TmpPro&&BurdenValue>Logic.SurfaceParameter.BottomGuardBurdenTire)
                {
                    AutoTireEventList.Add(Logic.InitializationEvent((int)EventID.Tire, "爆胎事件", 0, mes, 0, i));
                    StopFloat = true;
                    return AutoTireEventList;
                }
            }
            ReallySpeed = 0;
            TmpTime1 += 1;
        }
        #endregion
        return AutoTireEventList;
    }
    /// <summary>
    /// 获取温度效果
    /// </summary>
    /// <returns></returns>
    public int EffectTemp()
    {
        // Returns a burden offset from the car's protection buffs. Above ground, Snow adds
        // SnowTempProtection and SandStorm subtracts SandTempProtection. The UndergroundVolcano
        // and UndergroundGlacier scene params subtract or add their own protections whenever
        // present, and their values are ignored. When none applies, the result is 0.
        int BurdenValue = 0;
        if (!GameMgr.Get<IStateSceneManager>().ParamsResult.GetIsUnderground())
        {
            if (MonoSingleton<Data>.Instance.Get<WeatherData>("Default").NowWeather.allweather.Name == "Snow")
            {
                BurdenValue += MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain._buffEffect.SnowTempProtection;
            }
            if (MonoSingleton<Data>.Instance.Get<WeatherData>("Default").NowWeather.allweather.Name == "SandStorm")
            {
                BurdenValue -= MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain._buffEffect.SandTempProtection;
            }
        }
        if (GameMgr.Get<IStateSceneManager>().TryGetParams("UndergroundVolcano", out int value2))
        {
            BurdenValue -= MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain._buffEffect.UndergroundVolcanoTempProtection;
        }
        if (GameMgr.Get<IStateSceneManager>().TryGetParams("UndergroundGlacier", out int value3))
        {
            BurdenValue += MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain._buffEffect.UndergroundGlacierTempProtection;
        }
        return BurdenValue;
    }
    /// <summary>
    /// 行驶中 NotDrive 
    /// </summary>
    /// <returns></returns>
    private bool StateChange(GameDateTime nowTime)
    {
        // Driving-minute callback. Adds Speed / 60 to total distance, the ChangeTime distance, the
        // map speed, round and global achievement distance, and every tire's Distance, which
        // TireCheck later compares with scrap mileage. On each whole hour past minute 0 while the
        // timer runs, it burns fuel, raises burden and runs CheckEngine. Returns true on every
        // path.
        int weatherTemp = MonoSingleton<Data>.Instance.Get<WeatherData>("Default").NowWeather.allweather.EffectBurden + EffectTemp();
        if (GameMgr.Get<IStateSceneManager>().ParamsResult.GetIsUnderground())
        {
            // Underground, the surface weather's EffectBurden is dropped and only the buff offset
            // counts.
            weatherTemp = EffectTemp();
        }
        int seasonTemp = MonoSingleton<Data>.Instance.Get<WeatherData>("Default").CurSeasonBurden;
        int mapTemp = GameMgr.Get<IStateSceneManager>().ParamsResult.GetMapAffectTemperature();
        int speedTemp = MonoSingleton<Data>.Instance.Get<WeatherData>("Default").NowWeather.allweather.EffectPower;
        // The float cast makes the division exact: Speed 90 gives 1.5 per minute rather than 1.
        MonoSingleton<Data>.Instance.AllDistance += (float)MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Speed / 60;
        Logic.ChangeTime_Distance += (float)MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Speed / 60;
        GameMgr.Get<IMapSystem>().SetMainSpeed((float)MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Speed / 60);
        //成就---------//
        GameMgr.Get<IArchivementManager>().GetArchivementRoundData().PlayerRoundStatus.Distance += (float)MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Speed / 60;
        MonoSingleton<ArchivementMono>.Instance.archivementGlobalData.PlayerStatus.Distance += (float)MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Speed / 60;
        //-------------//

        foreach (Tires tire in MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.AutoTires)
        {
            tire.Characteristic["Distance"] += (float)MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Speed / 60;
        }
        //计算温度的时间间隔
        if (GameMgr.Get<IGameTimer>().GetNow().TotalMinutes % 60 == 0)
        {
            if (GameMgr.Get<IGameTimer>().GetNow().TotalMinutes != 0 && !GameMgr.Get<IGameTimer>().IsStop)
            {
                int oilConsumption = MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.OilConsumptio + MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain._buffEffect.OilEffect;
                // At least one unit is consumed per hour even if OilEffect cancels the engine's
                // consumption; for example, 4 and -6 give -2, which is raised to 1.
                oilConsumption = Mathf.Max(1, oilConsumption);
                GameMgr.Get<IItemManager>().GetGoods(1002).GoodsCout -=oilConsumption;//汽车耗油
                // The hourly burden change sums the base, recovery, weather, season and map terms,
                // then is clamped to 0..200; for example, 190 plus a total of 15 becomes 200.
                MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden += Logic.SurfaceParameter.AutoBurden + Logic.SurfaceParameter.NotDriveRecoveryAuto + weatherTemp + seasonTemp + mapTemp;
            
                if (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden >= 200)
                {
                    MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden = 200;
                }
                if (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden <= 0)
                {
                    MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden = 0;
                }
                CheckEngine();
            }
        }
        return true;
    }
    /// <summary>
    /// 引擎状态     
    /// </summary>
    /// <returns></returns>
    public bool CheckEngine()
    {
        // Clears the breakdown flag whenever burden lies strictly between 0 and
        // BottomGuardBurdenEngine2.
        if (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden < MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "BottomGuardBurdenEngine2", "Value") && MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden > 0)
        {
            MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.EngineBreakDown = false;
        }
        // A broken-down engine at burden 200 with the clock running shows a dialog, adds one to
        // EngineDurable and stops driving. Below 200 it falls through to the weather check.
        if (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.EngineBreakDown)
        {
            if (!GameMgr.Get<IGameTimer>().IsStop && MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden >= 200)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "Travel_engineCantWork3", null, "Confirm_WoZhiDaoLe", delegate { }));
                MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.EngineDurable += 1;
                GameMgr.Get<IMapSystem>().StopDriveAndTime();
                return false;
            }
        }
        else if (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden >= 195 && !GameMgr.Get<IGameTimer>().IsStop)
        {
            // A working engine at 195 or more stops driving at once. Breakdown is only marked, and
            // burden reset to BottomGuardBurdenEngine, when the player confirms the dialog.
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "Travel_engineCantWork2", null, "Confirm_WoZhiDaoLe", delegate { 
                MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.EngineBreakDown = true;
                MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "BottomGuardBurdenEngine", "Value");
            }));
            GameMgr.Get<IMapSystem>().StopDriveAndTime();
            return false;
        }

        // Zero burden is acted on only while some weather is active now (Start <= now < Start +
        // Last), and minute 0 is excluded. Confirming the dialog forces event 9222, steps the
        // clock 90 minutes under OnlyNoDrive and sets burden to 10.
        foreach (Weather weather in GameMgr.Get<IWeatherManager>().GetWeathers())
        {

            if (weather.allweather.Start <= GameMgr.Get<IGameTimer>().GetNow() && GameMgr.Get<IGameTimer>().GetNow() < weather.allweather.Start + weather.allweather.Last)
            {
                if (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden <= 0 && !GameMgr.Get<IGameTimer>().IsStop)
                {
                    if (GameMgr.Get<IGameTimer>().GetNow().TotalMinutes != 0)
                    {
                        GameMgr.Get<IMapSystem>().StopDriveAndTime();
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "Travel_engineCantWork1", null, "Confirm_WoZhiDaoLe", delegate {
                            GameMgr.Get<IEventManager>().ForceEvent(9222);
                            GameMgr.Get<IGameTimer>().StepMinute(90, GameTimerFuncTag.OnlyNoDrive, true);
                            MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden = 10;
                        }));
                        return false;
                    }
                }
            }

        }
        return true;
    }
    /// <summary>
    /// 不行驶中 NotDrive 
    /// </summary>
    /// <returns></returns>
    private bool StateNotDrive(GameDateTime nowTime)
    {
        //计算温度的时间间隔
        if (GameMgr.Get<IGameTimer>().GetNow().TotalMinutes % 60 == 0)
        {
            // Stopped-minute callback. On each whole hour past minute 0 while the timer is
            // stopped, burden falls by NotDriveRecoveryAuto plus any negative weather term, and
            // never below 0.
            if (GameMgr.Get<IGameTimer>().GetNow().TotalMinutes != 0 && GameMgr.Get<IGameTimer>().IsStop)
            {
                int weatherTemp = MonoSingleton<Data>.Instance.Get<WeatherData>("Default").NowWeather.allweather.EffectBurden + EffectTemp();
                // Positive weather terms are ignored. With NotDriveRecoveryAuto 5, a weatherTemp
                // of 3 lowers burden by 5, and a weatherTemp of -4 lowers it by 9.
                weatherTemp = Mathf.Min(0, weatherTemp);//负数
                MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden += weatherTemp - Logic.SurfaceParameter.NotDriveRecoveryAuto;
                MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden = Mathf.Max(MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden, 0);
            }
        }
        return true;
    }
}
