/*
 * Sizes a dungeon map panel and lets the player zoom it with the mouse wheel. InitMapRect reads
 * the cell size from the Base table, applies it to the CellRect grid, and sizes CellRect, UnitRect
 * and the panel itself from the dungeon's row and column counts. The pointer enter and exit
 * handlers switch needZooming on and off, and Update scales the panel only while it is on. The
 * scale is kept in currentScale, so it survives later InitMapRect calls.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using App.Common;
using IxraTor.Utilities;

public class DungeonMapRectController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private bool needZooming = false;
    private float ScrollSpeed = 0.5f;
    private Vector3 minScale = new Vector3(0.5f, 0.5f, 1f);
    private Vector3 maxScale = new Vector3(1.5f, 1.5f, 1f);
    /// <summary>
    /// Holds the zoom level between frames and between maps, and InitMapRect reapplies it.
    /// </summary>
    private Vector3 currentScale = new Vector3(1f, 1f, 1f);

    //控制鼠标滑轮监听
    void Update()
    {
        if (needZooming)
        {
            RectScaleControll();
        }
    }


    /// <summary>
    /// 根据数据初始化地图矩形大小
    /// </summary>
    public void InitMapRect(Dungeon _dungeon)
    {

        Transform CellRect = transform.Find("CellRect");
        Transform UnitRect = transform.Find("UnitRect");
        CellRect.GetComponent<GridLayoutGroup>().cellSize = GetDungeonCellSize();
        // Worked example: with a 64-pixel cell on a map of 10 rows and 12 columns, both inner
        // rects become 650 by 778, and the panel becomes 740 by 868.
        int size = Mathf.RoundToInt(CellRect.GetComponent<GridLayoutGroup>().cellSize.x);
        CellRect.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
            _dungeon.rowCount * size+10);
        CellRect.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
            (_dungeon.columnCount * size)+10);

        UnitRect.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
            _dungeon.rowCount * size + 10);
        UnitRect.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
            (_dungeon.columnCount * size) + 10);

        GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
            _dungeon.rowCount * size + 100);
        GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
            _dungeon.columnCount * size + 100);




        transform.GetComponent<RectTransform>().localScale = currentScale;
        // Moves the panel half its width right and half its height down from its anchor.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().rect.width / 2, -GetComponent<RectTransform>().rect.height/2);
    }
    /// <summary>
    /// 鼠标滚动，地图缩放
    /// </summary>
    public void RectScaleControll()
    {
        // The same wheel value drives x and y, so zoom stays uniform; one wheel step of 0.1
        // changes the scale by 0.05.
        currentScale += new Vector3(Input.GetAxis("Mouse ScrollWheel")*ScrollSpeed, Input.GetAxis("Mouse ScrollWheel") * ScrollSpeed);
        // Only x is checked, which also clamps y because both always change together.
        if (currentScale.x <= minScale.x)
        {
            currentScale = minScale;
        }

        if (currentScale.x >= maxScale.x)
        {
            currentScale = maxScale;
        }

        transform.GetComponent<RectTransform>().localScale = currentScale;
    }

    private Vector2 GetDungeonCellSize()
    {
       int size =  MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "DungeonCellRectSize", "Value");

        return new Vector2(size, size);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        needZooming = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        needZooming = false;
    }
}
