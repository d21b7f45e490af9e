/*
 * Renders a preview of one map inside this object. InitMap stores the map id, rebuilds the Runners
 * and Triggers containers and fills the background tiles, and Update then keeps the view in step
 * with the map system's data. Trigger views are cached by trigger id in _triggerDic and refreshed
 * about once a second. Runners and path lines are drawn only when the previewed map is the current
 * map.
 */
using App.Common;
using IxraTor.Core;
using IxraTor.Defines;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 传送目标地图面板 - 用于地图传送时预览目标地图
/// 支持跨地图视图渲染和路径显示
/// </summary>
public class TransMapPanel : MonoBehaviour
{
    private Dictionary<int, MapTriggerView> _triggerDic = new Dictionary<int, MapTriggerView>();
    /// <summary>
    /// Reused scratch list for keys to drop, since the dictionary cannot be changed while its keys
    /// are being enumerated.
    /// </summary>
    private List<int> _cacheList = new List<int>();
    private Transform _pathParent;
    private Transform _runnerParent;
    private Transform _triggerParent;
    private int mapId; 


    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="_mapId">指定生成信息的地图id</param>
    public void InitMap(int _mapId)
    {
        mapId = _mapId;
        InitParent();
        GenTile();
    }

    /// <summary>
    /// Seconds until the next UpdateView. It starts at 0, so the first refresh comes on the frame
    /// after it first drops below zero.
    /// </summary>
    private float TimeTemp;
    private void Update()
    {
        if(GameMgr.Get<IMapSystem>().AllMapDatas().TryGetValue(mapId,out MapData mapData))
        {
            // The path line follows the main runner, so it is redrawn every frame, but only for
            // the current map.
            if (mapId == Data.Instance.CurrentMap)
            {
                UpdatePath();
            }


            if (TimeTemp < 0)
            {
                TimeTemp = 1;

                UpdateView();

            }
            else
            {
                TimeTemp -= Time.deltaTime;
                return;
            }
        }

    }
    public void UpdateView()
    {
        if (GameMgr.Get<IMapSystem>().AllMapDatas().TryGetValue(mapId, out MapData mapData))
        {
            foreach (var item in mapData.TriggerList)
            {
                SetTriggerView(item);
            }

            _cacheList.Clear();
            foreach (var key in _triggerDic.Keys)
            {
                if (!mapData.TriggerList.Exists(t => t.Id == key))
                {
                    _cacheList.Add(key);
                    // Views of triggers no longer on the map are only deactivated here; their keys
                    // are removed after this loop.
                    _triggerDic[key].transform.gameObject.SetActive(false);
                }
            }
            foreach (int item in _cacheList)
            {
                _triggerDic.Remove(item);
            }
            if(mapId == Data.Instance.CurrentMap)
            {
                foreach (var item in mapData.RunnerList)
                {
                    SetRunnerView(item);
                }
            }
          
        }
    }

    /// <summary>
    /// The first time a trigger id is seen, this creates its view: the type comes from the
    /// trigger's controller, the prefab is instantiated under Triggers, and the view is linked back
    /// to the controller. Every call then runs OnEnable and Update.
    /// </summary>
    public void SetTriggerView(MapTrigger t)
    {
        MapTriggerView TriggerView;
        if (!_triggerDic.TryGetValue(t.Id, out TriggerView))
        {
            TriggerView = (MapTriggerView)Activator.CreateInstance(t.TriggerController.GetViewType());
            TriggerView.Init(GameMgr.Get<IMapSystem>().Context, t, t.TriggerController);
            GameObject viewGo = ResourceManager.Instance.Instantiate(TriggerView.ResourcePath, _triggerParent);
            viewGo.name = "Trigger-" + t.Id;
            TriggerView.SetTransfrom(viewGo.transform);
            _triggerDic[t.Id] = TriggerView;
            t.TriggerController.triggerView = TriggerView;
        }
        TriggerView.OnEnable();
        TriggerView.Update();
    }

