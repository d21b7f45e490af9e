/*
 * A hero context popup that moves its Main panel to the mouse pointer and offers set-driver, eat
 * and drink actions. OnDisplay takes a HeroPanel argument. Each action passes its HeroID to the
 * IPeopleEvent service and then closes the popup. Clicking the mask panel closes it too. Awake
 * must find a Canvas before Init converts the mouse position into it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using IxraTor.Core;
using IxraTor.Const;
using DG.Tweening;
using IxraTor.Utilities;
using Random = UnityEngine.Random;
using App.Common;

public class SetHeroPanel : UIBase
{
    public HeroPanel heroPanel;
    public Canvas canvas;
    private RectTransform canvasRect;
    public override void OnDisplay(object args)
    {
        CollectObject();
        base.OnDisplay(args);
        // The as cast yields null for any other argument type. The action methods then fail when
        // they read heroPanel.HeroID.
        heroPanel = args as HeroPanel;
        Init();
    }

    void Awake()
    {
        // FindObjectOfType takes the first active Canvas it finds, and the pointer is positioned
        // within that canvas's rect.
        canvas = FindObjectOfType<Canvas>();
        canvasRect = canvas.GetComponent<RectTransform>();
    }
    public void Init()
    {


        // A null camera is the form used for screen-space overlay canvases. If the conversion
        // fails, Main keeps its previous position.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, Input.mousePosition,
            null, out var pos))
        {
            _gos["Main"].GetComponent<RectTransform>().anchoredPosition = pos;

        }


        // Each Init resets the listeners, so reopening the popup does not stack close or action
        // handlers.
        _gos["MaskPanel"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["MaskPanel"].GetComponent<Button>().onClick.AddListener(() =>
        {
            Close();
        });

        _gos["SetBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["SetBtn"].GetComponent<Button>().onClick.AddListener(() =>
        {
            Set();
        });

        _gos["EatBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["EatBtn"].GetComponent<Button>().onClick.AddListener(() =>
        {
            Eat();
        });

        _gos["DrinkBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["DrinkBtn"].GetComponent<Button>().onClick.AddListener(() =>
        {
            Drink();
        });
    }
    public void Set()
    {
        GameMgr.Get<IPeopleEvent>().SetDriver(heroPanel.HeroID);
        Close();
    }
    public void Eat()
    {
        GameMgr.Get<IPeopleEvent>().PeopleEat(heroPanel.HeroID);
        Close();
    }
    public void Drink()
    {
        GameMgr.Get<IPeopleEvent>().PeopleCoffee(heroPanel.HeroID);
        Close();
    }
    public void Close()
    {
        IxraTor.Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Close(this);
    }
    /// <summary>
    /// The argument object for OnDisplay. The actions read HeroID from it.
    /// </summary>
    public class HeroPanel
    {
        public Vector3 MousePos;
        public int HeroID;
        public HeroPanel(Vector3 pos, int heroID)
        {
            MousePos = pos;
            HeroID = heroID;
        }
    }
}
