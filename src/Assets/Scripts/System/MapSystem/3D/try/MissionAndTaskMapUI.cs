/*
 * Opens a 3D map centred on a target city or trigger and keeps an on-screen flag at that target
 * each frame. OnDisplay reads MissionAndTaskUIArgs, rebuilds the TransMapPanel and looks up
 * LocatePos through IMapSystem. It then closes the main and command UIs and enters
 * MissionAndTaskState if no state is active yet. That state's OnEnter gives the camera the map id
 * and target position, and its OnUpdate projects LocatePos to the screen to place LocateFlag.
 * OnClose resets the camera's map id to -1 and hides the panel.
 */
using App.Common;
using AttitudeState;
using static MapSystem;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

// 一、目标：无论当前场景在哪，地图都能找到目标的位置进行定位
// 二、两种用法：
// 1. 作为一个全局UI界面，手动调用界面显示
// 2. 作为一个子UI界面弹出（会隐藏父级界面）
public class MissionAndTaskMapUI : NewMapUIBase
{
    public TransMapPanel transMapPanel;
    public Vector2 LocatePos;    // 定位图标的坐标
    public int MapId;    // 当前打开的地图ID
    public int CityId;   // 要定位显示的城市ID
    public int TriggerId;    // 要定位显示的触发片ID
    public bool IsCurrentMap;

    public TargetType tarType ;

    public override void OnDisplay(object _args)
    {
        // The argument must be a MissionAndTaskUIArgs; any other type gives null here, and the
        // later _arg field reads then throw.
        MissionAndTaskUIArgs _arg = _args as MissionAndTaskUIArgs;

        CollectObject();
        
        // The true argument lets the search find the controller on an inactive child of "Main
        // Camera", which is then switched on.
        MapCameraController = GameObject.Find("Main Camera").transform.GetComponentInChildren<MapCameraController>(true);
        MapCameraController.gameObject.SetActive(true);
       
        if(transMapPanel==null)
        {
            transMapPanel = ResourceManager.Instance.Instantiate("Prefabs/MapSystem/TransMapPanel").GetComponent<TransMapPanel>();
            _currentMap = _arg.mapId;
            MapId = _arg.mapId;
        }
        else    // 多次调用这个面板时，需要重新生成这个面板
        {
            // A panel left from an earlier display is destroyed and a fresh one is instantiated,
            // so each display starts from a newly initialised map.
            Destroy(transMapPanel.gameObject);
            transMapPanel = ResourceManager.Instance.Instantiate("Prefabs/MapSystem/TransMapPanel").GetComponent<TransMapPanel>();
            _currentMap = _arg.mapId;
            MapId = _arg.mapId;
        }
        
        tarType = _arg.tarType;
       
        CityId = _arg.desCityId;
        TriggerId = _arg.desTriggerId;
        IsCurrentMap = _arg.isCurrentMap;
        
        // 3D MAP
        transMapPanel.InitMap(MapId);
        transMapPanel.gameObject.SetActive(true);
        

        
        // LocatePos must be set before MissionAndTaskState is entered, because OnEnter reads it.
        // Any type other than City or Trigger falls back to the city lookup.
        switch (tarType)
        {
            case TargetType.City:
                LocatePos = GameMgr.Get<IMapSystem>().GetCityPos(MapId,CityId);
                break;
            case TargetType.Trigger:
                LocatePos = GameMgr.Get<IMapSystem>().GetTriggerPos(MapId,TriggerId);
                break;
            default:
                Debug.LogWarning("未传入正确的终点类型，默认使用城市类型");
                LocatePos = GameMgr.Get<IMapSystem>().GetCityPos(MapId, CityId);
                break;
        }

        // 关闭主界面
        MonoSingleton<UIManager>.Instance.Close("Main_UI", "Main_UI");
        // 关闭移动界面
        MonoSingleton<UIManager>.Instance.Close("CommandUI", "");

        // 镜头视角切换
        Data.Instance.CameraView();

        // When a state already exists, ChangeTo is skipped, so OnEnter does not run again for this
        // display.
        if (_currentState == null)
        {
            ChangeTo<MissionAndTaskState>();
        }
        
        
        // 设置有无定位按钮
        if (IsCurrentMap)
        {
            
            
            Get<Button>("Locate").interactable = true;
            Get<Button>("Locate").GetComponentInChildren<Text>().text = Singleton<Localization>.Instance.GetText("NewMapUI_LocateCar");
            
            Utils.SetListener(Get<Button>("Locate").onClick, () =>
            {
                // The runner's position is read when the button is clicked, not when the listener
                // is set.
                var _p = GameMgr.Get<IMapSystem>().MainRunner.Position;
                FindObjectOfType<MapCameraController>().InMapPosition = _p;
            });
        }
        else
        {
            Get<Button>("Locate").interactable = false;
            Get<Button>("Locate").GetComponentInChildren<Text>().text = Singleton<Localization>.Instance.GetText("MissionAndTaskMapUI_NotInSameMap");
            // Removing the listeners means a handler added by an earlier same-map display cannot
            // fire from the disabled button.
            Get<Button>("Locate").onClick.RemoveAllListeners();
        }
        
        // 设置返回按钮
        Utils.SetListener(Get<Button>("Return").onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Close(this, "");
        });
    }

    protected override void OnClose()
    {
        MapCameraController.SetMapId(-1);
        // 关闭当前地图Panel
        if (transMapPanel != null)
        {
            transMapPanel.gameObject.SetActive(false);
        }
        base.OnClose();
    }
}

