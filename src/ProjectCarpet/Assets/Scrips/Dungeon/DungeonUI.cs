/*
 * Runs the dungeon exploration screen: on display it builds one map cell object and one animation
 * anchor per dungeon cell, and on each refresh it destroys and rebuilds the team, enemy and chest
 * markers from the dungeon manager's current data. It then redraws the route markers, the
 * exploration reward progress and the side panel for the selected team. A command state (None,
 * Movement, Exchange, Member, NewTeam, ReformTeam) picks which extension panel is shown and how
 * clicks on cells and units are read. ChangeCommandState clears the selections owned by other
 * states before each refresh. An isAnimating flag, driven by AnimateOn/AnimateOff messages, makes
 * most click handlers return early while a move tween plays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DungeonUI : UIBase
{
    public override int UILayer => -1;
    
    /// <summary>
    /// Side panel for the selected team, looked up in InitAllData. It is hidden when the state
    /// becomes None and when a move animation starts, and shown again by SideTeamUIStatic.
    /// </summary>
    private Transform SideTeamUI;
    
    /// <summary>
    /// Written only through ChangeCommandState. UpdateUI reads it to choose which panel to fill,
    /// and CellBtnAction and UnitBtnAction read it to decide what a click means.
    /// </summary>
    private CommandStateType currentCommandState = CommandStateType.None;
    
    /// <summary>
    /// Set and cleared by the AnimateOn/AnimateOff message handlers and reset to false in
    /// InitAllData. While it is true, message-driven refreshes and most button handlers return at
    /// once.
    /// </summary>
    private bool isAnimating;
    
    /// <summary>
    /// Position id to anchor transform under "UnitRect". A moving team unit is reparented to one of
    /// these so its tween runs outside the cell layout.
    /// </summary>
    private Dictionary<string, Transform> animUnitParents;
    /// <summary>
    /// Position id to map cell object, filled once in InitMapRect. Each cell has "Unit" and "Chest"
    /// children that act as marker parents, and OnClose destroys these objects.
    /// </summary>
    private Dictionary<string, GameObject> allMapCellGOs;
    /// <summary>
    /// Keyed by Team.GetTeamId(). Cleared and refilled on every UpdateTeamUnits call, so references
    /// held across a refresh point to destroyed objects.
    /// </summary>
    private Dictionary<string, GameObject> allTeamUnits;
    /// <summary>
    /// Keyed by cell position rather than by enemy, so each cell holds at most one enemy marker. A
    /// second enemy team on the same cell is skipped with a warning.
    /// </summary>
    private Dictionary<string, GameObject> allEnemyUnit;
    /// <summary>
    /// Keyed by chest position, with at most one chest marker per cell, and rebuilt on every
    /// UpdateChestUnits call.
    /// </summary>
    private Dictionary<string, GameObject> _allChestUnit;

    /// <summary>
    /// Dictionary indexer: an id with no anchor throws KeyNotFoundException instead of returning
    /// null.
    /// </summary>
    private Transform GetAnimUnitParentTransform(string _IdStr)
    {
        return animUnitParents[_IdStr];
    }
    
    /// <summary>
    /// Transform.Find returns null if the cell object has no child named "Unit", and the caller's
    /// Instantiate then gets a null parent.
    /// </summary>
    private Transform GetUnitParentTransform(string _IdStr)
    {
        return allMapCellGOs[_IdStr].transform.Find("Unit");
    }

    private Transform GetChestParentTransform(string _IdStr)
    {
        return allMapCellGOs[_IdStr].transform.Find("Chest");
    }

    private GameObject GetMapCellGo(string _IdStr)
    {
        return allMapCellGOs[_IdStr];
    }

    /// <summary>
    /// Despite the parameter name, the lookup key is the team id, matching how GenerateTeamUnit
    /// fills allTeamUnits.
    /// </summary>
    private GameObject GetUnitGO(string _Id)
    {
        return allTeamUnits[_Id];
    }

    /// <summary>
    /// The key is a cell position string, because enemy markers are stored per cell.
    /// </summary>
    private GameObject GetEnemyGo(string _position)
    {
        return allEnemyUnit[_position];
    }


        /// <summary>
        /// The order matters: InitAllData must create the dictionaries before InitMapRect adds to
        /// them. The message handlers are registered before the closing ChangeCommandState(None),
        /// which clears all selection state and performs the first UpdateUI. OnClose removes
        /// handlers on the same DungeonMsg channel through RemoveAbout(this).
        /// </summary>
        public override void OnDisplay(object _args)
    {
        base.OnDisplay(_args);
        Debug.Log($"已读取到ID为{GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.dungeonId}的地牢信息，当前地牢探索度为{GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.ExploreRate}");
        Debug.Log($"共有{GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.CellsInfo.Count}个单元格");
        InitAllData();
        RgstBtn();
        InitMapRect(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon);

        //message
        MessageManager.Instance.Get<DungeonMsg>(true).RegisterHandler(DungeonMsg.UpdateUI,
            (sender, e) =>
            {
                // While a move tween plays, refresh requests are dropped. The screen is brought up
                // to date when the tween's completion callback calls ChangeCommandState(None),
                // which calls UpdateUI directly.
                if(isAnimating)
                    return;
                
                UpdateUI();
            });
        
        MessageManager.Instance.Get<DungeonMsg>(true).RegisterHandler(DungeonMsg.AnimateOn,
            (sender, e) =>
            {
                isAnimating = true;
                Debug.Log("AnimaOn");
            });
        
        MessageManager.Instance.Get<DungeonMsg>(true).RegisterHandler(DungeonMsg.AnimateOff,
            (sender, e) =>
            {
                isAnimating = false;
                Debug.Log("AnimaOff");
            });
        
        ChangeCommandState(CommandStateType.None);
    }
    
    
    /// <summary>
    /// Wires the three fixed buttons once per display. Each handler checks isAnimating itself.
    /// </summary>
    protected virtual void RgstBtn()
    {
        Utils.SetListener(Get<Button>("NextTurn").onClick, NextTurn );
        Utils.SetListener(Get<Button>("ReturnToCar").onClick, ReturnToCar );
        Utils.SetListener(Get<Button>("Debug_Explore").onClick, Debug_Explore );
    }
    
    /// <summary>
    /// Team, enemy and chest markers are children of each cell's "Unit" or "Chest" transform, so
    /// destroying the cell objects takes those markers with them.
    /// </summary>
    protected override void OnClose()
    {
        foreach (var pair in allMapCellGOs)
        {
            Destroy(pair.Value);
        }
        
        MessageManager.Instance.Get<DungeonMsg>(true).RemoveAbout(this);
        
        base.OnClose();
    }
    
    /// <summary>
    /// Fresh dictionaries on each display keep keys from an earlier display from colliding with the
    /// Dictionary.Add calls in InitMapRect, which throw on duplicate keys.
    /// </summary>
    private void InitAllData()
    {
        animUnitParents = new Dictionary<string, Transform>();
        allMapCellGOs = new Dictionary<string, GameObject>();
        allTeamUnits = new Dictionary<string, GameObject>();
        allEnemyUnit = new Dictionary<string, GameObject>();
        _allChestUnit = new Dictionary<string, GameObject>();
        
        SideTeamUI = Get<Transform>("SideTeamUI");

        isAnimating = false;
    }
    
    /// <summary>
    /// Builds two parallel layers from the same CellsInfo entries. Under "CellRect" it builds
    /// clickable cells registered in allMapCellGOs, and under "UnitRect" it builds named anchors
    /// registered in animUnitParents. Both layers share the cell's key, so a position id can find
    /// either one. Calling this twice without InitAllData would throw on the repeated keys.
    /// </summary>
    public void InitMapRect(Dungeon _dungeon)
    {
        Get<DungeonMapRectController>("MapRect").InitMapRect(_dungeon);

        BuildMultipleItem(Get<Transform>("CellRect"), _dungeon.CellsInfo,
            (MapCell, _Cell_Info) =>
            {
                MapCell.GetComponent<DungeonCellMono>().InitCell(_Cell_Info.Value, _dungeon.dungeonId);
                // The closure captures the cell object, so a click reads the cell's current
                // CellInfo from DungeonCellMono when it fires.
                MapCell.GetComponent<DungeonCellMono>().ButtonInit(() => { CellBtnAction(MapCell); });
                
                allMapCellGOs.Add(_Cell_Info.Key, MapCell);
            });
        
        BuildMultipleItem(Get<Transform>("UnitRect"), _dungeon.CellsInfo,
            (UnitPosition, _Cell_Info) =>
            {
                // Each anchor is renamed to its position id so it can be matched to its map cell.
                UnitPosition.name = _Cell_Info.Key;
                animUnitParents.Add(_Cell_Info.Key, UnitPosition.transform);
            });
        
        
    }

    /// <summary>
    /// Does nothing while no current dungeon is set. Markers are rebuilt before the state switch,
    /// and every state except None calls SideTeamUIStatic. Those states therefore need a non-null
    /// currentSelectedTeam, because SideTeamUIStatic dereferences it. Exchange shows only the base
    /// side panel and has no extension area.
    /// </summary>
    private void UpdateUI()
    {
        if (GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon != null)
        {
            UpdateTeamUnits();
            UpdateMarkers();
            UpdateButton();
            UpdateEnemyUnits();
            UpdateChestUnits();
            UpdateExplorerReward();
            UpdateSideTeamIndex();
            
            // RemoveAllListeners before AddListener keeps exactly one handler on the button, even
            // though this runs on every refresh.
            Get<Button>("Debug_1").onClick.RemoveAllListeners();
            Get<Button>("Debug_1").onClick.AddListener(Debug_1);
            
            // Turn text reads "ExploreTurn/ExploreTurnMax", for example 3 of 10 turns shows
            // "3/10".
            Get<Text>("ExploreRateValue").text = $"{GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.ExploreRate}%";
            Get<Text>("ExploreTurnValue").text = $"{GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().ExploreTurn}/{GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().ExploreTurnMax}";
            Get<Text>("ExploreStateText").text = GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.isFinished ? Singleton<Localization>.Instance.GetText("DungeonUIScript_AlreadyCompleteDungeon") : Singleton<Localization>.Instance.GetText("DungeonUIScript_NAlreadyCompleteDungeon");

            switch (currentCommandState) {
                case CommandStateType.None:
                    break;
                case CommandStateType.Movement:
                    SideTeamUIStatic();
                    OnMovementState();
                    break;
                case CommandStateType.Exchange:
                    SideTeamUIStatic();
                    break;
                case CommandStateType.Member:
                    SideTeamUIStatic();
                    OnMemberState();
                    break;
                case CommandStateType.NewTeam:
                    SideTeamUIStatic();
                    OnNewTeamState();
                    break;
                case CommandStateType.ReformTeam:
                    SideTeamUIStatic();
                    OnReformTeamState();
                    break;
            }
        }
    }
    
    /// <summary>
    /// Sets the state, then DisableOtherState resets every selection not owned by the new state and
    /// hides all ExtendArea panels. UpdateUI then lets the active state's function re-enable its
    /// own panel. Because UpdateUI is called directly here, state changes refresh the screen even
    /// while isAnimating is set.
    /// </summary>
    public void ChangeCommandState(CommandStateType state)
    {
        currentCommandState = state;
        DisableOtherState(currentCommandState);
        
        UpdateUI();
    }

    /// <summary>
    /// Clears the dictionary right after calling Destroy. Unity destroys objects at the end of the
    /// frame, but the new markers do not depend on the old ones, so rebuilding at once in the same
    /// frame works.
    /// </summary>
    private void UpdateTeamUnits()
    {
        foreach (var pair in allTeamUnits)
        {
            Destroy(pair.Value);
        }
        
        allTeamUnits.Clear();
        
        foreach (var pair in GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allTeams)
        {
            GenerateTeamUnit(GetUnitParentTransform(pair.Value.positionId), pair.Value);
        }
    }

    /// <summary>
    /// Flattens every team into one tuple per member (team key, team, person). Two teams with 3 and
    /// 2 members give 5 index buttons, and buttons from the same team share that team's key as
    /// their name.
    /// </summary>
    private void UpdateSideTeamIndex()
    {
        var captainDic = GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allTeams
            .SelectMany(team => team.Value.MembersIdList, (team, memberId) => (team.Key, team.Value, GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId)))
            .ToList();

        BuildMultipleItem(Get<Transform>("SideTeamIndex"),captainDic, (unitGo, pair) =>
        {
            unitGo.name = pair.Key;
                
            //captain img
            unitGo.transform.Find("CaptainImg").GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Hero/" + pair.Item3.ImageId);
                
            //selectedMarker
            unitGo.transform.Find("SelectedMarker").gameObject.SetActive(pair.Item2.CurrentMovement > 0);
                
            //button action
            unitGo.GetComponent<Button>().onClick.RemoveAllListeners();
            // TrySelectTeamUnit passes through None and ends in Movement, and leaving Member there
            // resets the member id to -1. The member id is therefore set only after that call, and
            // the switch to Member keeps it.
            unitGo.GetComponent<Button>().onClick.AddListener(() =>
            {
                TrySelectTeamUnit(pair.Item2);
                GameMgr.Get<IDungeonCityManager>().SetSelectedMemberId(pair.Item3.PeopleID);
                ChangeCommandState(CommandStateType.Member);
                            
                //切换队伍位置
                RectTransform unitRect = GetUnitParentTransform(pair.Item2.positionId).gameObject.GetComponent<RectTransform>();
                // Forces a layout pass so world positions are current before they are read. The
                // new anchoredPosition is MapRect's position in Map space minus the cell's
                // position in Map space, which moves the selected cell onto Map's local origin.
                // For example, a cell offset by (300, -150) within MapRect gives (-300, 150),
                // assuming anchoredPosition matches local position.
                Canvas.ForceUpdateCanvases();
                _gos["MapRect"].GetComponent<RectTransform>().anchoredPosition =
                    (Vector2)_gos["Map"].transform.InverseTransformPoint(_gos["MapRect"].transform.position)
                    - (Vector2)_gos["Map"].transform.InverseTransformPoint(unitRect.transform.position);
                            
                // Looks up the unit by the allTeams key, which assumes that key equals
                // Team.GetTeamId(), the key used by allTeamUnits.
                GetUnitGO(pair.Item1).GetComponent<DungeonUnitMono>().StartBlink();
            });
        });
    }

    /// <summary>
    /// Rebuilds enemy markers the same way as team markers, parenting each under its cell's "Unit"
    /// child.
    /// </summary>
    private void UpdateEnemyUnits()
    {
        foreach (var pair in allEnemyUnit)
        {
            Destroy(pair.Value);
        }
        
        allEnemyUnit.Clear();
        
        foreach (var pair in GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allEnemyUnits)
        {
            GenerateEnemyUnit(GetUnitParentTransform(pair.Value.positionId), pair.Value);
        }
    }

    /// <summary>
    /// Chest markers go under each cell's "Chest" child, keyed by the chest's Pos.
    /// </summary>
    private void UpdateChestUnits()
    {
        foreach (var pair in _allChestUnit)
        {
            Destroy(pair.Value);
        }
        
        _allChestUnit.Clear();
        
        foreach (var pair in GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.Chests)
        {
            GenerateChestUnit(GetChestParentTransform(pair.Value.Pos), pair.Value);
        }
    }
    
    /// <summary>
    /// Computes tier thresholds with integer math. With 4 tiers and 50 cells, percentStep is 100/4
    /// = 25, cellExploreRate is 50/4 = 12, and addOnNumForLast is 50 - 4*12 = 2, which the last
    /// tier must also cover. An empty FinishExplorerRate or ExplorerRewardReceive list throws
    /// DivideByZeroException.
    /// </summary>
    private void UpdateExplorerReward()
    {
        var _dungeon = GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon;
        var _list = _dungeon.FinishExplorerRate;
        var _ui = Get<Transform>("explorerRewardUI");
        
        var percentStep = 100 / _list.Count;
        var cellExploreRate = _dungeon.CellsInfo.Count / _dungeon.ExplorerRewardReceive.Count;
        var addOnNumForLast = _dungeon.CellsInfo.Count - _list.Count * cellExploreRate;
        (int ,bool)[] sortingByRceive = new (int ,bool)[_list.Count];
        var right = _list.Count - 1;
        var left = 0;
        // Writes reached flags back into the dungeon's FinishExplorerRate list. At ExploreRate 60
        // with step 25, tiers 0 (25%) and 1 (50%) become true. The last tier is forced false until
        // the rate is exactly 100, even when an uneven step would otherwise reach it.
        for (int i = 0; i < _list.Count; i++) {
            if ((i+1) * percentStep <= _dungeon.ExploreRate) {
                _list[i] = true;
            }
            if (i == _list.Count - 1 && _dungeon.ExploreRate != 100) {
                _list[i] = false;
            }
            if (_dungeon.ExplorerRewardReceive[i]) {
                sortingByRceive[right] = (i, _list[i]);
                right--;
            }
            else {
                sortingByRceive[left] = (i, _list[i]);
                left++;
            }
        }

        // Gives the index of the tier being worked on. At rate 60, 60/25 = 2, so the target is
        // tier 2 at 75%.
        int explorerNowNum = (int)_dungeon.ExploreRate / percentStep;
        if (_dungeon.exploredCells.Count != _dungeon.CellsInfo.Count)
        {
            // Cells left before the next tier are (explorerNowNum+1)*cellExploreRate minus the
            // explored count, plus the leftover cells on the last tier. At rate 60 with 30 cells
            // explored, that is 3*12 - 30 = 6. At rate 80, index 3 is the last tier, so the figure
            // is 4*12 + 2 - explored.
            _ui.Find("ExploreRate/Text").GetComponent<Text>().text = string.Format(Singleton<Localization>.Instance.GetText("DungeonUIScript_Task"),
                ((explorerNowNum + 1) * cellExploreRate - _dungeon.exploredCells.Count + (explorerNowNum == _list.Count - 1 ? addOnNumForLast : 0)));
            _ui.Find("ExploreRate/SliderBase/Slider").GetComponent<Slider>().value = _dungeon.ExploreRate / 100f;
            // The quest bar marks the next tier's percentage, for example 0.75 for tier 2. The
            // last tier always targets 100.
            _ui.Find("ExploreRate/SliderBase/QuestSlider").GetComponent<Slider>().value = (explorerNowNum + 1 != _list.Count ? (explorerNowNum + 1) * percentStep : 100) / 100f;
        }
        else {
            _ui.Find("ExploreRate/Text").GetComponent<Text>().text = null;
            _ui.Find("ExploreRate/SliderBase/Slider").GetComponent<Slider>().value = 1;
            _ui.Find("ExploreRate/SliderBase/QuestSlider").GetComponent<Slider>().value = 1;
        }
        Get<Text>("QuestStateText").text = string.Format(Singleton<Localization>.Instance.GetText("DungeonUIScript_NowTask"), (explorerNowNum + 1 != _list.Count ? $"{(explorerNowNum + 1) * percentStep}%" : "100%"));
        // Reached when the integer division equals the tier count, which overrides the text set
        // just above. With step 25 that happens at rate 100; with 3 tiers the step is 33, so a
        // rate of 99 already gives 99/33 = 3.
        if (explorerNowNum == _list.Count)
        {
            Get<Text>("QuestStateText").text = Singleton<Localization>.Instance.GetText("DungeonUIScript_CompleteDungeon1");
        }
        BuildMultipleItem(_ui.Find("Scroll View/Viewport/Content"), sortingByRceive, (gameObject, tuple) =>
        {
            // Tier labels use the 0-based tier index from the sorted tuple, not the display
            // position. The last tier is labelled 100% rather than count*step.
            gameObject.transform.Find("Image (1)/Image/Text").GetComponent<Text>().text = (tuple.Item1 + 1 != _list.Count ? $"{(tuple.Item1 + 1) * percentStep}%" : "100%");
            // Rewards for a tier come from table "DungeonRewardLevel", row dungeonId, column
            // RewardLevel plus the 0-based tier index.
            var primReward = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetStrings("DungeonRewardLevel", _dungeon.dungeonId.ToString(),
                $"RewardLevel{tuple.Item1}");
            BuildMultipleItem(gameObject.transform.Find("Image (1)/Scroll View/Viewport/Content").transform, primReward,
            (go, reward) =>
            {
                // Each reward string is split on '_' into an icon id and an amount. An empty
                // string leaves its item unfilled. A non-empty string without '_' throws
                // IndexOutOfRangeException at index 1.
                if (reward != "")
                {
                    var rewardId = reward.Split('_')[0];
                    var rewardNum = reward.Split('_')[1];
                    go.transform.Find("ItemIcon").GetComponent<Image>().sprite = 
                        ResourceManager.Instance.Load<Sprite>("Pic/property/" + rewardId);
                    go.transform.Find("Amount").GetComponent<Text>().text = rewardNum;
                }
            });
            //区域未达到解锁条件时
            gameObject.transform.Find("Image (1)").GetComponent<Button>().interactable = tuple.Item2;
            gameObject.transform.Find("MaskPanel").gameObject.SetActive(_dungeon.ExplorerRewardReceive[tuple.Item1]);
        });
    }
    
    /// <summary>
    /// Skips teams whose id already has a marker, so at most one marker exists per team. The click
    /// handler goes through UnitBtnAction, which applies the isAnimating guard and the current
    /// command state.
    /// </summary>
    private void GenerateTeamUnit(Transform unitParent, Team team)
    {
        if (allTeamUnits.ContainsKey(team.GetTeamId()))
        {
            Debug.LogWarning("创建团队单位时出现问题");
            return;
        }
        var unitPrefab = ResourceManager.Instance.Load<GameObject>("Prefabs/UI/Dungeon_TeamUnit");
        GameObject unitGo = Instantiate(unitPrefab, unitParent);
        unitGo.GetComponent<DungeonUnitMono>().InitUnit(unitParent, team.GetTeamId());
        unitGo.GetComponent<DungeonUnitMono>().ButtonInit(() =>
        {
            Debug.Log($"这里是{team.CaptainId}小队，共有{team.MembersIdList.Count}名成员，队长为{GameMgr.Get<IPeopleManager>().GetPeopleByID(team.CaptainId).Name}");
            UnitBtnAction(unitGo);
        });
        allTeamUnits.Add(team.GetTeamId(), unitGo);
    }
    
    /// <summary>
    /// The marker is created even on unexplored cells but starts inactive until its position is in
    /// exploredCells, so it appears on the next rebuild after the cell is explored.
    /// </summary>
    private void GenerateEnemyUnit(Transform unitParent, EnemyTeam ETeam)
    {
        if (allEnemyUnit.ContainsKey(ETeam.positionId))
        {
            Debug.LogWarning("创建敌人单位时出现问题");
            return;
        }
        
        var unitPrefab = ResourceManager.Instance.Load<GameObject>("Prefabs/UI/Dungeon_EnemyUnit");
        GameObject unitGo = Instantiate(unitPrefab, unitParent);
        unitGo.GetComponent<DungeonEnemyMono>().InitUnit(unitParent, ETeam.positionId);
        unitGo.SetActive(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.exploredCells.Contains(ETeam.positionId) ? true : false);
        allEnemyUnit.Add(ETeam.positionId, unitGo);
    }
    
    /// <summary>
    /// The chest's local position is reset to zero so it sits on the cell's "Chest" anchor. Like
    /// enemies, it stays hidden until its cell is explored.
    /// </summary>
    private void GenerateChestUnit(Transform chestParent, Chest chest)
    {
        if (_allChestUnit.ContainsKey(chest.Pos))
        {
            Debug.LogWarning("创建宝箱时出现问题");
            return;
        }
        
        var chestPrefab = ResourceManager.Instance.Load<GameObject>("Prefabs/UI/Dungeon_ChestUnit");
        GameObject chestGo = Instantiate(chestPrefab, chestParent);
        chestGo.transform.SetParent(chestParent);
        chestGo.GetComponent<RectTransform>().localPosition = new Vector2(0,0);
        chestGo.SetActive(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.exploredCells.Contains(chest.Pos) ? true : false);
        _allChestUnit.Add(chest.Pos, chestGo);
    }
    
    /// <summary>
    /// First resets the pass and team markers and refreshes the exploration marker on every cell.
    /// It then lights every cell of the selected route, and the route's last cell also shows the
    /// destination marker with the reachable flag and cost from CheckSelectedRouteReachable. An
    /// empty route draws no destination. Team markers show the candidate cells in
    /// create_createPositions.
    /// </summary>
    private void UpdateMarkers()
    {
        foreach (var pair in allMapCellGOs)
        {
            pair.Value.GetComponent<DungeonCellMono>().PassMarkerActive(false);
            pair.Value.GetComponent<DungeonCellMono>().TeamMarkerActive(false);
            pair.Value.GetComponent<DungeonCellMono>().UpdateExplorationMarker();
        }
        
        for (int i = 0; i < GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().GetCurrentRouteIds().Count; i++)
        {
            GetMapCellGo(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().GetCurrentRouteIds()[i])
                .GetComponent<DungeonCellMono>().PassMarkerActive(true);

            if (i == GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().GetCurrentRouteIds().Count - 1)
            {
                GetMapCellGo(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().GetCurrentRouteIds()[i])
                    .GetComponent<DungeonCellMono>().DestinationMarkerActive(GameMgr.Get<IDungeonCityManager>().CheckSelectedRouteReachable(out int routeCost), routeCost);
            }
        }

        foreach (var pos in GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_createPositions)
        {
            GetMapCellGo(pos)
                .GetComponent<DungeonCellMono>().TeamMarkerActive(true);
        }
    }

    private void UpdateButton()
    {
        
    }
    
    /// <summary>
    /// Needs currentSelectedTeam to be set. Every listener is cleared before it is added because
    /// this runs on each refresh. It fills only the base info, member list and action buttons; the
    /// state functions fill the extension panels.
    /// </summary>
    private void SideTeamUIStatic()
    {
        SideTeamUI.gameObject.SetActive(true);

        Get<Button>("SideTeamUI_Close").onClick.RemoveAllListeners();
        Get<Button>("SideTeamUI_Close").onClick.AddListener( () =>
        {
            if (isAnimating)
                return;
            
            // Closing goes back to None, which hides the panel and clears the selected team,
            // route, member and new-team scratch data.
            ChangeCommandState(CommandStateType.None);
        });
        
        //BaseInfo
        var baseInfoPath = "TeamInfo/BaseInfo" + "/ContentText";
        //Other Content have been change by state function
        SideTeamUI.Find(baseInfoPath + "/CaptainName").GetComponent<Text>().text =
            GameMgr.Get<IPeopleManager>().GetPeopleByID(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon()
                .currentSelectedTeam.CaptainId).Name;
        SideTeamUI.Find(baseInfoPath + "/Movement").GetComponent<Text>().text =
            $"{GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.CurrentMovement}"
            +$"/{GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.MaxMovement}";
        SideTeamUI.Find(baseInfoPath + "/ExploreAbility").GetComponent<Text>().text =
            $"{GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.ExploreAbility}";
        SideTeamUI.Find(baseInfoPath + "/ExploreChance").GetComponent<Text>().text =
            $"{GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.ExploreChance}%";

        //member btn
        var memberInfoPath = "TeamInfo/MemberInfo/";
        // Clicking a member sets the member id before switching to Member. DisableOtherState keeps
        // the member id for that state, so the Member panel shows that person.
        BuildMultipleItem(SideTeamUI.Find(memberInfoPath+"Member_Btns"),
            GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.MembersIdList,
            (go, menberId) =>
            {
                var member = GameMgr.Get<IPeopleManager>().GetPeopleByID(menberId);
                //member btn img
                go.transform.Find("HeroImage").GetComponent<Image>().sprite =
                    ResourceManager.Instance.Load<Sprite>("Pic/Hero/" + member.ImageId);
                    
                //member btn action
                go.transform.Find("HeroBtn").GetComponent<Button>().onClick.RemoveAllListeners();
                go.transform.Find("HeroBtn").GetComponent<Button>().onClick.AddListener(() =>
                {
                    if(isAnimating)
                        return;
                    
                    GameMgr.Get<IDungeonCityManager>().SetSelectedMemberId(menberId);
                    ChangeCommandState(CommandStateType.Member);
                });
            });

        //Command
        var actionPath = "TeamAction/";
        SideTeamUI.Find(actionPath + "MoveBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        SideTeamUI.Find(actionPath + "MoveBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            if(isAnimating)
                return;
            
            // With a reachable route already chosen, the button moves the team immediately.
            // Otherwise it enters Movement so the player can pick a destination. If
            // TryMoveTeamUpdate returns false, no animation starts and the screen is left as it
            // was.
            if (GameMgr.Get<IDungeonCityManager>().CheckSelectedRouteReachable())
            {
                if (GameMgr.Get<IDungeonCityManager>().TryMoveTeamUpdate(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.GetTeamId(), out var routeTemp))
                {
                    PlayMoveAnim(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.GetTeamId(), routeTemp);
                }
                Debug.Log("移动");
            }
            else
            {
                ChangeCommandState(CommandStateType.Movement);
            }
        });
        
        SideTeamUI.Find(actionPath + "NewTeamBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        SideTeamUI.Find(actionPath + "NewTeamBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            if(isAnimating)
                return;
            
            ChangeCommandState(CommandStateType.NewTeam);
        });
        
        SideTeamUI.Find(actionPath + "ReformTeamBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        SideTeamUI.Find(actionPath + "ReformTeamBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            if(isAnimating)
                return;

            ChangeCommandState(CommandStateType.ReformTeam);
        });
        
        SideTeamUI.Find(actionPath + "ExplorerBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        SideTeamUI.Find(actionPath + "ExplorerBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (isAnimating)
                return;
            // The scout cost starts from the table value. CarpetSearchSkill sets it to 1 first,
            // then HawkEyeSkill subtracts the DungeonSkill row "4" value, and the result is
            // clamped at 0. With base 3, both skills and a subtraction of 2, the cost goes 3 to 1
            // to -1 to 0.
            int baseCost = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "DungeonExploreCost", "Value");
            string tips = "";
            if (GameMgr.Get<IDungeonCityManager>().CarpetSearchSkill(out string skillTips))
            {
                baseCost = 1;
                tips += Singleton<Localization>.Instance.GetText("DungeonUIScript_Skill1");
            }
            if (GameMgr.Get<IDungeonCityManager>().HawkEyeSkill(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.GetTeamId(), out skillTips))
            {
                baseCost -= MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("DungeonSkill", "4", "Value");
                tips += Singleton<Localization>.Instance.GetText("DungeonUIScript_Skill2");
            }
            baseCost = Mathf.Max(baseCost, 0);
            // The cost and skill tips are only put into the dialog text. Confirm calls
            // TeamInitiativeExplore for the selected team, and Cancel does nothing.
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                "Common_Inform",
                string.Format(Singleton<Localization>.Instance.GetText("DungeonUIScript_Scout"), tips, baseCost),
                null, new List<string> {
                    Singleton<Localization>.Instance.GetText("Common_Confirm"), Singleton<Localization>.Instance.GetText("Common_Cancel") }, new List<Action>
                {
                    () =>
                    {
                        GameMgr.Get<IDungeonCityManager>().TeamInitiativeExplore(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.GetTeamId());
                    },
                    () =>
                    {
                        
                    }
                }, -1));
            // These run as soon as the dialog opens, not after the player chooses.
            UpdateUI();
            SideTeamUIStatic();
        });
    }

    /// <summary>
    /// Each branch clears the data owned by a state other than the target. For example, going from
    /// Movement to Member clears the route but keeps the member id, and None also hides the side
    /// panel and drops the selected team. All ExtendArea children are then hidden, so the next
    /// UpdateUI shows only the target state's panel.
    /// </summary>
    private void DisableOtherState(CommandStateType type)
    {
        if(type == CommandStateType.None)
        {
            SideTeamUI.gameObject.SetActive(false);
            GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam = null;
        }
        
        if(type != CommandStateType.Movement)
        {
            GameMgr.Get<IDungeonCityManager>().ClearSelectedRoute();
        }

        if (type != CommandStateType.Member)
        {
            GameMgr.Get<IDungeonCityManager>().SetSelectedMemberId(-1);
        }
        
        if(type != CommandStateType.NewTeam)
        {
            GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_New.Clear();
            GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_Old.Clear();
            GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_readyToCreate = false;
            GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_createPositions.Clear();
        }

        for (int i = 0; i < SideTeamUI.Find("ExtendArea").childCount; i++)
        {
            SideTeamUI.Find("ExtendArea").GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Chooses one of three hints: a reachable selected route shows its cost, an empty route asks
    /// for a destination, and an unreachable route says the team cannot move.
    /// </summary>
    private void OnMovementState()
    {
        string path = "ExtendArea/Movement";
        SideTeamUI.Find(path).gameObject.SetActive(true);

        if (GameMgr.Get<IDungeonCityManager>().CheckSelectedRouteReachable())
        {
            var cost = GameMgr.Get<IDungeonCityManager>().GetRouteCost(GameMgr.Get<IDungeonCityManager>().GetSelectedRoute());
            SideTeamUI.Find(path + "/Hint").GetComponent<Text>().text =
                string.Format(Singleton<Localization>.Instance.GetText("DungeonUIScript_Move1"), cost);
        }
        else if (GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().GetCurrentRouteIds().Count == 0)
        {
            SideTeamUI.Find(path + "/Hint").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonUIScript_Move2");
        }
        else
        {
            SideTeamUI.Find(path + "/Hint").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonUIScript_CantMove");
        }
    }

    /// <summary>
    /// Needs a valid selected member id, because the person found by it is dereferenced at once. It
    /// fills the stat bars, pet, three equipment slots, backpack, status icons, carry weight and
    /// skill for that person.
    /// </summary>
    private void OnMemberState()
    {
        string path = "ExtendArea/Member";
        SideTeamUI.Find(path).gameObject.SetActive(true);

        var memberInfoPath = path+"/MemberInfo";
        var personalTemp = GameMgr.Get<IPeopleManager>().GetPeopleByID(GameMgr.Get<IDungeonCityManager>().GetSelectedMemberId());
        SideTeamUI.Find(memberInfoPath+"/Hero/HeroNameBG/HeroName").GetComponent<Text>().text = personalTemp.Name;
        SideTeamUI.Find(memberInfoPath + "/Hero/HeroImage").GetComponent<Image>().sprite =
            ResourceManager.Instance.Load<Sprite>("Pic/Hero/" + personalTemp.ImageId);
        
        // Each bar is the stat divided by its HardCode maximum, for example Hungry 30 of 100 gives
        // 0.3. The float cast keeps the result fractional where integer division would give 0.
        SideTeamUI.Find(memberInfoPath+"/Hero/Sliders/Hunger/Slider").GetComponent<Slider>().value =
            (float)personalTemp.Hungry / HardCode.Get_People_Hungry_Max(personalTemp);
        SideTeamUI.Find(memberInfoPath+"/Hero/Sliders/Fatigue/Slider").GetComponent<Slider>().value =
            (float)personalTemp.Fatigue / HardCode.Get_People_Fatigue_Max(personalTemp);
        SideTeamUI.Find(memberInfoPath+"/Hero/Sliders/Mood/Slider").GetComponent<Slider>().value =
            (float)personalTemp.Mood / HardCode.Get_People_Mood_Max(personalTemp);
        SideTeamUI.Find(memberInfoPath+"/Hero/Sliders/Thirst/Slider").GetComponent<Slider>().value =
            (float)personalTemp.Thirsty / HardCode.Get_People_Thirsty_Max(personalTemp);
        //Pet
        if (personalTemp.Equip.ContainsKey("Pet"))
        {
            Equip _Pet = personalTemp.Equip["Pet"];
            


            SideTeamUI.Find(memberInfoPath + "/Pet/PetImage").GetComponent<Image>().gameObject.SetActive(true);
            SideTeamUI.Find(memberInfoPath + "/Pet/PetBtn").GetComponent<Button>().interactable = true;
            SideTeamUI.Find(memberInfoPath + "/Pet/PetImage").GetComponent<Image>().sprite =
                GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(_Pet);

            SideTeamUI.Find(memberInfoPath + "/Pet/PetBtn").GetComponent<Button>().onClick.RemoveAllListeners();
            SideTeamUI.Find(memberInfoPath + "/Pet/PetBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                if(isAnimating)
                    return;

                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
                    "Common_ItemInfo", _Pet.Description, null, "Common_Confirm", () => { }, -1));

            });
        }
        else
        {
            SideTeamUI.Find(memberInfoPath + "/Pet/PetImage").GetComponent<Image>().gameObject.SetActive(false);
            SideTeamUI.Find(memberInfoPath + "/Pet/PetBtn").GetComponent<Button>().interactable = false;
        }
        UpdateEquip(SideTeamUI.Find(memberInfoPath), personalTemp, "Gun", personalTemp.Equip.ContainsKey("Gun"));
        UpdateEquip(SideTeamUI.Find(memberInfoPath), personalTemp, "HandFight", personalTemp.Equip.ContainsKey("HandFight"));
        UpdateEquip(SideTeamUI.Find(memberInfoPath), personalTemp, "Throw", personalTemp.Equip.ContainsKey("Throw"));
        
        // Items with a count above zero get an icon, amount and a handler that opens
        // DungeonItemPanel at the mouse position. Items with a count of zero or less have their
        // object destroyed.
        BuildMultipleItem(SideTeamUI.Find(memberInfoPath+"/Backpack/BPScrollView/Viewport/Content_Property"), GameMgr.Get<IDungeonCityManager>().GetProperty(personalTemp.PeopleID),
            (propertyGO, personalProperty) =>
            {
                if (personalProperty.GoodsCout > 0)
                {
                    propertyGO.transform.Find("PropertyImage").GetComponent<Image>().sprite =
                        GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(personalProperty);
                    propertyGO.transform.Find("PropertyAmount").GetComponent<Text>().text = personalProperty.GoodsCout.ToString();
                    propertyGO.transform.Find("PropertyButton").GetComponent<Button>().onClick.RemoveAllListeners();
                    propertyGO.transform.Find("PropertyButton").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        if(isAnimating)
                            return;

                        MonoSingleton<UIManager>.Instance.Open("DungeonItemPanel", 0, "", new DungeonItemPanel.DungeonItemPanelArg(Input.mousePosition , personalTemp.PeopleID, GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.GetTeamId(), personalProperty));
                    });
                }
                else
                {
                    Destroy(propertyGO);
                }
            });
        UpdateStatus(personalTemp);
        SideTeamUI.Find(memberInfoPath + "/Capacity/CapacityRate").GetComponent<Text>().text =
            $"{GameMgr.Get<IDungeonCityManager>().GetTotalWeight(personalTemp)}/{personalTemp.Capacity}";
        // State 1 shows the overload hint and state 2 the heavier one. State 0 and any other value
        // hide the hint.
        switch (personalTemp.OverloadState)
        {
            case 0:
                SideTeamUI.Find(memberInfoPath + "/Capacity/CapacityHint").gameObject.SetActive(false);
                break;
            case 1:
                SideTeamUI.Find(memberInfoPath + "/Capacity/CapacityHint").gameObject.SetActive(true);
                SideTeamUI.Find(memberInfoPath + "/Capacity/CapacityHint").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonUIScript_Overload");
                break;
            case 2:
                SideTeamUI.Find(memberInfoPath + "/Capacity/CapacityHint").gameObject.SetActive(true);
                SideTeamUI.Find(memberInfoPath + "/Capacity/CapacityHint").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonUIScript_VeryOverload");
                break;
            default:
                SideTeamUI.Find(memberInfoPath + "/Capacity/CapacityHint").gameObject.SetActive(false);
                break;
        }
        Utils.SetListener(SideTeamUI.Find(memberInfoPath + "/Capacity/CapacityHint").GetComponent<Button>().onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                "Key_Help", Singleton<Localization>.Instance.GetText("DungeonUIScript_OverloadEffect"),
                null, "Common_Confirm", () =>
                {
                }, -1));
        });
        //Skill
        int skill = GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().MemberAdditions[personalTemp.PeopleID].SkillId;
        SideTeamUI.Find(memberInfoPath + "/Skill").gameObject.SetActive(true);
        var skillName = skill >= 0 ?  MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("DungeonSkill", skill.ToString(), "SkillName") : Singleton<Localization>.Instance.GetText("Key_NoSkill");
        SideTeamUI.Find(memberInfoPath + "/Skill/SkillName").GetComponent<Text>().text = skillName;
        if (skill >= 0)
        {
            Utils.SetListener(SideTeamUI.Find(memberInfoPath + "/Skill/SkillBtn").GetComponent<Button>().onClick, () =>
            {
                var tips = skill >= 0 ? MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("DungeonSkill", skill.ToString(), "Description") +
                "\n" : Singleton<Localization>.Instance.GetText("DungeonUIScript_NoSkill2");
                // A type of 0 in the DungeonSkill table picks the first title, and any other type
                // picks the second.
                var temp = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("DungeonSkill", skill.ToString(), "type") ==
                    0 ? Singleton<Localization>.Instance.GetText("DungeonUIScript_SkillTitle1") : Singleton<Localization>.Instance.GetText("DungeonUIScript_SkillTitle2");
                // If SkillCanUseSelector allows use, a confirm dialog offers the skill, and on
                // success the side panel and status icons are redrawn before the effect text is
                // shown. Otherwise the dialog shows the reason from _behaviorTips instead.
                if (GameMgr.Get<IDungeonCityManager>().SkillCanUseSelector(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.GetTeamId(), personalTemp.PeopleID, out string _behaviorTips))
                {
                    var context = temp + tips + "\n\n" + Singleton<Localization>.Instance.GetText("DungeonUIScript_ConfirmSkill");
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
                         skillName, context,
                         null, new List<string> { Singleton<Localization>.Instance.GetText("DungeonUIScript_UseSkill"), Singleton<Localization>.Instance.GetText("Common_Cancel") }, new List<Action>
                {
                    () =>
                    {
                        if (GameMgr.Get<IDungeonCityManager>().SkillSelector(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.GetTeamId(), personalTemp.PeopleID, out string _temp))
                        {
                        SideTeamUIStatic();
                        UpdateStatus(personalTemp);
                                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
Singleton<Localization>.Instance.GetText("DungeonUIScript_SkillEffect"), _temp ?? "",
null, -1));
                        }
                    },
                    () =>
                    {

                    }
                }, -1)); 
                }
                else
                {
                    var context = temp + tips + "\n\n " +_behaviorTips;
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
                         skillName, context,
                         null,  -1));
                }
            });
        }
        else
        { 
            SideTeamUI.Find(memberInfoPath + "/Skill/SkillBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// isExist must match personal.Equip.ContainsKey(type), because the true branch indexes
    /// Equip[type] directly. Clicking a filled slot unequips it through RemoveEquip and refreshes
    /// the whole UI.
    /// </summary>
    private void UpdateEquip(Transform _transform, Personal personal, string type, bool isExist)
    {
        if (isExist)
        {
            Equip _Equip = personal.Equip[type];


            _transform.Find("Equip/"+type+"/EquipImage").GetComponent<Image>().gameObject.SetActive(true);
            _transform.Find("Equip/"+type+"/EquipBtn").GetComponent<Button>().interactable = true;
            _transform.Find("Equip/"+type+"/EquipImage").GetComponent<Image>().sprite =
                GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(_Equip);

            _transform.Find("Equip/"+type+"/EquipBtn").GetComponent<Button>().onClick.RemoveAllListeners();
            _transform.Find("Equip/"+type+"/EquipBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                if(isAnimating)
                    return;

                GameMgr.Get<IDungeonCityManager>().RemoveEquip(personal.PeopleID, type);
                UpdateUI();
            });
        }
        else
        {
            _transform.Find("Equip/"+type+"/EquipImage").GetComponent<Image>().gameObject.SetActive(false);
            _transform.Find("Equip/"+type+"/EquipBtn").GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Turns each status icon on or off from thresholds, where each maximum comes from HardCode.
    /// Mood below max times the table's DelightedRate shows the delighted icon. Mood at 70% shows
    /// tense and at 90% breakdown, so with max 100 a mood of 92 shows both. Fatigue uses 70% and
    /// 95%, hunger and thirst show at their maximum, injury at PeopleState 1 and drunk above 0.
    /// Each icon's help dialog is rebound on every call.
    /// </summary>
    private void UpdateStatus(Personal personal)
    {
        Get<Transform>("HeroState").Find("DelightedStatus").gameObject.SetActive(personal.Mood < HardCode.Get_People_Mood_Max(personal) * MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "DelightedRate", "Value") ? true : false);
        Utils.SetListener(Get<Transform>("HeroState").Find("DelightedStatus").transform.GetComponent<Button>().onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                 "Key_Help",Singleton<Localization>.Instance.GetText("DungeonUIScript_HintHappy"),
                null, "Common_Confirm", () =>
                {
                   
                }, -1));
        });
        Get<Transform>("HeroState").Find("MoodStatusText").gameObject.SetActive(personal.Mood >= HardCode.Get_People_Mood_Max(personal) * 0.7f);
        Utils.SetListener(Get<Transform>("HeroState").Find("MoodStatusText").transform.GetComponent<Button>().onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                 "Key_Help", Singleton<Localization>.Instance.GetText("DungeonUIScript_HintTense"),
                null, "Common_Confirm", () =>
                {
                  
                }, -1));
        });
        Get<Transform>("HeroState").Find("MoodMaxStatusText").gameObject.SetActive(personal.Mood >= HardCode.Get_People_Mood_Max(personal) * 0.9f);
        Utils.SetListener(Get<Transform>("HeroState").Find("MoodMaxStatusText").transform.GetComponent<Button>().onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                 "Key_Help", Singleton<Localization>.Instance.GetText("DungeonUIScript_HintBreakDown"),
                null, "Common_Confirm", () =>
                {
                    
                }, -1));
        });
        Get<Transform>("HeroState").Find("FatigueStatusText").gameObject.SetActive(personal.Fatigue >= HardCode.Get_People_Fatigue_Max(personal) * 0.7f);
        Utils.SetListener(Get<Transform>("HeroState").Find("FatigueStatusText").transform.GetComponent<Button>().onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                 "Key_Help", Singleton<Localization>.Instance.GetText("DungeonUIScript_HintTired"),
                null, "Common_Confirm", () =>
                {
                    
                }, -1));
        });
        Get<Transform>("HeroState").Find("FatigueMaxStatusText").gameObject.SetActive(personal.Fatigue >= HardCode.Get_People_Fatigue_Max(personal) * 0.95f);
        Utils.SetListener(Get<Transform>("HeroState").Find("FatigueMaxStatusText").transform.GetComponent<Button>().onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                 "Key_Help", Singleton<Localization>.Instance.GetText("DungeonUIScript_HintFatigued"),
                null, "Common_Confirm", () =>
                {
                   
                }, -1));
        });
        Get<Transform>("HeroState").Find("HungryStatusText").gameObject.SetActive(personal.Hungry >= HardCode.Get_People_Hungry_Max(personal));
        Utils.SetListener(Get<Transform>("HeroState").Find("HungryStatusText").transform.GetComponent<Button>().onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                 "Key_Help", Singleton<Localization>.Instance.GetText("DungeonUIScript_HintHungry"),
                null, "Common_Confirm", () =>
                {
                    
                }, -1));
        });
        Get<Transform>("HeroState").Find("ThirstyStatusText").gameObject.SetActive(personal.Thirsty >= HardCode.Get_People_Thirsty_Max(personal));
        Utils.SetListener(Get<Transform>("HeroState").Find("ThirstyStatusText").transform.GetComponent<Button>().onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                 "Key_Help", Singleton<Localization>.Instance.GetText("DungeonUIScript_HintDehydration"),
                null, "Common_Confirm", () =>
                {
                   
                }, -1));
        });

        Get<Transform>("HeroState").Find("InjuredStatusText").gameObject.SetActive(personal.PeopleState == 1);
        Utils.SetListener(Get<Transform>("HeroState").Find("InjuredStatusText").transform.GetComponent<Button>().onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                 "Key_Help", Singleton<Localization>.Instance.GetText("DungeonUIScript_HintInjured"),
                null, "Common_Confirm", () =>
                {
                    
                }, -1));
        });

        Get<Transform>("HeroState").Find("DrunkStatusText").gameObject.SetActive(personal.PeopleDrunk > 0);
        Utils.SetListener(Get<Transform>("HeroState").Find("DrunkStatusText").transform.GetComponent<Button>().onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                 "Key_Help", Singleton<Localization>.Instance.GetText("DungeonUIScript_HintDrunk"),
                null, "Common_Confirm", () =>
                {
                   
                }, -1));
        });

    }

    /// <summary>
    /// create_Old is rebuilt as the team members not moved into create_New. The hint then has three
    /// cases: no movement left disables creating, member picking counts usable neighbour cells, and
    /// position picking fills create_createPositions. A usable cell is explored, passable and free
    /// of teams and enemies.
    /// </summary>
    private void OnNewTeamState()
    {
        string path = "ExtendArea/NewTeam";
        SideTeamUI.Find(path).gameObject.SetActive(true);

        GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_Old = new List<int>();
        foreach (var item in GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.MembersIdList)
        {
            if (!GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_New.Contains(item))
            {
                GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_Old.Add(item);
            }
        }
        //show hint
        if (GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.CurrentMovement <= 0)
        {
            SideTeamUI.Find(path+"/Handle/NewTeamHint").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonUIScript_Action0");
            SideTeamUI.Find(path + "/Handle/CreateBtn/ButtonHint").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonUIScript_Creat");
            SideTeamUI.Find(path + "/Handle/CreateBtn").GetComponent<Button>().interactable = false;
        }

        else if (!GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_readyToCreate)
        {
            SideTeamUI.Find(path + "/Handle/CreateBtn").GetComponent<Button>().interactable = true;
            SideTeamUI.Find(path + "/Handle/NewTeamHint").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonUIScript_ChooseNewMember");
            SideTeamUI.Find(path + "/Handle/CreateBtn/ButtonHint").GetComponent<Text>().text =Singleton<Localization>.Instance.GetText("DungeonUIScript_Creat");
            GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_createPositions.Clear();

            var memTemp_old = 0;
            foreach (var itemTemp in GameMgr.Get<IDungeonCityManager>().GetNearbyReachableCell(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.positionId))
            {
                if (!GameMgr.Get<IDungeonCityManager>().CheckCellOccupiedByTeam(itemTemp.positionIdStr) && !GameMgr.Get<IDungeonCityManager>().CheckCellOccupiedByEnemy(itemTemp.positionIdStr) 
                    && itemTemp.isExplored && itemTemp.PassBlockType == Cell_Info.PassBlockEnum.Pass)
                {
                    memTemp_old++;
                }
            }
            if (memTemp_old == 0)
            {
                SideTeamUI.Find(path + "/Handle/NewTeamHint").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonUIScript_NoArea");
                SideTeamUI.Find(path + "/Handle/CreateBtn/ButtonHint").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonUIScript_Creat");
                SideTeamUI.Find(path + "/Handle/CreateBtn").GetComponent<Button>().interactable = false;
            }
            // UpdateUI drew the markers before this state ran, so they are redrawn here to show
            // the candidate cells just computed.
            UpdateMarkers();
        }
        else
        {
            SideTeamUI.Find(path + "/Handle/CreateBtn").GetComponent<Button>().interactable = true;
            SideTeamUI.Find(path+"/Handle/NewTeamHint").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonUIScript_ChoosePosition");
            SideTeamUI.Find(path+"/Handle/CreateBtn/ButtonHint").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Common_Cancel");
            var memTemp_new = 0;
            foreach (var itemTemp in GameMgr.Get<IDungeonCityManager>().GetNearbyReachableCell(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.positionId))
            {
                if (!GameMgr.Get<IDungeonCityManager>().CheckCellOccupiedByTeam(itemTemp.positionIdStr) && !GameMgr.Get<IDungeonCityManager>().CheckCellOccupiedByEnemy(itemTemp.positionIdStr)
                    && itemTemp.isExplored && itemTemp.PassBlockType == Cell_Info.PassBlockEnum.Pass)
                {
                    GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_createPositions.Add(itemTemp.positionIdStr);
                    memTemp_new++;
                }
                else
                    continue;
            }
            if (memTemp_new == 0)
            {
                SideTeamUI.Find(path + "/Handle/NewTeamHint").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonUIScript_NoArea");
                SideTeamUI.Find(path + "/Handle/CreateBtn/ButtonHint").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonUIScript_Creat");
                SideTeamUI.Find(path + "/Handle/CreateBtn").GetComponent<Button>().interactable = false;
            }
            UpdateMarkers();
        }
        
        //create Btn
        SideTeamUI.Find(path + "/Handle/CreateBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        // The button toggles between member picking and position picking. It enters position
        // picking only with movement left and at least one member chosen. Pressing it while ready
        // acts as Cancel.
        SideTeamUI.Find(path+"/Handle/CreateBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            if(isAnimating)
                return;
            
            if (GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_readyToCreate)
            {
                GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_readyToCreate = false;
                UpdateUI();
            }

            else if (GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.CurrentMovement > 0 && GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_New.Count > 0)
            {
                GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_readyToCreate = true;
                UpdateUI();
            }
        });
        

        BuildMultipleItem(SideTeamUI.Find(path+"/Origin/OriginTeam_Btns"),
            GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_Old, (GO, Id) =>
            {
                GO.transform.Find("HeroImage").GetComponent<Image>().sprite =
                    ResourceManager.Instance.Load<Sprite>("Pic/Hero/" + GameMgr.Get<IPeopleManager>().GetPeopleByID(Id).ImageId);

                GO.transform.Find("HeroBtn").GetComponent<Button>().onClick.RemoveAllListeners();
                GO.transform.Find("HeroBtn").GetComponent<Button>().onClick.AddListener(() =>
                {
                    if(isAnimating)
                        return;
                    
                    // Any change to the roster drops back to member picking, so candidate
                    // positions are recomputed for the new split.
                    GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_readyToCreate = false;
                    // Moving a member requires more than one to remain. A team of 3 with 2 moved
                    // has create_Old at 1, so further clicks are ignored.
                    if (GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_Old.Count > 1 && !GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_New.Contains(Id))
                    {
                        GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_New.Add(Id);
                    }
                    UpdateUI();
                });
            });
        BuildMultipleItem(SideTeamUI.Find(path+"/New/NewTeam_Btns"), GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_New,
            (GO, Id) =>
            {
                GO.transform.Find("HeroImage").GetComponent<Image>().sprite =
                    ResourceManager.Instance.Load<Sprite>("Pic/Hero/" + GameMgr.Get<IPeopleManager>().GetPeopleByID(Id).ImageId);

                GO.transform.Find("HeroBtn").GetComponent<Button>().onClick.RemoveAllListeners();
                GO.transform.Find("HeroBtn").GetComponent<Button>().onClick.AddListener(() =>
                {
                    if(isAnimating)
                        return;
                    
                    GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_readyToCreate = false;
                    if (GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_New.Contains(Id))
                    {
                        GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().create_New.Remove(Id);
                    }
                    UpdateUI();
                });
            });
    }
    

    
    /// <summary>
    /// Only opens the panel. The merge happens when another team's unit is clicked, through
    /// UnitBtnAction_ReformTeam.
    /// </summary>
    private void OnReformTeamState()
    {
        string path = "ExtendArea/ReformTeam";
        SideTeamUI.Find(path).gameObject.SetActive(true);
    }
    
    
    /// <summary>
    /// Cell clicks act only in Movement and NewTeam. In other states they only write the cell's
    /// position and pass type to the log.
    /// </summary>
    private void CellBtnAction(GameObject cellGo)
    {
        if(isAnimating)
            return;
        
        Cell_Info cellInfoTemp = cellGo.GetComponent<DungeonCellMono>().CellInfo;
        Debug.Log($"{cellInfoTemp.positionIdStr}");
        Debug.Log($"{cellInfoTemp.PassBlockType}");
        switch (currentCommandState)
        {
            case CommandStateType.Movement: 
                CellBtnAction_Movement(cellInfoTemp);
                break;
            case CommandStateType.NewTeam:
                CellBtnAction_NewTeam(cellInfoTemp);
                break;
            default: break;
        }
    }

    /// <summary>
    /// A click works as a two-step confirm. The first click on a cell builds a route from the
    /// team's position with GetRouteIdsList(..., false) and re-enters Movement, which keeps the
    /// route and redraws it. Clicking that route's end again while it is reachable starts the move.
    /// </summary>
    private void CellBtnAction_Movement(Cell_Info clickedCell)
    {
        if (GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam == null)
        {
            return;
        }
        
        if (GameMgr.Get<IDungeonCityManager>().CheckSelectedRouteReachable() && GameMgr.Get<IDungeonCityManager>().GetSelectedRouteEnd() == clickedCell.positionIdStr)
        {
            if (GameMgr.Get<IDungeonCityManager>().TryMoveTeamUpdate(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.GetTeamId(), out var routeTemp))
            {
                PlayMoveAnim(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.GetTeamId(), routeTemp);
            }
            Debug.Log("移动");
        }
        else
        {
            GameMgr.Get<IDungeonCityManager>().ResetSelectedRoute(GameMgr.Get<IDungeonCityManager>().GetRouteIdsList(
                GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.positionId, clickedCell.positionIdStr, false));
            
            ChangeCommandState(CommandStateType.Movement);
        }
    }
    
    /// <summary>
    /// Splits the chosen members onto the clicked cell. It relies on a selected team, which NewTeam
    /// has because SideTeamUIStatic is reached only with one. A failed split only logs and keeps
    /// the state.
    /// </summary>
    private void CellBtnAction_NewTeam(Cell_Info clickedCell)
    {
        if (GameMgr.Get<IDungeonCityManager>().TrySplitTeam(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.GetTeamId(), clickedCell.positionIdStr))
        {
            ChangeCommandState(CommandStateType.None);
        }
        else
        {
            Debug.Log("不能创建队伍");
        }
    }

    /// <summary>
    /// In ReformTeam a click merges with the clicked team, and in any other state it selects the
    /// clicked team. allTeams must contain the unit's teamId.
    /// </summary>
    private void UnitBtnAction(GameObject UnitGo)
    {
        if(isAnimating)
            return;
        
        string clickedTeamId = UnitGo.GetComponent<DungeonUnitMono>().teamId;
        
        switch (currentCommandState)
        {
            case CommandStateType.ReformTeam:
                UnitBtnAction_ReformTeam(clickedTeamId);
                break;
            default:
                TrySelectTeamUnit(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allTeams[clickedTeamId]);
                break;
        }
    }
    
    private void UnitBtnAction_ReformTeam(string teamId)
    {
        if (GameMgr.Get<IDungeonCityManager>().TryReformTeam(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.GetTeamId(), teamId))
        {
            ChangeCommandState(CommandStateType.None);
        }
        else
        {
            Debug.Log("不能重组队伍");
        }
    }
    
    /// <summary>
    /// Passing through None first clears the route, member id, new-team data and selected team, and
    /// hides the panels. The team is then selected and Movement entered, which shows its side
    /// panel.
    /// </summary>
    private void TrySelectTeamUnit(Team team)
    {
        ChangeCommandState(CommandStateType.None);
        
        if ((object)GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam == team)
        {
            return;
        }
        
        GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam = team;
        
        //出现team info
        ChangeCommandState(CommandStateType.Movement);
    }

    
    /// <summary>
    /// Hides the panel and route markers and moves the unit under the animation anchor of the
    /// selected team's position. The tween returned by Move then animates along the translated
    /// offsets. On completion, encounters are settled and the state returns to None, which rebuilds
    /// every marker.
    /// </summary>
    private void PlayMoveAnim(string teamId, List<string> routeTemp)
    {
        SideTeamUI.gameObject.SetActive(false);
        
        foreach (var pair in allMapCellGOs)
        {
            pair.Value.GetComponent<DungeonCellMono>().PassMarkerActive(false);
        }
        
        GetUnitGO(teamId).GetComponent<DungeonUnitMono>().transform.SetParent(GetAnimUnitParentTransform(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.positionId));
        GetUnitGO(teamId).GetComponent<DungeonUnitMono>().Move(MovePathTranslate(routeTemp)).OnComplete(() =>
        {
            GameMgr.Get<IDungeonCityManager>().EncounterSettlement();
            ChangeCommandState(CommandStateType.None);
        });
    }
    

    /// <summary>
    /// Turns a route of position ids into cumulative offsets from the first cell at 150 units per
    /// step. Rows grow downward, so they map to negative y. Cells at (row 2, col 3), (2, 4), (3, 4)
    /// give (150, 0) then (150, -150). A route of fewer than two entries gives an empty path.
    /// </summary>
    private List<Vector3> MovePathTranslate(List<string> route)
    {
        List<Vector3> movePath = new List<Vector3>();

        float vertical = 0;
        float horizontal = 0;

        for (int i = 0; i < route.Count - 1; i++)
        {
            vertical += DungeonFunc.GetRowIdByPosStr(route[i + 1]) -
                        DungeonFunc.GetRowIdByPosStr(route[i]);
            horizontal += DungeonFunc.GetColumnIdByPosStr(route[i + 1]) -
                          DungeonFunc.GetColumnIdByPosStr(route[i]);
            movePath.Add(new Vector3(horizontal * 150, vertical * -150));
        }

        return movePath;
    }
    
    
    /// <summary>
    /// Resets the state to None before the manager advances the turn, then refreshes with the new
    /// turn data.
    /// </summary>
    private void NextTurn()
    {
        if (isAnimating)
            return;
        
        ChangeCommandState(CommandStateType.None);
        
        GameMgr.Get<IDungeonCityManager>().NextTurn();
        
        UpdateUI();
    }
    
    private void ReturnToCar()
    {
        if (isAnimating)
            return;
        
        GameMgr.Get<IDungeonCityManager>().DungeonRetreat(false);
    }

    private void Debug_1()
    {
        MonoSingleton<UIManager>.Instance.Open("Dungeon_ExplorerRewardUI", 2, "", 0);
    }
    
    /// <summary>
    /// Removes the selected team if one is set, and returns to None only when removal succeeds.
    /// </summary>
    private void Debug_RemoveTeam()
    {
        if (GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam != null)
        {
            if (GameMgr.Get<IDungeonCityManager>().TryRemoveTeam(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentSelectedTeam.GetTeamId()))
            {
                ChangeCommandState(CommandStateType.None);
            }
        }
    }

    private void Debug_Finish()
    {
        if (isAnimating)
            return;
    }
    
    
    /// <summary>
    ///     <para>探索所有的区域</para>
    /// </summary>
    protected void Debug_Explore()
    {
        if (isAnimating)
            return;
        
        // Marks every cell explored through the manager, then redraws once after the loop rather
        // than once per cell.
        foreach (var pair in GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.CellsInfo)
        {
            GameMgr.Get<IDungeonCityManager>().ExplorePosition(pair.Key);
        }

        UpdateUI();
    }
}
