using App.Common;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;

/// <summary>
/// 修复车辆耐久：拖动滑条选择修复量，按每点的价格花费零件
/// </summary>
public class RepairPanel : UIBase
{
    private int _amount;

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        var auto = MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain;
        Slider slider = _gos["Amount"].GetComponent<Slider>();
        slider.wholeNumbers = true;
        slider.minValue = 0;
        slider.maxValue = auto.MaxDurable - auto.Durable;
        slider.onValueChanged.RemoveAllListeners();
        slider.onValueChanged.AddListener(value => ShowAmount((int)value));
        slider.value = slider.maxValue;
        ShowAmount((int)slider.value);

        _gos["Confirm"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Confirm"].GetComponent<Button>().onClick.AddListener(() =>
        {
            if (_amount > 0 && GameMgr.Get<ISystemLevelUp>().FlexibleRepair(_amount, Price(_amount)))
            {
                MonoSingleton<UIManager>.Instance.Close(this);
            }
        });
        _gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(() => MonoSingleton<UIManager>.Instance.Close(this));
    }

    private void ShowAmount(int amount)
    {
        _amount = amount;
        var auto = MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain;
        _gos["Durable"].GetComponent<Text>().text = Localization.Instance.Format("MainUIScript_Durable", (auto.Durable + amount).ToString(), auto.MaxDurable.ToString());
        _gos["Cost"].GetComponent<Text>().text = Localization.Instance.Format("RepairPanel_Cost", amount.ToString(), Price(amount).ToString());
    }

    /// <summary>
    /// 修复这么多耐久的价格
    /// </summary>
    private static int Price(int amount)
    {
        return amount * MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "RepairPrice", "Value");
    }
}
