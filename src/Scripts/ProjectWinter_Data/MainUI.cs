/*
 * Drives the main in-game HUD. Start wires buttons, toggles and detail popups once. LateUpdate
 * then re-reads game state each frame from the Data singleton and GameMgr services and writes it
 * into the bound string fields and into children looked up by name in _gos, finishing with
 * CommitValue. GasWarning and FoodWarning set the lock flags and timers that Resource reads later
 * in the same frame through TextIsRed. Static members let other code refresh the hero red markers
 * and read the auto-behaviour flags that InitAuto loads from PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;
using App.Common;

/// <summary>
/// Relies on UIBase for the _gos name lookup, Get&lt;T&gt;, CollectObject, CommitValue and
/// BuildMultipleItem. Every child name used below is dereferenced without a presence check, so the
/// prefab has to contain all of them.
/// </summary>
public class MainUI : UIBase
{
    /// <summary>
    /// The three bound strings are reassigned in LateUpdate before CommitValue is called. The
    /// attribute pairs each field with a child name and the property that receives its value.
    /// </summary>
    [ChildValueBind("_totaltimeText", "text")]
    private string _totalTimeString;

    [ChildValueBind("_seasonText", "text")]
    private string _seasonTextString;
    [ChildValueBind("_localDangerValue", "text")]
    private string _localDangerProbability;

    /// <summary>
    /// Used only in Start to reach its "question" button; visibility of the danger panel is
    /// switched through _gos["DangerPanel"] instead.
    /// </summary>
    [ChildComponentBind("DangerPanel")]
    private GameObject _dangerinformationPanel;
    [ChildComponentBind("WareHouse")]
    private GameObject _warehouseButton;

    [ChildComponentBind("Map")]
    private GameObject _mapButton;

    [ChildComponentBind("Parts")]
    private GameObject _partsButton;

    [ChildComponentBind("Synthesis")]
    private GameObject _synthesisButton;

    [ChildComponentBind("Settings")]
    private GameObject _settingsButton;

    /// <summary>
    /// Grows by 0.1 × deltaTime each frame while TireCheckText is still visible, and that running
    /// total is subtracted from the alpha. The fade therefore speeds up over time: at 60 fps the
    /// first frame removes about 0.0017 of alpha, the tenth about 0.017. It is reset to 0 once
    /// alpha reaches zero.
    /// </summary>
    private float _increment = 0f;

    /// <summary>
    /// Eight hero slots and their backgrounds. CollectHero refills them every frame, and Hero and
    /// the eight OpenHero listeners index them 0 to 7.
    /// </summary>
    GameObject[] heros = new GameObject[8];
    GameObject[] herosBG = new GameObject[8];
    /// <summary>
    /// Slider fill colours set in the inspector. Color_3 marks the top band (max hunger or thirst,
    /// max fatigue, at least 90% mood, engine burden of 195 or more), Color_2 the middle band, and
    /// Color_1 the normal case. Color_0 is used only for mood below the DelightedRate fraction.
    /// </summary>
    public UnityEngine.Color Color_0;
    public UnityEngine.Color Color_1;
    public UnityEngine.Color Color_2;
    public UnityEngine.Color Color_3;

    /// <summary>
    /// Set by GasWarning when the estimated range is at or below GasWarningKm. While it is true,
    /// the gas panel is forced visible each frame, LookGasPanel ignores clicks and gastime advances
    /// so the gas count blinks.
    /// </summary>
    bool GaspanelLock = false;

    bool FoodpanelLock = false;

    /// <summary>
    /// gastime and foodtime advance at 1.5 units per second while their lock is set and drop back
    /// to 0 as soon as it clears, so each warning blink restarts from the red phase.
    /// </summary>
    float gastime = 0;

    float foodtime = 0;

    /// <summary>
    /// Read every LateUpdate to show or hide the RedPoint under TaskButton. Nothing in this class
    /// sets it.
    /// </summary>
    public static bool RedPointOpen = false;
    /// <summary>
    /// SetSelfCityPanel uses lastPeople to skip rebuilding the defender list when it holds the same
    /// entries in the same order. Setting dirty forces exactly one rebuild; OnDisplay and SetDirty
    /// set it.
    /// </summary>
    List<Personal> lastPeople;
    bool dirty;
    private string _text;

    /// <summary>
    /// InitAuto loads these from PlayerPrefs, and the toggle handlers keep them in step with the
    /// UI. AutoRest is only ever cleared here: switching off AutoEat, AutoChange or AutoTire sets
    /// it false.
    /// </summary>
    public static bool AutoEat;
    public static bool AutoDrink;
    public static bool AutoChange;
    public static bool AutoTire;
    public static bool AutoRest;
    public static bool AutoWait;

    public override int UILayer => 2;

    /// <summary>
    /// Refreshes every hero slot marker on the MainUI in the scene. If none exists, it does
    /// nothing.
    /// </summary>
    public static void SetRedPoint()
    {
        if (FindObjectOfType<MainUI>())
        {
            FindObjectOfType<MainUI>().ActiveRedPoint();
        }
    }

    /// <summary>
    /// Acts only when the person is in NowPeople. Its list index is used as the slot number, the
    /// same mapping Hero() uses when it fills slot i from NowPeople[i].
    /// </summary>
    public static void SetPersonRedPoint(Personal person)
    {
        var data = MonoSingleton<Data>.Instance;
        if (data.Get<PeopleData>("Default").NowPeople.Contains(person))
        {
            var mainUI = FindObjectOfType<MainUI>();
            if (mainUI)
            {
                mainUI.ActiveRedPoint(data.Get<PeopleData>("Default").NowPeople.IndexOf(person));
            }
        }
    }
    // Use this for initialization
    void Start()
    {
        CollectObject();
        // Runs before any toggle listener is attached. AutoButtonSet writes isOn, and a change
        // there raises onValueChanged; with no listeners yet, loading the prefs cannot trigger the
        // handlers that write them back.
        InitAuto();
        _gos["AutoEat"].GetComponentInChildren<Toggle>().onValueChanged.AddListener(value => HeroAutoEatChangeToggle());
        _gos["AutoChange"].GetComponentInChildren<Toggle>().onValueChanged.AddListener(value => HeroAutoChangeChangeToggle());
        _gos["AutoTire"].GetComponentInChildren<Toggle>().onValueChanged.AddListener(value => HeroAutoTireChangeToggle());
        _gos["AutoWait"].GetComponentInChildren<Toggle>().onValueChanged.AddListener(value => HeroAutoWaitChangeToggle());

        // Clearing first leaves each click calling a single handler. RemoveAllListeners removes
        // only runtime listeners, not persistent ones set in the inspector.
        _gos["WareHouse"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["WareHouse"].GetComponent<Button>().onClick.AddListener(OpenWareHouse);
        _gos["Map"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Map"].GetComponent<Button>().onClick.AddListener(Map);


        _gos["MissionMannager"].transform.Find("MissionDetail").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["MissionMannager"].transform.Find("MissionDetail").GetComponent<Button>().onClick.AddListener(MissionDetail);



        _gos["Parts"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Parts"].GetComponent<Button>().onClick.AddListener(OpenParts);
        _gos["Synthesis"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Synthesis"].GetComponent<Button>().onClick.AddListener(OpenSynthesis);



        _gos["DurableDetiail"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["DurableDetiail"].GetComponent<Button>().onClick.AddListener(Durable);


        _gos["GasButton"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["GasButton"].GetComponent<Button>().onClick.AddListener(LookGasPanel);
        Get<Button>("WaterButton").onClick.RemoveAllListeners();
        Get<Button>("WaterButton").onClick.AddListener(LookWaterButton);
        _gos["TeamData"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["TeamData"].GetComponent<Button>().onClick.AddListener(LookTeamPanel);
        _gos["FractionData"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["FractionData"].GetComponent<Button>().onClick.AddListener(LookFractionPanel);
        _gos["Settings"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Settings"].GetComponent<Button>().onClick.AddListener(Settings);
        _gos["Help"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Help"].GetComponent<Button>().onClick.AddListener(Help);
        _gos["Log"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Log"].GetComponent<Button>().onClick.AddListener(Log);
        Get<Button>("TaskButton").GetComponent<Button>().onClick.RemoveAllListeners();
        Utils.SetListener(Get<Button>("TaskButton").GetComponent<Button>().onClick, delegate ()
        {
            var uiManager = UIManager.Instance;
            uiManager.Open("TaskPanelUI");
        });

        // The panel starts hidden, and the button flips it based on activeInHierarchy. If a parent
        // is inactive, that reads false, so a click always sets the panel active.
        _gos["AutoSetPanel"].SetActive(false);
        Utils.SetListener(Get<Button>("AutoSetBtn").GetComponent<Button>().onClick, delegate ()
        {
            _gos["AutoSetPanel"].SetActive(!_gos["AutoSetPanel"].activeInHierarchy);
        });


        CommitValue();

        Utils.SetListener(_dangerinformationPanel.transform.Find("question").GetComponent<Button>().onClick, delegate ()
        {
            var uiManager = UIManager.Instance;
            uiManager.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("MainUIScript_Dangerous")));
        });
        ActiveRedPoint();

        // Each detail popup starts hidden. Its button calls OpenDetailPlot, which shows the text
        // for two seconds and ignores further clicks while the popup is visible.
        _gos["FuelCostDetail"].SetActive(false);
        Utils.SetListener(_gos["FuelCost"].GetComponent<Button>().onClick, delegate ()
        {
            // Fuel use per hour is engine consumption plus the buff effect, clamped to at least 1.
            // For example, 3 + (-5) = -2 is shown as "1/h". Speed() computes the same value for
            // FuelCostText.
            int fuelCost = Data.Instance.Get<AutoData>("Default")._autoMain.engine.OilConsumptio + Data.Instance.Get<AutoData>("Default")._autoMain._buffEffect.OilEffect;
            fuelCost = Mathf.Max(1, fuelCost);
            OpenDetailPlot(_gos["FuelCostDetail"], Singleton<Localization>.Instance.GetText("Key_FuelEco") + fuelCost.ToString() + "/h");
        });
        _gos["ComfortDetail"].SetActive(false);
        Utils.SetListener(_gos["Comfort"].GetComponent<Button>().onClick, delegate ()
        {
            OpenDetailPlot(_gos["ComfortDetail"], Singleton<Localization>.Instance.GetText("MainUI_Comfort") + Data.Instance.Get<AutoData>("Default")._autoMain.Comfort.ToString());
        });
        _gos["DurableDetail"].SetActive(false);
        Utils.SetListener(_gos["Durable"].GetComponent<Button>().onClick, delegate ()
        {
            OpenDetailPlot(_gos["DurableDetail"], Singleton<Localization>.Instance.Format("MainUIScript_Durable", new string[] { Data.Instance.Get<AutoData>("Default")._autoMain.Durable.ToString(), Data.Instance.Get<AutoData>("Default")._autoMain.MaxDurable.ToString() }));
        });
        _gos["TireDetail"].SetActive(false);
        Utils.SetListener(_gos["Tire"].GetComponent<Button>().onClick, delegate ()
        {

            int tireNumber = Data.Instance.Get<AutoData>("Default")._autoMain.AutoTires.Count;
            // The tyre capacity of 10 is also fixed in Property, and Speed() turns on TireAffect
            // whenever fewer than 10 tyres are fitted.
            int tireNumberMax = 10;
            OpenDetailPlot(_gos["TireDetail"], Singleton<Localization>.Instance.Format("MainUIScript_Tyre", new string[] { tireNumber.ToString(), tireNumberMax.ToString() }));
        });
        _gos["TemperatureDetail"].SetActive(false);
        Utils.SetListener(_gos["Temperature"].GetComponent<Button>().onClick, delegate ()
        {
            // Engine burden is shown against 200, the same divisor Burden() uses for its slider.
            OpenDetailPlot(_gos["TemperatureDetail"], Singleton<Localization>.Instance.GetText("MainUI_EngienTemp") + ": " + string.Format("{0}/{1}", Data.Instance.Get<AutoData>("Default")._autoMain.Burden, 200));
        });
        _gos["TempEffectDetail"].SetActive(false);
        Utils.SetListener(_gos["TempEffect"].GetComponent<Button>().onClick, delegate ()
        {
            // The breakdown sums the season, weather-plus-travel and map effects. Underground, the
            // weather part is dropped and only the travel effect remains. Only positive values get
            // a "+": 5 shows "+5", 0 shows "0", and -3 shows "-3". Burden() adds the same three
            // terms for its total.
            int nowTravelTemp = Data.Instance.Get<WeatherData>("Default").NowWeather.allweather.EffectBurden + GameMgr.Get<ITravel>().EffectTemp();
            if (GameMgr.Get<IStateSceneManager>().ParamsResult.GetIsUnderground())
            {
                //行驶在地下时忽略探险动态天气影响
                nowTravelTemp = GameMgr.Get<ITravel>().EffectTemp();
            }
            int mapTemp = GameMgr.Get<IStateSceneManager>().ParamsResult.GetMapAffectTemperature();
            string text1 = Singleton<Localization>.Instance.Format("MainUIScript_SeasonEffect",
                  (Data.Instance.Get<WeatherData>("Default").CurSeasonBurden > 0 ? "+" : "") + Data.Instance.Get<WeatherData>("Default").CurSeasonBurden);
            string text2 = Singleton<Localization>.Instance.Format("MainUIScript_WeatherEffect",
                    (nowTravelTemp > 0 ? "+" : "") + nowTravelTemp);
            string text3 = Singleton<Localization>.Instance.Format("MainUIScript_LandEffect",
                    (mapTemp > 0 ? "+" : "") + mapTemp);
            string text = text1 + "\n" + text2 + "\n" + text3;
            OpenDetailPlot(_gos["TempEffectDetail"], text);
        });
    }

    void LateUpdate()
    {
        var data = Data.Instance;

        // Order matters. TextTimelock advances the timers from the previous frame's lock state,
        // the two warnings then recompute the locks, and Resource reads them through TextIsRed.
        // CollectHero must precede Hero, because Hero indexes the arrays it fills.
        TextTimelock();
        GasWarning();
        FoodWarning();
        TextDisapear();
        Property();
        Resource();
        Speed();
        CollectHero();
        Hero();
        Burden();


        _totalTimeString = GameMgr.Get<IGameTimer>().GetEffectNow().ToMomentString();
        _seasonTextString = Singleton<Localization>.Instance.Format("MainUIScript_Season", data.TableAgent.GetString("Description", GameMgr.Get<IWeatherManager>().GetCurSeason(), "Name"));
        // A city whose AppearanceName contains "Self" shows only SelfCityPanel. Any other city
        // shows either FractionPanel or DangerPanel, since both setters use the same controller
        // test with opposite results. With no current city, only DangerPanel is shown.
        if (GameMgr.Get<ICityManager>().TryGetCurrent(out var city))
        {
            if (city.AppearanceName.Contains("Self"))
            {
                SetSelfCityPanel(city);
            }
            else
            {
                _gos["SelfCityPanel"].SetActive(false);
                SetFractionPannel(city);
                SetDangerpannel(city);
            }
        }
        else
        {
            _gos["DangerPanel"].SetActive(true);
            _gos["FractionPanel"].SetActive(false);
            _gos["SelfCityPanel"].SetActive(false);
        }
        // Runs every frame whatever panel is visible, so the danger text is current before
        // CommitValue pushes all three bound strings.
        SetDangerValueData();


        CommitValue();


        _gos["TaskButton"].transform.Find("RedPoint").gameObject.SetActive(RedPointOpen);
        // Both services are driven once per frame from here, so they only run while this HUD is
        // enabled.
        GameMgr.Get<IPeopleEvent>().AutoWait();
        GameMgr.Get<IAutoManager>().CheckTire();


        // Shows the fitted part count against 10 plus PartsNumPlus. For example, 7 parts with
        // PartsNumPlus 2 shows 7 and 12 in the localized format.
        _gos["Parts"].transform.Find("Text").GetComponent<Text>().text = string.Format(Singleton<Localization>.Instance.GetText("MainUIScript_Accessory"), data.Get<ItemData>("Default").parts.Count, 10 + data.Get<AutoData>("Default")._autoMain.PartsNumPlus);
    }

    /// <summary>
    /// The literal string "null" acts as the no-controller marker. A city without a
    /// CityFractionData module is forced to it whatever GetCurrentCityController returned. The
    /// panel is then hidden and nothing else is touched. Otherwise the title, faction name and
    /// sprite "Pic/Fraction/&lt;controller&gt;" are filled in, and the button is rebound each frame
    /// with a closure over the current city.
    /// </summary>
    private void SetFractionPannel(CityData city)
    {
        var uiManager = UIManager.Instance;

        string controller = GameMgr.Get<IFractionManager>().GetCurrentCityController(city);
        if (!GameMgr.Get<ICityManager>().TryGetCityModule<CityFractionData>(city.CityId, out var data1))
        {
            controller = "null";
        }

        _gos["FractionPanel"].SetActive(controller != "null");
        if (controller == "null")
        {
            return;
        }

        _gos["FractionPanel"].transform.Find("CityFractionTitle").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("MainUIScript_CityParty");
        _gos["FractionPanel"].transform.Find("FractionName").GetComponent<Text>().text = GameMgr.Get<IFractionManager>().GetFractionName(controller);
        _gos["FractionPanel"].transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Fraction/" + controller);
        _gos["FractionPanel"].transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["FractionPanel"].transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
        {
            uiManager.Open("CityFractionPanel", 0, "", city);
        });
    }

    /// <summary>
    /// Repeats the FractionPanel test inverted, so exactly one of DangerPanel and FractionPanel is
    /// visible for a non-self city.
    /// </summary>
    private void SetDangerpannel(CityData city)
    {
        string controller = GameMgr.Get<IFractionManager>().GetCurrentCityController(city);
        if (!GameMgr.Get<ICityManager>().TryGetCityModule<CityFractionData>(city.CityId, out var data1))
        {
            controller = "null";
        }
        _gos["DangerPanel"].SetActive(controller == "null");
    }

    /// <summary>
    /// The panels are switched before the data lookup. If GetCityData returns null, SelfCityPanel
    /// still shows with its previous contents and nothing below runs, including the listener rebind
    /// and the defender list.
    /// </summary>
    private void SetSelfCityPanel(CityData city)
    {
        var data = Data.Instance;
        var uiManager = UIManager.Instance;

        _gos["DangerPanel"].SetActive(false);
        _gos["FractionPanel"].SetActive(false);
        _gos["SelfCityPanel"].SetActive(true);
        var data1 = GameMgr.Get<ISelfCityManager>().GetCityData(city.CityId, data.CurrentMap);
        if (data1 == null)
        {
            return;
        }

        var people = data1.GetCityPeople("Defence");

        _gos["SelfCityPanel"].transform.Find("BG/SelfCityName").GetComponent<Text>().text = city.CityName;
        // "{0:0}%" rounds the attack rate to a whole number, so 37.6 becomes "38%". The warnings
        // that follow go inside a colour tag that is always closed. They are appended only when
        // the rate is above zero.
        string description = Singleton<Localization>.Instance.Format("MainUIScript_UnderAttack", string.Format("{0:0}%", GameMgr.Get<ISelfCityManager>().GetAttackRate(data1)));
        description += "<color=#EE040A>";
        if (GameMgr.Get<ISelfCityManager>().GetAttackRate(data1) > 0)
        {
            if (people.Count == 0)
            {
                description += Singleton<Localization>.Instance.GetText("MainUIScript_NoDefendPeople");
            }
            else
            {
                bool noneGun = false;
                bool inbury = false;

                // The scan stops at the first defender with Shoot of 0 or less, so injuries are
                // seen only among defenders before it. For [A normal with Shoot 2, B with Shoot 0,
                // C injured], noneGun is true and inbury is false.
                foreach (var p in people)
                {
                    if (p.Shoot <= 0)
                    {
                        noneGun = true;
                        break;
                    }
                    if (p.PeopleState != AutoAgent.PeopleStateEnum.Normal)
                    {
                        inbury = true;
                    }
                }

                if (noneGun)
                {
                    description += Singleton<Localization>.Instance.GetText("MainUIScript_NoGun");
                }

                if (inbury)
                {
                    description += Singleton<Localization>.Instance.GetText("MainUIScript_SomeBodyHurt");
                }
            }


            // The stock checks run only when the city has a GoodsStore module. A count of zero or
            // less for item 1003 or item 1012 appends its own warning text.
            if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(city.CityId, out var store))
            {
                if (store.storeData.GetItemCount(1003) <= 0)
                {
                    description += Singleton<Localization>.Instance.GetText("MainUIScript_NoAmmo");
                }

                if (store.storeData.GetItemCount(1012) <= 0)
                {
                    description += Singleton<Localization>.Instance.GetText("MainUIScript_NoFirstAid");
                }
            }
        }
        description += "</color>";

        _gos["SelfCityPanel"].transform.Find("BG/SelfCityDescription").GetComponent<Text>().text = description;

        // Rebound every frame. The help text formats the attack threshold and cure cost from the
        // Base table and the DeathTime value as a duration string; the confirm button's callback
        // is empty.
        Utils.SetListener(_gos["SelfCityPanel"].transform.Find("BG/Question").GetComponent<Button>().onClick, delegate ()
        {

            //点击？弹出说明
            uiManager.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                string.Format(Singleton<Localization>.Instance.GetText("MainUIScript_HintSelfCity"), data.TableAgent.GetInt("Base", "SelfCityAttackThreshold", "Value"),
                data.TableAgent.GetInt("Base", "SelfCityCureMoney", "Value"), GameDateTime.ByHours(Logic.SurfaceParameter.DeathTime).ToDurationString()),
                null, "Common_Confirm", delegate ()
                {
                }));
        });

        // A dirty flag consumes itself and forces a rebuild. Otherwise the list is skipped when
        // lastPeople has the same count and each index holds an equal entry under !=. A change of
        // count or any differing entry causes a rebuild.
        if (dirty)
        {
            dirty = false;
        }
        else
        {
            if (lastPeople != null && lastPeople.Count == people.Count)
            {
                bool allSame = true;
                for (int i = 0; i < people.Count; i++)
                {
                    if (lastPeople[i] != people[i])
                    {
                        allSame = false;
                        break;
                    }
                }
                if (allSame)
                {
                    return;
                }
            }
        }

        // With no defenders, one placeholder child is built from a single dummy element, showing
        // only its Text child.
        if (people.Count == 0)
        {
            BuildMultipleItem(_gos["SelfCityPanel"].transform.Find("BG/Layout"), new int[] { 1 },
                (child, item) =>
                {
                    child.transform.Find("Image").gameObject.SetActive(false);
                    child.transform.Find("Name").gameObject.SetActive(false);
                    child.transform.Find("Text").gameObject.SetActive(true);
                });
        }
        else
        {
            // One child per defender. Names of anyone not in the Normal state are wrapped in red,
            // and clicking a portrait opens HeroWindowTemp for that person.
            BuildMultipleItem(_gos["SelfCityPanel"].transform.Find("BG/Layout"), people,
                (child, item) => {


                    child.transform.Find("Image").gameObject.SetActive(true);
                    child.transform.Find("Name").gameObject.SetActive(true);
                    child.transform.Find("Text").gameObject.SetActive(false);
                    child.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + item.ImageId);
                    child.transform.Find("Name").GetComponent<Text>().text = item.PeopleState == AutoAgent.PeopleStateEnum.Normal ? item.Name : "<color=#EE040A>" + item.Name + "</color>";
                    Utils.SetListener(child.transform.Find("Image").GetComponent<Button>().onClick, delegate ()
                    {
                        UIManager.Instance.Open("HeroWindowTemp", 2, "", item);
                    });

                });
        }


        // Stored after a rebuild so the next frame can compare against it.
        lastPeople = people;
    }

    /// <summary>
    /// DangerValue is treated as a 0 to 100 percentage. A value of 35 shows "35%" and sets the
    /// slider to 0.35.
    /// </summary>
    private void SetDangerValueData()
    {
        _localDangerProbability = Data.Instance.Get<BattleData>("Default").DangerValue.ToString() + "%";
        _gos["DangerSlider"].GetComponent<Slider>().value =
                    ((float)Data.Instance.Get<BattleData>("Default").DangerValue / (float)100);
        _gos["Infection"].GetComponent<Text>().text = GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult().ToString();
    }

    private void TextTimelock()
    {
        float speed = 1.5f;
        if (GaspanelLock)
        {
            gastime += Time.deltaTime * speed;
        }
        else
        {
            gastime = 0;
        }
        if (FoodpanelLock)
        {
            foodtime += Time.deltaTime * speed;
        }
        else
        {
            foodtime = 0;
        }
    }
    /// <summary>
    /// Mode 0 follows the gas lock and mode 1 the food lock. When the chosen lock is off, the text
    /// is returned unchanged. With timers advancing at 1.5 per second, the integer part changes
    /// every two-thirds of a second. For example, 0.9 truncates to 0, even, so the text is red; 1.2
    /// gives 1, white; 2.0 gives 2, red again.
    /// </summary>
    private string TextIsRed(string _text, int Mode)
    {
        if (Mode == 0 && GaspanelLock)
        {
            if ((int)gastime % 2 == 0)
            {
                _text = "<color=#EE040AFF>" + _text + "</color>";
            }
            else
            {
                _text = "<color=#FFFFFFFF>" + _text + "</color>";
            }
        }
        if (Mode == 1 && FoodpanelLock)
        {
            if ((int)foodtime % 2 == 0)
            {
                _text = "<color=#EE040AFF>" + _text + "</color>";
            }
            else
            {
                _text = "<color=#FFFFFFFF>" + _text + "</color>";
            }
        }
        return _text;
    }
    /// <summary>
    /// The click toggles the panel only when no warning is active. During a warning, GasWarning
    /// keeps the panel open every frame anyway.
    /// </summary>
    private void LookGasPanel()
    {
        if (!GaspanelLock)
        {
            _gos["GasPanel"].gameObject.SetActive(!_gos["GasPanel"].gameObject.activeSelf);
        }
    }
    /// <summary>
    /// Mirrors LookGasPanel for the water panel, which FoodWarning forces open while its lock is
    /// set.
    /// </summary>
    private void LookWaterButton()
    {
        if (!FoodpanelLock)
        {
            _gos["WaterPanel"].gameObject.SetActive(!_gos["WaterPanel"].gameObject.activeSelf);
        }
    }
    /// <summary>
    /// Opens the window only if FindUI does not report one already, so repeated clicks do not stack
    /// copies. OpenParts, OpenSynthesis and LookFractionPanel use the same guard.
    /// </summary>
    private void LookTeamPanel()
    {
        var uiManager = UIManager.Instance;
        if (!uiManager.FindUI("TeamWindow"))
        {
            uiManager.Open("TeamWindow", 0, "TeamWindow");
        }
    }

    private void LookFractionPanel()
    {
        var uiManager = UIManager.Instance;
        if (!uiManager.FindUI("FractionPanel"))
        {
            uiManager.Open("FractionPanel", 0, "FractionPanel");
        }
    }

    /// <summary>
    /// The seven labels and seven actions are paired by position, so reordering one list requires
    /// reordering the other. In order, the actions are: save and report, open the save-data panel,
    /// confirm-and-save, confirm-and-load, confirm-save-then-return-to-menu, open the sound panel,
    /// and a no-op for cancel.
    /// </summary>
    private void Settings()
    {
        var uiManager = UIManager.Instance;

        uiManager.Open("DialogVerWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(Singleton<Localization>.Instance.GetText("StartUI_Setting"), Singleton<Localization>.Instance.GetText("MainUIScript_SettingGreeting"), null, new List<string>() {
        Singleton<Localization>.Instance.GetText("MainUIScript_FeedbackBug"),
            Singleton<Localization>.Instance.GetText("StartUI_LoadGame"),
            Singleton<Localization>.Instance.GetText("MainUIScript_Save"),
            Singleton<Localization>.Instance.GetText("MainUIScript_LoadIn"),
            Singleton<Localization>.Instance.GetText("MainUIScript_SaveNQuit"),
            Singleton<Localization>.Instance.GetText("MainUIScript_SetVolum"),
            Singleton<Localization>.Instance.GetText("Common_Cancel") },

            new List<Action>() {
                ()=>{
                    Data.Instance.SaveFast();
                    Data.Instance.ReportBug();
                    UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("MainUIScript_FeedbackComplete")));
                },
                ()=>{
                    UIManager.Instance.Open("SavedataPanelUI", 2, "", false);
                },
                delegate ()
                {
                    UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("MainUIScript_ConfirmSave"), null, "Common_Confirm", "Common_Cancel", delegate ()
                    {
                        MessageManager.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage(Singleton<Localization>.Instance.GetText("MainUIScript_SaveComplete")), true);
                        Data.Instance.SaveFast();
                    }));
                },
                delegate ()
                {
                    UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("MainUIScript_ConfirmRead"), null, "Common_Confirm", "Common_Cancel", delegate ()
                    {
                        Data.Instance.FastLoad();
                    }));
                },
                delegate ()
                {
                    UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("MainUIScript_ReadComplete"), null, "Common_Confirm", "Common_Cancel", delegate ()
                    {
                        Data.Instance.SaveFast();
                        Data.Instance.BackToMainmenu();
                    }));
                },
                delegate ()
                {
                    UIManager.Instance.Open("SoundPanel", 2);
                },
                delegate ()
                {
                },
            }));
    }
    /// <summary>
    /// Opens a fixed external web page through Application.OpenURL.
    /// </summary>
    private void Help()
    {
        Application.OpenURL("https://discord.gg/ExampleInvite");
    }
    /// <summary>
    /// When a mod script is present, the common log dialog gets an extra button that opens the mod
    /// log. The mod log's button opens the common log again, so the two local functions alternate,
    /// each opening a fresh dialog. Without mods, a single dialog with one button is shown.
    /// </summary>
    private void Log()
    {
        if (GameMgr.Get<IXluaManager>().HasModScript)
        {
            ShowCommonLog();
        }
        else
        {
            UIManager.Instance.Open("DialogBigWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Log", GameMgr.Get<IDailyRecordManager>().GetLog(), null, Singleton<Localization>.Instance.GetText("MainUIScript_SeeOver"), delegate ()
            {
            }));
        }

        void ShowCommonLog()
        {
            UIManager.Instance.Open("DialogBigWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Log", GameMgr.Get<IDailyRecordManager>().GetLog(), null, Singleton<Localization>.Instance.GetText("MainUIScript_ModLog"), Singleton<Localization>.Instance.GetText("MainUIScript_SeeOver"), delegate ()
            {
                ShowModLog();
            }));
        }

        void ShowModLog()
        {
            UIManager.Instance.Open("DialogBigWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("MainUIScript_ModLog", GameMgr.Get<IXluaManager>().GetLog(), null, Singleton<Localization>.Instance.GetText("MainUIScript_CommonLog"), Singleton<Localization>.Instance.GetText("MainUIScript_SeeOver"), delegate ()
            {
                ShowCommonLog();
            }));
        }
    }

    /// <summary>
    /// Range is fuel count ÷ consumption × speed. A consumption of 0 is replaced by 1 to avoid
    /// dividing by zero. For example, 120 fuel at consumption 4 and speed 50 gives 30 × 50 = 1500.
    /// At speed 0 or below, only the message is set and the method returns early, leaving
    /// GaspanelLock as the previous frame set it.
    /// </summary>
    private void GasWarning()
    {
        var data = Data.Instance;
        int safekm = data.TableAgent.GetInt("Base", "GasWarningKm", "Value");
        int oil = data.Get<AutoData>("Default")._autoMain.engine.OilConsumptio;
        if (oil == 0)
        {
            oil = 1;
        }
        int dangerKm = (int)(GameMgr.Get<IItemManager>().GetGoodsCout(1002) / oil * data.Get<AutoData>("Default")._autoMain.Speed);
        if (data.Get<AutoData>("Default")._autoMain.Speed <= 0)
        {
            Get<Text>("GasLastText").text = Singleton<Localization>.Instance.GetText("MainUIScript_Speed0");
            return;
        }
        Get<Text>("GasLastText").text = Singleton<Localization>.Instance.Format("MainUIScript_FuelRange", dangerKm.ToString());
        if (dangerKm <= safekm)
        {
            GaspanelLock = true;
            _gos["GasPanel"].gameObject.SetActive(true);
        }
        else
        {
            GaspanelLock = false;
        }
    }

    /// <summary>
    /// With nobody aboard, it returns early. The text is not updated, and FoodpanelLock keeps its
    /// previous value. Otherwise the remaining water days are compared with the WaterWarningDays
    /// table value, and a value at or below it locks the water panel open.
    /// </summary>
    private void FoodWarning()
    {
        if (Data.Instance.Get<PeopleData>("Default").NowPeople.Count <= 0)
        {
            return;
        }
        int safeDay = Data.Instance.TableAgent.GetInt("Base", "WaterWarningDays", "Value");
        int current = GameMgr.Get<IPeopleEvent>().WaterLastDays();
        Get<Text>("WaterLastText").text = string.Format(Singleton<Localization>.Instance.GetText("MainUIScript_WaterRemain"), current);

        if (current <= safeDay)
        {
            FoodpanelLock = true;
            _gos["WaterPanel"].gameObject.SetActive(true);
        }
        else
        {
            FoodpanelLock = false;
        }
    }
    /// <summary>
    /// Fades TireCheckText once something else makes it visible. The alpha can go below zero on the
    /// final frame, and that is what resets _increment.
    /// </summary>
    private void TextDisapear()
    {
        var color = _gos["TireCheckText"].GetComponent<Text>().color;
        if (color.a > 0)
        {
            _increment += Time.deltaTime * 0.1f;
            _gos["TireCheckText"].GetComponent<Text>().color = new UnityEngine.Color(color.r, color.g, color.b, color.a - _increment);
        }
        else
        {
            _increment = 0f;
        }
    }
    private void OpenParts()
    {
        var uiManager = UIManager.Instance;
        if (!uiManager.FindUI("PartsPanel"))
        {
            uiManager.Open("PartsPanel", 0, "PartsPanel");
        }
    }
    private void OpenSynthesis()
    {
        var uiManager = UIManager.Instance;
        if (!uiManager.FindUI("Synthesis"))
        {
            uiManager.Open("Synthesis", 0, "Synthesis");
        }
    }

    /// <summary>
    /// Calls CollectObject again before toggling, so the lookup is refreshed even when this is
    /// invoked from outside Start.
    /// </summary>
    public void Durable()
    {
        CollectObject();
        _gos["DurablePanel"].transform.gameObject.SetActive(!_gos["DurablePanel"].gameObject.activeSelf);
    }
    private void Property()
    {
        var data = Data.Instance;
        _gos["DurableText"].GetComponent<Text>().text = string.Format("{0}/{1}", data.Get<AutoData>("Default")._autoMain.Durable, data.Get<AutoData>("Default")._autoMain.MaxDurable);
        var tireNumber = data.Get<AutoData>("Default")._autoMain.AutoTires.Count;
        var tireNumberMax = 10;
        _gos["TireText"].GetComponent<Text>().text = string.Format("{0}/{1}", tireNumber, tireNumberMax);

        // States 0, 1 and 2 show exactly one of Green, Orange and Red. State 3 and any other value
        // hide all four indicators.
        switch (data.Get<AutoData>("Default")._autoMain.engine.EngineDurable)
        {
            case 0:
                _gos["Green"].gameObject.SetActive(true);
                _gos["Orange"].gameObject.SetActive(false);
                _gos["Red"].gameObject.SetActive(false);
                _gos["Black"].gameObject.SetActive(false);
                break;
            case 1:
                _gos["Green"].gameObject.SetActive(false);
                _gos["Orange"].gameObject.SetActive(true);
                _gos["Red"].gameObject.SetActive(false);
                _gos["Black"].gameObject.SetActive(false);
                break;
            case 2:
                _gos["Green"].gameObject.SetActive(false);
                _gos["Orange"].gameObject.SetActive(false);
                _gos["Red"].gameObject.SetActive(true);
                _gos["Black"].gameObject.SetActive(false);
                break;
            case 3:
                _gos["Green"].gameObject.SetActive(false);
                _gos["Orange"].gameObject.SetActive(false);
                _gos["Red"].gameObject.SetActive(false);
                _gos["Black"].gameObject.SetActive(false);
                break;
            default:
                _gos["Green"].gameObject.SetActive(false);
                _gos["Orange"].gameObject.SetActive(false);
                _gos["Red"].gameObject.SetActive(false);
                _gos["Black"].gameObject.SetActive(false);
                break;
        }
    }
    private void Resource()
    {
        var data = Data.Instance;
        Get<Text>("MoneyTxt").text = data.Get<ItemData>("Default").Money.ToString();
        Get<Text>("PoliticTxt").text = GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint.ToString();
        Get<RectTransform>("Message").gameObject.SetActive(data.HasDungeon());
        Get<Text>("MessageText").text = GameMgr.Get<ITeamManager>().GetMessagePoint().CurrentMessagePoint.ToString();

        _gos["Gear"].GetComponent<Text>().text = GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout.ToString();
        _gos["Gas"].GetComponent<Text>().text = TextIsRed(GameMgr.Get<IItemManager>().GetGoods(1002).GoodsCout.ToString(), 0);
        _gos["Ammo"].GetComponent<Text>().text = GameMgr.Get<IItemManager>().GetGoods(1003).GoodsCout.ToString();
        int foodNumber = 0;
        // FoodLastDays reports through canEatTotal a case that replaces the day count with the
        // NobodyEat text.
        foreach (Items goods in GameMgr.Get<IItemManager>().GetAllFood())
        {
            foodNumber += goods.GoodsCout;
        }
        bool canEatTotal;
        int day = GameMgr.Get<IPeopleEvent>().FoodLastDays(out canEatTotal);
        string dayText = "";
        if (canEatTotal)
        {
            dayText = Singleton<Localization>.Instance.GetText("MainUIScript_NobodyEat");
        }
        else
        {
            dayText = Singleton<Localization>.Instance.Format("MainUIScript_FoodDay", day.ToString());
        }
        _gos["Food"].GetComponent<Text>().text = dayText;
        // Shows two item counts joined by "+", and the whole string blinks through TextIsRed mode
        // 1 while the water warning is active.
        _gos["Water"].GetComponent<Text>().text = TextIsRed(GameMgr.Get<IItemManager>().GetGoods(1000).GoodsCout.ToString()
           + "+" + GameMgr.Get<IItemManager>().GetGoods(1074).GoodsCout.ToString(), 1);
        _gos["TireAll"].GetComponent<Text>().text = GameMgr.Get<IItemManager>().GetGoods(1001).GoodsCout.ToString();
        // ClosetMissionID is used directly as an index into NowMissions. The countdown is tinted
        // once Days is 1 or less, so 1 day 5 hours is already highlighted.
        if (Data.Instance.Get<AvailableMissionData>("Default").NowMissions.Count > 0)
        {
            GameDateTime now = GameMgr.Get<IGameTimer>().GetNow();
            GameDateTime toFinalTime = Data.Instance.Get<AvailableMissionData>("Default").NowMissions[GameMgr.Get<IMissionManager>().ClosetMissionID()].FinalTime - now;
            var dayString = toFinalTime.ToDurationString().ToString();
            if (toFinalTime.Days <= 1)
            {
                dayString = "<color=#FF6767>" + dayString + "</color>";
            }
            _gos["Mission"].GetComponent<Text>().text = dayString;

        }
        else
        {
            _gos["Mission"].GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("MainUIScript_NoMission");
        }
    }
    private void Speed()
    {
        GameObject WeatherAffect = _gos["WeatherAffect"];
        GameObject TireAffect = _gos["TireAffect"];
        GameObject EngineAffect = _gos["EngineAffect"];
        GameObject PeopleAffect = _gos["PeopleAffect"];
        GameObject LoadAffect = _gos["LoadAffect"];


        _gos["HorsePower"].GetComponent<Text>().text = Data.Instance.Get<AutoData>("Default")._autoMain.Power.ToString("0.0");
        _gos["RealSpeed"].GetComponent<Text>().text = Data.Instance.Get<AutoData>("Default")._autoMain.Speed.ToString() + "km/h";

        int fuelCost = Data.Instance.Get<AutoData>("Default")._autoMain.engine.OilConsumptio + Data.Instance.Get<AutoData>("Default")._autoMain._buffEffect.OilEffect;
        fuelCost = Mathf.Max(1, fuelCost);
        _gos["FuelCostText"].GetComponent<Text>().text = fuelCost.ToString() + "/h";
        _gos["ComfortText"].GetComponent<Text>().text = Data.Instance.Get<AutoData>("Default")._autoMain.Comfort.ToString();
        // Each condition that lowers speed shows its indicator and increments affect, and the
        // Default indicator shows only when none applies. For example, an overloaded vehicle with
        // 9 tyres gives affect 2 and hides Default. Weather counts only when not underground.
        int affect = 0;

        if (Data.Instance.Get<WeatherData>("Default").NowWeather.allweather.EffectPower != 0 && !GameMgr.Get<IStateSceneManager>().ParamsResult.GetIsUnderground())
        {
            WeatherAffect.gameObject.SetActive(true);
            affect++;
        }
        else
        {
            WeatherAffect.gameObject.SetActive(false);
        }
        if (Data.Instance.Get<AutoData>("Default")._autoMain.SumWeight > Data.Instance.Get<AutoData>("Default")._autoMain.Load)
        {
            LoadAffect.gameObject.SetActive(true);
            affect++;
        }
        else
        {
            LoadAffect.gameObject.SetActive(false);
        }
        if (GameMgr.Get<IAutoEvent>().DriveSpeedAffect() < 0)
        {
            PeopleAffect.gameObject.SetActive(true);
            affect++;
        }
        else
        {
            PeopleAffect.gameObject.SetActive(false);
        }
        if (Data.Instance.Get<AutoData>("Default")._autoMain.engine.EngineDurable > 0)
        {
            EngineAffect.gameObject.SetActive(true);
            affect++;
        }
        else
        {
            EngineAffect.gameObject.SetActive(false);
        }
        if (Data.Instance.Get<AutoData>("Default")._autoMain.AutoTires.Count < 10)
        {
            TireAffect.gameObject.SetActive(true);
            affect++;
        }
        else
        {
            TireAffect.gameObject.SetActive(false);
        }

        bool mapAffectPower = GameMgr.Get<IStateSceneManager>().ParamsResult.GetMapAffectPower() < 0;
        Get<Transform>("MapAffect").gameObject.SetActive(mapAffectPower);
        if (mapAffectPower)
        {
            affect++;
        }

        if (affect > 0)
        {
            _gos["Default"].gameObject.SetActive(false);
        }
        else
        {
            _gos["Default"].gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Re-resolves "Hero (i)" and "HeroBG (i)" every frame; each of the eight must contain a
    /// "Hero_1" child.
    /// </summary>
    private void CollectHero()
    {
        for (int i = 0; i < 8; i++)
        {
            herosBG[i] = _gos["HeroBG (" + i + ")"].transform.Find("Hero_1").gameObject;
            heros[i] = _gos["Hero (" + i + ")"].transform.Find("Hero_1").gameObject;
        }
    }

    /// <summary>
    /// The bubble is placed at the world position of "BG2/HeroBG (ID)" under the Hero object,
    /// offset by (-30, 70, 0).
    /// </summary>
    public void ShowTalkBubble(string Img, int ID)
    {
        var uiManager = UIManager.Instance;
        uiManager.Open("PlotUI2", 0, "",
            new PlotUI.PlotUIArg("Pic/Talk/" + Img, "null", _gos["Hero"].transform.Find(string.Format("BG2/HeroBG ({0})", ID)).position + new Vector3(-30, 70, 0)));
    }

    /// <summary>
    /// Reading each property creates its key on first use. Eat, change, drink and tyre default to
    /// on, and wait defaults to off.
    /// </summary>
    public void InitAuto()
    {
        AutoEat = AutoEatPlayerPref;
        AutoChange = AutoChangePlayerPref;
        AutoDrink = AutoDrinkPlayerPref;
        AutoTire = AutoTirePlayerPref;
        AutoWait = AutoWaitPlayerPref;
        AutoButtonSet();
    }

    /// <summary>
    /// Writes the four toggles from the static flags. Because Start calls this before attaching
    /// listeners, the handlers are not fired.
    /// </summary>
    public void AutoButtonSet()
    {
        _gos["AutoEat"].GetComponentInChildren<Toggle>().isOn = AutoEat;
        _gos["AutoChange"].GetComponentInChildren<Toggle>().isOn = AutoChange;
        _gos["AutoTire"].GetComponentInChildren<Toggle>().isOn = AutoTire;
        _gos["AutoWait"].GetComponentInChildren<Toggle>().isOn = AutoWait;
    }

    /// <summary>
    /// Updates the static flag and the stored pref from the toggle. Turning it off also clears
    /// AutoRest. The change and tyre handlers follow the same pattern.
    /// </summary>
    public void HeroAutoEatChangeToggle()
    {
        AutoEat = _gos["AutoEat"].GetComponentInChildren<Toggle>().isOn;
        AutoEatPlayerPref = _gos["AutoEat"].GetComponentInChildren<Toggle>().isOn;
        if (!AutoEat && AutoRest)
        {
            AutoRest = false;
        }
    }
    /// <summary>
    /// A missing key is written as 1 before the read, so the first read returns true and the key
    /// then exists.
    /// </summary>
    public bool AutoEatPlayerPref
    {
        get
        {
            if (!PlayerPrefs.HasKey("AutoEat"))
                PlayerPrefs.SetInt("AutoEat", 1);
            return PlayerPrefs.GetInt("AutoEat") == 1;
        }
        set
        {
            PlayerPrefs.SetInt("AutoEat", value ? 1 : 0);
        }
    }
    public void HeroAutoDrinkChangeToggle()
    {
        AutoDrink = _gos["AutoDrink"].GetComponentInChildren<Toggle>().isOn;
        AutoDrinkPlayerPref = _gos["AutoDrink"].GetComponentInChildren<Toggle>().isOn;
    }
    public bool AutoDrinkPlayerPref
    {
        get
        {
            if (!PlayerPrefs.HasKey("AutoDrink"))
                PlayerPrefs.SetInt("AutoDrink", 1);
            return PlayerPrefs.GetInt("AutoDrink") == 1;
        }
        set
        {
            PlayerPrefs.SetInt("AutoDrink", value ? 1 : 0);
        }
    }
    public void HeroAutoChangeChangeToggle()
    {
        AutoChange = _gos["AutoChange"].GetComponentInChildren<Toggle>().isOn;
        AutoChangePlayerPref = _gos["AutoChange"].GetComponentInChildren<Toggle>().isOn;
        if (!AutoChange && AutoRest)
        {
            AutoRest = false;
        }
    }
    public bool AutoChangePlayerPref
    {
        get
        {
            if (!PlayerPrefs.HasKey("AutoChange"))
                PlayerPrefs.SetInt("AutoChange", 1);
            return PlayerPrefs.GetInt("AutoChange") == 1;
        }
        set
        {
            PlayerPrefs.SetInt("AutoChange", value ? 1 : 0);
        }
    }
    public void HeroAutoTireChangeToggle()
    {
        AutoTire = _gos["AutoTire"].GetComponentInChildren<Toggle>().isOn;
        AutoTirePlayerPref = _gos["AutoTire"].GetComponentInChildren<Toggle>().isOn;
        if (!AutoTire && AutoRest)
        {
            AutoRest = false;
        }
    }
    public bool AutoTirePlayerPref
    {
        get
        {
            if (!PlayerPrefs.HasKey("AutoTire"))
                PlayerPrefs.SetInt("AutoTire", 1);
            return PlayerPrefs.GetInt("AutoTire") == 1;
        }
        set
        {
            PlayerPrefs.SetInt("AutoTire", value ? 1 : 0);
        }
    }
    public void HeroAutoWaitChangeToggle()
    {
        AutoWait = _gos["AutoWait"].GetComponentInChildren<Toggle>().isOn;
        AutoWaitPlayerPref = _gos["AutoWait"].GetComponentInChildren<Toggle>().isOn;
    }
    /// <summary>
    /// Unlike the other auto prefs, a missing key is written as 0, so the wait behaviour starts
    /// off.
    /// </summary>
    public bool AutoWaitPlayerPref
    {
        get
        {
            if (!PlayerPrefs.HasKey("AutoWait"))
                PlayerPrefs.SetInt("AutoWait", 0);
            return PlayerPrefs.GetInt("AutoWait") == 1;
        }
        set
        {
            PlayerPrefs.SetInt("AutoWait", value ? 1 : 0);
        }
    }
    /// <summary>
    /// A background shows for each slot below MaxPeople plus PeoplePlus, and a hero for each slot
    /// below the number of people. With capacity 5 and 3 people, backgrounds 0 to 4 and heroes 0 to
    /// 2 are shown. Status text is chosen by priority: injured, then drunk, then mood below the
    /// DelightedRate fraction of max, otherwise empty.
    /// </summary>
    private void Hero()
    {
        var data = Data.Instance;

        for (int i = 0; i < 8; i++)
        {
            herosBG[i].gameObject.SetActive((i < GameMgr.Get<IAutoManager>().GetAuto()._autoMain.MaxPeople + GameMgr.Get<IAutoManager>().GetAuto()._autoMain.PeoplePlus));
            if (i >= data.Get<PeopleData>("Default").NowPeople.Count)
            {
                heros[i].gameObject.SetActive(false);
                continue;
            }
            if (data.Get<PeopleData>("Default").NowPeople[i].Identity != (int)AutoAgent.Controller.Driver)
            {
                heros[i].transform.Find("Driver").gameObject.SetActive(false);
            }
            else
            {
                heros[i].transform.Find("Driver").gameObject.SetActive(true);
            }
            heros[i].gameObject.SetActive(true);
            heros[i].transform.Find("Image_1").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + data.Get<PeopleData>("Default").NowPeople[i].ImageId);
            if (data.Get<PeopleData>("Default").NowPeople[i].PeopleState == AutoAgent.PeopleStateEnum.Injure)
            {
                heros[i].transform.Find("State").GetComponent<Text>().text = "<color=#FF4040>" + Singleton<Localization>.Instance.GetText("Key_Injured") + "</color>";
            }
            else if (data.Get<PeopleData>("Default").NowPeople[i].PeopleDrunk > 0)
            {
                heros[i].transform.Find("State").GetComponent<Text>().text = "<color=#0098FF>" + Singleton<Localization>.Instance.GetText("Key_Drunk") + "</color>";
            }
            else if (data.Get<PeopleData>("Default").NowPeople[i].Mood < HardCode.Get_People_Mood_Max(data.Get<PeopleData>("Default").NowPeople[i]) * data.TableAgent.GetFloat("Base", "DelightedRate", "Value"))
            {
                heros[i].transform.Find("State").GetComponent<Text>().text = "<color=#00FF1F>" + Singleton<Localization>.Instance.GetText("Key_Happy") + "</color>";
            }
            else
            {
                heros[i].transform.Find("State").GetComponent<Text>().text = "";
            }
            // Hunger and thirst turn Color_3 from one below their maximum. With a maximum of 10, a
            // value of 9 is already at the top band.
            if (data.Get<PeopleData>("Default").NowPeople[i].Hungry >= HardCode.Get_People_Hungry_Max(data.Get<PeopleData>("Default").NowPeople[i]) - 1)
            {
                heros[i].transform.Find("Slider_1").GetComponent<Slider>().fillRect.transform.GetComponent<Image>().color = Color_3;
            }
            else
            {
                heros[i].transform.Find("Slider_1").GetComponent<Slider>().fillRect.transform.GetComponent<Image>().color = Color_1;
            }
            if (data.Get<PeopleData>("Default").NowPeople[i].Thirsty >= HardCode.Get_People_Thirsty_Max(data.Get<PeopleData>("Default").NowPeople[i]) - 1)
            {
                heros[i].transform.Find("Slider_1d").GetComponent<Slider>().fillRect.transform.GetComponent<Image>().color = Color_3;
            }
            else
            {
                heros[i].transform.Find("Slider_1d").GetComponent<Slider>().fillRect.transform.GetComponent<Image>().color = Color_1;
            }
            heros[i].transform.Find("LevelText_1").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("Key_Level", string.Format("{0}", data.Get<PeopleData>("Default").NowPeople[i].Experience.level));
            if (data.Get<PeopleData>("Default").NowPeople[i].Fatigue >= HardCode.Get_People_Fatigue_Max(data.Get<PeopleData>("Default").NowPeople[i]))
            {
                heros[i].transform.Find("Slider_1b").GetComponent<Slider>().fillRect.transform.GetComponent<Image>().color = Color_3;
            }
            else if (data.Get<PeopleData>("Default").NowPeople[i].Fatigue >= HardCode.Get_People_Fatigue_Max(data.Get<PeopleData>("Default").NowPeople[i]) * .7f)
            {
                heros[i].transform.Find("Slider_1b").GetComponent<Slider>().fillRect.transform.GetComponent<Image>().color = Color_2;
            }
            else
            {
                heros[i].transform.Find("Slider_1b").GetComponent<Slider>().fillRect.transform.GetComponent<Image>().color = Color_1;
            }
            // Mood bands with max 100 and a DelightedRate of 0.3: 95 gives Color_3, 75 gives
            // Color_2, 50 gives Color_1, and 20 gives Color_0 together with the Key_Happy status
            // above.
            if (data.Get<PeopleData>("Default").NowPeople[i].Mood >= HardCode.Get_People_Mood_Max(data.Get<PeopleData>("Default").NowPeople[i]) * 0.9f)
            {
                heros[i].transform.Find("Slider_1c").GetComponent<Slider>().fillRect.transform.GetComponent<Image>().color = Color_3;
            }
            else if (data.Get<PeopleData>("Default").NowPeople[i].Mood >= HardCode.Get_People_Mood_Max(data.Get<PeopleData>("Default").NowPeople[i]) * .7f)
            {
                heros[i].transform.Find("Slider_1c").GetComponent<Slider>().fillRect.transform.GetComponent<Image>().color = Color_2;
            }
            else if (data.Get<PeopleData>("Default").NowPeople[i].Mood >= HardCode.Get_People_Mood_Max(data.Get<PeopleData>("Default").NowPeople[i]) * data.TableAgent.GetFloat("Base", "DelightedRate", "Value"))
            {
                heros[i].transform.Find("Slider_1c").GetComponent<Slider>().fillRect.transform.GetComponent<Image>().color = Color_1;
            }
            else
            {
                heros[i].transform.Find("Slider_1c").GetComponent<Slider>().fillRect.transform.GetComponent<Image>().color = Color_0;
            }

            // Each slider is the stat divided by its per-person maximum, so a fatigue of 35 out of
            // 50 shows 0.7.
            heros[i].transform.Find("Slider_1c").GetComponent<Slider>().value = (float)data.Get<PeopleData>("Default").NowPeople[i].Mood / (float)HardCode.Get_People_Mood_Max(data.Get<PeopleData>("Default").NowPeople[i]);
            heros[i].transform.Find("Slider_1b").GetComponent<Slider>().value = (float)data.Get<PeopleData>("Default").NowPeople[i].Fatigue / (float)HardCode.Get_People_Fatigue_Max(data.Get<PeopleData>("Default").NowPeople[i]);
            heros[i].transform.Find("Slider_1").GetComponent<Slider>().value = (float)data.Get<PeopleData>("Default").NowPeople[i].Hungry / (float)HardCode.Get_People_Hungry_Max(data.Get<PeopleData>("Default").NowPeople[i]);
            heros[i].transform.Find("Slider_1d").GetComponent<Slider>().value = (float)data.Get<PeopleData>("Default").NowPeople[i].Thirsty / (float)HardCode.Get_People_Thirsty_Max(data.Get<PeopleData>("Default").NowPeople[i]);
            heros[i].GetComponent<Button>().onClick.RemoveAllListeners();

            heros[i].GetComponent<HeroButton>().HeroID = i;
        }
        // The eight delegates are built once and reused every frame. Each captures its own
        // constant slot index rather than the loop variable, and the same instances are passed on
        // each rebind.
        if(_firstSetLisenter == null)
        {
            _firstSetLisenter = new UnityEngine.Events.UnityAction[]{
                () => OpenHero(0),
                () => OpenHero(1),
                () => OpenHero(2),
                () => OpenHero(3),
                () => OpenHero(4),
                () => OpenHero(5),
                () => OpenHero(6),
                () => OpenHero(7)
            };
        }
        for (int i = 0; i < _firstSetLisenter.Length; i++)
        {
            Utils.SetListener(heros[i].GetComponent<Button>().onClick, _firstSetLisenter[i]);
        }
    }

    private UnityEngine.Events.UnityAction[] _firstSetLisenter;
    /// <summary>
    /// Walks every capacity slot. Slots beyond the last person get false, and the others show the
    /// marker when SpecialPoint is above zero.
    /// </summary>
    public void ActiveRedPoint()
    {
        for (int i = 0; i < Data.Instance.Get<AutoData>("Default")._autoMain.MaxPeople + Data.Instance.Get<AutoData>("Default")._autoMain.PeoplePlus; i++)
        {
            bool active = false;
            if (i <= Data.Instance.Get<PeopleData>("Default").NowPeople.Count - 1)
            {
                active = (Data.Instance.Get<PeopleData>("Default").NowPeople[i].Experience.SpecialPoint > 0);
            }
            _gos["Hero"].transform.Find(string.Format("BG/Hero ({0})/Hero_1/RedPoint_1", i)).gameObject.SetActive(active);
        }

    }

    /// <summary>
    /// Indexes at or past the people count are ignored. SetPersonRedPoint passes an index only
    /// after confirming the person is in the list.
    /// </summary>
    public void ActiveRedPoint(int heroPosition)
    {
        if (heroPosition >= Data.Instance.Get<PeopleData>("Default").NowPeople.Count)
        {
            return;
        }

        var active = (Data.Instance.Get<PeopleData>("Default").NowPeople[heroPosition].Experience.SpecialPoint > 0);
        _gos["Hero"].transform.Find(string.Format("BG/Hero ({0})/Hero_1/RedPoint_1", heroPosition)).gameObject.SetActive(active);
    }

    /// <summary>
    /// Closing first lets a click on another slot reopen the window with the new index instead of
    /// leaving the old one.
    /// </summary>
    private void OpenHero(int heroIndex)
    {
        UIManager.Instance.Close("HeroWindow");
        UIManager.Instance.Open("HeroWindow", 0, "HeroWindow", heroIndex);
    }
    private void Burden()
    {
        var data = Data.Instance;
        GameObject Burden = _gos["Burden"];
        // Burden of 195 or more gives Color_3, and from the BottomGuardBurdenEngine table value up
        // gives Color_2. The slider is burden ÷ 200, so 150 shows 0.75. The animator flag is set
        // only while the weather id equals 4.
        if (data.Get<AutoData>("Default")._autoMain.Burden >= 195)
        {
            Burden.GetComponentInChildren<Slider>().fillRect.transform.GetComponent<Image>().color = Color_3;
        }
        else if (data.Get<AutoData>("Default")._autoMain.Burden >= data.TableAgent.GetInt("Base", "BottomGuardBurdenEngine", "Value"))
        {
            Burden.GetComponentInChildren<Slider>().fillRect.transform.GetComponent<Image>().color = Color_2;
        }
        else
        {
            Burden.GetComponentInChildren<Slider>().fillRect.transform.GetComponent<Image>().color = Color_1;
        }
        Burden.GetComponentInChildren<Slider>().value = (float)data.Get<AutoData>("Default")._autoMain.Burden / 200f;
        Burden.GetComponentInChildren<Animator>().SetBool("Stroming", data.Get<WeatherData>("Default").NowWeather.allweather.id == 4);
        int seasonAffect = data.Get<WeatherData>("Default").CurSeasonBurden;
        int curTravelAffect = data.Get<WeatherData>("Default").NowWeather.allweather.EffectBurden + GameMgr.Get<ITravel>().EffectTemp();
        if (GameMgr.Get<IStateSceneManager>().ParamsResult.GetIsUnderground())
        {
            //行驶在地下时忽略探险动态天气影响
            curTravelAffect = GameMgr.Get<ITravel>().EffectTemp();
        }
        int mapAffect = GameMgr.Get<IStateSceneManager>().ParamsResult.GetMapAffectTemperature();
        // Sums the same three terms as the temperature detail popup. Zero or above gets the first
        // colour tag and a "+", and a negative total gets the second. For example, 5 + (-2) + 0
        // shows "+3".
        int totalTemp = seasonAffect + curTravelAffect + mapAffect;
        Get<Text>("TempEffectTotal").text = string.Format("{0}{1}</color>", totalTemp >= 0 ? "<color=#FF934D>+" : "<color=#00F8FF>", totalTemp);
    }

    private void OpenWareHouse()
    {
        var uiManager = UIManager.Instance;
        uiManager.Open("WareHouseWindow", 2, "WareHouseWindow");
    }
    /// <summary>
    /// WeatherCamera is looked up by name and turned off while NewMapUI is closed and reopened and
    /// the map camera is moved to the main runner's position. It is then re-enabled within the same
    /// call.
    /// </summary>
    public void Map()
    {
        GameObject.Find("WeatherCamera").GetComponent<Camera>().enabled = false;
        var uiManager = UIManager.Instance;
        uiManager.Close("NewMapUI");
        uiManager.Open("NewMapUI", 2);
        FindObjectOfType<MapCameraController>().InMapPosition = GameMgr.Get<IMapSystem>().MainRunner.Position;
        GameObject.Find("WeatherCamera").GetComponent<Camera>().enabled = true;
    }
    private void MissionDetail()
    {
        UIManager.Instance.Open("MissionPanelUI");
    }

    /// <summary>
    /// Forwards to whichever ArchivementMainUI FindObjectOfType returns; OnDisplay opens one.
    /// </summary>
    public void ShowArchive(string Name)
    {
        FindObjectOfType<ArchivementMainUI>().ShowArchive(Name);
    }

    /// <summary>
    /// Opens ArchivementMainUI alongside this HUD; OnDisable closes it again. The tutorial mask
    /// opens only on map 0 while task 6004 exists. Setting dirty makes the next self-city update
    /// rebuild the defender list.
    /// </summary>
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        UIManager.Instance.Open("ArchivementMainUI");

        var data = Data.Instance;
        var uiManager = UIManager.Instance;

        if (data.CurrentMap == 0 && GameMgr.Get<ITaskManager>().ExistTask(6004))
        {
            uiManager.Open("Main_ToturialMask", 2);
        }

        ActiveRedPoint();


        _gos["Main_ToturialMask2"].SetActive(data.CurrentMap == 0);
        dirty = true;
    }

    public void SetDirty()
    {
        dirty = true;
    }

    public void OnDisable()
    {
        var uiManager = UIManager.Instance;
        uiManager.Close("ArchivementMainUI");
    }

    /// <summary>
    /// While the popup is visible, further calls are ignored, so at most one display coroutine runs
    /// per popup.
    /// </summary>
    public void OpenDetailPlot(GameObject plot, string content)
    {
        if (plot.activeInHierarchy)
        {
            return;
        }
        StartCoroutine(ShowDetail(plot, content));
    }

    /// <summary>
    /// Activates the popup before writing its text, then hides it after two seconds of scaled game
    /// time.
    /// </summary>
    public IEnumerator ShowDetail(GameObject plot, string content)
    {
        plot.SetActive(true);
        plot.GetComponentInChildren<Text>().text = content;
        yield return new WaitForSeconds(2);
        plot.SetActive(false);
    }
}
