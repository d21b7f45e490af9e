/*
 * Shows a dialog for a special dungeon cell with a title, a description, an optional picture and a
 * row of buttons. Each button runs its paired action and then closes the dialog. The caller passes
 * a SpecialCellUIArg to OnDisplay. Awake calls CollectObject before any display, and OnDisplay
 * then looks up child objects in _gos by name.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using UnityEngine;

using UnityEngine.UI;

using IxraTor.Core;

using IxraTor.Utilities;

public class DungeonSpecialCellUI : UIBase
{
    public class SpecialCellUIArg
    {
        public SpecialCellUIArg(string title, string message, string pic, List<string> buttonText, List<Action> buttonAction)
        {
            Title = title;

            Message = message;

            Pic = pic;

            ButtonText = buttonText;

            ButtonAction = buttonAction;
        }

        public readonly string Title;

        public readonly string Message;

        public string Pic;

        public readonly List<string> ButtonText;

        public readonly List<Action> ButtonAction;
    }

    private SpecialCellUIArg _arg;

    private void Awake()
    {
        CollectObject();
    }

    private void Close()
    {
        MonoSingleton<UIManager>.Instance.Close(this);
    }

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);

        if (args == null)
        {
            return;
        }
        // The args must be a SpecialCellUIArg; any other type gives a null _arg, which the next
        // line dereferences.
        _arg = args as SpecialCellUIArg;
        _gos["Title"].GetComponent<Text>().text = _arg.Title;
        _gos["Description"].GetComponent<Text>().text = _arg.Message;

        // Zip pairs texts with actions by index and stops at the shorter list, so 3 texts and 2
        // actions give only 2 buttons.
        List<Tuple<string, Action>> buttonActions = _arg.ButtonText.Zip(_arg.ButtonAction, (first, second) =>
        {
            return new Tuple<string, Action>(first, second);
        }).ToList();
        BuildMultipleItem(_gos["Buttons"].transform, buttonActions, (go, button) =>
        {
            // Clearing the listeners first leaves the button with just the one added below, so a
            // click runs one action.
            go.GetComponent<Button>().onClick.RemoveAllListeners();
            go.GetComponent<Button>().onClick.AddListener(() =>
            {
                // The action runs before Close, so it executes while this dialog is still open.
                button.Item2();
                Close();
            });
            go.transform.Find("Text").GetComponent<Text>().text = button.Item1;
        });//按钮添加事件

        // With no picture name, the image keeps whatever sprite it already had.
        if (_arg.Pic != null)
        {
            _gos["SpecialCellImage"].GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>(_arg.Pic);
        }
    }
}
