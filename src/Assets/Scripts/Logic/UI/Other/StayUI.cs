/*
 * Screen shown while the party is stopped. Update polls shared data every frame. It shows the
 * current weather and chooses which buttons are visible from the ToCamp flag, the weather id and
 * whether the party is in a city. OnDisplay halts map movement and sets the initial Camp and
 * Maintain visibility. The buttons open other windows, raise a system event, create a timed event,
 * or arrive at the current city.
 */
using UnityEngine;
using UnityEngine.UI;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;

public class StayUI : UIBase
{
    /// <summary>
    /// Holds the Camp button's world position, captured in Awake.
    /// </summary>
    private Vector3 maintain;
    /// <summary>
    /// Returns a fixed UI layer of 4.
    /// </summary>
    public override int UILayer { get { return 4; } }
    void Awake()
    {
        CollectObject();
        // Awake collects children itself because it reads `_gos` before Start runs.
        maintain = _gos["Camp"].transform.position;
    }
    void Start()
    {
        CollectObject();
        // Every button's listeners are cleared before adding, so each one ends up with exactly the
        // handler shown.
        _gos["Maintain"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Camp"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Sleep"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Cooling"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Maintain"].GetComponent<Button>().onClick.AddListener(Maintain);
        _gos["Camp"].GetComponent<Button>().onClick.AddListener(Camp);
        _gos["Sleep"].GetComponent<Button>().onClick.AddListener(Sleep);
        _gos["Cooling"].GetComponent<Button>().onClick.AddListener(Cooling);
        _gos["Tire"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Tire"].GetComponent<Button>().onClick.AddListener(Tire);
        _gos["GetWater"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["GetWater"].GetComponent<Button>().onClick.AddListener(GetWater);
        _gos["ReturnCity"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["ReturnCity"].GetComponent<Button>().onClick.AddListener(ReturnCity);
    }
    void Update()
    {
        // Reads the weather name each frame and shows it through Translate.
        _gos["Information"].GetComponent<Text>().text = "天气:" +Translate(MonoSingleton<Data>.Instance.Get<WeatherData>("Default").NowWeather.allweather.Name);
        if (MonoSingleton<Data>.Instance.GetSomethingData().ToCamp != 1)
        {
            // 车里停车状态
            _gos["Camp"].gameObject.SetActive(false);//不可拆帐篷
            _gos["Maintain"].gameObject.SetActive(true);//可维修
            _gos["Sleep"].GetComponentInChildren<Text>().text = "睡 觉";
            // The water button only appears for weather ids 2 or 3, and only in the ToCamp != 1
            // state.
            if (MonoSingleton<Data>.Instance.Get<WeatherData>("Default").NowWeather.allweather.id == 2 ||
            MonoSingleton<Data>.Instance.Get<WeatherData>("Default").NowWeather.allweather.id == 3)
            {
                _gos["GetWater"].gameObject.SetActive(true);
            }
            else
            {
                _gos["GetWater"].gameObject.SetActive(false);
            }
        }
        else
        {
            _gos["GetWater"].gameObject.SetActive(false);
            _gos["Sleep"].GetComponentInChildren<Text>().text = "休 息";
            _gos["Maintain"].gameObject.SetActive(false);//不可修理
            _gos["Camp"].gameObject.SetActive(true);//可拆帐篷
        }

        // ReturnCity is visible only while MapCalculation reports the party is in a city.
        if (!MonoSingleton<MapCalculation>.Instance.Getisincity())
        {
            _gos["ReturnCity"].gameObject.SetActive(false);
        }
        else
        {
            _gos["ReturnCity"].gameObject.SetActive(true);
        }
    }
    public override void OnDisplay(object args)
    {
        CollectObject();
        // Camp is shown first and then overridden by the ToCamp check. Only Camp and Maintain are
        // set here, and Update sets the rest on the next frame.
        _gos["Camp"].gameObject.SetActive(true);
        // Entering this screen always stops map movement.
        MonoSingleton<MapCalculation>.Instance.StopMoving();
        if (MonoSingleton<Data>.Instance.GetSomethingData().ToCamp != 1)
        {
            _gos["Camp"].gameObject.SetActive(false);//不可拆帐篷
            _gos["Maintain"].gameObject.SetActive(true);//可维修
            return;
        }
        _gos["Camp"].gameObject.SetActive(true);
        _gos["Maintain"].gameObject.SetActive(false);
    }
    private void Map()
    {
        NewMapUI.Open();
        // Passes "StayUI" as the MapButton argument.
        MonoSingleton<UIManager>.Instance.Open("MapButton",UIManager.SHOW_NORMAL, "MapButton",(object)"StayUI");
    }
    private void Maintain()
    {
        MonoSingleton<UIManager>.Instance.Open("FactoryWindow", UIManager.SHOW_NORMAL, "FactoryWindow", 1);
    }
    private void Camp()
    {
        // Raises the EventType.停车与否 system event with no data. This screen does not toggle ToCamp
        // directly.
        MonoSingleton<SystemEvent>.Instance.ImplementEvent(EventType.停车与否, null);
    }
    private void Tire()
    {
        MonoSingleton<UIManager>.Instance.Open("LookTire", UIManager.SHOW_NORMAL, "LookTire", 1);
    }
    private void Sleep()
    {
    }
    private void GetWater()
    {
        int water = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "GetWater", "Value");
        var buffGetWater = MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain._buffEffect;
        // RainUpEffect is treated as a percentage bonus and truncated to an int. For example, a
        // base of 100 with a 25 effect gives 100 + 25 = 125.
        water += (int)( buffGetWater.RainUpEffect / 100f * water);
        // The time cost comes from row 68 of the Event table, the same event id created on
        // confirm.
        int time = MonoSingleton<Data>.Instance.TableAgent.GetInt("Event", "68", "Time");
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", UIManager.SHOW_NORMAL, "", 
            (object)new DialogWindowUI.DialogWindowUIArg("Common_Inform", "花费" + time + "h,获取水:" + water, null,"是","否",
            new System.Action(() =>
            {
                // On confirm, only event 68 is built and created. The water amount is computed
                // here solely for the dialog text.
                AAEvent @event=Logic.InitializationEvent(68, "睡觉事件",0, (System.Collections.Generic.List<string>)null, 0);
                Logic.CreatEvent(@event);
            })));
    }
    private void Cooling()
    {
        MonoSingleton<UIManager>.Instance.Open("CoolingPanel", UIManager.SHOW_INTUPLE, "CoolingPanel", null);
    }
    private string Translate(string _name)
    {
        // Known weather names are mapped to display labels. Any other name is returned unchanged.
        switch (_name)
        {
            case "Sun":
                _name = "晴天";
                break;
            case "Overcast":
                _name = "阴天";
                break;
            case "LightRain":
                _name = "小雨";
                break;
            case "Rainstorm":
                _name = "暴雨";
                break;
            case "SandStorm":
                _name = "沙尘暴";
                break;
        }
        //根据天气类型返回对应的中文，可作为通用方法在制定类存放
        return _name;
    }
    private void ReturnCity()
    {
        Debug.Log("劳资要回去");
        int cityID = MonoSingleton<MapCalculation>.Instance.GetCurrentCityID();
        // Arrives at the city MapCalculation reports as current, then closes this screen by name.
        MonoSingleton<MapCalculation>.Instance.ArriveCity(cityID);

        MonoSingleton<UIManager>.Instance.Close("StayUI");
    }
}
