/*
 * Base for buy and sell panels: a whole-number slider picks a quantity and the total price is the
 * unit price times that quantity. A subclass must call Init with its slider first. Until then the
 * count reads 0 and ChangeCount returns early.
 */
using IxraTor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 带数量滑条的买卖界面：滑条选数量（0到可交易的数量），按单价算总价
/// </summary>
public abstract class SliderUI : UIBase
{
    /// <summary>
    /// 买（否则为卖）
    /// </summary>
    protected bool isBuy;

    private Slider _slider;

    /// <summary>
    /// 单价
    /// </summary>
    protected abstract float SinglePiece { get; }

    /// <summary>
    /// 选中的数量
    /// </summary>
    protected int CurrentCount
    {
        // Rounded because slider values are floats even with wholeNumbers on.
        get { return _slider == null ? 0 : Mathf.RoundToInt(_slider.value); }
    }

    /// <summary>
    /// 总价
    /// </summary>
    protected int Price
    {
        // Abs keeps the total non-negative. For example, a unit price of 2.4 times 3 is 7.2, which
        // rounds to 7.
        get { return Mathf.RoundToInt(Mathf.Abs(SinglePiece * CurrentCount)); }
    }

    /// <summary>
    /// 设置滑条：整数，从0到最多可交易的数量，初始为0
    /// </summary>
    protected void Init(Slider slider, bool isBuy, int maxCount)
    {
        this.isBuy = isBuy;
        _slider = slider;
        _slider.wholeNumbers = true;
        _slider.minValue = 0;
        // A negative maxCount is raised to 0, so the range never inverts.
        _slider.maxValue = Mathf.Max(0, maxCount);
        _slider.value = 0;
    }

    /// <summary>
    /// 数量加减（限制在滑条范围内）
    /// </summary>
    protected void ChangeCount(int value)
    {
        if (_slider == null)
        {
            return;
        }
        // Clamped in whole numbers: count 9 plus 5 with max 10 gives 10, and plus -20 gives 0.
        _slider.value = Mathf.Clamp(CurrentCount + value, 0, Mathf.RoundToInt(_slider.maxValue));
    }
}
