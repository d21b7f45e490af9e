/*
 * Drives a fishing screen that redraws itself every frame from the shared fishing state held by
 * the area item manager. On display it asks that manager to set up fishing data, passing a
 * callback that closes the screen, and wires the rod, leave and help buttons. Closing the screen
 * ends fishing. Update sets texts, sliders, the background sprite and the clock hands, and adds
 * shake and flicker effects driven by two timers whose update order matters.
 */
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 钓鱼界面
/// </summary>
public class FishingUI : UIBase
{
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);

        // 初始化
        GameMgr.Get<IAreaItemManager>().InitFishingData(() =>
        {
            MonoSingleton<UIManager>.Instance.Close(this);
        });

        // 使用钓竿
        Utils.SetListener(this.Get<Button>("UseRod").onClick, () =>
        {
            // The rod is usable if at least one current person's fatigue is below 90% of their
            // maximum. For example, with a maximum of 100, fatigue 89 passes and 90 fails.
            // Otherwise a notice dialog opens, and its confirm callback does nothing.
            bool can = false;
            foreach (Personal p in MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople)
            {
                if (p.Fatigue < HardCode.Get_People_Fatigue_Max(p) * 0.9f)
                {
                    can = true;
                    break;
                }
            }
            if (can == true)
                GameMgr.Get<IAreaItemManager>().UseRod();
            else
                MonoSingleton<UIManager>.Instance.Open<DialogWindowUI>(
                    IxraTor.Core.UILayer.Pop,
                    arg: new DialogWindowUI.DialogWindowUIArg(
                        "Common_Inform",
                        Localization.Instance.GetText("FishingUIScript_Note"),
                        null,
                        "Common_Confirm",
                        () =>
                        {
                        },
                        -1));
        });

        // 关闭界面
        Utils.SetListener(this.Get<Button>("Leave").onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Close(this);
        });

        // 帮助界面
        Utils.SetListener(this.Get<Button>("Help").onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Open<DialogWindowUI>(
                IxraTor.Core.UILayer.Pop,
                arg: new DialogWindowUI.DialogWindowUIArg(
                    "Common_Inform",
                    Localization.Instance.GetText("FishingUIScript_Help"),
                    null,
                    "Common_Confirm",
                    () =>
                    {
                    },
                    -1));
        });

        // 初始化
        flickerCounter = 0;
    }

    private void Update()
    {
        // 时间增加
        flickerCounter += Time.deltaTime;
        // The shake timer counts down only while it is non-negative. On a frame where it has
        // dropped below zero, the Vibrate calls below move elements, and the end of Update then
        // adds vibratePeriod. Elements therefore jump about once per period instead of every
        // frame.
        if (vibrateCounter >= 0)
            vibrateCounter -= Time.deltaTime;

        // 取数据
        FishingData data = GameMgr.Get<IAreaItemManager>().FishingData;

        // 钓鱼状态显示/隐藏
        _gos["FishingArea"].SetActive(data.hasFish);

        // 背景图
        Vibrate(this.Get<RectTransform>("BG"),
            data.struggleCounter / 3f,
            data.struggling);

        // 力量显示
        Vibrate(this.Get<RectTransform>("Strength"),
            data.struggleCounter / 3f,
            data.struggling && data.fishing);
        // The strength text and fill flicker while strength is below 25. The escape text and fill
        // flicker while escape is above 75.
        Flicker(this.Get<Text>("Strength"),
            data.strength < 25);

        // 逃跑显示
        Flicker(this.Get<Text>("Escape"),
            data.escape > 75);

        // Bar
        Flicker(this.Get<Image>("StrengthFill"),
            data.strength < 25);
        Flicker(this.Get<Image>("EscapeFill"),
            data.escape > 75);
        // 到图片区和进度区
        this.Get<Text>("HasFish").text = (data.hasFish) ?
            ("<color=#FF2E00>" + Localization.Instance.GetText("FishingUIScript_Hooked") + "</color>") :
            (Localization.Instance.GetText("FishingUIScript_NotHooked"));

        // Values are treated as a 0–100 scale. For example, strength 42.6 shows "43" and sets the
        // slider to 0.426.
        this.Get<Text>("Strength").text = Mathf.RoundToInt(data.strength).ToString();
        this.Get<Slider>("StrengthSlider").value = data.strength / 100f;

        this.Get<Text>("Escape").text = Mathf.RoundToInt(data.escape).ToString();
        this.Get<Slider>("EscapeSlider").value = data.escape / 100f;

        // The label comes from the hooked and line-out flags, giving four combinations.
        this.Get<Text>("UseRodText").text = (data.hasFish) ?
            ((data.fishing) ?
                ("<color=#00ff00>" + Localization.Instance.GetText("FishingUIScript_LineOut") + "</color>") :
                ("<color=#ff0000>" + Localization.Instance.GetText("FishingUIScript_LineIn") + "</color>")) :
            ((data.fishing) ?
                ("<color=#ff0000>" + Localization.Instance.GetText("FishingUIScript_Reel") + "</color>") :
                ("<color=#00ff00>" + Localization.Instance.GetText("FishingUIScript_Cast") + "</color>"));

        // The sprite suffix is 0 with neither flag, 1 when only fishing is set, 2 when hooked but
        // not fishing, and 3 with both.
        this.Get<Image>("MainBG").sprite = Singleton<ResourceManager>.Instance.Load<Sprite>
            ("Pic/NewEvt/Fish" + ((data.hasFish) ? ((data.fishing) ? "3" : "2") : ((data.fishing) ? "1" : "0")), false);

        // 颤抖
        if (vibrateCounter < 0)
            vibrateCounter += vibratePeriod;

        Clock();
    }

    /// <summary>
    /// When the effect is off, the element snaps back to the origin. When it is on, the element
    /// moves only on timer ticks and holds its offset in between. The normalized random direction
    /// keeps the jump distance equal to strength, for example 2 units when struggleCounter is 6.
    /// </summary>
    private void Vibrate(RectTransform rect, float strength, bool affect)
    {
        if (rect != null)
        {
            if (affect)
            {
                if (vibrateCounter < 0)
                    rect.anchoredPosition = Random.insideUnitCircle.normalized * strength;
            }
            else
                rect.anchoredPosition = Vector2.zero;
        }
    }

    private void Flicker(Text text, bool affect)
    {
        if (text != null)
        {
            // Hue and value stay at 1 while saturation follows a sine wave between 0 and 1. The
            // colour swings white–red–white once per flickerPeriod and reaches full red a quarter
            // period in.
            if (affect)
                text.color = Color.HSVToRGB(
                    1,
                    Mathf.Sin(2 * Mathf.PI * flickerCounter / flickerPeriod) / 2 + 0.5f,
                    1);
            else
                text.color = new Color(1, 1, 1);
        }
    }

    /// <summary>
    /// Uses the same white–red pulse as the text overload, applied to an image.
    /// </summary>
    private void Flicker(Image img, bool affect)
    {
        if (img != null)
        {
            if (affect)
                img.color = Color.HSVToRGB(
                    1,
                    Mathf.Sin(2 * Mathf.PI * flickerCounter / flickerPeriod) / 2 + 0.5f,
                    1);
            else
                img.color = new Color(1, 1, 1);
        }
    }

    protected override void OnClose()
    {
        // Both the Leave button and the init callback close through here, so either route ends
        // fishing.
        base.OnClose();

        // 结束钓鱼
        GameMgr.Get<IAreaItemManager>().EndFishing();
    }

    /// <summary>
    /// 显示时钟
    /// </summary>
    private void Clock()
    {
        int minute = GameMgr.Get<IGameTimer>().GetNow().Minutes;
        int hour = GameMgr.Get<IGameTimer>().GetNow().Hours;
        // A minute is worth 6 degrees, and the negative angle turns the hand clockwise.
        _gos["M"].GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, -minute * 6);
        // Integer division drops half-degrees. For example, 3:45 gives -(90 + 22) = -112 degrees.
        _gos["H"].GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, -hour * 30 - minute / 2);
    }

    /// <summary>
    /// 闪烁周期（较长），单位秒，要求（0，inf）
    /// </summary>
    public float flickerPeriod = 0.1f;
    /// <summary>
    /// Reset on display and grows by frame time without bound.
    /// </summary>
    private float flickerCounter;
    /// <summary>
    /// 颤抖周期（较短），单位秒，要求（0，inf）
    /// </summary>
    public float vibratePeriod = 0.05f;
    private float vibrateCounter;
}
