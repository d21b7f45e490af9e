/*
 * Runs one hunt through the area item manager: opening the panel starts the hunt, each button
 * calls one hunt action and closes the panel when that action says the hunt is over, and OnClose
 * ends the hunt, so every way out goes through EndHunt. Update redraws alert, distance and the
 * rounded shot chance each frame.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 狩猎界面
/// </summary>
public class HuntUI : UIBase
{
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);

        // 初始化
        GameMgr.Get<IAreaItemManager>().StartHunt();

        // 接近：被发现或捕获时结束
        Utils.SetListener(this.Get<Button>("Approach").onClick, () =>
        {
            // A false result from Approach closes the panel.
            if (!GameMgr.Get<IAreaItemManager>().Approach())
                MonoSingleton<UIManager>.Instance.Close(this);
        });

        // 屏息：被发现或猎物消失时结束
        Utils.SetListener(this.Get<Button>("HoldBreath").onClick, () =>
        {
            // Closes on a false result, just like Approach.
            if (!GameMgr.Get<IAreaItemManager>().HoldBreath())
                MonoSingleton<UIManager>.Instance.Close(this);
        });

        // 射击：命中或失手都结束
        Utils.SetListener(this.Get<Button>("Shoot").onClick, () =>
        {
            GameMgr.Get<IAreaItemManager>().Shoot();
            MonoSingleton<UIManager>.Instance.Close(this);
        });

        // 关闭界面
        Utils.SetListener(this.Get<Button>("Leave").onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Close(this);
        });
    }

    private void Update()
    {
        // 取数据
        HuntData data = GameMgr.Get<IAreaItemManager>().HuntData;

        this.Get<Text>("Alert").text = data.alert.ToString();
        this.Get<Text>("Distance").text = data.distance.ToString();
        // Rounded to a whole percent, so 37.6 shows as 38%.
        this.Get<Text>("ShootRate").text = Mathf.RoundToInt(GameMgr.Get<IAreaItemManager>().GetCurrentShootRate()) + "%";
    }

    protected override void OnClose()
    {
        base.OnClose();

        // 结束狩猎
        GameMgr.Get<IAreaItemManager>().EndHunt();
    }
}
