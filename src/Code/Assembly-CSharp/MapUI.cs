/*
 * Runs the map screen. Awake gathers child objects, hands them to the MapCalculation singleton for
 * setup, creates the direction marker, flag and measuring line, and puts the player car at the
 * start position. Each frame it moves the car to the calculated position and scales route arrows
 * with the camera zoom. It also routes mouse clicks by the MapTool mode: right click adds a route
 * point or leaves a mode, and left click measures or queries. OnDisplay syncs temporary mission
 * markers with saved data and centres the map camera on the car.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using IxraTor.Core;
using IxraTor.Utilities;
using App.Common;
using UnityEngine.Serialization;

public class MapUI : UIBase
{
    /// <summary>
    /// Route arrows created by right clicks, resized every frame by ReviseWayWidth. Awake replaces
    /// this with a new empty list.
    /// </summary>
    public List<Image> arrows;
    /// <summary>
    /// direction and flag first hold loaded prefabs, and Awake then replaces them with their scene
    /// instances. arrow stays a prefab and is cloned once per added route point.
    /// </summary>
    private Image direction;
    private Image flag;
    private Image arrow;
    public float buttonMoveSpeed = 8;

    private Image measureline;
    /// <summary>
    /// Screen-space start of the current measurement, recorded by the first left click while
    /// measuring.
    /// </summary>
    private Vector3 StartPos;
    
    private GameObject Car;
    private GameObject TempMissions;
    private GameObject tempmissionprefab;
    private GameObject mapcamera;
    private GameObject Mask;
    private GameObject arrowspool;
    private GameObject redarrowspool;
    /// <summary>
    /// True once the first measuring click has fixed StartPos. Every later click measures from that
    /// same point until ExitMeasure clears it.
    /// </summary>
    private bool cursorisdown;

    private void Awake()
    {
        // Runs before the _gos lookups below.
        CollectObject();
        cursorisdown = false;
        TempMissions = _gos["TempMissions"].gameObject;
        Mask = _gos["Mask"].gameObject;
        arrowspool = _gos["Arrows"].gameObject;
        redarrowspool = _gos["RedArrows"].gameObject;

        // Order used here: base information, then the map, mask and red arrow pool, then values
        // and destinations. InitMapItem runs later, after the prefabs are loaded.
        MonoSingleton<MapCalculation>.Instance.InitInformation();
        MonoSingleton<MapCalculation>.Instance.SetMap(gameObject);
        MonoSingleton<MapCalculation>.Instance.SetMask(Mask);
        MonoSingleton<MapCalculation>.Instance.SetRedArrowsPool(redarrowspool);
        MonoSingleton<MapCalculation>.Instance.InitValues();
        MonoSingleton<MapCalculation>.Instance.InitDestinations();

        // Unless the current screen index is 4, two notice dialogs are chained: confirming the
        // first opens the second, and confirming the second does nothing more.
        if (MonoSingleton<Data>.Instance._nowScreen != 4)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
               new DialogWindowUI.DialogWindowUIArg(
                   "Common_Inform", MonoSingleton<Data>.Instance.TableAgent.GetString("Description", "Destination0a", "Description"),
                   null, "Common_Confirm", () =>
                   {
                       MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                        new DialogWindowUI.DialogWindowUIArg("Common_Inform", MonoSingleton<Data>.Instance.TableAgent.GetString("Description", "Destination0b", "Description"),
                       null, "Common_Confirm", () => { return; }));
                   }));
        }

        arrow = Resources.Load<Image>("Prefabs/Map/arrow");
        // Both objects are found by scene name. The Camera on Map Camera supplies orthographicSize
        // and the screen-to-world conversion used for route points.
        mapcamera = GameObject.Find("Map Camera");
        Car = GameObject.Find("Player");
        direction = Resources.Load<Image>("Prefabs/Map/Direction");
        flag = Resources.Load<Image>("Prefabs/Map/Flag");
        tempmissionprefab = Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/Map/Temp");

        arrows = new List<Image>();

        MonoSingleton<MapCalculation>.Instance.InitMapItem();

        GameMgr.Get<IMarketManager>().InitMarket();

        // Set only after InitMapItem and InitMarket have run.
        Car.transform.position = MonoSingleton<MapCalculation>.Instance.GetStartPos();

        // Instantiate swaps the prefab reference for a scene copy under EntrustedMission, which
        // Update later hides or positions.
        direction = Instantiate(direction);
        direction.transform.SetParent(_gos["EntrustedMission"].transform);

        flag = Instantiate(flag);
        flag.transform.SetParent(_gos["EntrustedMission"].transform);

        // Created hidden under the MapTool child. The second measuring click shows it, and
        // ExitMeasure hides all MapTool children again.
        measureline = Instantiate(Resources.Load<Image>("Prefabs/Map/measureline"));
        measureline.transform.SetParent(transform.Find("MapTool"));
        measureline.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs every time the UI is shown, so markers and camera follow the latest saved data rather
    /// than the state at Awake.
    /// </summary>
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        UpdateTempMission();
        UpdateCameraPostion();
    }

    // Update is called once per frame
    void Update()
    {
        Test();

        Car.transform.position = MonoSingleton<MapCalculation>.Instance.getCurrentPos();
        MonoSingleton<MapCalculation>.Instance.Destination();
        if (arrows != null)
        {
            ReviseWayWidth();
        }

        // Right click first leaves an active mode and then sends ViewButton to MapButton;
        // measuring wins if both flags are set. With no mode active and no dialog open, it adds a
        // route point. If GetCurrentState returns true, it opens a notice dialog instead.
        if (Input.GetKeyDown(KeyCode.Mouse1))
        {
            if (MonoSingleton<MapTool>.Instance.GetIsMeasuring() || MonoSingleton<MapTool>.Instance.GetIsQuestioning())
            {
                if (MonoSingleton<MapTool>.Instance.GetIsMeasuring())
                {
                    MonoSingleton<MapTool>.Instance.ExitMeasure();
                    // Both the MapTool flag and cursor and this UI's own measuring objects are
                    // reset here.
                    ExitMeasure();
                    GameObject.Find("MapButton").GetComponent<MapButton>().SendMessage("ViewButton");
                }
                else if (MonoSingleton<MapTool>.Instance.GetIsQuestioning())
                {
                    MonoSingleton<MapTool>.Instance.ExitQuestion();
                    GameObject.Find("MapButton").GetComponent<MapButton>().SendMessage("ViewButton");
                }
            }
            else
            {
                if (!MonoSingleton<UIManager>.Instance.FindUI("DialogWindowUI"))
                {
                    if (MonoSingleton<MapCalculation>.Instance.GetCurrentState())
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                            new DialogWindowUI.DialogWindowUIArg("Common_Inform", "行驶中无法规划路线", null,
                            "Confirm_WoZhiDaoLe", () => { return; }));
                    }
                    else
                    {
                        // The mouse position is converted with the map camera into world
                        // coordinates. Drawline then shapes the new arrow, which is kept in arrows
                        // so its width follows the zoom.
                        MonoSingleton<MapCalculation>.Instance.AddPoint(mapcamera.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition));

                        Image arrow1 = Instantiate(arrow);
                        arrow1.transform.SetParent(arrowspool.transform);

                        MonoSingleton<MapCalculation>.Instance.Drawline(arrow1);
                        arrows.Add(arrow1);
                    }
                }
            }
        }

        // While measuring, the first left click records StartPos and shows the pressed cursor.
        // Each later click draws from StartPos to the click and shows the raised cursor again.
        // While questioning, a left click opens a description instead.
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            if (MonoSingleton<MapTool>.Instance.GetIsMeasuring())
            {
                if (!cursorisdown)
                {
                    cursorisdown = true;
                    StartPos = MonoSingleton<MapCalculation>.Instance.GetScreenPosition(Input.mousePosition);
                    MonoSingleton<MapTool>.Instance.ChangeCursor(1);
                }
                else
                {
                    measureline.gameObject.SetActive(true);
                    Vector3 temp = MonoSingleton<MapCalculation>.Instance.GetScreenPosition(Input.mousePosition);
                    Measure(StartPos, temp, measureline);
                    MonoSingleton<MapTool>.Instance.ChangeCursor(2);
                }
            }
            else if (MonoSingleton<MapTool>.Instance.GetIsQuestioning())
            {
                Question();
            }
        }

        // With no current missions the marker and flag are hidden. Otherwise Direction places them
        // relative to the car.
        if (MonoSingleton<Data>.Instance.Get<AvailableMissionData>("Default").NowMissions.Count == 0)
        {
            direction.gameObject.SetActive(false);
            flag.gameObject.SetActive(false);
            return;
        }
        MonoSingleton<MapCalculation>.Instance.Direction(direction, flag, Car);

    }

    /// <summary>
    /// Width scales linearly with the camera's orthographicSize. At size 500 each arrow becomes 5
    /// units wide and the direction marker 50 by 50, while arrow heights stay the same.
    /// </summary>
    private void ReviseWayWidth()
    {
        for (int i = 0; i < arrows.Count; i++)
        {
            arrows[i].rectTransform.sizeDelta = new Vector2(mapcamera.GetComponent<Camera>().orthographicSize / 100f, arrows[i].rectTransform.sizeDelta.y);
        }
        direction.rectTransform.sizeDelta = new Vector2(mapcamera.GetComponent<Camera>().orthographicSize / 10f, mapcamera.GetComponent<Camera>().orthographicSize / 10f);

    }

    /// <summary>
    /// First deletes markers of completed temporary missions. Then, unless the marker count already
    /// equals the number of open missions, it creates a marker for each open mission that has no
    /// child named Temp_&lt;id&gt;. Child names are split on '_' and the second part is parsed as
    /// the id, so int.Parse throws on a child named any other way.
    /// </summary>
    private void UpdateTempMission()
    {
        List<TempMission> tempMissions = new List<TempMission>();
        foreach (TempMission tempMission in MonoSingleton<Data>.Instance.GetNowData().TempMissions)
        {
            if (tempMission.hascompleted)
            {
                GameObject find = GameObject.Find("Temp_" + tempMission.id);
                // DestroyImmediate removes the marker at once, so the childCount check below no
                // longer counts it.
                DestroyImmediate(find);
                MonoSingleton<MapCalculation>.Instance.RemoveTempMission(find);
            }
            else
            {
                tempMissions.Add(tempMission);
            }
        }
        
        // Equal counts are treated as in sync: for example, 3 markers and 3 open missions skip the
        // id comparison entirely.
        if (TempMissions.transform.childCount == tempMissions.Count)
        {
            
            return;
        }

        List<GameObject> temptrans = new List<GameObject>();
        foreach (Transform child in TempMissions.transform)
        {
            temptrans.Add(child.gameObject);
        }
            
        foreach (TempMission tempMission in tempMissions)
        {
            // isnew becomes true when a child with this mission's id already exists. A marker is
            // created only for missions where it stays false.
            bool isnew = false;
            foreach (GameObject target in temptrans)
            {
                if (tempMission.id == int.Parse(target.name.Split('_')[1]))
                {
                    isnew = true;
                }
            }

            if (!isnew)
            {
                GameObject Temp = Instantiate(tempmissionprefab);
                Temp.transform.parent = TempMissions.transform;
                Temp.transform.position = tempMission.position;
                Temp.name = "Temp_" + tempMission.id.ToString();
                Temp.GetComponentInChildren<Text>().text =
                    MonoSingleton<Data>.Instance.TableAgent.GetString("Description", "Event-" + tempMission.id, "Name");
                MonoSingleton<MapCalculation>.Instance.AddTempMission(Temp);
            }
        }
    }

    private void UpdateCameraPostion()
    {
        // The camera's own z is kept, so only x and y follow the car. For example, position (10,
        // 20, 0) with the camera at z = -10 gives (10, 20, -10).
        mapcamera.transform.position = MonoSingleton<MapCalculation>.Instance.getCurrentPos() + new Vector3(0, 0, mapcamera.transform.position.z);
    }

    private void NarrowCircle()
    {
        if (!Mask.activeSelf)
            Mask.SetActive(true);
        float r = MonoSingleton<MapCalculation>.Instance.GetCircleRange();
        Mask.GetComponent<RectTransform>().sizeDelta = new Vector2(r, r);

    }

    private void Test()
    {

    }

    /// <summary>
    /// Places the line at the midpoint, turns it along the two points and sets its height to their
    /// distance. Fuel on the label is distance divided by vehicle speed times the engine's
    /// consumption rate, truncated to an int. For example, distance 120, speed 60 and rate 3 give
    /// 120 / 60 * 3 = 6.
    /// </summary>
    private void Measure(Vector3 startpos, Vector3 endpos, Image line)
    {
        float distance = Vector3.Distance(startpos, endpos);
        Vector3 temppos = Vector3.Lerp(startpos, endpos, 0.5f);
        line.transform.position = temppos;
        Vector3 meares = startpos - endpos;
        // SignedAngle gives the turn from the start-minus-end vector to straight down. Rotating by
        // its negative turns the line's local down axis onto that vector. For example, an end
        // point directly right of the start gives 90, and rotating by -90 points down to the left.
        float degree = Vector2.SignedAngle(new Vector2(meares.x, meares.y), Vector2.down);
        line.transform.localRotation = Quaternion.AngleAxis(-degree, Vector3.forward);

        line.rectTransform.sizeDelta = new Vector2(mapcamera.GetComponent<Camera>().orthographicSize / 100f, distance);
        string text = "  距离：" + ((int)distance).ToString()
            + "KM   油耗  " + ((int)(distance / MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Speed
            * MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine._oilConsumptio))
            .ToString() + "Kg  ";
        line.gameObject.GetComponentInChildren<Text>().text = text;

        // The label child turns 270 degrees when the start is right of the end and 90 otherwise.
        // For example, start x 5 and end x 2 give 270.
        var a = (startpos.x > endpos.x) ? Quaternion.Euler(new Vector3(0, 0, 270)) : Quaternion.Euler(new Vector3(0, 0, 90));
        line.transform.GetChild(0).GetComponent<RectTransform>().localRotation = a;
    }

    /// <summary>
    /// Does nothing while a MapDescription window is open. Otherwise it passes the strings
    /// MapCalculation returns for the clicked screen position to a new one.
    /// </summary>
    private void Question()
    {
        if (MonoSingleton<UIManager>.Instance.FindUI("MapDescription"))
        {
            return;
        }
        List<string> arg = MonoSingleton<MapCalculation>.Instance.Question(MonoSingleton<MapCalculation>.Instance.GetScreenPosition(Input.mousePosition));
        MonoSingleton<UIManager>.Instance.Open("MapDescription", 0, "MapDescription", arg);
    }

    /// <summary>
    /// Hides every MapTool child, including the measuring line, and clears cursorisdown so the next
    /// click records a new start point.
    /// </summary>
    private void ExitMeasure()
    {
        foreach (Transform trans in _gos["MapTool"].transform)
        {
            trans.gameObject.SetActive(false);
        }
        cursorisdown = false;
    }
}