    private void SetRunnerView(MapRunner t)
    {
        // Runner objects are found by the name Runner-{Id}, so each runner gets one object;
        // nothing here removes them.
        Transform runnerTransform = _runnerParent.Find("Runner-" + t.Id.ToString());
        if (runnerTransform == null)
        {
            GameObject runnerGo = ResourceManager.Instance.Instantiate("Prefabs/MapSystem/" + t.Name, _runnerParent);
            // If no prefab loads for the runner's name, an empty object still carries its
            // position.
            if (runnerGo == null)
            {
                runnerGo = new GameObject();
                runnerGo.transform.SetParent(_runnerParent);
            }
            runnerGo.name = "Runner-" + t.Id.ToString();
            runnerTransform = runnerGo.transform;
        }
        runnerTransform.position = t.Position;
    }
    /// <summary>
    /// Destroy is deferred to the end of the frame, so for that frame the old containers still
    /// exist beside the new ones.
    /// </summary>
    private void InitParent()
    {
        if (_runnerParent != null)
        {
            Destroy(_runnerParent.gameObject);
        }
        _runnerParent = new GameObject("Runners").transform;
        _runnerParent.SetParent(transform);

        if (_triggerParent != null)
        {
            Destroy(_triggerParent.gameObject);
        }
        _triggerParent = new GameObject("Triggers").transform;
        _triggerParent.SetParent(transform);

        _pathParent = transform.Find("Path");
    }
    private void GenTile()
    {
        if (GameMgr.Get<IMapSystem>().AllMapDatas().TryGetValue(mapId, out MapData mapData))
        {
            string path;
            MapTypeEnum mapType = mapData.mapType;
            switch (mapType)
            {
                case MapTypeEnum.Ground:
                    path = "Pic/Map/Tile/";
                    break;
                case MapTypeEnum.Underground:
                    path = "Pic/Map/UndergroundTile/";
                    break;
                default:
                    path = "Pic/Map/Tile/";
                    break;
            }
            int number = transform.Find("BGdown").childCount;
            for (int i = 0; i < number; i++)
            {
                // Random.Range with int bounds excludes the maximum, so each background child gets
                // one of sprites 0 to 4 from the folder chosen by map type.
                int index = UnityEngine.Random.Range(0, 5);
                transform.Find("BGdown").GetChild(i).GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>(path + index.ToString());
            }

        }
        else
        {
            Debug.LogError("正在试图访问未加载的地图");
        }
      
    }

    /// <summary>
    /// 更新路径线渲染 - 显示当前追踪路径的剩余段
    /// </summary>
    private void UpdatePath()
    {
        var pathList = GameMgr.Get<IMapSystem>().GetPathPointList();
        // Child 0 joins the main runner to path point Index. Child i is drawn between points i-1
        // and i while the runner's Index is below i, and deactivated otherwise. With 4 points and
        // Index 2, child 0 runs from the runner to point 2, children 1 and 2 are deactivated, and
        // child 3 runs from point 2 to point 3.
        Utils.IteratorChild(_pathParent, pathList.Count, (index, t) =>
        {
            if (index == 0)
            {
                // 起终段：从玩家位置到第一个路径点
                if (GameMgr.Get<IMapSystem>().MainRunner.Index < pathList.Count)
                {
                    t.gameObject.GetComponent<LineRenderer>().SetPosition(0, GameMgr.Get<IMapSystem>().MainRunner.Position);
                    t.gameObject.GetComponent<LineRenderer>().SetPosition(1, pathList[GameMgr.Get<IMapSystem>().MainRunner.Index]);
                }
                else
                {
                    t.gameObject.SetActive(false);
                }
            }
            else
            {
                // 中间段：相邻路径点之间的线段
                if (GameMgr.Get<IMapSystem>().MainRunner.Index < index)
                {
                    t.gameObject.GetComponent<LineRenderer>().SetPosition(0, pathList[index - 1]);
                    t.gameObject.GetComponent<LineRenderer>().SetPosition(1, pathList[index]);
                }
                else
                {
                    t.gameObject.SetActive(false);
                }
            }
        });
    }
}
