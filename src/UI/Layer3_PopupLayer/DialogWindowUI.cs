/*
 * A single dialog panel that queues requests. While _arg holds the dialog on screen, further
 * OnDisplay calls wait in _waiting in arrival order. Show fills the title, message, optional
 * image, highlight and one button per text, then logs the dialog. A button click clears _arg,
 * shows the next queued dialog or closes the panel, and only then runs that button's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 通用对话框：标题、内容、可选的图片和若干按钮。点击按钮先关闭对话框，再执行该按钮的回调。
/// 对话框打开时又有新的对话框要显示，则排在后面，当前的关闭后依次显示
/// </summary>
public class DialogWindowUI : UIBase
{
    /// <summary>
    /// 对话框参数。标题、内容和按钮文字可以是本地化的键，也可以是已经本地化的文字
    /// </summary>
    public class DialogWindowUIArg
    {
        /// <summary>
        /// 对话框同时要突出显示的内容
        /// </summary>
        public enum EHighlight
        {
            None,
            People
        }

        public string Title;

        public string Message;

        public Sprite Sprite;

        /// <summary>
        /// Texts and actions pair up by index; if the action list is shorter than the text list,
        /// the extra buttons have no callback.
        /// </summary>
        public readonly List<string> ButtonTexts;

        public readonly List<Action> ButtonActions;

        /// <summary>
        /// 归并编号：编号相同（且不小于0）的对话框内容合并到已打开的那个里，-1为不归并
        /// </summary>
        public int Collection;

        public EHighlight Highlight;

        /// <summary>
        /// 只有内容（显示一个确认按钮）
        /// </summary>
        public DialogWindowUIArg(string title, string info, Sprite sprite = null, int collection = -1)
            : this(title, info, sprite, new List<string>(), new List<Action>(), collection)
        {
        }

        /// <summary>
        /// 一个按钮
        /// </summary>
        public DialogWindowUIArg(string title, string info, Sprite sprite, string confirmText, Action onConfirm = null, int collection = -1, EHighlight highlight = EHighlight.None)
            : this(title, info, sprite, new List<string> { confirmText }, new List<Action> { onConfirm }, collection)
        {
            // Only this constructor sets Highlight; every other constructor leaves it at None.
            Highlight = highlight;
        }

        /// <summary>
        /// 确认与取消，取消只关闭对话框
        /// </summary>
        public DialogWindowUIArg(string title, string info, Sprite sprite, string confirmText, string cancelText, Action onConfirm, int collection = -1)
            : this(title, info, sprite, new List<string> { confirmText, cancelText }, new List<Action> { onConfirm, null }, collection)
        {
        }

        /// <summary>
        /// 确认与取消，各有回调
        /// </summary>
        public DialogWindowUIArg(string title, string info, Sprite sprite, string confirmText, string cancelText, Action onConfirm, Action onCancel, int collection = -1)
            : this(title, info, sprite, new List<string> { confirmText, cancelText }, new List<Action> { onConfirm, onCancel }, collection)
        {
        }

        /// <summary>
        /// 任意多个按钮，按钮文字与回调按顺序对应
        /// </summary>
        public DialogWindowUIArg(string title, string info, Sprite sprite, List<string> buttonTexts, List<Action> buttonActions, int collection = -1)
        {
            Title = title;
            Message = info;
            Sprite = sprite;
            // Null lists become empty lists, and an empty text list makes Show fall back to
            // DefaultButtons.
            ButtonTexts = buttonTexts ?? new List<string>();
            ButtonActions = buttonActions ?? new List<Action>();
            Collection = collection;
        }

        /// <summary>
        /// 无图片的确认（可带取消）对话框
        /// </summary>
        public DialogWindowUIArg(string title, string info, string confirmText, Action onConfirm, string cancelText = null)
            : this(title, info, null, cancelText == null ? new List<string> { confirmText } : new List<string> { confirmText, cancelText }, new List<Action> { onConfirm }, -1)
        {
        }
    }

    /// <summary>
    /// 没有给按钮时显示的按钮
    /// </summary>
    private static readonly List<string> DefaultButtons = new List<string> { "Common_Confirm" };

    /// <summary>
    /// Holds dialogs requested while one is open, shown first in, first out.
    /// </summary>
    private readonly Queue<DialogWindowUIArg> _waiting = new Queue<DialogWindowUIArg>();

    /// <summary>
    /// A null value means no dialog is on screen; both OnDisplay and OnButtonClick test it.
    /// </summary>
    private DialogWindowUIArg _arg;

    public override int UILayer => 9;

    /// <summary>
    /// 按钮的父物体
    /// </summary>
    public Transform ButtonList
    {
        get { return _gos["ButtonList"].transform; }
    }

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        DialogWindowUIArg arg = args as DialogWindowUIArg;
        if (arg == null)
        {
            return;
        }
        // A second request never replaces the visible dialog; it waits until a button is clicked.
        if (_arg != null)
        {
            _waiting.Enqueue(arg);
            return;
        }
        Show(arg);
    }

    private void Show(DialogWindowUIArg arg)
    {
        _arg = arg;
        Get<Text>("Title").text = Localize(arg.Title);
        // This call comes after _arg is set, because SetOnlyText reads _arg.
        SetOnlyText();
        _gos["Image"].SetActive(arg.Sprite != null);
        if (arg.Sprite != null)
        {
            Get<Image>("Image").sprite = arg.Sprite;
        }
        _gos["HighlightPeople"].SetActive(arg.Highlight == DialogWindowUIArg.EHighlight.People);

        // With no button texts, a single Common_Confirm button appears, and clicking it runs
        // ButtonActions[0] only if that entry exists.
        List<string> texts = arg.ButtonTexts.Count > 0 ? arg.ButtonTexts : DefaultButtons;
        BuildMultipleItem(ButtonList, Enumerable.Range(0, texts.Count), (go, index) =>
        {
            go.transform.Find("Text").GetComponent<Text>().text = Localize(texts[index]);
            // index is the lambda's own parameter, so each button passes its own position to
            // OnButtonClick.
            Utils.SetListener(go.GetComponent<Button>().onClick, () => OnButtonClick(index));
        });

        //记入日志
        Singleton<MessageManager>.Instance.Get<LogArg.LogType>(true).DispatchMessage(LogArg.LogType.Dialog, this, new LogArg(arg), true);
    }

    /// <summary>
    /// 只刷新内容文字（内容被合并后调用）
    /// </summary>
    public void SetOnlyText()
    {
        if (_arg != null)
        {
            Get<Text>("Message").text = Localize(_arg.Message);
        }
    }

    /// <summary>
    /// 点击第index个按钮：关闭对话框（有排队的对话框则显示下一个），再执行按钮的回调
    /// </summary>
    public void OnButtonClick(int index)
    {
        if (_arg == null)
        {
            return;
        }
        // An index past the end of ButtonActions means no callback; an example is the cancel
        // button of the no-image constructor, which passes only one action.
        Action action = index < _arg.ButtonActions.Count ? _arg.ButtonActions[index] : null;
        // _arg is cleared before the next dialog is shown or the callback runs, so when nothing is
        // queued, a callback that opens a dialog on this panel shows it at once instead of
        // queueing it.
        _arg = null;
        if (_waiting.Count > 0)
        {
            Show(_waiting.Dequeue());
        }
        else
        {
            MonoSingleton<UIManager>.Instance.Close(this);
        }
        action?.Invoke();
    }

    /// <summary>
    /// 是本地化的键则换成对应文字，否则原样显示
    /// </summary>
    private static string Localize(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return "";
        }
        string localized = Singleton<Localization>.Instance.GetText(text);
        // Any non-empty result from GetText is used; an empty result keeps the original text, so
        // plain sentences pass through unchanged.
        return string.IsNullOrEmpty(localized) ? text : localized;
    }
}
