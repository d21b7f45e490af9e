/*
 * Sets up the pre-battle screen from an underscore-separated argument, either infection_name or
 * infection_type_name, and rates four ammo choices. OnDisplay loads the ammo amounts, applies the
 * bullet buff, and derives the enemy strength and portrait. Update redraws the labels each frame
 * from the live fight value. Fighting packs the chosen option into Battles.
 */
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 战斗界面
/// </summary>
public class BattleWindow : UIBase
{
    /// <summary>
    /// 战斗数据
    /// </summary>
    List<int> Battles = new List<int>();
    /// <summary>
    /// 收集的情报暂时没用
    /// </summary>
    List<int> Battle_1 = new List<int>();
    List<int> Battle_2 = new List<int>();
    List<int> Battle_3 = new List<int>();
    List<int> Battle_4 = new List<int>();
    /// <summary>
    /// 此次战斗使用的弹药数量
    /// </summary>
    int[] fireBattle =new int[4];
    /// <summary>
    /// 初始弹药数量
    /// </summary>
    int[] fire=new int[4];
    /// <summary>
    /// 仅做关闭使用
    /// </summary>
    int close;
    /// <summary>
    /// 遭遇战斗中的感染度
    /// </summary>
    int infection;
    /// <summary>
    /// 我方战斗力
    /// </summary>
    float fight;
    /// <summary>
    /// 可战斗人数
    /// </summary>
    int BattleMan;
    /// <summary>
    /// 感染度跟随当前值时锁定
    /// </summary>
    int _lock;
    /// <summary>
    /// 遭遇
    /// </summary>
    int Fight;
    /// <summary>
    /// 特殊战斗
    /// </summary>
    int type;
    /// <summary>
    /// 遭遇敌方战斗力
    /// </summary>
    int EnemyValue;

    public override int UILayer
    {
        get
        {
            return 0;
        }
    }

    void Update()
    {
        fight = MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain.FightValue;
        if (close == 1)
        {
            MonoSingleton<UIManager>.Instance.Close(nameof(BattleWindow));
        }
        // _lock is set by OnDisplay when the first field is -1, so infection then follows the
        // scene value while the window is open. EnemyValue is not recomputed here.
        if (_lock == 1)
        {
           infection =GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult();
        }
        _gos["Me"].GetComponent<Text>().text = "我方战斗力:" + fight;
        for (int i = 1; i <= 4;i++)
        {
            // Each label shows the buffed ammo and a rating of (fight + ammo) / EnemyValue. For
            // example, fight 100, ammo 30 and enemy 65 give 2.0.
            _gos["infor_" + i].GetComponentInChildren<Text>().text = "消耗弹药:" + fire[i - 1] + " " + Condition((fight + fire[i - 1]) / EnemyValue);
        }
    }

    public override void OnDisplay(object args)
    {
        Fight = 0;
        // Counts people with state 0 who are not drunk.
        int ToDay = 0;
        foreach (var v in MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople)
        {
            if(v.PeopleState==0&&v.PeopleDrunk==0)
            {
                ToDay++;
            }
        }
        BattleMan =ToDay;

        CollectObject();

        close = 0;
        for(int i=0;i<4;i++)
        {
            fire[i] = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "Fire_" + (i + 1), "Value");
        }
        // fireBattle keeps the unbuffed table amounts before fire is scaled by the bullet buff as
        // a truncated percentage. For example, base 20 with effect 50 becomes 20 + 10 = 30.
        for (int i = 0; i < fireBattle.Length; i++)
            fireBattle[i] = fire[i];
        for(int i=0;i<fire.Length;i++)
        {
            fire[i] += (int)(fire[i] * ((float)MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain._buffEffect.BullectEffect / 100));
        }
        Debug.Log("  "+((float)MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain._buffEffect.BullectEffect / 100)+"  "+ MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain._buffEffect.BullectEffect);
        // Listeners are cleared first so that showing the window again does not stack handlers.
        // Button Fight_n calls Fighting with index n - 1.
        _gos["Fight_1"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Fight_2"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Fight_3"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Fight_4"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Fight_1"].GetComponent<Button>().onClick.AddListener(delegate
        {
            Fighting(0);
        });
        _gos["Fight_2"].GetComponent<Button>().onClick.AddListener(delegate
        {
            Fighting(1);
        });
        _gos["Fight_3"].GetComponent<Button>().onClick.AddListener(delegate
        {
            Fighting(2);
        });
        _gos["Fight_4"].GetComponent<Button>().onClick.AddListener(delegate
        {
            Fighting(3);
        });

