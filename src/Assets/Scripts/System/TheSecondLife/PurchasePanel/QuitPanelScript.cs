/*
 * Discards part of one held good: a slider fraction of the held count is shown live and subtracted
 * on confirm, after which a warehouse-update message is sent. The slider and text are cached in
 * Awake, and OnDisplay, which resets the slider and needs a boxed int good id as its argument,
 * relies on that cache.
 */
using System.Text;
using TMPro;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIEffects;
using App.Common;
using IxraTor.Core;

public class QuitPanel : UIBase
{
    int goodId;
    Slider slider;
    Text amount;
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        goodId = (int)args;
        slider.value = 0;
        _gos["TitleText"].GetComponent<Text>().text = string.Format(Localization.Instance.GetText("QuitPanel_Hint"), MonoSingleton<Data>.Instance.TableAgent.GetString("Objects", goodId.ToString(), "Name"));
    }
    private void Awake()
    {
        CollectObject();
        _gos["Confrim"].GetComponent<Button>().onClick.AddListener(Confrim);
        _gos["Cancle"].GetComponent<Button>().onClick.AddListener(Cancle);
        slider = _gos["Slider"].GetComponent<Slider>();
        amount = _gos["amount"].GetComponent<Text>();
    }
    private void Update()
    {
        // The amount is truncated, so a slider value of 0.5 with 7 held shows 3.
        amount.text = ((int)(slider.value * GameMgr.Get<IItemManager>().GetGoods(goodId).GoodsCout)).ToString();
    }
    void Confrim()
    {
        MonoSingleton<UIManager>.Instance.Close("QuitPanel");
        // Subtracts the same truncated amount shown in Update, using the count as it is at the
        // moment of confirming.
        GameMgr.Get<IItemManager>().GetGoods(goodId).GoodsCout -= (int)(slider.value * GameMgr.Get<IItemManager>().GetGoods(goodId).GoodsCout);
        var lastcount = GameMgr.Get<IItemManager>().GetGoods(goodId).GoodsCout;
        Singleton<MessageManager>.Instance.Get<UIMsg>().DispatchMessage(UIMsg.UpdateWareHouse, this, null);
    }

    void Cancle()
    {
        MonoSingleton<UIManager>.Instance.Close("QuitPanel");
    }
}
