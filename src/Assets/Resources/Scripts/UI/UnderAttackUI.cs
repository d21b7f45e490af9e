/*
 * Shows the screen for an encounter before a fight, and lets the player fall back, battle or
 * fast-battle. OnDisplay parses the argument string, sets up the fallback button, and binds the
 * three button actions through the ChildValueBind fields. It then works out an infection level,
 * shows the enemy combat points, picks a portrait and shifts every current person's mood. The
 * argument is underscore-separated, with the level first and type codes after it; a leading "!"
 * marks an encounter with no escape. Update commits bound fields every frame. FallBack and
 * FastBattle close this UI and pass _tempArgs plus the combat-point text onward.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using System;
using UnityEngine;
using UnityEngine.UI;

//无关联
public class UnderAttackUI : UIBase
{
    public override int UILayer => 0;

    [ChildValueBind("_localInfectionText", "text")]//文本绑定，当_localInfectionString发生改变时更新文本
    string _localInfectionString;

    [ChildValueBind("FallBack", "onClick")]//按钮事件绑定，当_onButtonFallBackClick发生改变时重新绑定
    Action _onButtonFallBackClick;

    [ChildValueBind("Battle", "onClick")]//按钮事件绑定，当_onButtonBattleClick发生改变时重新绑定
    Action _onButtonBattleClick;

    [ChildValueBind("FastBattle", "onClick")]//按钮事件绑定，当_onButtonFastBattleClick发生改变时重新绑定
    Action _onButtonFastBattleClick;

    /// <summary>
    /// 存储激活时传入的参数的变量
    /// </summary>
    object _tempArgs;

    /// <summary>
    /// 该UI能否撤退
    /// </summary>
    bool _cantRun;

    /// <summary>
    /// Ui激活时调用
    /// </summary>
    /// <param name="args">传入参数</param>
    /// <param name="args第一个参数">null为玩家遇到敌人，其余为敌人遇到玩家（数值表示传染病等级，为-1时按照地点进行自动计算）</param>
    /// <param name="args的第二个及其以上参数">标明电脑遇到的是人类还是僵尸，若传入一个参数，第一位为传染病等级默认为僵尸，如果有2及以上数值则是1代表人类，2代表僵尸，3代表精英，增加了子类情况2代表队长，3代表诺兰</param>
    public override void OnDisplay(object args)
    {
        //设置撤退按钮
        if (args.ToString().StartsWith("!"))
        {
            _cantRun = true;
            // Dropping the "!" leaves the level as the first segment for int.Parse, so "!30_2"
            // becomes "30_2".
            _tempArgs = args.ToString().Substring(1);
        }
        else
        {
            _cantRun = false;
            // The object is kept as given; every later use goes through ToString.
            _tempArgs = args;
        }

        if (_cantRun)
        {
            Get<Button>("FallBack").interactable = false;
            Get<Button>("FallBack").transform.Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("UnderAttackUI_CantRun");
        }
        else
        {
            Get<Button>("FallBack").interactable = true;
            Get<Button>("FallBack").transform.Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("BattleWindow_Escape");
        }

        //事件绑定
        _onButtonFallBackClick = () => { FallBack(); };
        _onButtonBattleClick = () => { Battle(); };
        _onButtonFastBattleClick = () => { FastBattle(); };

        //开始绑定
        CommitValue();
        // This table ratio scales the level only for the displayed combat points, not for the
        // portrait or mood.
        int ratio = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "EnemyRatio", "Value");
        // The first underscore segment is the level: "-1_2" takes BattleValueFix's result, and
        // "40_2" gives 40.
        LocalInfection = int.Parse(_tempArgs.ToString().Split('_')[0]) == -1 ? GameMgr.Get<IBattleManager>().BattleValueFix() : int.Parse(_tempArgs.ToString().Split('_')[0]);//如果为-1则走系统计算值，否则使用界面传入值

        // With ratio 10 and level 30, AttentionFixEnemyValue receives 300. This text is also
        // appended to the arguments passed to the next UI.
        _localInfectionString = Singleton<Localization>.Instance.GetText("BattleWindowScript_EnemyCombatPoint") + GameMgr.Get<IBattleManager>().AttentionFixEnemyValue(ratio * LocalInfection);

        //图片加载
        string imgPath = "Pic/Img/";
        // Levels below 25 are weak, 25–44 ordinary and 45–64 strong. From 65 on, zombies get
        // Extrem while humans keep Human_Strong.
        if (LocalInfection < 25)
        {
            imgPath += IsHuman(_tempArgs.ToString()) ? "Human_Weak" : "Zombie_Weak";
        }
        else if (LocalInfection < 45)
        {
            imgPath += IsHuman(_tempArgs.ToString()) ? "Human_Ordinary" : "Zombie_Ordinary";
        }
        else if (LocalInfection < 65)
        {
            imgPath += IsHuman(_tempArgs.ToString()) ? "Human_Strong" : "Zombie_Strong";
        }
        else
        {
            imgPath += IsHuman(_tempArgs.ToString()) ? "Human_Strong" : "Zombie_Extrem";
        }
        _gos["Image"].GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>(imgPath);//加载图片
        // This must run after LocalInfection is set, because the mood offset is computed from it.
        ChangeMood();
    }

    #region Mood改动用到的
    [HideInInspector]
    public int LocalInfection;

    /// <summary>
    /// 改变战斗员心情
    /// </summary>
    void ChangeMood()
    {
        for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; i++)
        {
            // The level is halved by integer division, then scaled by 0.8 plus BattleEffect
            // percent and truncated. For level 45, this gives 22; with BattleEffect 20 that yields
            // 22, and with -30 it yields 11.
            var offset = (int)(LocalInfection / 2 * (0.8f + GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].characterEffect.MoodEffect.BattleEffect / 100f));
            GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].Mood += offset;
        }
    }
    #endregion

    /// <summary>
    /// 是否为人类
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    bool IsHuman(string args)
    {
        // With three segments, the result is true if the second is 1, 2 or 3 or the third is 2.
        // With two segments, only the second is checked. "30_2" is true, and a lone "30" is false.
        if (args.ToString().Split('_').Length == 3)
        {
            return int.Parse(args.ToString().Split('_')[1]) == 1 || int.Parse(args.ToString().Split('_')[1]) == 2 || int.Parse(args.ToString().Split('_')[1]) == 3
                || int.Parse(args.ToString().Split('_')[2]) == 2;
        }
        else if (args.ToString().Split('_').Length == 2)
        {
            return int.Parse(args.ToString().Split('_')[1]) == 1 || int.Parse(args.ToString().Split('_')[1]) == 2 || int.Parse(args.ToString().Split('_')[1]) == 3;
        }
        else
        {
            return false;
        }
    }

    private void Update()
    {
        CommitValue();//切换界面时更新参数时间
    }

    /// <summary>
    /// 设置战斗界面（逃跑）
    /// </summary>
    void FallBack()
    {
        // This guard keeps the screen open even if the action fires while escape is barred.
        if (_cantRun) return;
        MonoSingleton<UIManager>.Instance.Close(this);
        // The "!" is not added back here, because this path is reached only when escape is
        // allowed.
        MonoSingleton<UIManager>.Instance.Open("FallBackUI", 2, "", _tempArgs + "_" + _localInfectionString );//打开逃跑界面
    }

    /// <summary>
    /// 正常战斗界面
    /// </summary>
    void Battle()
    {
        Debug.Log("暂时没有战斗系统,请移步快速战斗");
    }

    /// <summary>
    /// 进入快速战斗界面
    /// </summary>
    void FastBattle()
    {
        MonoSingleton<UIManager>.Instance.Close(this);
        // The "!" is added back so BattleWindow still sees the no-escape flag: "!30_2" becomes
        // "!30_2_" plus the combat-point text.
        MonoSingleton<UIManager>.Instance.Open("BattleWindow", 0, "", (_cantRun ? "!" : "") + _tempArgs + "_" + _localInfectionString);
    } 
}
