/*
 * Controls the buttons over the route map. Awake caches the buttons from _gos, finds the map
 * object by the name MapCalculation supplies, and binds the click handlers. OnDisplay takes the
 * name of the UI that opened the map, closes that UI and Main_UI, and rebuilds the mission list.
 * Go checks the route and the vehicle, starts travel and switches to RunUI. Close returns to the
 * saved UI or to RunUI, depending on ismoving and whether a driver exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;
using App.Common;

public class MapButton : UIBase
{    
    private GameObject map;
    private GameObject Button_Go;
    private GameObject Button_Resetway;
    private GameObject Button_Close;
    private GameObject Button_Measure;
    private GameObject Button_Question;

    private GameObject Button_MissionList;

    /// <summary>
    /// Name passed to OnDisplay; Close reopens it when no trip is under way.
    /// </summary>
    private string LastUI;

    /// <summary>
    /// Set by Go on departure, cleared in OnDisplay, and read by Close to choose the next UI.
    /// </summary>
    private bool ismoving;

    private bool islocating;

    public override void OnDisplay(object args)
    {
        ismoving = false;
        base.OnDisplay(args);
        // args must be non-null because its string form is used as a UI name.
        LastUI = args.ToString();
        MonoSingleton<UIManager>.Instance.Close(LastUI, "");
        MonoSingleton<UIManager>.Instance.Close("Main_UI", "");
        SetMissionList();
    }

    void Awake()
    {
        CollectObject();
        Button_Go = _gos["Go"];
        Button_Resetway = _gos["ResetWay"];
        Button_Close = _gos["Close"];
        Button_Measure = _gos["Measure"];
        Button_Question = _gos["Question"];
        Button_MissionList = _gos["MissionListUI"];

        // GameObject.Find returns null when no active object has that name, and Go reads arrows
        // from this object.
        map = GameObject.Find(MapCalculation.Instance._maptest);

        //按钮监听
        Button_Close.GetComponent<Button>().onClick.RemoveAllListeners();
        Button_Go.GetComponent<Button>().onClick.RemoveAllListeners();
        Button_Go.GetComponent<Button>().onClick.AddListener(Go);
        Button_Resetway.GetComponent<Button>().onClick.RemoveAllListeners();
        Button_Resetway.GetComponent<Button>().onClick.AddListener(ResetWay);
        Button_Close.GetComponent<Button>().onClick.AddListener(Close);
        Button_Measure.GetComponent<Button>().onClick.AddListener(Measure);
        Button_Question.GetComponent<Button>().onClick.AddListener(Question);
        
        // SetMissionList runs in both Awake and OnDisplay. It clears the three lists first, so
        // repeated calls don't duplicate entries.
        SetMissionList();
    }

    void Go()
    {
        // ToCamp is set before any check, so it stays 1 even when Go is rejected.
        MonoSingleton<Data>.Instance.GetSomethingData().ToCamp = 1;

        // The checks run in this order: impassable route, zero vehicle power, then no planned
        // route. Each shows a dialog and departs no further.
        if (MapCalculation.Instance.GetPassMountain())
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", UIShowMode.Normal, string.Empty, new DialogWindowUI.DialogWindowUIArg("Common_Inform", "规划路线中有不可通过区域，请重新规划", null, "Confirm_WoZhiDaoLe", () => { },-1));

            return;
        }

        if (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Power == 0)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", UIShowMode.Normal, string.Empty, new DialogWindowUI.DialogWindowUIArg("Common_Inform", "车况及其糟糕，无法上路", null, "Confirm_WoZhiDaoLe", () => { },-1));
            return;
        }

        if (map.GetComponent<MapUI>().arrows.Count > 0)
        {
            //显示路径
            GameMgr.Get<ITravel>().Calculation();
           
            // When TimeStart returns false, Go stops after Calculation without moving, closing the
            // map or setting ismoving.
            if(!Logic.TimeStart())
                return;


            // Moving starts and distances are refreshed before the map closes and RunUI opens.
            MapCalculation.Instance.StartMoving();
            MapCalculation.Instance.UpdateDistancesList();
            NewMapUI.Close();
            MonoSingleton<UIManager>.Instance.Close("MapButton", "");
            MonoSingleton<UIManager>.Instance.Open("RunUI", UIShowMode.Panel, "RunUI", null);

            if (!MonoSingleton<UIManager>.Instance.FindUI("Main_UI", ""))
            {
                MonoSingleton<UIManager>.Instance.Open("Main_UI", UIShowMode.Fixed, "Main_UI", null);
            }
            ismoving = true;
        }
        else
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", UIShowMode.Normal, string.Empty, new DialogWindowUI.DialogWindowUIArg("Common_Inform", "你还没有规划路线", null, "Confirm_WoZhiDaoLe", () => { },-1));
        }
    }


    void Close()
    {
        // Destroys every child under Temp in the first child of "Map Layer" before the map closes.
        foreach (Transform child in GameObject.Find("Map Layer").transform.GetChild(0).Find("Temp"))
        {
            Destroy(child.gameObject);
        }

        NewMapUI.Close();
        MonoSingleton<UIManager>.Instance.Close("MapButton", "");
        // Without a driver, ismoving is forced to false, so Close goes back to LastUI even after a
        // departure.
        if (!Logic.HasDriver())
        {
            ismoving = Logic.HasDriver();
        }
        if (!ismoving)
        {
            MonoSingleton<UIManager>.Instance.Open(LastUI, UIShowMode.Panel, LastUI, null);
        }
        else
        {
            MonoSingleton<UIManager>.Instance.Open("RunUI", UIShowMode.Panel, "RunUI", null);
        }

        // Main_UI was closed in OnDisplay, so it is reopened here whichever panel follows.
        if (!MonoSingleton<UIManager>.Instance.FindUI("Main_UI", ""))
        {
            MonoSingleton<UIManager>.Instance.Open("Main_UI", UIShowMode.Fixed, "Main_UI", null);
        }

    }

    void ResetWay()
    {
        //如果车在开，不能重置！
        if (MapCalculation.Instance.GetCurrentState())
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", UIShowMode.Normal, string.Empty, new DialogWindowUI.DialogWindowUIArg("Common_Inform", "行驶中无法规划路线", null, "Confirm_WoZhiDaoLe", () => { },-1));
        }
        else
        {
            MapCalculation.Instance.ResetWay();
        }
    }

    void Measure()
    {
        // Measure and Question exclude each other: each starts only if the other tool is not
        // active, and then it hides the map buttons.
        if (!MapTool.Instance.GetIsQuestioning())
        {
            MapTool.Instance.StartMeasure();
            HideButton();
        }
    }

    void Question()
    {
        if (!MapTool.Instance.GetIsMeasuring())
        {
            MapTool.Instance.StartQuestion();
            HideButton();
        }
    }

    void SetMissionList()
    {
        // The three columns hold, in order: destination names, the current formal mission, and
        // temporary missions.
        List<Transform> allContentTransform = new List<Transform> {
            _gos["Content1"].transform,
            _gos["Content2"].transform,
            _gos["Content3"].transform
        };

        //删除content子物体
        foreach (Transform t in allContentTransform)
        {
            // Destroy takes effect at frame end, so the children can be removed while iterating
            // the parent.
            foreach (Transform tt in t)
            {
                Destroy(tt.gameObject);
            }
        }

        GameObject temp = Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/MissionNode", false);

        //  加载目标城市数据
        List<GameObject> allDes = MapCalculation.Instance.GetAllDestinations();
        foreach (GameObject go in allDes)
        {
            GameObject g = Instantiate(temp, allContentTransform[0].transform);
            g.transform.Find("Name").GetComponent<Text>().text = go.GetComponentInChildren<Text>().text;
        }

        //加载正式任务数据
        if (MonoSingleton<Data>.Instance.Get<AvailableMissionData>("Default").NowMissions.Count != 0)
        {
            GameObject g = Instantiate(temp, allContentTransform[1].transform);
            GameDateTime now = GameMgr.Get<IGameTimer>().GetNow();
            GameDateTime time = MonoSingleton<Data>.Instance.Get<AvailableMissionData>("Default").NowMissions[0].FinalTime - now;
            g.transform.Find("Name").GetComponent<Text>().text = "目标城市:" + MonoSingleton<Data>.Instance.Get<AvailableMissionData>("Default").NowMissions[0].CityId[0] + "\n剩余时间:" + time.ToDurationString();
        }

        //加载临时任务数据
        List<GameObject> allTempMission = MapCalculation.Instance.GetAllTempMission();
        foreach (GameObject go in allTempMission)
        {
            GameObject g = Instantiate(temp, allContentTransform[2].transform);
            g.transform.Find("Name").GetComponent<Text>().text = go.GetComponentInChildren<Text>().text;
        }
    }

    /// <summary>
    /// Hides every map button and the Image while a measure or question tool is active.
    /// </summary>
    void HideButton()
    {
        Button_Close.gameObject.SetActive(false);
        Button_Resetway.gameObject.SetActive(false);
        Button_Go.gameObject.SetActive(false);
        Button_Measure.gameObject.SetActive(false);
        Button_Question.gameObject.SetActive(false);
        Button_MissionList.SetActive(false);
        _gos["Image"].gameObject.SetActive(false);
    }

    void ViewButton()
    {
        Button_Close.gameObject.SetActive(true);
        Button_Resetway.gameObject.SetActive(true);
        Button_Go.gameObject.SetActive(true);
        Button_Measure.gameObject.SetActive(true);
        Button_Question.gameObject.SetActive(true);
        Button_MissionList.SetActive(true);
        _gos["Image"].gameObject.SetActive(true);
    }
}
