/*
 * Renders one dungeon map cell and its hover text. InitCell stores the cell data, names the
 * GameObject after the position id, picks a tile picture (random when the data holds "-1") and
 * sets up either block art or passable floor art. The map owner then drives the cell through the
 * marker methods and the button hooks. UpdateExplorationMarker must be called again after the
 * cell's explored state changes. Hovering a passable cell writes its terrain name and description
 * into the CellInfo panel of the DungeonUI window, and leaving clears both texts.
 */
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 地牢中的一块Cell
/// </summary>
public class DungeonCellMono : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Cell_Info CellInfo;
    public void InitCell(Cell_Info info, int dungeonId)
    {
        CellInfo = info;
        // The name is the position id plus "_Map"; for example, a position id "12" gives "12_Map".
        this.name = GetMapCellName(CellInfo.positionIdStr);
        UpdateExplorationMarker();
        // The dungeon type selects the art set: it is the tens digit of random picture ids and the
        // suffix of the block base sprite name.
        var dungeonType = MonoSingleton<Data>.Instance.TableAgent.GetInt("Dungeon", dungeonId.ToString(), nameof(DungeonTable.DungeonType));
        string imgBottom = null;
        string imgTop = null;
        if (CellInfo.isBlock)
        {
            // A "-1" picture means pick one at random. Range(1, 8) on ints gives 1 to 7, so
            // dungeon type 2 yields "21" to "27". The choice is written back to info.Image.
            var img = info.Image == "-1" ? (UnityEngine.Random.Range(1, 8) + dungeonType * 10).ToString() : info.Image;
            info.Image = img;
            imgBottom = img;

        }
        else
        {
            // Floor cells draw from Range(1, 9), that is 1 to 8, so dungeon type 2 yields "21" to
            // "28".
            var img = info.Image == "-1" ? (UnityEngine.Random.Range(1, 9) + dungeonType*10).ToString() : info.Image;
            info.Image = img;
            imgTop = img;
        }

        if (CellInfo.isBlock)
        { 
            // Block cells use a base sprite for the dungeon type, plus a building image shown at
            // its native size in the Block child.
            GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>($"Pic/Dungeon/Map/Block/BlockBase{dungeonType}");
            transform.Find("Block").gameObject.SetActive(true);
            transform.Find("Block").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Dungeon/Map/Block/TBuilding" + imgBottom);
            transform.Find("Block").GetComponent<Image>().SetNativeSize();
            // Unexplored blocks take a gray derived from the exploration marker's alpha, the same
            // rule UpdateExplorationMarker applies.
            if (CellInfo.isExplored) transform.Find("Block").GetComponent<Image>().color = Color.white;
            else transform.Find("Block").GetComponent<Image>().color = GetComplementaryColor(transform.Find("Markers/ExplorationMarker").GetComponent<Image>().color);

        }
        else
        {
            GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Dungeon/Map/Pass/Pass" + imgTop);
            // A SpecialImage of "-1" means no overlay, so the Special child is hidden instead of
            // loaded.
            if (info.SpecialImage != "-1")
            {
                transform.Find("Special").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Dungeon/Map/Pass/Pass" + info.SpecialImage);
                transform.Find("Special").GetComponent<Image>().SetNativeSize();
            }
            else
                transform.Find("Special").gameObject.SetActive(false);
            transform.Find("Block").gameObject.SetActive(false);


        }
    }
    public void ButtonInit(UnityAction action)
    {
        // Removes earlier listeners so the given action becomes the only one; AddButtonAction can
        // then stack more actions on top.
        transform.Find("CellBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("CellBtn").GetComponent<Button>().onClick.AddListener(action);
    }
    /// <summary>
    /// 添加从外部传入的点击动作
    /// </summary>
    /// <param name="action"></param>
    public void AddButtonAction(UnityAction action)
    {
        transform.Find("CellBtn").GetComponent<Button>().onClick.AddListener(action);
    }

    /// <summary>
    /// 设置是否展开可移动的Marker
    /// </summary>
    /// <param name="value"></param>
    /// <param name="movementCost"></param>
    public void PassMarkerActive(bool value, int movementCost = 1)
    {
        // Each call also hides the cost label, so after cells are re-marked, a cost shows only
        // where DestinationMarkerActive is called later.
        transform.Find("Markers/PassMarker").gameObject.SetActive(value);
        transform.Find("Markers/PassMarker/MovementCost").gameObject.SetActive(false);
    }

    /// <summary>
    /// 展开终点标记
    /// </summary>
    /// <param name="canReach">是否可以到达</param>
    /// <param name="movementCost">移动消耗</param>
    public void DestinationMarkerActive(bool canReach, int movementCost)
    {
        // The cost label sits under PassMarker, so it only appears when PassMarkerActive has shown
        // that marker; green means reachable and red means not.
        transform.Find("Markers/PassMarker/MovementCost").gameObject.SetActive(true);
        transform.Find("Markers/PassMarker/MovementCost").GetComponent<Text>().text = movementCost.ToString();
        transform.Find("Markers/PassMarker/MovementCost").GetComponent<Text>().color = canReach ? Color.green : Color.red;
    }

    /// <summary>
    /// 展开队伍所在位置Marker
    /// </summary>
    /// <param name="value"></param>
    public void TeamMarkerActive(bool value)
    {
        transform.Find("Markers/TeamMarker").gameObject.SetActive(value);
    }

    /// <summary>
    /// 更新探索标记的状态
    /// </summary>
    public void UpdateExplorationMarker()
    {
        // The marker is visible only while the cell is unexplored; the Block tint follows the same
        // state and turns white once the cell is explored.
        transform.Find("Markers/ExplorationMarker").gameObject.SetActive(!CellInfo.isExplored);
        if (CellInfo.isExplored) transform.Find("Block").GetComponent<Image>().color = Color.white;
        else transform.Find("Block").GetComponent<Image>().color = GetComplementaryColor(transform.Find("Markers/ExplorationMarker").GetComponent<Image>().color);
    }

    /// <summary>
    /// 根据位置Id获取Gameobject的名字
    /// </summary>
    /// <returns></returns>
    string GetMapCellName(string idStr)
    {
        return $"{idStr}_Map";
    }

    /// <summary>
    /// 根据透明度取反得到灰度颜色
    /// </summary>
    /// <param name="origin"></param>
    /// <returns></returns>
    Color GetComplementaryColor(Color origin)
    {
        // The three-argument Color constructor sets alpha to 1, so a marker alpha of 0.3 gives an
        // opaque gray of 0.7 in each channel.
        return new Color(1-origin.a, 1 - origin.a, 1 - origin.a);
    }

    #region 异象副本的描述
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Block cells show no hover text and leave the panel as it was.
        if(CellInfo.isBlock) return;
        var infoPanel = IxraTor.Utilities.MonoSingleton<UIManager>.Instance.GetUI("DungeonUI").transform.Find("DungeonWindow/CellInfo");
        string text = "";
        // Each listed terrain type fills a title and a description from localization keys; any
        // other type clears the title and leaves the description null.
        switch (CellInfo.PassBlockType)
        {
            case Cell_Info.PassBlockEnum.ColdWind:
                infoPanel.Find("DungeonSpecialCell").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonCellMonoScript_CodeWindZone");
                text = Singleton<Localization>.Instance.GetText("DungeonCellMonoScript_CWZInfo");
                break;
            case Cell_Info.PassBlockEnum.LavaBlock:
                infoPanel.Find("DungeonSpecialCell").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonCellMonoScript_HotWaterTube");
                text = Singleton<Localization>.Instance.GetText("DungeonCellMonoScript_HWTInfo");
                break;
            case Cell_Info.PassBlockEnum.MudBlock:
                infoPanel.Find("DungeonSpecialCell").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonCellMonoScript_WetLand");
                text = Singleton<Localization>.Instance.GetText("DungeonCellMonoScript_WLInfo");
                break;
            case Cell_Info.PassBlockEnum.RoadObstacle:
                infoPanel.Find("DungeonSpecialCell").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonCellMonoScript_BrokenRoad");
                text = Singleton<Localization>.Instance.GetText("DungeonCellMonoScript_BRInfo");
                break;
            case Cell_Info.PassBlockEnum.AbandonedCamp:
                infoPanel.Find("DungeonSpecialCell").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonCellMonoScript_LostCamp");
                text = Singleton<Localization>.Instance.GetText("DungeonCellMonoScript_LostCampInfo");
                break;
            default:
                infoPanel.Find("DungeonSpecialCell").GetComponent<Text>().text = null;
                text = null;
                break;
        }
        // For an unexplored cell, the undiscovered note is added after a newline when a
        // description exists. With a null description, string concatenation treats null as empty,
        // so the note stands alone.
        if (!CellInfo.isExplored)
        {
            if(text != null) text += "\n";
            text += Singleton<Localization>.Instance.GetText("DungeonCellMonoScript_UndiscoverArea");
        }
        infoPanel.Find("DungeonSpecialCellInfo").GetComponent<Text>().text = text;
        

    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Clears both texts whether or not the cell is a block, even though entering a block cell
        // writes nothing.
        var infoPanel = IxraTor.Utilities.MonoSingleton<UIManager>.Instance.GetUI("DungeonUI").transform.Find("DungeonWindow/CellInfo");
        infoPanel.Find("DungeonSpecialCell").GetComponent<Text>().text = null;
        infoPanel.Find("DungeonSpecialCellInfo").GetComponent<Text>().text = null;
    }
    #endregion
}
