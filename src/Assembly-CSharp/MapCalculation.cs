/*
 * Plans a route across a map UI and drives a vehicle along it, turning geometry into game-state
 * changes. InitInformation and InitMapItem gather tagged scene objects (cities, mountains, danger
 * areas, destinations, ends), order them by the numeric fields in their names, jitter their
 * positions and roll per-city values from the data tables. As the player adds waypoints, Drawline
 * measures each new segment against every area and stores distance-along-route markers for
 * entering and leaving cities and danger areas and for reaching missions. Once InitMaptest clears
 * _lock, Update advances currentdistance by speed times elapsed game minutes, moves currentpos
 * along the waypoints and, as markers are passed, pauses the game timer, opens dialogs and pushes
 * a Region with infection values into the shared data. Mission destinations step through plot
 * stages and move to matching end markers after each arrival.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using IxraTor.Core;
using IxraTor.Utilities;
using App.Common;
using System;
using DG.Tweening;

/// <summary>
/// Singleton component holding all route and map state. InitInformation must run before InitValues
/// and InitMapItem, because those append to lists and dictionaries it creates, and InitAllCity
/// instantiates the label prefab it loads.
/// </summary>
public class MapCalculation : MonoSingleton<MapCalculation>
{
    /// <summary>
    /// Keyed by the numeric prefix of a city object's name; rolled in InitAllCity and lowered by
    /// ReducdeMAterialGrad.
    /// </summary>
    private Dictionary<int, int> citymaterial; //城市物资等级
    private Dictionary<int, int> citytype; //城市类型，就是AreaType表格里面的ID
    /// <summary>
    /// Running route length at the end of each segment, so entry k is the distance from waypoint 0
    /// to waypoint k+1; rebuilt by every CurrentPostion call.
    /// </summary>
    private List<float> waydistances;
    /// <summary>
    /// The marker lists hold distances measured from the start of the current route.
    /// Calculatedistance appends to them in the order segments are drawn, Move scans them each
    /// frame, and ResetInformation replaces them when a new route is planned.
    /// </summary>
    private List<ExitDangerEvent> exitDangerEvents;
    private List<EnterDangerEvent> enterDangerEvents;
    private List<EnterCityEvent> entercityevents;
    private List<ExitCityEvent> exitcityevents;
    private List<MissionEvent> missionevents;
    /// <summary>
    /// Cities that already have markers on this route; PassCity skips a city found here unless the
    /// vehicle is currently in a city.
    /// </summary>
    private List<GameObject> citytopass;
    private List<GameObject> alldangerarea;
    private List<GameObject> allcity;
    private List<GameObject> allmountain;
    /// <summary>
    /// Cities whose City table Type is 0, filtered from allcity by InitAllSafePoint.
    /// </summary>
    private List<GameObject> allsafepoint ;
    /// <summary>
    /// Route polyline. Index 0 is the start position added by InitValues, and each later point
    /// comes from AddPoint.
    /// </summary>
    private List<Vector3> waypoint;
    /// <summary>
    /// IDs of the danger areas the vehicle is inside; while several overlap, the one with the
    /// highest rolled infection sets the current Region.
    /// </summary>
    private List<int> currentdangerareaIDs;
    /// <summary>
    /// Set on city entry in Move and set to -1 by ExitCity.
    /// </summary>
    public int currentcityid;
    private int currentdangerareaid;

    private GameObject mapcamera;
    private GameObject map;
    private Vector3 startpos;
    private List<GameObject> DestinationsPrefab;
    private GameObject[] _ends;
    private List<GameObject> Ends;
    /// <summary>
    /// Index of the newest waypoint; the pass checks and Calculatedistance test the segment from
    /// nowpoint - 1 to nowpoint.
    /// </summary>
    private int nowpoint;
    /// <summary>
    /// Total length of all drawn segments, grown by Drawline; it is also the distance of the
    /// route-end marker.
    /// </summary>
    private float sumdistance;
    /// <summary>
    /// Distance already travelled along the current route, in the same units as sumdistance.
    /// </summary>
    public float currentdistance;
    /// <summary>
    /// Distance per game minute (Speed / 60). Move also uses it as the width of the window in which
    /// a marker counts as just passed.
    /// </summary>
    private float speedunit;
    private Vector3 currentpos;
    /// <summary>
    /// Game time at which Move last measured travel.
    /// </summary>
    private GameDateTime lasttime;
    /// <summary>
    /// Game time of the last region refresh in ChangeIncidenceOfInfection.
    /// </summary>
    private GameDateTime lasttime_2;
    private GameDateTime lasttime_3;
    private bool ismoving;
    public bool isindanger;
    private bool isincity;
    private bool hasinited;
    private GameObject citynameprefab;
    /// <summary>
    /// Update does nothing while this is true; InitMaptest sets it to false.
    /// </summary>
    public bool _lock = true;

    private List<GameObject> TempMissions;
    private List<GameObject> MissionsPrefabs;
    private List<string> distances;
    private Vector3 start_waypoint;
    /// <summary>
    /// Set by PassMountain when any segment comes within a mountain's radius; cleared by ResetWay
    /// and InitInformation.
    /// </summary>
    private bool passmountain;
    private Image arrowprefab;
    /// <summary>
    /// Together with redpoint2, the ends of the part of the current segment that lies inside a
    /// mountain, drawn in red by DrawRedLine.
    /// </summary>
    private Vector3 redpoint1;
    private Vector3 redpoint2;
    /// <summary>
    /// Radius around the world origin, read from the mask width; ChangeIncidenceOfInfection applies
    /// the circle region when currentpos is farther than this.
    /// </summary>
    private float circlerange;
    private GameObject Mask;
    private GameObject redarrowspool;
    /// <summary>
    /// Name of the map UI, built by InitMaptest and used to open, close and find it.
    /// </summary>
    public string _maptest;

    /// <summary>
    /// Half-width of the random offset added to a destination's position in RecalculateMissionEnd;
    /// InitDestinations sets it to 50.
    /// </summary>
    private float Fix = 100;
    private int DestinationCounts; //任务数量
    public List<CurrentMission> CurrentMissions; // 当前所有任务的 ID 和 任务的进度
    private bool Win;
    /// <summary>
    /// Game time of the last DangerValue step in ChangeIncidenceOfInfection.
    /// </summary>
    private GameDateTime lasttime_1;
    private int RandomMissionCityCount;

    /// <summary>
    /// Per-frame driver that does nothing until _lock is cleared. Movement is processed only while
    /// ismoving. Infection timers and temporary-mission checks also run while stopped, and the
    /// danger-area correction runs only while isindanger.
    /// </summary>
    private void Update()
    {
        if (!_lock)
        {
            if (ismoving)
            {
                Move();
            }

            ChangeIncidenceOfInfection();

            CompelteTempMission();
            if (this.isindanger)
            {
                ReviseDangerarea();
            }
        }
    }

    /// <summary>
    /// Builds the map name from the level number and unlocks Update; for example, m = 3 gives
    /// "Maptest_3".
    /// </summary>
    public void InitMaptest(int m)
    {
        _maptest = "Maptest_" + m;
        _lock = false;
        Debug.Log("选择关卡地图");
    }

    public void OpenMap()
    {
         UIManager.Instance.Open(_maptest, 1, _maptest);

    }
    public void CloseMap(){
        UIManager.Instance.Close(_maptest);
    }
    public bool FindMap(){
       return UIManager.Instance.FindUI(_maptest);
        
    }
    /// <summary>
    /// Finds scene objects by name and tag, so the map named by _maptest and the "StartPos" object
    /// must already exist. It resets passmountain and the red-line points, and creates every route
    /// list and city dictionary that later calls fill.
    /// </summary>
    public void InitInformation()
    {
        this.passmountain = false;
        this.redpoint1 = new Vector3();
        this.redpoint2 = new Vector3();
        this.map = GameObject.Find(_maptest);
        this.startpos = GameObject.Find("StartPos").transform.position;
        this.arrowprefab = Resources.Load<Image>("Prefabs/Map/arrow");
        this.DestinationsPrefab = new List<GameObject>();
        this.TempMissions = new List<GameObject>();
        this.MissionsPrefabs = new List<GameObject>();

        // Orders destinations by the second '_' field of their names, so DestinationsPrefab[i] is
        // the one whose field is i and lines up with CurrentMissions[i]. Names with a field
        // outside 0..count-1 are left out, and two objects with the same field are both added.
        GameObject[] desprefabs = GameObject.FindGameObjectsWithTag("Destination");
        for (int i = 0; i < desprefabs.Length; i++)
        {
            foreach(GameObject desprefab in desprefabs){
                if(desprefab.name.Split('_')[1] == i.ToString()){
                    DestinationsPrefab.Add(desprefab);
                }
            }
        }
        this.mapcamera = GameObject.Find("Map Camera");
        this.Ends = new List<GameObject>();
        // Shuffles the Ends objects by inserting each at a random index from 0 up to, but not
        // including, the current count (index 0 while the list is empty). RecalculateMissionEnd
        // takes the first matching end, so this order decides among ends that share a mission and
        // stage.
        this._ends = GameObject.FindGameObjectsWithTag("Ends");
        foreach(GameObject end in this._ends){
            int index = UnityEngine.Random.Range(0,this.Ends.Count);
            this.Ends.Insert(index,end);
        }
        this.waypoint = new List<Vector3>();
        this.entercityevents = new List<EnterCityEvent>();
        this.exitcityevents = new List<ExitCityEvent>();
        this.enterDangerEvents = new List<EnterDangerEvent>();
        this.exitDangerEvents = new List<ExitDangerEvent>();
        this.missionevents = new List<MissionEvent>();
        this.citytopass = new List<GameObject>();
        this.currentdangerareaIDs = new List<int>();
        this.citymaterial = new Dictionary<int, int>();
        this.citytype = new Dictionary<int, int>();
        this.distances = new List<string>(); 
        this.citynameprefab = ResourceManager.Instance.Load<GameObject>("Prefabs/UI/Small/CityName");
        
    }

    /// <summary>
    /// Replaces only the per-route lists. City values, danger-area membership, sumdistance and
    /// currentdistance are left for InitValues and ResetIndanger.
    /// </summary>
    public void ResetInformation()
    {
        this.waypoint = new List<Vector3>();
        this.entercityevents = new List<EnterCityEvent>();
        this.exitcityevents = new List<ExitCityEvent>();
        this.enterDangerEvents = new List<EnterDangerEvent>();
        this.exitDangerEvents = new List<ExitDangerEvent>();
        this.missionevents = new List<MissionEvent>();
        this.citytopass = new List<GameObject>();
        this.distances = new List<string>(); 
    }

    /// <summary>
    /// Seeds the route with startpos as waypoint 0 and zeroes both distances. Because it appends,
    /// it must follow ResetInformation or InitInformation, which supply an empty list.
    /// </summary>
    public void InitValues()
    {
        this.sumdistance = 0;
        this.currentdistance = 0;
        this.currentpos = this.startpos;
        this.waypoint.Add(this.startpos);
    }

    /// <summary>
    /// Mountains, cities and danger areas are gathered before safe points because InitAllSafePoint
    /// filters allcity; hasinited lets ClearAllArrows act afterwards.
    /// </summary>
    public void InitMapItem()
    {
        this.allmountain = new List<GameObject>();
        this.InitAllMountain();
        this.allcity = new List<GameObject>();
        this.InitAllCity();
        this.alldangerarea = new List<GameObject>();
        this.InitAllDangerArea();
        this.allsafepoint = new List<GameObject>();
        this.InitAllSafePoint();
        this.hasinited = true;
    }

    /// <summary>
    /// For each ID from 1 to the city count, takes the object whose name starts with that ID, so
    /// allcity[ID - 1] is city ID whenever IDs run 1..N without gaps. getCityDistance and Direction
    /// index allcity this way. Each city gets a rolled material grade and area type, a name label,
    /// a tint and a position jitter.
    /// </summary>
    private void InitAllCity()
    {
        List<GameObject> allcity = new List<GameObject>(GameObject.FindGameObjectsWithTag("city"));
        for (int i = 1; i <= allcity.Count; i++)//新的根据城市ID排序
        {
            foreach(GameObject city in allcity){
                if(i == int.Parse(city.name.Split('_')[0])){
                    this.allcity.Add(city);
                    // MaterialGrade is "min_max"; the +1 makes the integer Random.Range include
                    // max, so "2_4" yields 2, 3 or 4.
                    int cityvolume = UnityEngine.Random.Range(int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("City",city.name.Split('_')[0],"MaterialGrade").Split('_')[0]),int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("City",city.name.Split('_')[0],"MaterialGrade").Split('_')[1])+1);
                    this.citymaterial.Add(int.Parse(city.name.Split('_')[0]),cityvolume);
                    // AreaType lists candidate keys separated by '|'; one is picked at random, and
                    // its ID column from the AreaType table is stored.
                    int r = UnityEngine.Random.Range(0,MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("City",city.name.Split('_')[0],"AreaType").Split('|').Length);
                    int citytype = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("AreaType",MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("City",city.name.Split('_')[0],"AreaType").Split('|')[r],"ID");
                    this.citytype.Add(int.Parse(city.name.Split('_')[0]),citytype);
                    GameObject go = UnityEngine.Object.Instantiate(this.citynameprefab);
                    go.transform.position = city.transform.position;
                    go.transform.SetParent(city.transform);
                    // The label text comes from the Description table row "CitiType_" plus the
                    // rolled type ID, so cities that share a type share a label.
                    go.GetComponentInChildren<Text>().text = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Description","CitiType_"+citytype,"Name");
                    // Infected values 0, 1 and 2 tint the city white, pale red and red; any other
                    // value logs an error and leaves the colour unchanged.
                    switch(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("City",city.name.Split('_')[0].ToString(),"Infected"))
                    {
                        case 0:
                            city.GetComponent<Image>().color = Color.white;
                            break;
                        case 1:
                            city.GetComponent<Image>().color = new Color(1,0.5f,0.5f,1);
                            break;
                        case 2:
                            city.GetComponent<Image>().color = Color.red;
                            break;
                        default:
                            Debug.LogError("没有这个类型");
                            break;
                    }

                    // PosRandom is "min_max", and here the integer Range excludes max, so "0_10"
                    // gives 0 to 9. The local position then moves on x and y by a random amount
                    // between posrandom and -posrandom.
                    float posrandom = UnityEngine.Random.Range(int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("City",city.name.Split('_')[0],"PosRandom").Split('_')[0]),int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("City",city.name.Split('_')[0],"PosRandom").Split('_')[1]));
                    city.transform.localPosition+=new Vector3(UnityEngine.Random.Range(posrandom,-posrandom),UnityEngine.Random.Range(posrandom,-posrandom),0);
                    // Stops at the first object with this ID, so a duplicate ID is not added
                    // twice.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Type 0 cities are the settlements for which ArriveCity opens the town screen and from which
    /// getMisssionCity draws.
    /// </summary>
    private void InitAllSafePoint()
    {
        for (int i = 0; i < this.allcity.Count; i++)
        {
            if (int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("City",this.allcity[i].name.Split('_')[0],"Type")) == 0)
            {
                this.allsafepoint.Add(this.allcity[i]);
            }
        }
    }

    /// <summary>
    /// Uses the same ID ordering as InitAllCity, so alldangerarea[ID - 1] is area ID when IDs are
    /// contiguous. Only the position is jittered here; the Radius column is read later for hit
    /// tests.
    /// </summary>
    private void InitAllDangerArea()
    {
        GameObject[] dangerarea = GameObject.FindGameObjectsWithTag("dangerarea");
        for (int i = 1; i <= dangerarea.Length; i++)//根据ID排序
        {
            for (int j = 0; j < dangerarea.Length; j++)
            {
                if (i == int.Parse(dangerarea[j].name.Split('_')[0]))
                {
                    this.alldangerarea.Add(dangerarea[j]);
                    float posrandom = UnityEngine.Random.Range(int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("DangerArea",dangerarea[j].name.Split('_')[0],"PosRandom").Split('_')[0]),int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("DangerArea",dangerarea[j].name.Split('_')[0],"PosRandom").Split('_')[1]));
                    dangerarea[j].transform.localPosition+=new Vector3(UnityEngine.Random.Range(posrandom,-posrandom),UnityEngine.Random.Range(posrandom,-posrandom),0);
                    break;
                }
            }

        }
    }
    /// <summary>
    /// Sets each mountain's RectTransform size to its Radius column on both axes, then applies the
    /// same ID ordering and jitter.
    /// </summary>
    private void InitAllMountain()
    {
        GameObject[] mountains = GameObject.FindGameObjectsWithTag("mountain");
        for (int i = 1; i <= mountains.Length; i++) //根据ID排序
        {
            for (int j = 0; j < mountains.Length; j++)
            {
                if (i == int.Parse(mountains[j].name.Split('_')[0]))
                {
                    int radius = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Mountain",mountains[j].name.Split('_')[0],"Radius");
                    mountains[j].GetComponent<RectTransform>().sizeDelta=new Vector2(radius,radius);
                    this.allmountain.Add(mountains[j]);
                    float posrandom = UnityEngine.Random.Range(int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Mountain",mountains[j].name.Split('_')[0],"PosRandom").Split('_')[0]),int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Mountain",mountains[j].name.Split('_')[0],"PosRandom").Split('_')[1]));
                    mountains[j].transform.localPosition+=new Vector3(UnityEngine.Random.Range(posrandom,-posrandom),UnityEngine.Random.Range(posrandom,-posrandom),0);
                    break;
                }
            }

        }
    }

    public void SetRedArrowsPool(GameObject _redarrowspool)
    {
        this.redarrowspool = _redarrowspool;
    }

    /// <summary>
    /// Takes the mask's width as circlerange, the distance from the world origin beyond which
    /// ChangeIncidenceOfInfection applies the circle region.
    /// </summary>
    public void SetMask(GameObject _mask)
    {
        this.Mask = _mask;
        this.circlerange = Mask.GetComponent<RectTransform>().sizeDelta.x;
    }

    /// <summary>
    /// Lets a new route begin where the vehicle stopped; ResetWay calls it before InitValues so
    /// that waypoint 0 is the current position.
    /// </summary>
    public void SetStartPos()
    {
        this.startpos = this.currentpos;
    }

    public void SetMap(GameObject _map)
    {
        this.map = _map;
    }

    public bool GetPassMountain()
    {
        return this.passmountain;
    }

    public List<GameObject> GetSafeCity()
    {
        return this.allsafepoint;
    }

    public Vector3 GetStartPos()
    {
        return this.startpos;
    }

    public Vector3 getCurrentPos()
    {
        return this.currentpos;
    }

    public float GetCurrentDistance()
    {
        return this.currentdistance;
    }

    public bool GetCurrentState()
    {
        return ismoving;
    }

    public bool Getisincity()
    {
        return this.isincity;
    }
    public int GetCurrentCityID(){
        return this.currentcityid;
    }

    public float GetCircleRange()
    {
        return this.circlerange;
    }
    //求世界坐标系下的鼠标位置
    public Vector3 GetScreenPosition(Vector3 pos)
    {
            // Converts the mouse position through the map camera. With a screen z of 0 the point
            // lies at the camera's z, and subtracting that z puts the result on z = 0.
            pos = mapcamera.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition)-new Vector3(0,0,mapcamera.transform.position.z);
        return pos;
    }

    public List<GameObject> GetAllMountain()
    {
        return this.allmountain;
    }
    public List<GameObject> GetAllDestinations()
    {
        return this.DestinationsPrefab;
    }

    public List<GameObject> GetAllTempMission()
    {
        return this.TempMissions;
    }

    public void AddPoint(Vector3 pos)
    {
        // Rejects new points while moving and shows an informational dialog instead.
        if(this.ismoving){
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "行驶中无法规划路线", null, "Confirm_WoZhiDaoLe", () =>
                {
                return;
                }, -1));
            return;
        }
        // When the route holds only its start, currentpos is recorded as start_waypoint for
        // UpdateDistancesList's count of danger areas the route begins inside.
        if(this.waypoint.Count == 1)
        {
            this.start_waypoint = this.currentpos;
        }


        // Points are shifted by the negative camera z before they are stored. Drawline must follow
        // each call, because nowpoint now marks the end of the new segment.
        this.waypoint.Add(pos+new Vector3(0,0,-mapcamera.transform.position.z));
        this.nowpoint = this.waypoint.Count - 1;
    }

    public void Drawline(Image _arrow)
    {
        // The new segment's length is added to sumdistance before the pass checks run, since
        // Calculatedistance treats sumdistance minus the segment length as the route distance
        // where the segment starts.
        float dis = Vector3.Distance(this.waypoint[this.nowpoint - 1], this.waypoint[this.nowpoint]);
        this.sumdistance+=dis;
       
        // The arrow image is centred on the segment, rotated by GetAngle, and stretched to the
        // segment's length with a width of orthographicSize / 100.
        Vector3 vector = Vector3.Lerp(this.waypoint[this.nowpoint-1],this.waypoint[this.nowpoint],0.5f);
        _arrow.transform.position= vector;
       _arrow.transform.localRotation = Quaternion.AngleAxis(-GetAngle(nowpoint-1,nowpoint), Vector3.forward);
      _arrow.rectTransform.sizeDelta = new Vector2(mapcamera.GetComponent<Camera>().orthographicSize/100, dis);

       
       this.PassCity();
       this.PassDangerArea();
       this.PassMountain();
       // PassMission tests MissionsPrefabs, which Destination rebuilds; before the first
       // Destination call that list is empty and no mission markers are made.
       this.PassMission();
    }

    public void InitDestinations()
    {
        // Reads mission IDs from the Base table's CurrentMissionID value, split on '_', and
        // creates one CurrentMission per ID before placing each first destination.
        string[] ids = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Base","CurrentMissionID","Value").Split('_');
        List<int> id = new List<int>();
        for (int i = 0; i < ids.Length; i++)
        {
            id.Add(int.Parse(ids[i]));
        }
        DestinationCounts = id.Count;
        Debug.Log("有"+DestinationCounts+"个任务");
        this.Fix = 50;
        this.CurrentMissions = new List<CurrentMission>();
        for (int i = 0; i < DestinationCounts; i++)
        {
            CurrentMission currentMission = new CurrentMission();
            currentMission.ID = id[i];
            currentMission.CurrentMissionProcedure= 0 ;
            currentMission.ArrivedID = new List<int>();
            // End ID 0 is pre-marked as used, so an end whose fourth name field is 0 is never
            // chosen.
            currentMission.ArrivedID.Add(0);
            currentMission._finish = false;
            // DestinationProcedure is the Plot Length plus 1, and the RecalculateMissionEnd call
            // below raises the stage from 0 to 1. A plot of Length 3 therefore finishes after
            // three arrivals, as the stage goes 1, 2, 3, 4.
            currentMission.DestinationProcedure = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Plot",currentMission.ID.ToString(),"Length")+1;
            this.CurrentMissions.Add(currentMission);
        }

        for (int i = 0; i < this.CurrentMissions.Count; i++)
        {
            this.RecalculateMissionEnd(i);
        }
        
        
    }

    public bool CheckMissionCompeleted()// 验看任务是否完成判断胜负
    {
        // Marks and hides each mission whose stage has reached DestinationProcedure, using the
        // same index into DestinationsPrefab. It returns true only when every mission is complete;
        // with no missions it returns true.
        int complete = 0;
        int index = 0;
        foreach(CurrentMission currentMission in this.CurrentMissions){
            if (currentMission.CurrentMissionProcedure>=currentMission.DestinationProcedure)
            {
                Debug.LogError("你竟然做完了第"+index+"个任务");
                complete++;
                currentMission._finish = true;
                this.DestinationsPrefab[index].gameObject.SetActive(false);
            }
            index++;
        }
        if (complete == this.CurrentMissions.Count)
        {
            return true;
        }
        return false;
    }

    public void RecalculateMissionEnd(int MissionID)
    {
        // MissionID is an index into CurrentMissions, not a table ID. The stage is raised first,
        // and the destination label then takes the Title of the Plot row whose ID is
        // "index_stage".
        this.CurrentMissions[MissionID].CurrentMissionProcedure++;
        
        // 当剧情的执行期数与完毕时的期数相同时，则显示该位置的值
        
        var keys = MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey1("Plot");
        foreach(var _key in keys){
            if (MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Plot",_key,"ID") == (MissionID+"_"+this.CurrentMissions[MissionID].CurrentMissionProcedure).ToString()){
                DestinationsPrefab[MissionID].transform.Find("Text").GetComponent<Text>().text = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Plot",_key,"Title");
            }
        }
        
        // The destination moves to the first Ends object whose name fields 1, 2 and 3 give this
        // index, this stage and an end ID not yet used, plus an offset within ±Fix. For example,
        // an end whose fields are [?, "0", "2", "5"] matches index 0 at stage 2 and adds 5 to
        // ArrivedID. If no end matches, the destination stays where it was.
        for(int i =0 ;i < this.Ends.Count;i++)
        {
            if (int.Parse(this.Ends[i].name.Split('_')[2]) == this.CurrentMissions[MissionID].CurrentMissionProcedure
                && int.Parse(this.Ends[i].name.Split('_')[1]) == MissionID && !CurrentMissions[MissionID].ArrivedID.Contains(int.Parse(this.Ends[i].name.Split('_')[3]))){

                    this.DestinationsPrefab[MissionID].transform.position = this.Ends[i].transform.position+new Vector3(UnityEngine.Random.Range(-Fix,Fix),UnityEngine.Random.Range(-Fix,Fix),0);
                    CurrentMissions[MissionID].ArrivedID.Add(int.Parse(this.Ends[i].name.Split('_')[3]));
                    return;
                }
        }


    }


    public void Direction(Image direction,Image flag,GameObject car)
    {
        Debug.Log("111111111");
        // Targets the first city of the first current mission in AvailableMissionData, using its
        // city ID minus 1 as the allcity index. When that city is on screen the flag sits on it;
        // otherwise the arrow is placed on the edge of the camera view in the city's direction.
        int currentEnd = MonoSingleton<App.Common.Data>.Instance.Get<AvailableMissionData>("Default").NowMissions[0].CityId[0]-1;
        if (this.Inview(this.allcity[currentEnd]))
        {
            direction.gameObject.SetActive(false);
            flag.gameObject.SetActive(true);
            flag.gameObject.transform.position = this.allcity[currentEnd].transform.position;
        }
        else
        {
            direction.gameObject.SetActive(true);
            flag.gameObject.SetActive(false);
            //箭头的位置，必须在主相机的正中间矩形的四条边上
           Vector3 _cameraPos = this.mapcamera.transform.position - new Vector3(0, 0, this.mapcamera.transform.position.z);//相机在世界坐标中的位置
            // The half-height of the orthographic view is cameraSize, and the half-width is
            // cameraSize times the screen aspect; size 5 on a 1920 by 1080 screen gives 5 by about
            // 8.89.
            float screenradio = (float) Screen.width / (float) Screen.height;
            float cameraSize = this.mapcamera.GetComponent<Camera>().orthographicSize;
            float cameraXSize = cameraSize * screenradio;
            Vector3 direction_ = _cameraPos - this.allcity[currentEnd].transform.position;
            // angle_end is the signed angle from the camera-minus-target vector to down: 0 means
            // the target lies straight above the camera, and magnitude 180 means straight below.
            float angle_end = Vector2.SignedAngle(new Vector2(direction_.x, direction_.y), Vector2.down);
            Vector3 pos = new Vector3();
            float cameraYdis = _cameraPos.y - this.allcity[currentEnd].transform.position.y;
            // cameraXdis is the horizontal offset the direction reaches at the target's vertical
            // distance.
            float cameraXdis = cameraYdis * Mathf.Tan(angle_end*Mathf.PI/180);
        
            // The branches pick the view edge the direction leaves through. The first picks the
            // bottom edge when the target is below by more than the half-height and inside the
            // slope, and the second is its mirror for the top. The third picks the left side, and
            // the final else takes the right side along with anything the first three miss.
            if(cameraYdis>0 && cameraYdis>cameraSize && Mathf.Abs(cameraXdis) < cameraYdis*screenradio)
            {
                pos.y = _cameraPos.y - cameraSize;
                pos.x = _cameraPos.x - cameraSize * Mathf.Tan(angle_end*Mathf.PI/180);
            }
            else if(cameraYdis<0 && Mathf.Abs(cameraYdis) >cameraSize && Mathf.Abs(cameraXdis) < Mathf.Abs(cameraYdis) * screenradio)
            {
                pos.y = _cameraPos.y + cameraSize;
                pos.x = _cameraPos.x + cameraSize * Mathf.Tan(angle_end*Mathf.PI/180);
            }
            else if(cameraXdis>0 && cameraXdis> cameraXSize && Mathf.Abs(cameraYdis) < cameraXdis/screenradio)
            {
                pos.x = _cameraPos.x - cameraXSize;
                pos.y = _cameraPos.y -  cameraXSize / Mathf.Tan(angle_end*Mathf.PI/180);
            }
            else
            {
                pos.x = _cameraPos.x + cameraXSize;
                pos.y = _cameraPos.y + cameraXSize / Mathf.Tan(angle_end*Mathf.PI/180);
            }
        
            // Pulls the edge point 10% of the way toward the camera centre, so a target straight
            // below with size 5 ends 4.5 under the centre instead of 5.
            pos.x =0.9f*(pos.x -this.mapcamera.transform.position.x)+this.mapcamera.transform.position.x ;
            pos.y =0.9f*(pos.y -this.mapcamera.transform.position.y)+this.mapcamera.transform.position.y;

            direction.transform.position = pos;
            direction.transform.localRotation = Quaternion.AngleAxis(-angle_end,Vector3.forward);

        }
       
        
    }

    /// <summary>
    /// 任务节点的Flag和destination指示
    /// </summary>
    public void Destination()
    {
        // Rebuilds MissionsPrefabs from the destinations followed by the temporary missions. For
        // each one on screen, its "Flag" child is shown on it; otherwise its "Destination" child
        // becomes an edge arrow, placed as in Direction. The local variable direction holds "Flag"
        // and flag holds "Destination".
        MissionsPrefabs = new List<GameObject>();
        MissionsPrefabs.AddRange(DestinationsPrefab);
        MissionsPrefabs.AddRange(TempMissions);
        for (int i = 0; i < MissionsPrefabs.Count; i++)
        {
            // Unity's == treats a destroyed object as null, so a temporary mission destroyed by
            // CompelteTempMission is skipped here.
            if(MissionsPrefabs[i] != null)
            {
                GameObject direction = MissionsPrefabs[i].transform.Find("Flag").gameObject;
                GameObject flag = MissionsPrefabs[i].transform.Find("Destination").gameObject;

                if (this.Inview(MissionsPrefabs[i]))
                {
                    flag.gameObject.SetActive(false);
                    direction.gameObject.SetActive(true);
                    direction.gameObject.transform.position = MissionsPrefabs[i].transform.position;


                }
                else
                {

                    flag.gameObject.SetActive(true);
                    direction.gameObject.SetActive(false);
                    //箭头的位置，必须在主相机的正中间矩形的四条边上
                    Vector3 _cameraPos = this.mapcamera.transform.position - new Vector3(0, 0, this.mapcamera.transform.position.z);//相机在世界坐标中的位置
                    float screenradio = (float)Screen.width / (float)Screen.height;
                    float cameraSize = this.mapcamera.GetComponent<Camera>().orthographicSize;
                    float cameraXSize = cameraSize * screenradio;
                    Vector3 direction_ = _cameraPos - MissionsPrefabs[i].transform.position;
                    float angle_end = Vector2.SignedAngle(new Vector2(direction_.x, direction_.y), Vector2.down);
                    Vector3 pos = new Vector3();
                    float cameraYdis = _cameraPos.y - MissionsPrefabs[i].transform.position.y;
                    float cameraXdis = cameraYdis * Mathf.Tan(angle_end * Mathf.PI / 180);

                    if (cameraYdis > 0 && cameraYdis > cameraSize && Mathf.Abs(cameraXdis) < cameraYdis * screenradio)
                    {
                        pos.y = _cameraPos.y - cameraSize;
                        pos.x = _cameraPos.x - cameraSize * Mathf.Tan(angle_end * Mathf.PI / 180);
                    }
                    else if (cameraYdis < 0 && Mathf.Abs(cameraYdis) > cameraSize && Mathf.Abs(cameraXdis) < Mathf.Abs(cameraYdis) * screenradio)
                    {
                        pos.y = _cameraPos.y + cameraSize;
                        pos.x = _cameraPos.x + cameraSize * Mathf.Tan(angle_end * Mathf.PI / 180);
                    }
                    else if (cameraXdis > 0 && cameraXdis > cameraXSize && Mathf.Abs(cameraYdis) < cameraXdis / screenradio)
                    {
                        pos.x = _cameraPos.x - cameraXSize;
                        pos.y = _cameraPos.y - cameraXSize / Mathf.Tan(angle_end * Mathf.PI / 180);
                    }
                    else
                    {
                        pos.x = _cameraPos.x + cameraXSize;
                        pos.y = _cameraPos.y + cameraXSize / Mathf.Tan(angle_end * Mathf.PI / 180);
                    }

                    pos.x = 0.9f * (pos.x - this.mapcamera.transform.position.x) + this.mapcamera.transform.position.x;
                    pos.y = 0.9f * (pos.y - this.mapcamera.transform.position.y) + this.mapcamera.transform.position.y;

                    flag.transform.position = pos;
                    flag.transform.localRotation = Quaternion.AngleAxis(-angle_end, Vector3.forward);

                }
            }
        }

    }

    private bool Inview(GameObject missioncity)
    {
        // Returns true only when the object's screen point lies strictly inside the screen
        // rectangle; points on the border count as out of view, and z is not checked.
        Vector3 pos = this.mapcamera.GetComponent<Camera>().WorldToScreenPoint(missioncity.transform.position);
        if (pos.x > 0 && pos.x < Screen.width && pos.y > 0 && pos.y < Screen.height)
        {
            return true;
        }
        return false;
    }

    private void PassDangerArea()
    {
        // Collects danger areas whose centre lies within their Radius of the new segment. A bubble
        // sort orders them by distance from the segment start so markers are appended in travel
        // order, and each is passed to Calculatedistance as type 2.
        List<int> inDesDangers = new List<int> { };
        for (int i = 0; i < this.alldangerarea.Count; i++)
        {
            float dis = this.pointToLine(waypoint[nowpoint - 1], waypoint[nowpoint], this.alldangerarea[i].transform.position);
            float radius = float.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("DangerArea", this.alldangerarea[i].name.Split('_')[0], "Radius"));

            if (dis <= radius)
            {
                inDesDangers.Add(i);
            }
        }
        for (int i = 0; i < inDesDangers.Count - 1; i++)
        {
            for (int j = 0; j < inDesDangers.Count - 1 - i; j++)
            {
                float today = Vector3.Distance(this.waypoint[nowpoint - 1], this.alldangerarea[inDesDangers[j]].transform.position);

                float tomorrow = Vector3.Distance(this.waypoint[nowpoint - 1], this.alldangerarea[inDesDangers[j + 1]].transform.position);

                if (today > tomorrow)
                {
                    int temp = inDesDangers[j];
                    inDesDangers[j] = inDesDangers[j + 1];
                    inDesDangers[j + 1] = temp;
                }
            }
        }
        if (inDesDangers.Count!=0)
        {
            for (int i = 0; i < inDesDangers.Count; i++)
            {
                this.Calculatedistance(this.alldangerarea[inDesDangers[i]].transform.position, int.Parse(this.alldangerarea[inDesDangers[i]].name.Split('_')[0]), 2);
            }
        }
    }

    private void PassCity()
    {
        // Uses a fixed 50-unit reach to find cities near the new segment; a city already in
        // citytopass is taken again only while the vehicle is in a city. Found cities are sorted
        // by distance from the segment start and handed to Calculatedistance as type 1, which uses
        // the Base table's CityRadius for the crossing geometry.
        List<int> incitys = new List<int> { };
        for (int i = 0; i < this.allcity.Count; i++)
        {
            bool exist = false;
            float radius = 50f;
            if (this.pointToLine(waypoint[nowpoint-1], waypoint[nowpoint], this.allcity[i].transform.position) <= radius)
            {
                for (int j = 0; j < this.citytopass.Count; j++)
                {
                    if (this.citytopass[j] == this.allcity[i])
                    {
                        exist = true;
                        break;
                    }
                }
                if (!exist || (exist && this.isincity))
                {
                    this.citytopass.Add(this.allcity[i]);
                    incitys.Add(i);
                }
            }
        }
        for (int i = 0; i < incitys.Count - 1; i++)
        {
            for (int j = 0; j < incitys.Count - 1 - i; j++)
            {
                float today = Vector3.Distance(this.waypoint[nowpoint - 1], this.allcity[incitys[j]].transform.position);

                float tomorrow = Vector3.Distance(this.waypoint[nowpoint - 1], this.allcity[incitys[j + 1]].transform.position);

                if (today > tomorrow)
                {
                    int temp = incitys[j];
                    incitys[j] = incitys[j + 1];
                    incitys[j + 1] = temp;
                }
            }
        }
        if (incitys.Count != 0)
        {
            for (int i = 0; i < incitys.Count; i++)
            {
                this.Calculatedistance(this.allcity[incitys[i]].transform.position, int.Parse(this.allcity[incitys[i]].name.Split('_')[0]), 1);
            }
        }


    }

    private void PassMountain()
    {
        // Applies the same collection and ordering to mountains as type 4, which produces red
        // overlays rather than markers; any hit sets passmountain.
        List<int> inmountains = new List<int> { };
        for (int i = 0; i < this.allmountain.Count; i++)
        {
            //找到穿过的山
            float dis = this.pointToLine(waypoint[nowpoint - 1], waypoint[nowpoint], this.allmountain[i].transform.position);
            float radius = float.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Mountain", this.allmountain[i].name.Split('_')[0], "Radius"));

            if (dis <= radius)
            {
                inmountains.Add(i);
                passmountain = true;//壁障
            }
        }
        for (int i = 0; i < inmountains.Count - 1; i++)
        {
            for (int j = 0; j < inmountains.Count - 1 - i; j++)
            {
                float today = Vector3.Distance(this.waypoint[nowpoint - 1], this.allmountain[inmountains[j]].transform.position);

                float tomorrow = Vector3.Distance(this.waypoint[nowpoint - 1], this.allmountain[inmountains[j + 1]].transform.position);

                if (today > tomorrow)
                {
                    int temp = inmountains[j];
                    inmountains[j] = inmountains[j + 1];
                    inmountains[j + 1] = temp;
                }
            }
        }
        if (inmountains.Count != 0)
        {
            for (int i = 0; i < inmountains.Count; i++)
            {
                this.Calculatedistance(this.allmountain[inmountains[i]].transform.position,int.Parse(this.allmountain[inmountains[i]].name.Split('_')[0]),4);
            }
        }
    }

    private void PassMission()
    {
        // Tests the combined list from Destination against the Base MissionRange. Each hit becomes
        // a type 3 marker with ID 0, which records only the entry distance.
        List<int> inmission = new List<int> { };

        for (int i = 0; i < this.MissionsPrefabs.Count; i++)
        {
            if (MissionsPrefabs[i] != null)
            {
                float radius = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "MissionRange", "Value");
                float dis = this.pointToLine(waypoint[nowpoint - 1], waypoint[nowpoint], this.MissionsPrefabs[i].transform.position);


                if (dis <= radius)
                {
                    inmission.Add(i);
                }
            }
        }
        for (int i = 0; i < inmission.Count - 1; i++)
        {
            for (int j = 0; j < inmission.Count - 1 - i; j++)
            {
                float today = Vector3.Distance(this.waypoint[nowpoint - 1], this.MissionsPrefabs[inmission[j]].transform.position);

                float tomorrow = Vector3.Distance(this.waypoint[nowpoint - 1], this.MissionsPrefabs[inmission[j + 1]].transform.position);

                if (today > tomorrow)
                {
                    int temp = inmission[j];
                    inmission[j] = inmission[j + 1];
                    inmission[j + 1] = temp;
                }
            }
        }
        if (inmission.Count != 0)
        {
            for (int i = 0; i < inmission.Count; i++)
            {
                this.Calculatedistance(this.MissionsPrefabs[inmission[i]].transform.position, 0, 3);
            }
        }
    }

    private float pointToLine(Vector3 point1, Vector3 point2, Vector3 position)
    {//求当前路径段与危险区距离的
        // Measures distance in the x-y plane (the Vector2 conversion drops z) from position to the
        // segment point1-point2. A point on either end gives 0, a zero-length segment gives the
        // distance to point1, and an obtuse angle at either end gives the distance to that end.
        // Otherwise the triangle's height comes from Heron's formula: for (0,0), (6,0) and (3,4),
        // a = b = 5, the half-perimeter is 8, the area is 12, and the result is 2 × 12 / 6 = 4.
        float lineLength = Vector2.Distance(point1, point2);
        float a = Vector2.Distance(point1, position);
        float b = Vector2.Distance(point2, position);

        if (b <= 1e-6 || a <= 1e-6)
        {
            return 0;
        }
        if (lineLength <= 1e-6)
        {
            return a;
        }
        if (a * a >= lineLength * lineLength + b * b)
        {
            return b;
        }
        if (b * b >= lineLength * lineLength + a * a)
        {
            return a;
        }
        float l = (lineLength + a + b) / 2; //周长的一半
        float s = Mathf.Sqrt(l * (l - lineLength) * (l - a) * (l - b)); //海伦公式求面积
        return 2 * s / lineLength;     //返回点到线的距离（利用三角形面积公式求高） 
    }

    public float GetAngle(int frompoint, int topoint)
    {
        // Measures the vector from waypoint topoint back to waypoint frompoint against down, so a
        // segment heading straight up gives 0; callers rotate by the negative of the result.
        Vector3 direction = this.waypoint[frompoint] - this.waypoint[topoint];

        return Vector2.SignedAngle(new Vector2(direction.x, direction.y), Vector2.down);
    }
    
    /// <summary>
    /// 计算经过区域边缘的位置
    /// </summary>
    /// <param name="areacenter">区域中心</param>
    /// <param name="ID">区域ID</param>
    /// <param name="type">区域类型</param>
    private void Calculatedistance( Vector3 areacenter, int ID,int type)
    {
        
        // This angle, taken at the segment end between the segment and the line to the centre,
        // works with the three distances below to choose one of four cases: the whole segment
        // inside, crossing through, entering only, or leaving only.
        float angle = Vector3.Angle(this.waypoint[nowpoint] - this.waypoint[nowpoint - 1], this.waypoint[nowpoint] - areacenter);//找到当前端点和穿过节点和areacenter的夹角
        float pointToline = this.pointToLine(this.waypoint[nowpoint - 1], this.waypoint[nowpoint], areacenter);//找到区域中心到当前路线段的距离
        float pointToStart = Vector3.Distance(this.waypoint[nowpoint - 1], areacenter);//起始点到中心点距离
        float pointToEnd = Vector3.Distance(this.waypoint[nowpoint], areacenter);//终点到中心点距离
        float radius=0;
        // Type 1 uses the Base CityRadius, type 2 the danger area's Radius, type 3 the Base
        // MissionRange and type 4 the mountain's Radius; any other type leaves radius at 0.
        if (type == 1)
        {
            radius = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base","CityRadius","Value");
        }
        else if (type == 2)
        {
            radius = int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("DangerArea",ID.ToString(),"Radius"));
        }
        else if (type == 3)
        {
            radius = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base","MissionRange","Value");

        }
        else if (type == 4)
        {
            radius = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Mountain", ID.ToString(), "Radius");
        }
        else
        {
            Debug.LogError("不可能到这里");
        }

        float currentdistance = 0;
        // When both ends are inside, no enter or exit markers are added; for a mountain, the whole
        // segment is marked red.
        if (pointToStart < radius && pointToEnd < radius)
        {
            currentdistance = Vector3.Distance(this.waypoint[nowpoint - 1], this.waypoint[nowpoint]);
            if (type == 4)
            {
                this.redpoint1 = this.waypoint[nowpoint - 1];
                this.redpoint2 = this.waypoint[nowpoint];
            }
            
        }
        else if (pointToStart > radius && pointToEnd > radius)
        {
            // When both ends are outside, the inside part is the chord 2√(r² - d²). For example,
            // with the start 10 from the centre, d = 6 and r = 8, the foot of the perpendicular
            // lies 8 along the segment and the half-chord is √28 ≈ 5.29. Entry is then about 2.71
            // along the segment, and the chord is about 10.58.
            currentdistance = Mathf.Sqrt(radius * radius - pointToline * pointToline) * 2;
            
            float fromcurrentToInpoint = Mathf.Sqrt(pointToStart * pointToStart - pointToline * pointToline) - Mathf.Sqrt(radius * radius - pointToline * pointToline);
            // Route distances are the segment's start distance (sumdistance minus the segment
            // length) plus the offset along the segment; mission markers keep only the entry.
            float eventdistances = this.sumdistance - Vector3.Distance(this.waypoint[nowpoint - 1], this.waypoint[nowpoint]) + fromcurrentToInpoint;//到达穿过的危险区或者城市经过的距离
            float eventdistancee = this.sumdistance - Vector3.Distance(this.waypoint[nowpoint - 1], this.waypoint[nowpoint]) + fromcurrentToInpoint + currentdistance;//到达穿过的危险区或者城市结束的距离

            if (type == 1)
            {
                this.entercityevents.Add(new EnterCityEvent(eventdistances, ID));
                this.exitcityevents.Add(new ExitCityEvent(eventdistancee, ID));
            }
            else if (type == 2)
            {
                this.enterDangerEvents.Add(new EnterDangerEvent(eventdistances, ID));
                this.exitDangerEvents.Add(new ExitDangerEvent(eventdistancee, ID));
            }
            else if (type == 3)
            {
                this.missionevents.Add(new MissionEvent(eventdistances));
            }

            if (type == 4)
            {
                Vector3 direction = waypoint[this.nowpoint] - waypoint[this.nowpoint - 1];
                float length = Vector3.Distance(this.waypoint[this.nowpoint], this.waypoint[this.nowpoint - 1]);

                // For a mountain, the red overlay runs from the entry point over the chord length
                // along the segment direction.
                this.redpoint1 = this.waypoint[nowpoint - 1] + fromcurrentToInpoint / length * direction;
                this.redpoint2 = this.redpoint1 + currentdistance / length * direction;
            }

        }
        else if (pointToStart > radius && pointToEnd < radius)
        {
            // Start outside, end inside: the perpendicular distance is rebuilt from the end point
            // as pointToEnd × sin(angle). When angle ≤ 90, the foot of the perpendicular lies
            // behind the end, so the inside length is the half-chord plus the distance from the
            // foot to the end. Otherwise the end falls short of the foot, and that distance is
            // subtracted.
            pointToline = pointToEnd * Mathf.Sin(angle * Mathf.PI / 180);

            if (angle <= 90)
            {
                currentdistance = Mathf.Sqrt(radius * radius - pointToline * pointToline) + Mathf.Sqrt(pointToEnd * pointToEnd - pointToline * pointToline);
            }
            else
            {
                currentdistance = Mathf.Sqrt(radius * radius - pointToline * pointToline) - Mathf.Sqrt(pointToEnd * pointToEnd - pointToline * pointToline);
            }
            // sumdistance is the route distance at this segment's end, so subtracting the inside
            // length gives the entry. For r = 5 and an end 3 from the centre at a right angle, the
            // inside length is 4, so the entry lies 4 before the end.
            float eventdistance = this.sumdistance - currentdistance;

            if (type == 1)
            {
                this.entercityevents.Add(new EnterCityEvent(eventdistance, ID));
            }
            else if (type == 2)
            {
                this.enterDangerEvents.Add(new EnterDangerEvent(eventdistance, ID));
                Debug.Log(eventdistance + "  进入" + ID + "感染区");
            }
            else if (type == 3)
            {
                this.missionevents.Add(new MissionEvent(eventdistance));
            }
            if (type == 4)
            {
                this.redpoint2 = this.waypoint[nowpoint];
                Vector3 direction = waypoint[this.nowpoint] - waypoint[this.nowpoint - 1];
                float length = Vector3.Distance(this.waypoint[this.nowpoint], this.waypoint[this.nowpoint - 1]);
                this.redpoint1 = this.redpoint2 - currentdistance / length * direction;
            }

        }
        else
        {
            // The remaining case, start inside and end outside, is measured from the start in the
            // same way. It also catches any case where an endpoint sits exactly on the radius.
            angle = Vector3.Angle(this.waypoint[nowpoint - 1] - this.waypoint[nowpoint], this.waypoint[nowpoint - 1] - areacenter);
            pointToline = pointToStart * Mathf.Sin(angle * Mathf.PI / 180);
            if (angle <= 90)
            {
                currentdistance = Mathf.Sqrt(radius * radius - pointToline * pointToline) + Mathf.Sqrt(pointToStart * pointToStart - pointToline * pointToline);
            }
            else
            {
                currentdistance = Mathf.Sqrt(radius * radius - pointToline * pointToline) - Mathf.Sqrt(pointToStart * pointToStart - pointToline * pointToline);
            }
            // The exit lies the inside length past the segment start, so its route distance is
            // sumdistance minus the segment length plus that length.
            float eventdistance = this.sumdistance - Vector3.Distance(this.waypoint[nowpoint - 1], this.waypoint[nowpoint]) + currentdistance;

            if (type == 1)
            {
                this.exitcityevents.Add(new ExitCityEvent(eventdistance, ID));
            }
            else if (type == 2)
            {

                Debug.Log(eventdistance + "离开" + ID + "感染区");

                this.exitDangerEvents.Add(new ExitDangerEvent(eventdistance, ID));
                
            }
            if (type == 4)
            {
                this.redpoint1 = this.waypoint[nowpoint - 1];
                Vector3 direction = waypoint[this.nowpoint] - waypoint[this.nowpoint - 1];
                float length = Vector3.Distance(this.waypoint[this.nowpoint], this.waypoint[this.nowpoint - 1]);
                this.redpoint2 = this.redpoint1 + currentdistance / length * direction;
            }
        }

        // DrawRedLine runs once per mountain crossing, using the red points set by whichever case
        // applied.
        if (type == 4)
        {
            this.DrawRedLine();
        }
        


    }

    private void Move()
    {

        // Runs each frame while ismoving: it checks arrival at mission destinations, advances
        // currentdistance and currentpos, fires any markers just passed, and finally stops at the
        // route end. The arrival check uses currentpos from the previous frame, since currentpos
        // is recomputed further down.
        MonoSingleton<App.Common.Data>.Instance.GetSomethingData().Car = MonoSingleton<MapCalculation>.Instance.getCurrentPos();//车
        foreach (var destination in DestinationsPrefab)
        {
            if (destination != null)
            {
                MonoSingleton<App.Common.Data>.Instance.GetSomethingData().End = destination.transform.position;
                // A destination within 50 units counts as reached; its second name field is its
                // index into CurrentMissions.
                if (Vector3.Distance(MonoSingleton<App.Common.Data>.Instance.GetSomethingData().Car, MonoSingleton<App.Common.Data>.Instance.GetSomethingData().End) <= 50f)
                {
                    var missionid = destination.name.Split('_')[1];
                    if (!CurrentMissions[int.Parse(missionid)]._finish)
                    {
                        //获得当前得到的剧情状态
                        int currentprocedure = this.CurrentMissions[int.Parse(destination.name.Split('_')[1])].CurrentMissionProcedure;
                    
                        //匹配当前ID的剧情
                        foreach (var _key in MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey1("Plot"))
                        {
                            // The Plot row whose ID is "index_stage" supplies the event to run.
                            // The map and run screens then close, and the stay and main screens
                            // open.
                            if (destination.name.Split('_')[1] + "_" + currentprocedure == MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Plot", _key, "ID"))
                            {
                                int plotid = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Plot",_key,"EventID");
                                
                                MonoSingleton<SystemEvent>.Instance.ImplementEvent(plotid);
                                //弹出提示的剧情界面，关闭移动



                                if(UIManager.Instance.FindUI("RunUI"))
                                {
                                    UIManager.Instance.Close("RunUI");   
                                }
                                if(this.FindMap()){
                                    this.CloseMap();
                                    UIManager.Instance.Close("MapButton");
                                }



                                if (!UIManager.Instance.FindUI("StayUI"))
                                {
                                    UIManager.Instance.Open("StayUI", 4, "StayUI");
                                }
                                if (!UIManager.Instance.FindUI("Main_UI"))
                                {
                                    UIManager.Instance.Open("Main_UI", 2, "Main_UI");
                                }
                                

                                // 剧情已经进行，所以重新计算下一节剧情的起点
                                if(!CurrentMissions[int.Parse(destination.name.Split('_')[1])]._finish){
                                    // Advances to the next stage and moves the destination.
                                    // CheckMissionCompeleted then ends the frame through WinGame
                                    // once every mission is done.
                                    this.RecalculateMissionEnd(int.Parse(destination.name.Split('_')[1]));
                                }


                                if(CheckMissionCompeleted()){
                                    this.WinGame();
                                    return;
                                }
                            }
                        }
                        
                        // Refreshes the mission list on the MapButton object through SendMessage,
                        // which logs an error if no component there has SetMissionList.
                        if(UIManager.Instance.FindUI("MapButton")){
                            GameObject.Find("MapButton").SendMessage("SetMissionList");
                        }
                        //停止
                        GameMgr.Get<IGameTimer>().Pause();
                        this.StopMoving();
                    }
                }
            }

        }

        currentpos = this.CurrentPostion(currentpos);
        // For example, a Speed of 120 gives a speedunit of 2, so 30 game minutes move the vehicle
        // 60 units.
        speedunit = (float)MonoSingleton<App.Common.Data>.Instance.Get<AutoData>("Default")._autoMain.Speed / 60f;
        //巡航中，随机事件处理
        GameDateTime current = GameMgr.Get<IGameTimer>().GetNow();
        // While the timer reports IsStop, the elapsed span is discarded but lasttime still moves
        // forward, so paused time is not added later.
        if (current > this.lasttime)
        {
            GameDateTime space = current - this.lasttime;
            this.lasttime = current;
            if (GameMgr.Get<IGameTimer>().IsStop)
            {
                space = default;
            }
            this.currentdistance += this.speedunit * (float) space.TotalMinutes;
        }
        for (int i = 0; i < this.entercityevents.Count; i++)
        {
            // A marker fires while currentdistance lies in the one-speedunit window just past it:
            // with speedunit 2 and a marker at 100, any value in (100, 102) fires. Entry is
            // ignored while already in a city, and the early return skips the rest of the frame.
            if (this.currentdistance - this.entercityevents[i].distance < this.speedunit && this.currentdistance > this.entercityevents[i].distance && !this.isincity)
            {
                this.StopMoving();
                GameMgr.Get<IGameTimer>().Pause();
                //暂停
                this.Setcityregion(this.entercityevents[i].cityID);
                this.ArriveCity(this.entercityevents[i].cityID);
                currentcityid = this.entercityevents[i].cityID;
                currentpos = this.CurrentPostion(currentpos);
                this.isincity = true;
                return;//跳过后面的处理
            }
        }
        for (int i = 0; i < this.exitcityevents.Count; i++)
        {
            // Exit markers use the same window. The vehicle stops and shows the exit dialog only
            // if it was in a city, and the safe region is applied only outside danger areas;
            // isincity is cleared in either case.
            if (this.currentdistance - this.exitcityevents[i].distance < this.speedunit && this.currentdistance - this.exitcityevents[i].distance > 0)
            {
                if (isincity)
                {
                    this.StopMoving();
                    GameMgr.Get<IGameTimer>().Pause();
                    //暂停
                    Debug.Log("离开" + this.exitcityevents[i].cityID + "城市");

                    MonoSingleton<App.Common.Data>.Instance.AniMode = false;
                    if (!this.isindanger)
                    {
                        this.Setsaferegion();
                    }
                    this.ExitCity();
                }
                this.isincity = false;

            }
        }
        for (int i = 0; i < this.enterDangerEvents.Count; i++)
        {

            // An enter marker sets the region and records the area ID once. The stop and dialog
            // happen only when the vehicle was not already in a danger area, and the current area
            // is then re-chosen among all overlapping ones.
            if (this.currentdistance - this.enterDangerEvents[i].distance < this.speedunit && this.currentdistance > this.enterDangerEvents[i].distance)
            {
                Setdangerregion(this.enterDangerEvents[i].dangerareaID);
                Debug.Log("设置感染度"+this.enterDangerEvents[i].dangerareaID+"     "+GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult());

                bool exist = false;
                foreach(int a in this.currentdangerareaIDs)
                {
                    if (a == this.enterDangerEvents[i].dangerareaID)
                    {
                        exist = true;
                    }
                }
                if (!exist)
                {
                    this.currentdangerareaIDs.Add(this.enterDangerEvents[i].dangerareaID);
                }
                if (!this.isindanger)
                {
                    
                    
                    this.StopMoving();
                    GameMgr.Get<IGameTimer>().Pause();
                    //暂停
                    this.ArriveDangerArea();
                    this.currentdangerareaid = this.enterDangerEvents[i].dangerareaID;
                    this.isindanger = true;
                }
                this.ResetCurrentDangerArea();
                
            }
        }
        for (int i = 0; i < this.exitDangerEvents.Count; i++)
        {

            if (this.currentdistance - this.exitDangerEvents[i].distance < this.speedunit && this.currentdistance - this.exitDangerEvents[i].distance > 0)
            {

                // Removes the exit's ID. When no area remains, the vehicle stops and the exit
                // dialog opens; otherwise the region follows the remaining area with the highest
                // infection, drawn fresh by each getDangerAreaIncidenceOfInfection call.
                this.currentdangerareaIDs.Remove(this.exitDangerEvents[i].dangerareaID);

                if (this.isindanger && this.currentdangerareaIDs.Count == 0)
                {
                    Debug.Log("离开" + this.exitDangerEvents[i].dangerareaID + "感染区");
                    MonoSingleton<App.Common.Data>.Instance.AniMode = false;
                    
                    this.StopMoving();
                    GameMgr.Get<IGameTimer>().Pause();
                    //暂停
                    this.ExitDangerArea();
                    this.isindanger = false;
                    this.currentdangerareaIDs.Remove(this.exitDangerEvents[i].dangerareaID);
                }
                
                if (!this.isindanger)
                {
                   
                    this.Setsaferegion();
                }
                else
                {
                    
                    this.ResetCurrentDangerArea();
                    int maxvolume = 0;
                    int id = 0;
                    for (int j = 0; j < this.currentdangerareaIDs.Count; j++)
                    {
                        if (maxvolume < this.getDangerAreaIncidenceOfInfection(this.currentdangerareaIDs[j]))
                        {
                            maxvolume = this.getDangerAreaIncidenceOfInfection(this.currentdangerareaIDs[j]);
                            id = this.currentdangerareaIDs[j];
                        }

                    }

                    this.Setdangerregion(id);
                    this.currentdangerareaid = id;
                }

                
               
                
            }
        }

        // Stops once the remaining distance is at most one speedunit and nonzero, then snaps
        // currentdistance to sumdistance so the difference becomes 0 and this block does not fire
        // again. With sumdistance 500, speedunit 2 and 498.5 travelled, it fires and snaps to 500.
        if (this.sumdistance - this.currentdistance <= this.speedunit && this.sumdistance - this.currentdistance != 0)
        {
            GameMgr.Get<IGameTimer>().Pause();
            this.StopMoving();
            Debug.Log("到达终点" + this.ismoving);
            this.currentdistance = this.sumdistance;
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "你到终点了,请规划路线", null, "Confirm_WoZhiDaoLe", () =>
                {
                    // If the town or search screen is already open, the route is reset and the
                    // screen swap below is skipped.
                    if (UIManager.Instance.FindUI("SearchPointUI") || UIManager.Instance.FindUI("TownUI"))
                    {
                        Debug.LogError("UI重叠了！");
                        this.ResetWay();
                        return;
                    }
                    if (UIManager.Instance.FindUI("RunUI"))
                    {
                        UIManager.Instance.Close("RunUI");
                    }
                    else
                    {
                        this.CloseMap();
                        UIManager.Instance.Close("MapButton");
                        if (!UIManager.Instance.FindUI("Main_UI"))
                        {
                            UIManager.Instance.Open("Main_UI", 2, "Main_UI");
                        }
                    }
                    
                    if (!UIManager.Instance.FindUI("StayUI"))
                    {
                        UIManager.Instance.Open("StayUI", 4, "StayUI");
                    }
                    // ResetWay makes the current position the start of the next route.
                    this.ResetWay();
                }, -1));
        }

    }

    public void WinGame()//游戏胜利接口
    {
        Debug.LogError("已经没有任务了");
    }

    public void StartMoving()
    {
        this.ismoving = true;
    }

    public void StopMoving()
    {
        this.ismoving = false;
    }

    public void ArriveCity(int ID)
    {
        // City Type 0 is a settlement: DangerValue drops to 0, and confirming the dialog opens the
        // town screen, sets a zero-infection region and reports MissionEnd for this city. Type 1
        // keeps DangerValue, and any other type clears it. The map and run screens below close at
        // once, before the dialog is confirmed.
        int type = int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("City", ID.ToString(), "Type"));

        if (type == 0)
        {
           

            MonoSingleton<App.Common.Data>.Instance.Get<BattleData>("Default").DangerValue = 0;


            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "你到达了" + ID.ToString() + "号城市，该城市是幸存者们的一个定居点", null, "Confirm_WoZhiDaoLe", () =>
                {
                    UIManager.Instance.Open("SplashScript", 0, "SplashScript");
                    UIManager.Instance.Open("TownUI", 4, "TownUI");
                    this.SetSafePointRegion();
                    GameMgr.Get<IMissionManager>().MissionEnd(ID);
                }, -1));
            
        }
        else
        {
            string content;
            if (type == 1)
            {
                content = "该城市死气沉沉，看不到活物";
            }
            else
            {
                MonoSingleton<App.Common.Data>.Instance.Get<BattleData>("Default").DangerValue = 0;
                content = "该城市是一个废弃的安全区，没有居民但似乎没有危险";
            }
            
            

            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "你到达了" + ID.ToString() + "号城市," + content, null, "Confirm_WoZhiDaoLe", () =>
                {
                    UIManager.Instance.Open("SplashScript", 0, "SplashScript");
                    UIManager.Instance.Open("SearchPointUI", 4, "SearchPointUI");
                }, -1));
        }
        UIManager.Instance.Close("MapButton");
        this.CloseMap();
        UIManager.Instance.Close("RunUI");
        if (!UIManager.Instance.FindUI("Main_UI"))
        {
            UIManager.Instance.Open("Main_UI", 2, "Main_UI");
        }


    }

    private void ArriveDangerArea()
    {
        // Freezes animation and settles currentpos. Confirming resumes time and movement, but if
        // less than one speedunit of route remains, the vehicle stops again at once.
        MonoSingleton<App.Common.Data>.Instance.AniMode = false;
        this.currentpos = this.CurrentPostion(this.currentpos);

        UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("警告", "你已经进入感染区", null, "Confirm_WoZhiDaoLe", () =>
            {
                this.StartMoving();
                Logic.TimeStart();
                MonoSingleton<App.Common.Data>.Instance.AniMode = true;
                if (this.currentdistance + this.speedunit > this.sumdistance)
                {
                    this.StopMoving();
                    GameMgr.Get<IGameTimer>().Pause();
                    //暂停
                    MonoSingleton<App.Common.Data>.Instance.AniMode = false;
                }
            }, -1));
    }

    //重置当前危险区
    private void ResetCurrentDangerArea()
    {
        
        // Picks the ID with the highest rolled infection. With an empty list, or if every roll is
        // 0, id stays 0 and 0 is passed to Setdangerregion.
        int maxvolume = 0;
        int id = 0;
        for (int j = 0; j < this.currentdangerareaIDs.Count; j++)
        {
            if (maxvolume < this.getDangerAreaIncidenceOfInfection(this.currentdangerareaIDs[j]))
            {
                maxvolume = this.getDangerAreaIncidenceOfInfection(this.currentdangerareaIDs[j]);
                id = this.currentdangerareaIDs[j];
            }

        }

        this.Setdangerregion(id);
        this.currentdangerareaid = id;
        
    }
    private void ExitDangerArea()
    {
        // Confirming the dialog resumes movement, the game clock and animation.
        MonoSingleton<App.Common.Data>.Instance.AniMode = false;


        UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "你已经离开感染区", null, "Confirm_WoZhiDaoLe", () =>
            {
                this.StartMoving();
                Logic.TimeStart();
                MonoSingleton<App.Common.Data>.Instance.AniMode = true;
            }, -1));

    }

    private void ExitCity()
    {
        // -1 marks that there is no current city.
        currentcityid = -1;
        UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "你已经离开城市", null, "Confirm_WoZhiDaoLe", () =>
            {
                this.StartMoving();
                Logic.TimeStart();
                MonoSingleton<App.Common.Data>.Instance.AniMode = true;
            }, -1));
    }

    private Vector3 CurrentPostion(Vector3 pos)
    {
        // Returns the point currentdistance along the waypoint polyline. The backward scan finds
        // the last cumulative length strictly below currentdistance, so waywhere is the waypoint
        // that starts the vehicle's segment, and the position is interpolated linearly to the next
        // waypoint. For waypoints (0,0), (3,4) and (3,10) the lengths are 5 and 11, so at 8 the
        // vehicle is 3 of 6 along the second segment, at (3,7). Results from the first two
        // branches have z = 0.
        int waywhere = 0;
        float totaldistance = 0;
        this.waydistances = new List<float>();
        for (int i = 0; i < this.waypoint.Count - 1; i++)
        {
            totaldistance += Vector3.Distance(this.waypoint[i], this.waypoint[i + 1]);
            this.waydistances.Add(totaldistance);
        }
        for (int i = this.waydistances.Count - 1; i >= 0; i--)
        {
            if (this.currentdistance > this.waydistances[i])
            {
                waywhere = i + 1;
                break;
            }
            else
            {
                waywhere = 0;
            }
        }
        if (waywhere > 0)
        {

            float disx = waypoint[waywhere+1].x - waypoint[waywhere].x;
            float disy = waypoint[waywhere+1].y - waypoint[waywhere].y;
            pos =  new Vector3(waypoint[waywhere].x, waypoint[waywhere].y)+ new Vector3(disx * (currentdistance - waydistances[waywhere - 1]) / (waydistances[waywhere] - waydistances[waywhere - 1]), disy * (currentdistance - waydistances[waywhere - 1]) / (waydistances[waywhere] - waydistances[waywhere - 1]), 0);

        }
        else if (currentdistance != 0)
        {
            float disx = waypoint[waywhere+1].x - waypoint[waywhere].x;
            float disy = waypoint[waywhere+1].y - waypoint[waywhere].y;
            // On the first segment startpos is the base, which InitValues made waypoint 0, and
            // waydistances[0] is that segment's length.
            pos = (Vector3)(new Vector2(startpos.x, startpos.y) + new Vector2(disx * currentdistance / waydistances[0], disy * currentdistance / waydistances[0]));
        }
        else
        {
            // At distance 0 the stored currentpos is returned unchanged.
            pos = this.currentpos;
        }
        return pos;
    }

    
    
    private void Setcityregion(int cityid)
    {
        // Builds a Region for a city from its table Infected level, the rolled type and material
        // grade, and an infection rolled from "min_max" with max included, then hands it to the
        // shared data.
        Region region = new Region();
        region.ShowInfectedLevel = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("City",cityid.ToString(),"Infected");
        region.AreaType = this.citytype[cityid];//城市类型
        region.MaterialGrade = this.citymaterial[cityid];//物资等级
        region.IncidenceOfInfection  = UnityEngine.Random.Range(int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("City",cityid.ToString(),"IncidenceOfInfection").Split('_')[0]),int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("City",cityid.ToString(),"IncidenceOfInfection").Split('_')[1])+1);

        MonoSingleton<App.Common.Data>.Instance.setCurrentRegion(region);
    }
    private void Setdangerregion(int ID) 
    {
        // Only the infection value is set; the other Region fields keep their defaults.
        Region region = new Region();
        region.IncidenceOfInfection = getDangerAreaIncidenceOfInfection(ID);
        MonoSingleton<App.Common.Data>.Instance.setCurrentRegion(region);
        
    }

    private void SetDangerCircle()//进入网圈

    {
        Region region = new Region();
        // The DangerCircle value lists the upper bound first, and the integer Range excludes it,
        // so "80_60" yields 60 to 79.
        int maxvolume = int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Base","DangerCircle","Value").Split('_')[0]);
        int minvolume = int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Base","DangerCircle","Value").Split('_')[1]);
        region.IncidenceOfInfection = UnityEngine.Random.Range(minvolume,maxvolume);
        MonoSingleton<App.Common.Data>.Instance.setCurrentRegion(region);
    }
    private void Setsaferegion() //野外的安全区
    {
        Region region = new Region();
        // DefultIncidenceOfInfection is "min_max", and the +1 makes max reachable.
        region.IncidenceOfInfection = UnityEngine.Random.Range(int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Base","DefultIncidenceOfInfection","Value").Split('_')[0]),int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Base","DefultIncidenceOfInfection","Value").Split('_')[1])+1);
        MonoSingleton<App.Common.Data>.Instance.setCurrentRegion(region);
    }
    private void SetSafePointRegion() // 城市安全区
    {
        Region region = new Region();
        region.IncidenceOfInfection = 0;
        MonoSingleton<App.Common.Data>.Instance.setCurrentRegion(region);
    }

    //观察地图
    public List<string> Question(Vector3 pos)
    {
        // Answers an inspection at pos with [title, description, detail]. Cities are tested first
        // against the Base CityRadius, then mountains and danger areas against their own Radius,
        // so overlaps resolve in that order. With no hit, a fixed text with an empty title and
        // detail is returned.
        string name;
        string content;
        string end;
        foreach (var city in this.allcity)
        {
            int radius = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "CityRadius", "Value");
            if (Vector3.Distance(city.transform.position, pos) <= radius)
            {
                // The title is the first Text component found under the city object.
                name = ((Text)city.transform.GetComponentInChildren(typeof(Text))).text;
                content = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("City", city.name.Split('_')[0], "Description");
                string citytype = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Description","CitiType_"+this.citytype[int.Parse(city.name.Split('_')[0])],"Name");
                end = "城市类型:"+citytype+"\n可以搜到的物资：";
     
                // Goods keys come from AreTypeGetGoodsType rows 0 and 1, separated by '-'. A key
                // is listed when the city's AreaType cell for it is not "0_0", with names from
                // GameMaterials for row 0 and Objects for row 1.
                string[] firsttype = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("AreTypeGetGoodsType", "0", "Value").Split('-');
                string[] secondtype = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("AreTypeGetGoodsType", "1", "Value").Split('-');

                foreach (var type in firsttype)
                {
                    if(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("AreaType", this.citytype[int.Parse(city.name.Split('_')[0])].ToString(),type) != "0_0"){
                        end = end + MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("GameMaterials", type , "Name") + "、";
                    }
                }

                foreach (var type in secondtype)
                {
                    if(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("AreaType", this.citytype[int.Parse(city.name.Split('_')[0])].ToString(),type) != "0_0"){
                        end = end + MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Objects", type , "Name") + "、";
                    }
                }
                // Replaces the trailing separator with a full stop.
                end = end.Remove(end.Length-1,1)+"。";
                return new List<string> { name, content , end};
            }
        }
        foreach (var mountain in this.allmountain)
        {
            int radius = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Mountain", mountain.name.Split('_')[0], "Radius");
            if (Vector3.Distance(mountain.transform.position, pos) <= radius)
            {
                name =  "山脉";
                content = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Mountain", mountain.name.Split('_')[0], "Description");
                end = "补充点啥呢";
                return new List<string> { name, content, end};
            }
        }
        foreach (var dangerArea in this.alldangerarea)
        {
            int radius = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("DangerArea", dangerArea.name.Split('_')[0], "Radius");
            if (Vector3.Distance(dangerArea.transform.position, pos) <= radius)
            {
                name = "危险区";
                content = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("DangerArea", dangerArea.name.Split('_')[0], "Description");
                end = "该区域危险度范围为"+MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("DangerArea", dangerArea.name.Split('_')[0], "IncidenceOfInfection");

                return new List<string> { name, content, end };
            }
        }
        name = "";
        content = "这里没什么值得调查的";
        end = "";
        return new List<string> { name, content ,end};
    }

    public int getDangerAreaIncidenceOfInfection(int id)
    {
        // Rolls from the area's "min_max" IncidenceOfInfection with the upper bound excluded, so
        // each call draws a new number. A failure while reading the minimum is logged and the
        // minimum stays 0, while a failure reading the maximum is not caught.
        int minvolume = 0;
        try
        {
            minvolume = int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("DangerArea", id.ToString(), "IncidenceOfInfection").Split('_')[0]);
        }
        catch 
        {
            Debug.LogError(id+"+"+minvolume);
        }
        
        int maxvolume = int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("DangerArea", id.ToString(), "IncidenceOfInfection").Split('_')[1]);
        return UnityEngine.Random.Range(minvolume, maxvolume);
    }
//计算剩余距离
    public int getRemainDistance()
    { //计算剩余距离
        // Returns the whole-number distance to the next marker in distances. UpdateDistancesList
        // must have filled the list since the last reset, because distances[0] throws on an empty
        // list. With markers at 120, 300 and 500 and 200 travelled, it returns 100; before the
        // first marker it counts to that marker, and past the last it returns 0.
        int remaindistance = 0;
        if (this.currentdistance < float.Parse(this.distances[0].Split('_')[0]))
        {
            remaindistance = (int)(float.Parse(this.distances[0].Split('_')[0]) - this.currentdistance);
        }
        else
        {
            for (int j = 0; j < this.distances.Count - 1; j++)
            {
                if (this.currentdistance > float.Parse(this.distances[j].Split('_')[0]) && this.currentdistance <= float.Parse(this.distances[j + 1].Split('_')[0]))
                {
                    remaindistance = (int)(float.Parse(this.distances[j + 1].Split('_')[0]) - this.currentdistance);
                }
            }
        }
        return remaindistance;


    }

    public void UpdateDistancesList()
    {

        // Flattens all markers into "distance_code" strings: 1 enter city, 2 exit city, 3 enter
        // danger, 4 exit danger, 7 mission, and 5 for the route end at sumdistance.
        this.distances = new List<string> { };
        for (int i = 0; i < this.entercityevents.Count; i++)
        {

            this.distances.Add(this.entercityevents[i].distance.ToString() + "_1");
        }
        for (int i = 0; i < this.exitcityevents.Count; i++)
        {
            this.distances.Add(this.exitcityevents[i].distance.ToString() + "_2");
        }
        for (int i = 0; i < this.enterDangerEvents.Count; i++)
        {

            this.distances.Add(this.enterDangerEvents[i].distance.ToString() + "_3");
        }
        for (int i = 0; i < this.exitDangerEvents.Count; i++)
        {
            this.distances.Add(this.exitDangerEvents[i].distance.ToString() + "_4");
        }
        for (int i = 0; i < this.missionevents.Count; i++)
        {

            this.distances.Add(this.missionevents[i].distance.ToString() + "_7");
        }
        this.distances.Add(this.sumdistance.ToString() + "_5");

        bool sortover = false;
        // Repeats adjacent-swap passes until one makes no swap; a "NaN" distance ends the current
        // pass early.
        while (!sortover)
        {
            bool isnotsorted = false;
            for (int i = 0; i < this.distances.Count - 1; i++)
            {
                string temp = null;
                if (this.distances[i].Split('_')[0] == "NaN")
                {
                    Debug.LogError("看一下NaN怎么出来的");
                    break;
                }
                if (float.Parse(this.distances[i].Split('_')[0]) > float.Parse(this.distances[i + 1].Split('_')[0]))
                {
                    temp = this.distances[i];
                    this.distances[i] = this.distances[i + 1];
                    this.distances[i + 1] = temp;
                    isnotsorted = true;
                }
            }
            if (!isnotsorted)
            {
                sortover = true;
            }
        }
        // Counts the danger areas that contain start_waypoint, so a route starting inside one
        // begins with a nonzero depth.
        int tempindanger = 0;
        for (int i = 0; i < this.alldangerarea.Count; i++)
        {
            int radius = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("DangerArea", this.alldangerarea[i].name.Split('_')[0], "Radius");
            if (Vector3.Distance(this.start_waypoint, this.alldangerarea[i].transform.position) < radius)
            {
                tempindanger++;
            }
        }

        // Keeps only the outermost danger crossings. An entry is dropped when the depth is already
        // above 0, and an exit is dropped when the depth stays above 0 after leaving. Starting
        // outside, with entries at 100 and 150 and exits at 200 and 260, only 100 and 260 remain.
        for(int i = 0;i<this.distances.Count;i++)
        {
            if(this.distances[i].Split('_')[1]=="3")
            {
                if (tempindanger > 0)
                {                    
                    this.distances.RemoveAt(i);
 
                    i--;
                }
                tempindanger++;
            }
            else if(this.distances[i].Split('_')[1]=="4")
            {
                 tempindanger--;
                if (tempindanger > 0)
                {
                       
                    this.distances.RemoveAt(i);
                    i--;
                }
            }            
        }
        
    }
    public void ResetWay(){
        // Order matters here: ResetInformation replaces the waypoint list that InitValues appends
        // to, and the start moves to the current position before InitValues adds it as waypoint 0.
        ClearAllArrows();
        ResetInformation();
        SetStartPos();
        InitValues();
        ResetIndanger();
        this.passmountain = false;
    }

    private void ClearAllArrows(){// 清除所有绘图，当确认路线时候
        // Does nothing before InitMapItem has run. The map is looked up under "ObjectPool" first,
        // falling back to a scene-wide search by name only when the map UI is open. Every arrow
        // and red overlay in MapUI.arrows is then destroyed, and the list is replaced.
        if (hasinited){
            if(FindMap()){
                GameObject objectpool = GameObject.Find("ObjectPool");
                try{
                    this.map = objectpool.transform.Find(_maptest).gameObject;
                }
                catch{
                    this.map = GameObject.Find(_maptest);
                }
            }else{
                GameObject objectpool = GameObject.Find("ObjectPool");
                this.map = objectpool.transform.Find(_maptest).gameObject;
            }
            if (this.map.GetComponent<MapUI>().arrows.Count == 0)
            {
                return;
            }
            for (int i = 0; i < this.map.GetComponent<MapUI>().arrows.Count; i++)
            {
                Destroy(this.map.GetComponent<MapUI>().arrows[i].gameObject);
            }
            this.map.GetComponent<MapUI>().arrows = new List<Image>();
        }
        
        
    }

    private void DrawRedLine()
    {

        // Creates a red arrow image under redarrowspool spanning redpoint1 to redpoint2, rotated
        // like the current segment, and registers it in MapUI.arrows so ClearAllArrows removes it.
        // The Vector2 midpoint puts it at z = 0.
        float dis = Vector3.Distance(this.redpoint1, this.redpoint2);
        Image _arrow = UnityEngine.Object.Instantiate(this.arrowprefab);
        _arrow.transform.parent = this.redarrowspool.transform;
        _arrow.transform.localRotation = Quaternion.AngleAxis(-GetAngle(nowpoint - 1, nowpoint), Vector3.forward);

        Vector2 vector = Vector2.Lerp(this.redpoint1, this.redpoint2, 0.5f);
        _arrow.transform.position = vector;

        _arrow.rectTransform.sizeDelta = new Vector2(mapcamera.GetComponent<Camera>().orthographicSize / 100, dis);
        _arrow.GetComponent<Image>().color = Color.red;

        this.map.GetComponent<MapUI>().arrows.Add(_arrow);
    }

    public void ResetIndanger()
    {
        // Acts only while isindanger: it rebuilds the area list from currentpos with a strict
        // radius test and clears the flag when no area contains it.
        if (this.isindanger)
        {
            currentdangerareaIDs = new List<int>();
            foreach(GameObject dangerarea in this.alldangerarea){
                float radius = int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("DangerArea", dangerarea.name.Split('_')[0], "Radius"));
                if(Vector3.Distance(currentpos ,dangerarea.transform.position) < radius)
                {
                    currentdangerareaIDs.Add(int.Parse(dangerarea.name.Split('_')[0]));
                }
            }
            if (currentdangerareaIDs.Count == 0)
            {
                isindanger = false;
                return;
            }
            //精确感染等级
            int maxmaxvolume = 0;
            int minmaxvolume = 0;
            
            // Each area's table upper bound k is compared with maxmaxvolume, which after a hit
            // holds that area's rolled value. minmaxvolume holds the chosen area ID, or 0 if none
            // passes.
            for (int i = 0; i < this.currentdangerareaIDs.Count; i++)
            {
                int k=int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("DangerArea", this.currentdangerareaIDs[i].ToString(), "IncidenceOfInfection").Split('_')[1]);
                if (maxmaxvolume < k)
                {
                    maxmaxvolume = this.getDangerAreaIncidenceOfInfection(this.currentdangerareaIDs[i]);
                    minmaxvolume = this.currentdangerareaIDs[i];
                }

            }

            this.Setdangerregion(minmaxvolume);
            this.currentdangerareaid = minmaxvolume;
        }
        



    }

    private void ChangeIncidenceOfInfection()
    {

        // Runs two clocks. lasttime_1 steps DangerValue down by one each time the interval from
        // GetInfectionValueResult passes while the timer runs and the value is positive.
        // lasttime_2 refreshes the current Region whenever the game clock has moved.
        GameDateTime current = GameMgr.Get<IGameTimer>().GetNow();
        // A clock reading earlier than lasttime_1 resets it, so the interval restarts instead of
        // waiting for the old mark.
        if (this.lasttime_1 > current)
        {
            this.lasttime_1 = current;
        }
        if (current > this.lasttime_1+GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult())
        {
            if(!GameMgr.Get<IGameTimer>().IsStop&&MonoSingleton<App.Common.Data>.Instance.Get<BattleData>("Default").DangerValue > 0)
            {
                MonoSingleton<App.Common.Data>.Instance.Get<BattleData>("Default").DangerValue--;
            }
            
            
            // lasttime_1 advances whether or not the decrement happened.
            this.lasttime_1 = current;
        }

        if (current > this.lasttime_2)
        {
            this.lasttime_2 = current;
            // Distance is measured from the world origin, and outside circlerange the circle
            // region takes precedence over city and danger state. In a city, only settlements get
            // the zero region; other cities keep whatever region was last set.
            if (Vector3.Distance(currentpos, Vector3.zero) > this.circlerange)
            {//判断是否在毒圈
                Debug.Log("毒圈外");
                this.SetDangerCircle();
            }
            else if (this.isincity)
            {
                foreach(var item in this.allsafepoint){
                    if(this.currentcityid ==int.Parse(item.name.Split('_')[0])){
                        this.SetSafePointRegion();
                    }
                }
                
            }
            else
            {
                if (this.isindanger)
                {
                    Setdangerregion(this.currentdangerareaid);
                }
                else
                {
                    Setsaferegion();
                }
            }
        }
        return;

    }
    private void NarrowCircle()
    {
        GameDateTime current = GameMgr.Get<IGameTimer>().GetNow();
        int narrowunit = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "NarrowUnit", "Value");
        if ((current - this.lasttime_3).TotalMinutes >MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base","NarrowTime","Value") )
        {
            this.lasttime_3 = current;
            if (this.circlerange > narrowunit)
            {
                this.circlerange -= narrowunit * narrowunit;
            }
            else
            {
                this.circlerange = 0;
            }
        }
    }
    
    public int getMisssionCity(int t)
    {
        // Returns a random settlement ID from the candidates not in FinishCity, sorted by distance
        // from currentpos and taken from rank min(2, count - 1) up to rank 7. With 10 candidates,
        // ranks 2 to 7 qualify; with 2, only the farther one; with 1, that one. With none,
        // temp1[0] throws.
        List<CityGet> citygets = new List<CityGet>();
        foreach (var city in this.allsafepoint)
        {
            CityGet cityget = new CityGet();
            cityget.ID = int.Parse(city.name.Split('_')[0]);
            cityget.Dis = Vector3.Distance(currentpos, city.transform.position);
            citygets.Add(cityget);
        }

        for (int i = citygets.Count - 1; i >= 0; i--)
        {
            foreach (var m in GameMgr.Get<IMissionManager>().FinishCity)
            {
                if (m == citygets[i].ID)
                {
                    citygets.RemoveAt(i);
                    break;
                }
            }
        }

        CityGet temp = new CityGet();
        for (int j = 0; j < citygets.Count - 1; j++)
        {
            for (int k = 0; k < citygets.Count - j - 1; k++)
            {
                if (citygets[k].Dis > citygets[k + 1].Dis)
                {
                    temp = citygets[k];
                    citygets[k] = citygets[k + 1];
                    citygets[k + 1] = temp;
                }
            }
        }
        List<int> temp1 = new List<int>();
        for(int i = Mathf.Max(0, Mathf.Min(2, citygets.Count - 1));i < 8 && i < citygets.Count;i++)
        {
            temp1.Add(citygets[i].ID);
        }
        int t1 = UnityEngine.Random.Range(0, temp1.Count);
        return temp1[t1];
        
        
    }
    public float getCityDistance(int ID)
    {
        // Relies on allcity[ID - 1] being city ID, as InitAllCity orders it.
        return Vector3.Distance(currentpos, this.allcity[ID - 1].transform.position);
    }
    public void ReducdeMAterialGrad(int id)//城市物资等级下降
    {
        // Lowers the city's grade by the Base MaterialGradeMinus with a floor of 0 (3 with a step
        // of 2 gives 1, and 1 gives 0), then copies it into the current region. An ID missing from
        // citymaterial throws.
        int citysinking = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base","MaterialGradeMinus","Value");
        if(citymaterial[id]> citysinking)
        {
            citymaterial[id] -= citysinking;
        }
        else{
            citymaterial[id] = 0;
        }
        MonoSingleton<App.Common.Data>.Instance.GetNowData().NowRegion.MaterialGrade = citymaterial[id];
        Debug.Log(id+"号城市物资等级减少");

    }
    private void CompelteTempMission()
    {
        // Checked every unlocked frame. An uncompleted temporary mission within MissionRange
        // (strict) of currentpos runs its event, destroys the scene object "Temp_" plus its ID, is
        // marked completed, pauses the timer and swaps the run and map screens for the stay and
        // main screens.
        int range = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "MissionRange", "Value");
        for (int i = 0; i < MonoSingleton<App.Common.Data>.Instance.GetNowData().TempMissions.Count; i++)
        {
            TempMission tempMission = MonoSingleton<App.Common.Data>.Instance.GetNowData().TempMissions[i];
            if (Vector3.Distance(this.currentpos, tempMission.position) < range && !tempMission.hascompleted)
            {
                MonoSingleton<SystemEvent>.Instance.ImplementEvent(tempMission.id);
                
                Destroy(GameObject.Find("Temp_" + tempMission.id));
                tempMission.hascompleted = true;
                GameMgr.Get<IGameTimer>().Pause();
                UIManager.Instance.Close("RunUI");
                if (!UIManager.Instance.FindUI("StayUI"))
                {
                    UIManager.Instance.Open("StayUI", 4, "StayUI");
                }
                this.CloseMap();
                UIManager.Instance.Close("MapButton");
                if (!UIManager.Instance.FindUI("Main_UI"))
                {
                    UIManager.Instance.Open("Main_UI", 2, "Main_UI");
                }
                if(UIManager.Instance.FindUI("MapButton")){
                    GameObject.Find("MapButton").SendMessage("SetMissionList");
                }
            }
        }
        
    }
    public void RemoveTempMission(GameObject obj)
    {
        this.TempMissions.Remove(obj);
    }

    public void AddTempMission(GameObject obj)
    {
        this.TempMissions.Add(obj);
    }
    private void ReviseDangerarea()
    {
        // Called each frame while isindanger. If currentpos lies beyond 1.1 times the radius of
        // every danger area (110 for a radius of 100), it forces the exit: stop, pause, exit
        // dialog and an emptied ID list. notexist turns true when any area is within reach.
        bool notexist = false;
        foreach(var danger in this.alldangerarea)
        {
            float radius = int.Parse(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("DangerArea", danger.name.Split('_')[0], "Radius"))*1.1f;
            if (Vector3.Distance(currentpos, danger.transform.position) < radius)
            {
                notexist = true;
            }
        }
        if (!notexist)
        {
           
            Debug.Log("修正   离开危险区");
                        

            MonoSingleton<App.Common.Data>.Instance.AniMode = false;
            this.StopMoving();
            GameMgr.Get<IGameTimer>().Pause();
            this.ExitDangerArea();
            this.isindanger = false;
            this.currentdangerareaIDs.Clear();
        }
    }
    private void RevisionCity()
    {
        bool notexist = false;
        foreach(var city in this.allcity){
            if(Vector3.Distance(currentpos, city.transform.position) < 50f)
            {
                notexist = true;
                break;
            }
        }
        if (!notexist && isincity)
        {
            this.isincity = false;
        }
    }
    /// <summary>
    /// Progress of one mission: ID comes from the table, CurrentMissionProcedure is the current
    /// stage, ArrivedID lists the end IDs already used (seeded with 0), _finish is set by
    /// CheckMissionCompeleted, and DestinationProcedure is the stage at which the mission counts as
    /// done.
    /// </summary>
    public class CurrentMission
    {
        public int ID;
        public int CurrentMissionProcedure;
        public List<int> ArrivedID;
        public bool _finish;
        public int DestinationProcedure;
    }
    private class MissionEvent
    {
        /// <summary>
        /// Distance measured along the current route from its start, as computed in
        /// Calculatedistance.
        /// </summary>
        public float distance;

        public MissionEvent(float _distance)
        {
            distance = _distance;
        }
    }
    private class EnterCityEvent
    {
        public float distance;
        /// <summary>
        /// The numeric prefix of the city object's name, also the key into citytype and
        /// citymaterial.
        /// </summary>
        public int cityID;
        public EnterCityEvent(float _distance, int _cityID)
        {
            distance = _distance;
            cityID = _cityID;
        }
    }
    private class ExitCityEvent
    {
        public float distance;
        /// <summary>
        /// Matches the cityID of the enter marker created for the same crossing, when both were
        /// produced.
        /// </summary>
        public int cityID;

        public ExitCityEvent(float _distance, int _cityID)
        {
            distance = _distance;
            cityID = _cityID;
        }
    }

    private class EnterDangerEvent
    {
        public float distance;
        /// <summary>
        /// The numeric prefix of the danger area's name, stored in currentdangerareaIDs when the
        /// marker fires.
        /// </summary>
        public int dangerareaID;

        public EnterDangerEvent(float _distance, int _dangerareaID)
        {
            distance = _distance;
            dangerareaID = _dangerareaID;
        }
    }

    private class ExitDangerEvent
    {
        public float distance;
        /// <summary>
        /// Removed from currentdangerareaIDs when the marker fires.
        /// </summary>
        public int dangerareaID;

        public ExitDangerEvent(float _distance, int _dangerareaID)
        {
            distance = _distance;
            dangerareaID = _dangerareaID;
        }
    }
    
    /// <summary>
    /// Candidate record for getMisssionCity: a settlement ID and its distance from currentpos; ID
    /// defaults to -1.
    /// </summary>
    public class CityGet
    {
        public float Dis;
        public int ID = -1;
    }
}
