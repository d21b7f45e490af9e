/*
 * City screen on UI layer 0 whose only behaviour is closing itself. Each display sets an action,
 * marked with a ChildValueBind attribute for the Close child's onClick, that asks UIManager to
 * close the UI named CityUI.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using App.Common;
using IxraTor.Core;
using TableData;
using DG.Tweening;
using UnityEngine.EventSystems;

/// 城市UI
public class CityUI : UIBase
{
    public override int UILayer => 0;

    void Start()
    {
        
    }
	[ChildValueBind("Close", "onClick")]
    private Action _onButtonCloseClick;

    public override void OnDisplay(object args)
    {
	    _onButtonCloseClick = () => { CloseCity(); };
    }

    void Update()
    {
        
    }

    void CloseCity()
    {
            UIManager.Instance.Close(nameof(CityUI));
    }
}
