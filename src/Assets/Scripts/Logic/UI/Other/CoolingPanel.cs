/*
 * Cooling panel. The slider picks how many units of water to use, capped by the water carried
 * (items 1074 and 1000 together) and by the units needed to bring Burden to zero. Confirming
 * closes the panel and runs event 69 with the temperature drop, the water used and the hours. The
 * text is rebuilt every frame from the slider and the Base table.
 */
using System.Collections.Generic;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 冷却面板（停车界面的“冷却”）：选用多少水给引擎降温，先用脏水再用饮用水，花费时间（系统事件Cooling）
/// </summary>
public class CoolingPanel : UIBase
{
    /// <summary>
    /// 执行冷却的系统事件（Event表，功能Cooling）
    /// </summary>
    private const int CoolingEvent = 69;

    private Slider slider;

    /// <summary>
    /// 每份水降低的温度
    /// </summary>
    private int CoolingPerWater
    {
        get { return MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "CoolingPerWater", "Value"); }
    }

    private int Hours
    {
        get { return MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "CoolingTime", "Value"); }
    }

    private int Burden
    {
        get { return MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden; }
    }

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        int water = GameMgr.Get<IItemManager>().GetGoodsCout(1074) + GameMgr.Get<IItemManager>().GetGoodsCout(1000);
        slider = Get<Slider>("Slider");
        slider.wholeNumbers = true;
        slider.minValue = 0;
        // Ceil so a partial last unit still counts: Burden 25 with CoolingPerWater 10 needs 3
        // units, and with only 2 units carried the maximum is 2.
        slider.maxValue = Mathf.Min(water, Mathf.CeilToInt((float)Burden / CoolingPerWater));
        // Starts at the maximum, so the default choice cools as much as possible.
        slider.value = slider.maxValue;
        Get<Text>("Title").text = Singleton<Localization>.Instance.GetText("CoolingPanel_Title");
        Utils.SetListener(Get<Button>("Confirm").onClick, Confirm);
        Utils.SetListener(Get<Button>("Cancel").onClick, () => MonoSingleton<UIManager>.Instance.Close(this));
        UpdateText();
    }

    private void Update()
    {
        UpdateText();
    }

    private void UpdateText()
    {
        int water = Mathf.RoundToInt(slider.value);
        Get<Text>("Temperature").text = Singleton<Localization>.Instance.Format("CoolingPanel_Temperature", Burden.ToString());
        // The drop shown is capped at Burden: 3 units times 10 is 30, but Burden 25 shows 25.
        Get<Text>("Amount").text = Singleton<Localization>.Instance.Format("CoolingPanel_Use", water.ToString(), Mathf.Min(Burden, water * CoolingPerWater).ToString(), Hours.ToString());
    }

    /// <summary>
    /// 倒水降温：没选水则不做
    /// </summary>
    private void Confirm()
    {
        int water = Mathf.RoundToInt(slider.value);
        // A zero choice leaves the panel open and runs no event.
        if (water == 0)
        {
            return;
        }
        MonoSingleton<UIManager>.Instance.Close(this);
        // Event arguments in order: temperature drop capped at Burden, water units, hours from the
        // CoolingTime row.
        MonoSingleton<SystemEvent>.Instance.ImplementEvent(CoolingEvent, new List<int> { Mathf.Min(Burden, water * CoolingPerWater), water, Hours });
    }
}
