/*
 * Shows a quantity picker whose slider runs from 0 to 1 and maps to a whole count from 0 to the
 * total passed in ChooseAmountUIArg. The step buttons move the count by ±1 or ±10 and clamp it to
 * that range. Each frame the title shows the current count. Confirm passes the rounded count to
 * the caller's callback and closes the window; Cancel only closes it.
 */
using System;
using IxraTor.Core;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Utilities;

public class ChooseAmountUI : UIBase
{

    private Slider slider;
    private int _totalCount;
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        ChooseAmountUIArg t = args as ChooseAmountUIArg;
        // If args is not a ChooseAmountUIArg, _totalCount keeps whatever value it had before (0 on
        // first use). Confirm then calls no callback.
        if (t != null) _totalCount = t.totalAmount;
        slider = Get<Slider>("Slider");
        // The picker always opens at a count of 0.
        slider.value = 0f;
        Utils.SetListener(Get<Button>("Plus").onClick, () => ChangeCount(1));
        Utils.SetListener(Get<Button>("PlusMuch").onClick, () => ChangeCount(10));
        Utils.SetListener(Get<Button>("Minus").onClick, () => ChangeCount(-1));
        Utils.SetListener(Get<Button>("MinusMuch").onClick, () => ChangeCount(-10));
        Utils.SetListener(Get<Button>("Confirm").onClick, () =>
        {
            if (t != null)
                t.callback?.Invoke(Mathf.RoundToInt(slider.value * _totalCount));
            IxraTor.Utilities.MonoSingleton<UIManager>.Instance.Close(this);
        });
        Utils.SetListener(Get<Button>("Cancel").onClick, () => { IxraTor.Utilities.MonoSingleton<UIManager>.Instance.Close(this); });
    }

    protected void ChangeCount(int value)
    {
        // A total of 0 would mean dividing by zero below, so the count stays put.
        if (_totalCount == 0) return;
        int num = Mathf.RoundToInt(slider.value * _totalCount);
        // The count is clamped instead of wrapping. With total 25: 20 + 10 becomes 25, 3 − 10
        // becomes 0, and 10 + 10 becomes 20, which puts the slider at 0.8.
        if ((num + value) > _totalCount) num = _totalCount;
        else if ((num + value) < 0) num = 0;
        else num += value;
        slider.value = (float) num / _totalCount;
    }

    private void Update()
    {
        // The title is the localized prefix followed by the same rounded count that Confirm would
        // send.
        Get<Text>("TitleText").text =
                IxraTor.Utilities.Singleton<Localization>.Instance.GetText("Key_SelectQuantity")
                + Mathf.RoundToInt(slider.value * _totalCount);
    }
}

public class ChooseAmountUIArg
{
    public int totalAmount;
    public Action<int> callback;
    public ChooseAmountUIArg(int totalAmount, Action<int> callback)
    {
        this.totalAmount = totalAmount;
        this.callback = callback;
    }
}
