/*
 * Shows one mission in one of two modes, chosen by the underscore-separated args given to
 * OnDisplay: taking a mission offered by a city person, or viewing one from the available mission
 * data, where it can be aborted. OnDisplay picks the Mission, reads its time left, reward and
 * goods, rebinds the buttons and fills the texts. Locate hides the panel and opens a map on the
 * mission's first city, storing its position in LocatePos. Update, which needs the camera
 * controller found in Start, keeps the flag over that position each frame. Return restores the
 * panel.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using IxraTor.Core;
using IxraTor.Utilities;

public class MissionWindow : UIBase
{
    private int _mission_id;
    private string _fraction_id = "";
    private GameDateTime _time;
    private int _reward;
    private int _type;
    private int _count;
    /// <summary>
    /// Stays zero until Locate sets it from GotoCity; Update projects it to the screen every frame.
    /// </summary>
    private Vector2 LocatePos = Vector2.zero;
    private float _distance;
    private Mission _WindowMission;
    /// <summary>
    /// Update calls it every frame, so Start must find it first.
    /// </summary>
    [System.NonSerialized] public MapCameraController MapCameraController;
    /// <summary>
    /// True when the second args field is "0".
    /// </summary>
    private bool IsGet; //判断打开界面的模式

    private void Start()
    {
        // The true argument lets GetComponentInChildren also find the controller on an inactive
        // child.
        MapCameraController = GameObject.Find("Main Camera").transform.GetComponentInChildren<MapCameraController>(true);
        CollectObject();
    }

    private void Update()
    {
        Vector2 ScreenPos = Vector2.zero;

        ScreenPos = MapCameraController.ToScreenPoint(LocatePos);

        // The point is clamped to the screen, then shifted so the origin is the screen centre; the
        // halves use integer division.
        ScreenPos.x = Mathf.Clamp(ScreenPos.x, 0, Screen.width) - Screen.width / 2;
        ScreenPos.y = Mathf.Clamp(ScreenPos.y, 0, Screen.height) - Screen.height / 2;

        // The result is scaled to a 1920x1080 reference, e.g. on a 1280x720 screen the point (960,
        // 540) becomes (320, 180), then (480, 270).
        ScreenPos = new Vector2(ScreenPos.x * (1920f / Screen.width), ScreenPos.y * (1080f / Screen.height));

        _gos["flag"].gameObject.GetComponent<RectTransform>().anchoredPosition = ScreenPos;
    }

    public override void OnDisplay(object args)
    {
        CollectObject();
        // Args read as id_mode_fraction_personKey, e.g. "12_0_3_7" means mission 12, take mode,
        // fraction "3", person key 7; the fourth field is parsed only in take mode.
        _mission_id = int.Parse(args.ToString().Split('_')[0]);
       IsGet = args.ToString().Split('_')[1] == "0";
        _fraction_id = args.ToString().Split('_')[2];
        // If no person key matches below, this fresh Mission is the one shown.
        _WindowMission = new Mission();
        if (IsGet)
        {
            foreach (KeyValuePair<int, Mission> pair in GameMgr.Get<ICityPeopleManager>().GetCityPeopleDatas().PeopleMissionPairs)
            {
                if (int.Parse(args.ToString().Split('_')[3]) == pair.Key)
                {
                    _WindowMission = pair.Value;
                    break;
                }
            }
        }
        else
        {
            // In view mode the mission id is used as the index into NowMissions.
            _WindowMission = MonoSingleton<App.Common.Data>.Instance.Get<AvailableMissionData>().NowMissions[_mission_id];
        }
        if (IsGet)
        {
            // Take mode measures distance to the last city in CityId, while view mode uses the
            // first.
            GameMgr.Get<ICityManager>().GetCityDistance(_WindowMission.CityId[_WindowMission.CityId.Count - 1], out _distance);
        }
        else
        {
            // OnDisplay can run again on the same window, so old handlers are removed first;
            // otherwise one click would fire every handler added before.
            _gos["Abort"].GetComponent<Button>().onClick.RemoveAllListeners();
            _gos["Abort"].GetComponent<Button>().onClick.AddListener(delegate
            {
                // The handler reads the _mission_id field when clicked, not when added.
                Abort(_mission_id);
            });
            GameMgr.Get<ICityManager>().GetCityDistance(MonoSingleton<App.Common.Data>.Instance.Get<AvailableMissionData>().NowMissions[_mission_id].CityId[0], out _distance);
        }
        // Subtracting the current game time gives the time left, shown below with
        // ToDurationString.
        _time = (_WindowMission.FinalTime - GameMgr.Get<IGameTimer>().GetNow());
        _reward = _WindowMission.FinalReward;
        _type = _WindowMission.RewardType;
        _count = _WindowMission.GoodsCount;
        _gos["Return"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Return"].GetComponent<Button>().onClick.AddListener(Return);
        // Return and Locating stay hidden until Locate shows them in take mode.
        _gos["Return"].SetActive(false);
        _gos["Locating"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Locating"].GetComponent<Button>().onClick.AddListener(Locating);
        _gos["Locating"].SetActive(false);

        _gos["Panel"].SetActive(true);
        _gos["flag"].SetActive(false);
        _gos["Abort"].SetActive(!IsGet);//显示中止按钮
        _gos["Pivot"].SetActive(true);

        _gos["Get"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Get"].GetComponent<Button>().onClick.AddListener(GetMission);
        _gos["Get"].SetActive(IsGet);

        _gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(Close);
        _gos["Locate"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Locate"].GetComponent<Button>().onClick.AddListener(Locate);

        // The title is a two-step lookup: the Mission table's Name column gives a key into the
        // Description table.
        Get<Text>("Title").text = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Description", MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Mission", _WindowMission.Id.ToString(), "Name"), "Name");
        Get<Text>("Client").text = Singleton<Localization>.Instance.Format("MissionWindowScript_Client", GameMgr.Get<IFractionManager>().GetFractionName(_fraction_id));

        _gos["Time"].GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("MissionWindowScript_TimeLimit") + _time.ToDurationString();
        _gos["Reward"].GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("MissionWindowScript_Reward") + _reward + " " + MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Objects", _type.ToString(), "Name");
        // cityData of the first city on the mission's map supplies the city name for the
        // description.
        GameMgr.Get<ICityManager>().FindCity(_WindowMission.CityId[0], _WindowMission.mapId, out CityData cityData);
        var goodsCount = 0;
        // goodsCount stays 0 when the player holds none of the goods.
        if(GameMgr.Get<IItemManager>().GetGoods(_WindowMission.Goods)!=null)
        {
            goodsCount = GameMgr.Get<IItemManager>().GetGoodsCout(_WindowMission.Goods);
        }
        // The string holds the table name, then the column holding the goods' name; Weight is read
        // from that same table.
        string[] tablename = GetTableName(_WindowMission.Goods).Split('_');
        int weight = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt(tablename[0], _WindowMission.Goods.ToString(), "Weight");
        // The description lists the task text with the city name, goods as "name xcount", the
        // city, the owned count or the weight given by the client, and the difficulty.
        _gos["Description"].GetComponent<Text>().text =
            Singleton<Localization>.Instance.Format("MissionWindowScript_Description", string.Format(_WindowMission.Description, cityData.CityName),
                string.Format("{0} x{1}",
                    MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString(tablename[0], _WindowMission.Goods.ToString(), tablename[1]),
                    _count),
                cityData.CityName,
                _WindowMission.SelfPrepare ? Singleton<Localization>.Instance.Format("MissionWindowScript_BuyOneself", goodsCount.ToString()) : Singleton<Localization>.Instance.Format("MissionWindowScript_ClientGive", weight.ToString()),
                Singleton<Localization>.Instance.Format("MissionWindowScript_Difficulty", Difficulty(_reward)));
    }

    //任务难度
    public string Difficulty(int _reward)
    {
        // Each bound is strict, e.g. 4500 gives Medium, 4501 Hard and 1500 Easy.
        if (_reward > 6000)
        {
            return Singleton<Localization>.Instance.GetText("MissionWindowScript_ExtremelyDifficult");
        }
        else if (_reward > 4500)
        {
            return Singleton<Localization>.Instance.GetText("MissionWindowScript_Hard");
        }
        else if (_reward > 3000)
        {
            return Singleton<Localization>.Instance.GetText("MissionWindowScript_Medium");
        }
        else if (_reward > 1500)
        {
            return Singleton<Localization>.Instance.GetText("MissionWindowScript_Common");
        }
        else
        {
            return Singleton<Localization>.Instance.GetText("MissionWindowScript_Easy");
        }
    }

    private string GetTableName(int ID)
    {
        return GameMgr.Get<IMissionManager>().GetTableName(ID);
    }

    //获得任务
    private void GetMission()
    {
        // The mission is added first, then the person offering it is removed from the list and
        // from the pairs.
        GameMgr.Get<IMissionManager>().AddMission(_WindowMission);
        //从任务表里删除
        foreach (var pair in GameMgr.Get<ICityPeopleManager>().GetCityPeopleDatas().PeopleMissionPairs)
        {
            if (pair.Value == _WindowMission)
            {
                GameMgr.Get<ICityPeopleManager>().RemovePeopleFromList(pair.Key);
                GameMgr.Get<ICityPeopleManager>().GetCityPeopleDatas().PeopleMissionPairs.Remove(pair.Key);
                // An open BarWindow is refreshed so the taken mission leaves its list.
                if (UIManager.Instance.FindUI("BarWindow"))
                    UIManager.Instance.GetUI("BarWindow").GetComponent<BarWindow>().UpdateList();
                // The loop ends right after its collection is changed, so enumeration does not go
                // on over it.
                break;
            }
        }
        Close();
    }

    private bool CheckSameMission(Mission a, Mission b)
    {
        return a.Id == b.Id && a.CityId == b.CityId && a.FractionID == b.FractionID;
    }

    private void Locate()
    {
        // Take mode hides the panel and shows the flag, Return and Locating while the map is open.
        if (IsGet)
        {
            _gos["flag"].SetActive(true);
            UIManager.Instance.Close("BarWindow");
            UIManager.Instance.Close("MissionPanelUI");
            _gos["Return"].SetActive(true);
            _gos["Locating"].SetActive(true);
            _gos["Pivot"].SetActive(false);
            _gos["Panel"].SetActive(false);
            UIManager.Instance.Close("NewMapUI");
            // NewMapUI is closed, then opened again with false as its argument.
            UIManager.Instance.Open("NewMapUI", 2, "", (object)false);
            // Update moves the flag to this city position from the next frame on.
            LocatePos = GameMgr.Get<IMapSystem>().GotoCity(_WindowMission.CityId[0]);
        }
        else
        {
            _gos["Pivot"].SetActive(false);
            _gos["Panel"].SetActive(false);
            if (NewMapUI.IsOpened()) NewMapUI.Close();
            UIManager.Instance.Close("MissionPanelUI");
            // Only a mission on the current map can open NewMapUI; others open MissionAndTaskMapUI
            // aimed at the mission's city.
            if (MonoSingleton<App.Common.Data>.Instance.CurrentMap == _WindowMission.mapId) //相同大地图
            {
                UIManager.Instance.Open("NewMapUI", 2, "", (object)true);
                LocatePos = GameMgr.Get<IMapSystem>().GotoCity(_WindowMission.CityId[0]);
            }
            else
            {
                UIManager.Instance.Open("MissionAndTaskMapUI", 2, "", new MissionAndTaskUIArgs(_WindowMission.mapId, TargetType.City, _WindowMission.CityId[0]));
            }

            
        }
    }

    private void Return()
    {
        // Reverses what take-mode Locate showed and hid, and closes the map.
        _gos["flag"].SetActive(false);
        _gos["Return"].SetActive(false);
        _gos["Locating"].SetActive(false);
        _gos["Pivot"].SetActive(true);
        _gos["Panel"].SetActive(true);
        UIManager.Instance.Close("NewMapUI");
    }

    private void Locating()
    {
        // The map camera jumps to the main runner's position, found with FindObjectOfType rather
        // than the stored field.
        FindObjectOfType<MapCameraController>().InMapPosition = GameMgr.Get<IMapSystem>().MainRunner.Position;
    }

    private void Close()
    {
        UIManager.Instance.Close("MissionWindow");
    }

    //中止任务
    private void Abort(int missionID)
    {
        // Both windows close before the mission manager aborts the mission by id.
        UIManager.Instance.Close("MissionWindow");
        UIManager.Instance.Close("MissionPanelUI");
        GameMgr.Get<IMissionManager>().AbortMission(missionID);
    }
}
