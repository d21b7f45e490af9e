/*
 * Shows the current region's area type, infection suffix, material grade and infection value, and
 * offers explore, sleep and leave actions. Update rebuilds the three text lines every frame from
 * Data's current region and the state scene manager's infection result. Leave goes through a
 * delegate field that OnDisplay assigns. Explore and Sleep listeners are added once in Start.
 * Explore is refused with a dialog when the material grade is zero or less.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Const;
using IxraTor.Utilities;
using App.Common;
using DG.Tweening;

public class SearchPointUI : UIBase
{
    /// <summary>
    /// The field carries the Leave child and its onClick event in its attribute. It does nothing
    /// until OnDisplay assigns it.
    /// </summary>
    [ChildValueBind("Leave", "onClick")]
    System.Action _onButtonLeaveClick;
    public override void OnDisplay(object args)
    {
        _onButtonLeaveClick = (() =>
        {
            LeaveSearchPoint();
        });
    }
    void Start()
    {

        CollectObject();
        // Start runs once per component lifetime, so these listeners are added without
        // RemoveAllListeners and are not duplicated by later displays.
        _gos["Explore"].GetComponent<Button>().onClick.AddListener(Explore);
        _gos["Sleep"].GetComponent<Button>().onClick.AddListener(Sleep);
    }

    void Update()
    {
        // The initial value is always replaced. The lookup key is CitiType_ followed by the
        // region's AreaType as a string.
        string CityType = "无";
        CityType = MonoSingleton<Data>.Instance.TableAgent.GetString("Description", "CitiType_" + MonoSingleton<Data>.Instance.GetNowData().NowRegion.AreaType.ToString(), "Name");

        string INFECT = "";
        // Levels 0 to 2 pick a suffix. Any other value logs a message and leaves the suffix empty,
        // so the first line shows only the area name.
        switch (MonoSingleton<Data>.Instance.GetNowData().NowRegion.ShowInfectedLevel)
        {
            case 0:
                INFECT = "(未感染)";
                break;
            case 1:
                INFECT = "(感染)";
                break;
            case 2:
                INFECT = "(严重感染)";
                break;
            default:
                Debug.Log("没有这个类型");
                break;
        }
        _gos["FirstLine"].GetComponent<Text>().text = "地区:" + CityType + INFECT;
        _gos["SecondLine"].GetComponent<Text>().text = "物资等级:" + MonoSingleton<Data>.Instance.GetNowData().NowRegion.MaterialGrade;
        _gos["ThirdLine"].GetComponent<Text>().text = "感染度:" + GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult();

    }
    /// <summary>
    /// Closes this window before opening StayUI in its place.
    /// </summary>
    void LeaveSearchPoint()
    {
        UIManager.Instance.Close(this);
        UIManager.Instance.Open("StayUI", 2);
    }
    void Explore()
    {
        // A grade of 0 or below only opens an inform dialog whose confirm callback is empty. No
        // exploration event fires.
        if (MonoSingleton<Data>.Instance.GetNowData().NowRegion.MaterialGrade <= 0)
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "城市的物资等级为0", null, "Common_Confirm", "Common_Cancel", () =>
            {
            }, -1));
            return;
        }

        // Otherwise, exploration is handed to SystemEvent as event 4 with a null argument.
        MonoSingleton<SystemEvent>.Instance.ImplementEvent(4, null);
    }
    void Sleep()
    {
        // Sleeping goes through Logic as an event with id 9, built and then created in one call.
        Logic.CreatEvent(Logic.InitializationEvent(9, "睡觉事件"));
    }

    void Map()
    {
        NewMapUI.Open();
        IxraTor.Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open("MapButton", 0, "MapButton", "SearchPointUI");

    }
}
