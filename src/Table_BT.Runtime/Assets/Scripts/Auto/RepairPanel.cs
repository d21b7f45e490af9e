/*
 * Lets the player choose how many missing durability points to repair, shows the gear cost, and
 * hands the amount and total cost to FlexibleRepair.
 */
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 修理耐久（AutoManager.Durable）：选修复多少点耐久，按每点的价格付齿轮（SystemLevelUp.FlexibleRepair）
/// </summary>
public class RepairPanel : UIBase
{
    private Slider slider;

    private int PricePerPoint
    {
        get { return Data.Instance.TableAgent.GetInt("Base", "RepairDurablePrice", "Value"); }
    }

    private AutoMain Auto
    {
        get { return Data.Instance.Get<AutoData>()._autoMain; }
    }

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        slider = Get<Slider>("Slider");
        slider.wholeNumbers = true;
        slider.minValue = 0;
        // The slider runs from 0 to the missing durability and starts at a full repair; a car at
        // or above its maximum gets a range of 0.
        slider.maxValue = Mathf.Max(0, Auto.MaxDurable - Auto.Durable);
        slider.value = slider.maxValue;
        Get<Text>("Title").text = Localization.Instance.GetText("RepairPanel_Title");
        Utils.SetListener(Get<Button>("Confirm").onClick, Confirm);
        Utils.SetListener(Get<Button>("Cancel").onClick, () => UIManager.Instance.Close(this));
        UpdateText();
    }

    /// <summary>
    /// Refreshing every frame keeps the cost text in step with the slider.
    /// </summary>
    private void Update()
    {
        UpdateText();
    }

    private void UpdateText()
    {
        int amount = Mathf.RoundToInt(slider.value);
        Get<Text>("Durable").text = Localization.Instance.Format("RepairPanel_Durable", Auto.Durable.ToString(), Auto.MaxDurable.ToString());
        // Example: 12 points at a price of 5 per point shows a cost of 60.
        Get<Text>("Cost").text = Localization.Instance.Format("RepairPanel_Cost", amount.ToString(), (amount * PricePerPoint).ToString());
    }

    /// <summary>
    /// 修理选定的耐久，齿轮不够时由FlexibleRepair提示
    /// </summary>
    private void Confirm()
    {
        int amount = Mathf.RoundToInt(slider.value);
        // Zero points does nothing, and the panel stays open unless FlexibleRepair returns true.
        if (amount > 0 && GameMgr.Get<ISystemLevelUp>().FlexibleRepair(amount, amount * PricePerPoint))
        {
            UIManager.Instance.Close(this);
        }
    }
}
