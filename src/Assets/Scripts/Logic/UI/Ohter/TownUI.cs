/*
 * Town menu. Start wires the Pub, Maintain, Shop and Library buttons to open their windows.
 * OnDisplay assigns the two delegates that are bound to the City and Leave children's onClick.
 * Leave closes this menu and opens StayUI.
 */
using DG.Tweening;
using IxraTor.Core;
using IxraTor.Utilities;
using IxraTor.Utilities.EventTransmit;
using UnityEngine;
using UnityEngine.UI;


public class TownUI : UIBase
{
    /// <summary>
    /// Through ChildValueBind, the "City" child's onClick is tied to this field. OnDisplay assigns
    /// the handler.
    /// </summary>
    [ChildValueBind("City", "onClick")]
    private System.Action _onCityButtonClick;
    [ChildValueBind("Leave", "onClick")]
    private System.Action _onLeaveButtonClick;

    void Start()
    {
        CollectObject();
        _gos["Pub"].GetComponent<Button>().onClick.AddListener(Pub);
        _gos["Maintain"].GetComponent<Button>().onClick.AddListener(Maintain);
        _gos["Shop"].GetComponent<Button>().onClick.AddListener(Shop);
        _gos["Library"].GetComponent<Button>().onClick.AddListener(Library);
    }
    public override void OnDisplay(object args)
    {
        // The delegates are reassigned on every display, not once in Start.
        _onCityButtonClick = () =>
        {
            OpenCity();
        };
        _onLeaveButtonClick = () =>
        {
            LeaveCity();
        };
    }
    void Update()
    {
    }
    private void OpenCity()
    {
        MonoSingleton<UIManager>.Instance.Open("CityUI", UIManager.SHOW_INTUPLE, "", null);
    }
    private void LeaveCity()
    {
        // This menu closes itself before StayUI opens.
        MonoSingleton<UIManager>.Instance.Close(this);
        MonoSingleton<UIManager>.Instance.Open("StayUI",UIManager.SHOW_INTUPLE, "", null);
    }
    void Pub()
    {
        MonoSingleton<UIManager>.Instance.Open("PubWindow", UIManager.SHOW_NORMAL, "PubWindow", null);
    }
    void Maintain()
    {
        // Opens FactoryWindow with argument 0. StayUI opens the same window with argument 1.
        MonoSingleton<UIManager>.Instance.Open("FactoryWindow", UIManager.SHOW_NORMAL, "FactoryWindow", 0);
    }
    void Map()
    {
        MonoSingleton<MapCalculation>.Instance.OpenMap();
        // Passes "TownUI" as the MapButton argument.
        MonoSingleton<UIManager>.Instance.Open("MapButton",UIManager.SHOW_NORMAL, "MapButton",(object)"TownUI");
    }
    void Shop()
    {
        MonoSingleton<UIManager>.Instance.Open("ShopWindow", UIManager.SHOW_NORMAL, "ShopWindow", null);
    }
    void Library()
    {
        MonoSingleton<UIManager>.Instance.Open("LibraryWindow", UIManager.SHOW_NORMAL, "LibraryWindow", null);
    }
}