        _lock = 0;

        // A first field of -1 means infection follows the scene's current value instead of the
        // given number.
        if(int.Parse(args.ToString().Split('_')[0])!=-1)
        {
            infection = int.Parse(args.ToString().Split('_')[0]);
        }
        else
        {
            _lock = 1;
            infection = GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult();
        }
        Debug.Log("感染度为:" + infection);
        fight = MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain.FightValue;

        type = -1;
        // Only a three-field argument carries a type. Otherwise type stays -1 and Fighting adds no
        // type.
        if (args.ToString().Split('_').Length==3)
        {
            type = int.Parse(args.ToString().Split('_')[1]);
        }
        var ratio = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "EnemyRatio", "Value");
        // Enemy strength is infection times EnemyRatio. For example, infection 30 with ratio 2
        // gives 60; a product of zero falls back to the default combat enemy.
        EnemyValue = infection * ratio;
        if (EnemyValue == 0)
            EnemyValue = Logic.SurfaceParameter.DefaultCombatEnemy;
        // The name is the last field in both the two-field and the three-field format.
        string name = args.ToString().Split('_').Length==3 ? args.ToString().Split('_')[2] : args.ToString().Split('_')[1];
        _gos["Enemy"].GetComponent<Text>().text =name;
        string url = "Pic/Img/";
        // Portrait tiers are: below 25 weak, 25–44 ordinary, 45–64 strong, and 65 and up extreme
        // for zombies, while humans stay at strong.
        if(infection<25)
        {
            url += IsHuman(args.ToString()) ? "Human_Weak" : "Zombie_Weak";
        }
        else if (infection < 45)
        {
            url += IsHuman(args.ToString()) ? "Human_Ordinary" : "Zombie_Ordinary";
        }
        else if (infection < 65)
        {
            url += IsHuman(args.ToString()) ? "Human_Strong" : "Zombie_Strong";
        }
        else
        {
            url += IsHuman(args.ToString()) ? "Human_Strong" : "Zombie_Extrem";
        }
        _gos["Image"].GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>(url);
    }


    /// <summary>
    /// Reads the middle field of a three-field argument, or the first field otherwise. Values 1, 2,
    /// 3 or 100 and above count as human, so 30_2_name is human and 30_5_name is not.
    /// </summary>
    private bool IsHuman(string args)
    {
        if(args.ToString().Split('_').Length==3)
        {
            return int.Parse(args.ToString().Split('_')[1]) == 1 || int.Parse(args.ToString().Split('_')[1]) == 2 || int.Parse(args.ToString().Split('_')[1]) == 3 || int.Parse(args.ToString().Split('_')[1]) >= 100;
        }
        else
        {
            return int.Parse(args.ToString().Split('_')[0]) == 1 || int.Parse(args.ToString().Split('_')[0]) == 2 || int.Parse(args.ToString().Split('_')[0]) == 3 || int.Parse(args.ToString().Split('_')[0]) >= 100;
        }
    }

    /// <summary>
    /// Battles holds the buffed ammo, the infection and, for a special battle, the type. Eqp holds
    /// the unbuffed ammo of the same option.
    /// </summary>
    void Fighting(int BattleType)
    {
        Battles.Clear();
        Battles.Add(fire[BattleType]);
        Battles.Add(infection);
        if(type!=-1)
        {
            Battles.Add(type);
        }
        List<int> Eqp = new List<int>();
        Eqp.Add(fireBattle[BattleType]);
    }
    /// <summary>
    /// Compares the ratio with Ratio_1 to Ratio_4 in order and returns the label of the first
    /// threshold it falls below, or ??? when it reaches Ratio_4. The bands assume that the
    /// thresholds ascend.
    /// </summary>
    string Condition(float ratio)
    {
        if(ratio< MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "Ratio_1", "Value"))
        {
            return "毫无胜算";
        }
        else if (ratio < MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "Ratio_2", "Value"))
        {
            return "难分伯仲";
        }
        else if (ratio < MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "Ratio_3", "Value"))
        {
            return "较为强大";
        }
        else if (ratio < MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "Ratio_4", "Value"))
        {
            return "轻松获胜";
        }
        else
        {
            return "???";
        }
    }
}
