/*
 * Drives a full-screen map panel. OnDisplay runs first: it reads edit mode from its argument,
 * wires the button actions, enters the path-point state when none is active, and resets the hints
 * and the filter panel. Each frame, LateUpdate re-projects route points, highlighted triggers, the
 * car, the hint markers and the search markers from map coordinates into a 1920x1080 reference
 * canvas, and refreshes the descriptions of regions under the mouse. The goods filter stores
 * matching city IDs in searchResultTemp, which ShowSearchResult draws while needShowSearchResult
 * is set. Locating the car or a city starts a five-second hide coroutine, held in one shared field
 * that OnClose stops.
 */
using App.Common;
using DG.Tweening;
using IxraTor.Core;
using IxraTor.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewMapUI : NewMapUIBase
{
    //路线点的父节点
    [NonSerialized]
    [ChildComponentBind("Path")]
    public Transform PathParent;
    //高亮点的父节点
    [NonSerialized]
    [ChildComponentBind("Highlight")]
    public Transform HighlightParent;
    //商品搜索结果高亮点的父节点
    [NonSerialized]
    [ChildComponentBind("SearchResults")]
    public Transform SearchResultParent;
    //描述框的父节点
    [NonSerialized]
    [ChildComponentBind("DescriptionParent")]
    public Transform DescriptionParent;
    //玩家箭头
    [NonSerialized]
    [ChildComponentBind("PlayerArrow")]
    public RectTransform PlayerArrow;
    //玩家位置提示
    [NonSerialized]
    [ChildComponentBind("CarPosHint")]
    public RectTransform CarPosHint;
    //城市位置提示
    [NonSerialized]
    [ChildComponentBind("CityPosHint")]
    public RectTransform CityPosHint;
    //前往的按钮
    [NonSerialized]
    [ChildValueBind("GoButton", "onClick")]
    public Action ClickGo;
    //重置前往路线的按钮
    [NonSerialized]
    [ChildValueBind("ResetButton", "onClick")]
    public Action ClickReset;
    //关闭按钮
    [NonSerialized]
    [ChildValueBind("CloseButton", "onClick")]
    public Action ClickClose;
    //暂停按钮
    [NonSerialized]
    [ChildValueBind("StopButton", "onClick")]
    public Action StopButton;
    //打开任务面板
    [NonSerialized]
    [ChildValueBind("TaskButton", "onClick")]
    public Action TaskOpen;
    //车辆定位
    [NonSerialized]
    [ChildValueBind("LocateButton", "onClick")]
    public Action LocateCar;
    //是否编辑模式
    public bool EditMode = true;
    //拖动路点事件
    public Action<Transform> BeginDragPointAction = null;
    //结束拖动路点事件
    public Action<Transform> EndDragPointAction = null;

    //计时器变量，用于设置地图上的提示（车辆、城市等）消失的时间
    Coroutine coroutine = null;
    //要显示的搜索商品城市ID
    int cityIDTemp = 0;
    //商品搜索的目标列表
    List<int> searchResultTemp = null;
    //是否需要显示搜索商品的结果
    bool needShowSearchResult = false;

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        CollectObject();
        // Edit mode is reset to true on every display, so an earlier call's false value does not
        // carry over; a non-null argument must be a boxed bool, or the cast throws
        // InvalidCastException.
        EditMode = true;
        if (args != null) EditMode = (bool)args;
        // The command panel holding the go, reset and stop controls is only visible in edit mode.
        _gos["CommandPanel"].SetActive(EditMode);
        InitFilterPanel();

        // The bound button actions are reassigned on each display so they always point at this
        // instance's handlers.
        ClickGo = OnClickGo;
        ClickReset = OnClickReset;
        ClickClose = OnClickClose;
        LocateCar = OnLocateCar;
        TaskOpen = OnClickTask;
        StopButton = OnClickStop;

        // A state is entered only when none exists yet, so reopening the map keeps whatever state
        // the panel was left in.
        if (_currentState == null) ChangeTo<NewMapUIState.NewPathPointState>(null);

        // Listeners are removed before adding, otherwise each display would stack another
        // MissionDetail handler on the same button.
        _gos["MissionMannager"].transform.Find("MissionDetail").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["MissionMannager"].transform.Find("MissionDetail").GetComponent<Button>().onClick.AddListener(MissionDetail);

        CarPosHint.gameObject.SetActive(false);
        CityPosHint.gameObject.SetActive(false);
        MonoSingleton<Data>.Instance.CameraView();

        _gos["ShowFilterMask"].SetActive(false);
        _gos["MissionMask"].SetActive(false);
    }

    void MissionDetail()
    {
        MonoSingleton<UIManager>.Instance.Open("MissionPanelUI", 0, "", null);
    }

    /// <summary>
    /// Route length in map units from the runner to path point index, truncated to int. For the
    /// runner's own index it measures from the live position, and after that it adds each segment.
    /// Example: runner Index 2 at (0,0), points[2]=(3,4), points[3]=(3,10), index 3 gives 5 + 6 =
    /// 11. Any index below the runner's Index skips the loop and returns 0.
    /// </summary>
    int GetDistance(int index)
    {
        float distance = 0;
        for (int i = GameMgr.Get<IMapSystem>().MainRunner.Index; i <= index; i++)
        {
            if (i == GameMgr.Get<IMapSystem>().MainRunner.Index) distance += (GameMgr.Get<IMapSystem>().GetPathPointList()[i] - GameMgr.Get<IMapSystem>().MainRunner.Position).magnitude;
            else distance += (GameMgr.Get<IMapSystem>().GetPathPointList()[i] - GameMgr.Get<IMapSystem>().GetPathPointList()[i - 1]).magnitude;
        }
        return (int)distance;
    }

    /// <summary>
    /// Stretches y when the screen is not 16:9. The screen height is rescaled to a 1920 width and
    /// divided by 1080. Example: 1920x1200 gives rawHeight 1200, so y is multiplied by about 1.111;
    /// 2560x1440 gives rawHeight 1080, so y is unchanged.
    /// </summary>
    Vector2 FixesHeight(Vector2 vec)
    {
        int rawHeight = (int)(Screen.height * (1920f / Screen.width));
        return new Vector2(vec.x, vec.y * (rawHeight / 1080f));
    }

    public void OnBeginDragPathPoint(Transform trans)
    {
        // Drag callbacks are optional, so nothing happens when no listener is assigned.
        if (BeginDragPointAction != null)
            BeginDragPointAction.Invoke(trans);
    }

    public void OnEndDragPathPoint(Transform trans)
    {
        if (EndDragPointAction != null)
            EndDragPointAction.Invoke(trans);
    }

    protected override void Update()
    {
        base.Update();
        // The task button's red dot mirrors MainUI.RedPointOpen each frame.
        _gos["TaskButton"].transform.Find("RedPoint").gameObject.SetActive(MainUI.RedPointOpen);
    }

    /// <summary>
    /// LateUpdate runs after every Update of the frame. All markers are rebuilt from current data
    /// every frame instead of being cached. ShowCityHint runs even while its hint is hidden, using
    /// cityIDTemp, which stays 0 until a city is located.
    /// </summary>
    void LateUpdate()
    {
        ShowMission();
        ShowPath();
        ShowHighlight();
        ShowDescrption();
        ShowPlayerArrow();
        ShowCarHint();
        ShowCityHint(cityIDTemp);
        ShowSearchResult();
    }

    void ShowMission()
    {
        // With missions available, the label shows time left until the FinalTime of the entry
        // picked by ClosetMissionID; otherwise it shows the localized no-mission text.
        if(MonoSingleton<Data>.Instance.Get<AvailableMissionData>("Default").NowMissions.Count > 0)
        {
            GameDateTime time = GameMgr.Get<IGameTimer>().GetNow();
            GameDateTime missionRestTime = MonoSingleton<Data>.Instance.Get<AvailableMissionData>("Default").NowMissions[GameMgr.Get<IMissionManager>().ClosetMissionID()].FinalTime - time;
            _gos["Mission"].GetComponent<Text>().text = missionRestTime.ToDurationString();
        }
        else
        {
            _gos["Mission"].GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("MainUIScript_NoMission");
        }
    }

    void ShowPath()
    {
        // The path point count is passed as the child count, and the callback positions one child
        // per path point index.
        Utils.IteratorChild(PathParent, GameMgr.Get<IMapSystem>().GetPathPointList().Count, (index, t) =>
        {
            Vector2 pos = GameMgr.Get<IMapSystem>().GetPathPointList()[index];
            pos = MapCameraController.ToScreenPoint(pos);
            // Converts screen pixels into the 1920x1080 reference space; on a 1280x720 screen,
            // pixel (640,360) becomes (960,540).
            pos = new Vector2(pos.x * (1920f / Screen.width), pos.y * (1080f / Screen.height));
            t.gameObject.GetComponent<RectTransform>().anchoredPosition = FixesHeight(pos);
            // Distance labels appear only on points the runner has not yet passed; earlier points
            // get an empty string.
            t.transform.Find("Text").GetComponent<Text>().text = index >= GameMgr.Get<IMapSystem>().MainRunner.Index ? GetDistance(index) + "km" : "";
            // Points between Index and MaxIndex inclusive are opaque white, and all other points
            // are drawn at half alpha.
            t.GetComponent<Image>().color = index >= GameMgr.Get<IMapSystem>().MainRunner.Index && index <= GameMgr.Get<IMapSystem>().MainRunner.MaxIndex ? Color.white : new Color(1, 1, 1, 0.5f);
        });
    }
    
    void ShowHighlight()
    {
        List<int> highLightCityList = GameMgr.Get<IMapSystem>().GetHighLightList();
        Utils.IteratorChild(HighlightParent, highLightCityList.Count, (index, t) =>
        {
            Vector2 pos = GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList.Find(r => r.Id == highLightCityList[index]).Collide.Position;
            pos = MapCameraController.ToScreenPoint(pos);
            pos = new Vector2(pos.x * (1920f / Screen.width), pos.y * (1080f / Screen.height));
            //取得屏幕上有效的终点。
            Vector2 direPoint = new Vector2(Mathf.Clamp(pos.x, 0, 1920), Mathf.Clamp(pos.y, 0, 1080));
            //取得屏幕边缘指向目标点的向量，方便计算箭头指向。
            Vector2 dire = pos - direPoint;
            //把目标点限制在屏幕内。
            pos = new Vector2(Mathf.Clamp(pos.x, 0, 1920), Mathf.Clamp(pos.y, 0, 1080));
            // A non-zero dire means the target lies off-screen. The marker then sits on the
            // clamped edge point and shows the Direction child, rotated so its up axis points at
            // the target. Example: pos (2100,540) clamps to (1920,540), dire is (180,0), and atan2
            // of 0° minus 90 gives -90°, so it points right.
            if (dire != Vector2.zero)
            {
                t.transform.Find("Flag").gameObject.SetActive(false);
                t.transform.Find("Direction").gameObject.SetActive(true);
                t.gameObject.GetComponent<RectTransform>().anchoredPosition = FixesHeight(direPoint);
                t.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, Mathf.Atan2(dire.y, dire.x) * Mathf.Rad2Deg - 90);
            }
            else
            {
                // For an on-screen target, the flag is shown at the target point and the rotation
                // is left as it was.
                t.transform.Find("Flag").gameObject.SetActive(true);
                t.transform.Find("Direction").gameObject.SetActive(false);
                t.gameObject.GetComponent<RectTransform>().anchoredPosition = FixesHeight(pos);
            }
        });
    }

    /// <summary>
    /// Builds the hover tooltip for map regions under the mouse cursor, one entry per region type.
    /// </summary>
    void ShowDescrption()
    {
        //获得鼠标位置。
        Vector3 pos = Input.mousePosition;
        //把鼠标位置转换为世界坐标
        Vector3 dp = MapCameraController.ToWorldPoint(pos);
        //获得所有小于面积的范围中的Trigger
        List<MapTrigger> triggerList = GameMgr.Get<IMapSystem>().GetTriggersFromPoint(dp);
        //构造筛选后的Trigger列表。
        List<MapTrigger> orderedTriggerList = new List<MapTrigger>();
        //构造高覆盖类型的列表。
        List<string> highTriggerType = new List<string>();
        //遍历Trigger，用Description为空或者有相同类型的筛掉。
        foreach (var trigger in triggerList)
        {
            // Keeps the first trigger of each region type in the order GetTriggersFromPoint
            // returns them, and skips triggers whose description is empty.
            if (!highTriggerType.Contains(trigger.TriggerController.GetRegionType()) && !string.IsNullOrEmpty(trigger.TriggerController.GetDescription()))
            {
                highTriggerType.Add(trigger.TriggerController.GetRegionType());
                orderedTriggerList.Add(trigger);
            }
        }
        //剔除叠加区域
        if(highTriggerType.Contains("HighInfectArea") && highTriggerType.Contains("InfectedArea"))
        {
            // Because of the per-type filter above, at most one InfectedArea entry can be present.
            // When a HighInfectArea entry also exists, only the higher level is described.
            for(int i = 0; i < orderedTriggerList.Count; i++)
            {
                if (orderedTriggerList[i].TriggerController.GetRegionType() == "InfectedArea")
                {
                    orderedTriggerList.RemoveAt(i);
                }
            }
        }

        Vector2 heap = DescriptionParent.GetComponent<RectTransform>().anchoredPosition;
        // Flips the panel's x offset so its sign is opposite to the mouse's side of the screen
        // centre. Example: x = 400 with the mouse at 1500 on a 1920-wide screen gives -400; with
        // the mouse at 300 it stays 400.
        heap.x *= -Mathf.Sign(heap.x * (pos.x - Screen.width * 0.5f));
        DescriptionParent.GetComponent<RectTransform>().anchoredPosition = heap;
        Utils.IteratorChild(DescriptionParent, orderedTriggerList.Count, (i, t) =>
        {
            t.Find("Name").GetComponent<Text>().text = orderedTriggerList[i].TriggerController.GetName(orderedTriggerList[i].Name);
            t.Find("DescriptionText").GetComponent<Text>().text = orderedTriggerList[i].TriggerController.GetDescription();
        });
        // Toggling the object off and on re-runs the OnDisable/OnEnable callbacks of its
        // components before the height below is read.
        DescriptionParent.gameObject.SetActive(false);
        DescriptionParent.gameObject.SetActive(true);
        // Panels taller than 1080 are shrunk uniformly to a height of 1000. Example: a height of
        // 2000 gives a scale of 0.5. Shorter panels get their scale restored to 1.
        if (DescriptionParent.GetComponent<RectTransform>().rect.height > 1080)
        {
            float scaleVecSize = 1000 / DescriptionParent.GetComponent<RectTransform>().rect.height;
            DescriptionParent.localScale = new Vector3(scaleVecSize, scaleVecSize, DescriptionParent.localScale.z);
        }
        else
        {
            DescriptionParent.localScale = new Vector3(1, 1, 1);
        }
    }

    void ShowPlayerArrow()
    {
        // The arrow is shown only when the car is off-screen, pinned to the clamped edge point and
        // rotated toward it; on-screen it is hidden.
        Vector3 pos = MapCameraController.ToScreenPoint(GameMgr.Get<IMapSystem>().MainRunner.Position);
        pos = new Vector2(pos.x * (1920f / Screen.width), pos.y * (1080f / Screen.height));
        //取得屏幕上有效的终点。
        Vector2 direPoint = new Vector2(Mathf.Clamp(pos.x, 0, 1920), Mathf.Clamp(pos.y, 0, 1080));
        //取得屏幕边缘指向目标点的向量，方便计算箭头指向。
        Vector2 dire = (Vector2)pos - direPoint;
        if (dire != Vector2.zero)
        {
            PlayerArrow.anchoredPosition = FixesHeight(direPoint);
            PlayerArrow.gameObject.SetActive(true);
            PlayerArrow.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(dire.y, dire.x) * Mathf.Rad2Deg - 90);
        }
        else
        {
            PlayerArrow.gameObject.SetActive(false);
        }
    }

    void ShowCarHint()
    {
        // The car hint is placed without clamping, so it follows the car even past the screen
        // edge; its visibility is handled by OnLocateCar and its coroutine.
        Vector3 pos = MapCameraController.ToScreenPoint(GameMgr.Get<IMapSystem>().MainRunner.Position);
        pos = new Vector2(pos.x * (1920f / Screen.width), pos.y * (1080f / Screen.height));
        CarPosHint.anchoredPosition = FixesHeight(pos);
    }

    void ShowCityHint(int cityID)
    {
        // Uses the city stored by LocateCity so the hint stays over that city while the camera
        // moves.
        Vector3 pos = MapCameraController.ToScreenPoint(GameMgr.Get<IMapSystem>().GetCityPos(cityID));
        pos = new Vector2(pos.x * (1920f / Screen.width), pos.y * (1080f / Screen.height));
        CityPosHint.anchoredPosition = FixesHeight(pos);
    }

    protected override void OnClose()
    {
        // Stops the pending hide coroutine and hides both hints, so the next display starts with
        // them hidden.
        if(coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        CarPosHint.gameObject.SetActive(false);
        CityPosHint.gameObject.SetActive(false);
        base.OnClose();
    }

    void OnClickClose()
    {
        Close();
    }

    void OnLocateCar()
    {
        // Centers the camera on the car, shows the car hint and starts its five-second hide timer
        // in the shared coroutine field.
        LoacateCar();
        CarPosHint.gameObject.SetActive(true);
        coroutine = StartCoroutine(CarPosHintDisappear());
    }

    IEnumerator CarPosHintDisappear()
    {
        yield return new WaitForSeconds(5);
        CarPosHint.gameObject.SetActive(false);
    }

    IEnumerator CityPosHintDisappear()
    {
        yield return new WaitForSeconds(5);
        CityPosHint.gameObject.SetActive(false);
    }

    /// <summary>
    /// Static so Open can center the camera on the car without an instance. It sets InMapPosition
    /// on the first MapCameraController found in the scene.
    /// </summary>
    public static void LoacateCar()
    {
        GameObject.FindObjectOfType<MapCameraController>().InMapPosition = GameMgr.Get<IMapSystem>().MainRunner.Position;
    }
    
    void OnClickTask()
    {
        MonoSingleton<UIManager>.Instance.Open("TaskPanelUI", 2, "", null);
    }

    void OnClickStop()
    {
        GameMgr.Get<IMapSystem>().StopDriveAndTime();
    }

    void OnClickReset()
    {
        GameMgr.Get<IMapSystem>().ResetPath();
    }

    void OnClickGo()
    {
        // Starts driving and game time, then closes the map.
        GameMgr.Get<IMapSystem>().BeginDriveAndTime();
        Close();
    }

    /// <summary>
    /// 初始化搜索栏
    /// </summary>
    void InitFilterPanel()
    {
        //为按钮添加事件
        Get<Toggle>("ShowFilterToggle").onValueChanged.RemoveAllListeners();
        // The lambda forwards each toggle change to OnOpenFilterPanel, and the old listeners are
        // removed first so handlers do not stack.
        Get<Toggle>("ShowFilterToggle").onValueChanged.AddListener((bool value) => { OnOpenFilterPanel(value); });
        // Setting isOn raises onValueChanged only when the value actually changes. A toggle left
        // on therefore runs OnOpenFilterPanel(false), which hides the panel and re-enables zoom.
        Get<Toggle>("ShowFilterToggle").isOn = false;
    }

    void OnOpenFilterPanel(bool isOpen)
    {
        // The panel's open state also drives needShowSearchResult, so result markers show only
        // while the filter is open. Earlier results are discarded both on opening and on closing.
        Get<Transform>("FilterPanel").gameObject.SetActive(isOpen);
        needShowSearchResult = isOpen;  // 是否需要显示搜索结果
        searchResultTemp = new List<int>();
        if (isOpen)
        {
            //禁止放大缩小
            GameObject.FindObjectOfType<MapCameraController>().disableZoom = true;
            // The selection label starts with the localized prompt text, so SearchCity finds no
            // goods match until the user picks an item.
            Get<Text>("CurrentSelectionLable").text = Singleton<Localization>.Instance.GetText("NewMapUI_ChooseGoods");
            //构造商品名称的列表，并按照商品名称升序排序
            List<string> goodsName = new List<string>();
            Get<Button>("SearchButton").onClick.RemoveAllListeners();
            Get<Button>("SearchButton").onClick.AddListener(SearchCity);
            //预制体上搜索栏里SearchMode组的搜索模式开关，查找时才读取
            foreach (string mode in new[] { "Have", "Lack", "Special" })
            {
                // Puts the Have, Lack and Special toggles into the SearchMode group, so the group
                // keeps at most one of them on; SearchCity reads the active one by its GameObject
                // name.
                Get<Transform>("FilterPanel").Find("SearchMode/" + mode).GetComponent<Toggle>().group = Get<ToggleGroup>("SearchMode");
            }
            Get<Transform>("SearchResultHint").gameObject.SetActive(true);
            Get<Text>("SearchResultHint").text = Singleton<Localization>.Instance.GetText("NewMapUIScript_Serch");
            // Resolves every Shop table row to its goods name through Object_ID, then sorts the
            // names with the default string comparer to build the dropdown.
            foreach (var item in MonoSingleton<Data>.Instance.TableAgent.CollectKey1("Shop"))
            {
                goodsName.Add(GameMgr.Get<IItemManager>().GetGoodsFromCsv(MonoSingleton<Data>.Instance.TableAgent.GetInt("Shop", item, "Object_ID")).Name);
            }
            goodsName.Sort();
            //构造下拉列表
            BuildMultipleItem(Get<Transform>("SelectGoodsContent"), goodsName, (GameObject child, string name) => {
                child.transform.GetChild(0).GetComponent<Text>().text = name;
                child.GetComponent<Button>().onClick.RemoveAllListeners();
                // Choosing a dropdown entry only writes its name into the selection label;
                // SearchCity later reads the search target from that label.
                child.GetComponent<Button>().onClick.AddListener(() => { Get<Text>("CurrentSelectionLable").text = name; });
            });
            //构造列表
            List<int> searchResult = new List<int>();
            // Building from an empty list resets the result list's contents.
            BuildMultipleItem(Get<Transform>("SearchResultContent"), searchResult, (GameObject child, int name) => {
            });

        }
        else
        {
            //打开放大缩小
            GameObject.FindObjectOfType<MapCameraController>().disableZoom = false;
        }

    }
    
    //查找城市
    void SearchCity()
    {
        // Rebuilds the result IDs from scratch on every search, so earlier markers disappear even
        // when nothing matches.
        searchResultTemp = new List<int>();
        Debug.Log("进行城市查询");
        //从CSV文件中构造搜索表
        Dictionary<string, string> itemIDAndName = new Dictionary<string, string>();
        foreach (var item in MonoSingleton<Data>.Instance.TableAgent.CollectKey1("Shop"))
        {
            // Maps each Shop row key to its goods name. A city's goods ID matches only when it
            // equals a row key whose name equals the selection.
            itemIDAndName.Add(item, GameMgr.Get<IItemManager>().GetGoodsFromCsv(MonoSingleton<Data>.Instance.TableAgent.GetInt("Shop", item, "Object_ID")).Name);
        }
        //调用商品搜索
        string SearchGoodsName = Get<Text>("CurrentSelectionLable").text;
        if (itemIDAndName.Values.Contains((string goodsName) => goodsName == SearchGoodsName))
        {
            Debug.Log("已选择商品" + SearchGoodsName);
            List<TriggerCity> searchResult = new List<TriggerCity>();
            //获取搜索模式
            var togs = Get<ToggleGroup>("SearchMode");
            string SearchMode = "";
            // ActiveToggles yields only toggles that are on. If none is on, SearchMode stays
            // empty, GetGoodsIDList logs an error and returns an empty list, and no city matches.
            foreach (Toggle toggle in togs.ActiveToggles())
            {
                if(toggle.isOn)
                {
                    SearchMode = toggle.gameObject.name;
                    break;
                }
            }
            //匹配结果
            //首先遍历全城
            foreach (var item in GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList)
            {
                //筛选出所有的城市
                TriggerCity city;
                // Only triggers whose controller is a TriggerCity take part in the search.
                if ((city = item.TriggerController as TriggerCity) != null)
                {
                    //筛选出所有需求商品、匮乏商品或紧缺商品与需求商品的列表
                    var idList = GetGoodsIDList(SearchMode, city.City);
                    if (idList.Count > 0)
                    {
                        //与所搜索商品匹配
                        foreach (var iD in idList)
                        {
                            if(itemIDAndName.ContainsKey(iD.ToString()) && itemIDAndName[iD.ToString()] == SearchGoodsName)
                            {
                                searchResult.Add(city);
                                searchResultTemp.Add(city.CityId);
                                // Stops at the first matching ID so a city is added only once.
                                break;
                            }
                        }
                    }
                }            
            }
            Get<Transform>("SearchResultHint").gameObject.SetActive(false);
            //按名称排序
            searchResult.Sort((TriggerCity cityA, TriggerCity cityB) => cityA.City.CityName.CompareTo(cityB.City.CityName));
            //构造列表
            BuildMultipleItem(Get<Transform>("SearchResultContent"), searchResult, (GameObject child, TriggerCity city) => {
                child.transform.GetChild(0).GetComponent<Text>().text = city.City.CityName;
                child.GetComponent<Button>().onClick.RemoveAllListeners();
                // Each result button captures its own city and centers the camera on it through
                // LocateCity.
                child.GetComponent<Button>().onClick.AddListener(() => { LocateCity(city); });
            });
        }
        else
        {
            Debug.Log("未找到对应商品");
            // Without a recognized goods name, the hint falls back to the choose-goods prompt.
            Get<Text>("SearchResultHint").text = Singleton<Localization>.Instance.GetText("NewMapUI_ChooseGoods");
        }
    }

    //按匹配模式构造商品名称列表
    List<int> GetGoodsIDList(string searchMode, CityData _cityData)
    {
        // Returns the city's goods IDs for the mode named by the toggle: Have reads NeedGoodsType,
        // Lack reads LackGoodsType and Special reads SpecialGoodsType. The list is empty when the
        // city lacks the module, when the module's list is null (the city name is then logged), or
        // when the mode is unknown.
        List<int> goodsIDList = new List<int>();
        switch(searchMode)
        {
            //如果模式是"有什么"
            case "Have":
                NeedGoods nGoods;
                if(GameMgr.Get<ICityManager>().TryGetCityModule<NeedGoods>(_cityData.CityId, out nGoods))
                {
                    if(nGoods.NeedGoodsType != null)
                    {
                        foreach(var item in nGoods.NeedGoodsType)
                        {
                            goodsIDList.Add(item);
                        }
                    }
                    else
                    {
                        Debug.Log(_cityData.CityName);
                    }
                }
                break;
            //模式是"缺什么"
            case "Lack":
                LackGoods lGoods;
                if (GameMgr.Get<ICityManager>().TryGetCityModule<LackGoods>(_cityData.CityId, out lGoods))
                {
                    if (lGoods.LackGoodsType != null)
                    {
                        foreach (var item in lGoods.LackGoodsType)
                        {
                            goodsIDList.Add(item);
                        }
                    }
                    else
                    {
                        Debug.Log(_cityData.CityName);
                    }
                }
                break;
            case "Special":
                SpecialGoods sGoods;
                if (GameMgr.Get<ICityManager>().TryGetCityModule<SpecialGoods>(_cityData.CityId, out sGoods))
                {
                    if (sGoods.SpecialGoodsType != null)
                    {
                        foreach (var item in sGoods.SpecialGoodsType)
                        {
                            goodsIDList.Add(item);
                        }
                    }
                    else
                    {
                        Debug.Log(_cityData.CityName);
                    }
                }
                break;
            default:
                Debug.LogError("还能有其他搜索模式的？怎么辉石呢？");
                break;
        }
        return goodsIDList;
    }

    /// <summary>
    /// 用地图摄像机为camera对象定位到符合搜索要求的地点
    /// </summary>
    /// <param name="_city">目标城市</param>
    void LocateCity(TriggerCity _city)
    {
        // Moves the camera to the position GotoCity returns, and records the city so LateUpdate
        // keeps its hint aligned.
        GameObject.FindObjectOfType<MapCameraController>().InMapPosition = GameMgr.Get<IMapSystem>().GotoCity(_city.CityId);
        cityIDTemp = _city.CityId;
        CityPosHint.gameObject.SetActive(true);
        // Stops any running hide timer first, so an earlier countdown cannot hide the new hint
        // early.
        if(coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(CityPosHintDisappear());
    }

    /// <summary>
    /// 点击查询结果后，显示结果的标记
    /// </summary>
    IEnumerator SearchResultHintDisappear()
    {
        // Shows the result markers for one second, then turns them off again.
        needShowSearchResult = true;
        yield return new WaitForSeconds(1f);
        needShowSearchResult = false;
    }

    /// <summary>
    /// 显示查询结果
    /// </summary>
    void ShowSearchResult()
    {
        // The markers are drawn only while the flag is set. Otherwise a count of 0 is passed to
        // IteratorChild, and the callback is given no items.
        if(needShowSearchResult)
        {
            if (searchResultTemp != null)
            {
                Utils.IteratorChild(SearchResultParent, searchResultTemp.Count, (index, t) =>
                {
                    // Looks up each stored city ID among the current map's TriggerCity triggers
                    // and projects that trigger's collider position.
                    Vector2 pos = GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList.Find(r => r.TriggerController is TriggerCity && (r.TriggerController as TriggerCity).CityId == searchResultTemp[index]).Collide.Position;
                    pos = MapCameraController.ToScreenPoint(pos);
                    pos = new Vector2(pos.x * (1920f / Screen.width), pos.y * (1080f / Screen.height));
                    //取得屏幕上有效的终点。
                    Vector2 direPoint = new Vector2(Mathf.Clamp(pos.x, 0, 1920), Mathf.Clamp(pos.y, 0, 1080));
                    //取得屏幕边缘指向目标点的向量，方便计算箭头指向。
                    Vector2 dire = pos - direPoint;
                    //把目标点限制在屏幕内。
                    pos = new Vector2(Mathf.Clamp(pos.x, 0, 1920), Mathf.Clamp(pos.y, 0, 1080));
                    // A zero dire means the city is on-screen: ResultMark is shown at that
                    // position. Otherwise the mark is hidden and the child is pinned to the
                    // clamped screen edge, rotated toward the city.
                    if (dire == Vector2.zero)
                    {
                        t.gameObject.GetComponent<RectTransform>().anchoredPosition = FixesHeight(direPoint);
                        t.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, Mathf.Atan2(dire.y, dire.x) * Mathf.Rad2Deg - 90);
                        t.transform.Find("ResultMark").gameObject.SetActive(true);
                    }
                    else
                    {
                        t.transform.Find("ResultMark").gameObject.SetActive(false);
                        t.gameObject.GetComponent<RectTransform>().anchoredPosition = FixesHeight(pos);
                        t.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, Mathf.Atan2(dire.y, dire.x) * Mathf.Rad2Deg - 90);
                    }

                });
            }
        }
        else
        {
            Utils.IteratorChild(SearchResultParent, 0, (index, t) =>
            {
            });
        }
    }

    public static void Open()
    {
        // Opens the panel through UIManager and then centers the map camera on the car.
        MonoSingleton<UIManager>.Instance.Open("NewMapUI", 2, "", null);
        LoacateCar();
    }

    public static void Close()
    {
        MonoSingleton<UIManager>.Instance.Close("NewMapUI", "");
    }

    public static bool IsOpened()
    {
        // Reports whether UIManager's FindUI locates the NewMapUI panel.
        return MonoSingleton<UIManager>.Instance.FindUI("NewMapUI", "");
    }
}