public class MissionAndTaskState : NewMapUIState
{
    public override void OnEnter(NewMapUIBase mapUI)
    {
        base.OnEnter(mapUI);
        MissionAndTaskMapUI _mapUI = mapUI as MissionAndTaskMapUI;

        // The map id is set before the camera is moved to the target position.
        _mapUI.MapCameraController.SetMapId(_mapUI.MapId);
        UnityEngine.Object.FindObjectOfType<MapCameraController>().InMapPosition = _mapUI.LocatePos;
    }

    public override void OnUpdate(NewMapUIBase mapUI)
    {
        base.OnUpdate(mapUI);
        MissionAndTaskMapUI _mapUI = mapUI as MissionAndTaskMapUI;

        Vector2 _screenPos = Vector2.zero;
        _screenPos = _mapUI.MapCameraController.ToScreenPoint(_mapUI.LocatePos);
       
        // Clamping pins an off-screen target to the screen edge, and subtracting half the size
        // puts the origin at the screen centre. For example, on a 1280x720 screen a projected
        // point (1500, 360) becomes (1280, 360), then (640, 0).
        _screenPos.x = Mathf.Clamp(_screenPos.x, 0, Screen.width) - Screen.width /2;
        _screenPos.y = Mathf.Clamp(_screenPos.y, 0, Screen.height) - Screen.height/2;
        
        // The result is rescaled to a 1920x1080 layout. For the 1280-wide example, 640 × 1.5 gives
        // 960.
        _screenPos = new Vector2(_screenPos.x * (1920f / Screen.width),
            _screenPos.y * (1080f / Screen.height));
        _mapUI.Get<Transform>("LocateFlag").gameObject
        .GetComponent<RectTransform>().anchoredPosition = _screenPos;
    }
}

// 参数封装
public class MissionAndTaskUIArgs
{
    // 当前场景ID
    public int mapId;

    public TargetType tarType;

    // 目的地触发片ID
    public int desTriggerId;
    // 目的地城市ID
    public int desCityId;

    // 目的地所在地图是否为当前地图
    public bool isCurrentMap => mapId == Data.Instance.CurrentMap  ;

    /// <summary>
    /// An id that is not passed defaults to -1.
    /// </summary>
    public MissionAndTaskUIArgs(int _mapId,TargetType type,int _desCityId = -1, int _desTriggerId=-1)
    {
        mapId = _mapId;
        tarType = type;
        desCityId = _desCityId;
        desTriggerId = _desTriggerId;
    }
}
