/*
 * Shows a candidate's recruitment details and lets the caller decide what recruiting does.
 * OnDisplay takes an EmployeeWindowUIArg, keeps it, stores the person ID in hero and builds the
 * panel through InitPanel; the recruit button later runs the arg's Action and closes the window.
 * Most stats are shown as plain text. Attention, Eloquence, Craft, Intelligence, Morality, buff
 * names and the dungeon skill show "???" unless KonwPeople returns true. KonwPeople passes a rate
 * and the person's table Attention value to the city people manager.
 */
using System;
using IxraTor.Core;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Utilities;
using Common = App.Common;

/// <summary>
/// 招募界面管理组件
/// </summary>
public class EmployeeWindow1 : UIBase
{
    /// <summary>
    /// Person ID of the candidate shown. KonwPeople uses it as the People table row key and
    /// InitPanel uses it to look the person up.
    /// </summary>
    int hero;
    /// <summary>
    /// Kept so OnButtonClick can run the caller's Action after the panel is built.
    /// </summary>
    EmployeeWindowUIArg _arg;

    /// <summary>
    /// 当打开时触发
    /// </summary>
    public override void OnDisplay(object args)
    {
        // Any other argument type makes the cast yield null, and the next line then throws
        // NullReferenceException.
        _arg = args as EmployeeWindowUIArg;

        hero = _arg.PeopleID;

        CollectObject();

        _gos["Close"].GetComponent<Button>().onClick.AddListener(() =>
        {
            Close();
        });
        InitPanel();
        base.OnDisplay(args);
    }

    void Close()
    {
        MonoSingleton<UIManager>.Instance.Close(this, "");
    }

    /// <summary>
    /// Reads the Attention column for this person's row and lets ICityPeopleManager.KnowPeople
    /// decide from it and Rate. InitPanel calls it with rates 2, 1, 0.75 and 0.65 for different
    /// details.
    /// </summary>
    private bool KonwPeople(float Rate)
    {
        int KnowValue = MonoSingleton<Common.Data>.Instance.TableAgent.GetInt("People", hero.ToString(), "Attention");
        return GameMgr.Get<ICityPeopleManager>().KnowPeople(Rate, KnowValue);
    }

    /// <summary>
    /// 从数据源加载信息显端
    /// </summary>
    private void InitPanel()
    {
        Personal personal = GameMgr.Get<IPeopleManager>().GetPeopleByID(hero);
        _gos["DungeonSkillLayout"].SetActive(MonoSingleton<Common.Data>.Instance.HasDungeon());
        _gos["Name"].GetComponent<Text>().text = personal.Name;
        _gos["RealName"].GetComponent<Text>().text = personal.RealName;
        _gos["FightValueNumber"].GetComponent<Text>().text = personal.Battle.ToString();
        _gos["BodyNumber"].GetComponent<Text>().text = personal.Body.ToString();
        _gos["HungNumber"].GetComponent<Text>().text = personal.Body2.ToString();



        int Attention = personal.Attention;
        // && binds tighter than ||, so the value shows when KonwPeople(2) holds and the team value
        // exceeds the candidate's, or when KonwPeople(1) holds. Example: team 8 against candidate
        // 5 with KonwPeople(2) true shows "5"; with team 5 it shows only if KonwPeople(1) is true.
        _gos["AttentionNumber"].GetComponent<Text>().text = KonwPeople(2) && GameMgr.Get<ITeamManager>().GetTeamAttention() > Attention || KonwPeople(1)? Attention.ToString(): "???";
        int Eloquence = personal.Eloquence;
        _gos["EloquenceNumber"].GetComponent<Text>().text = KonwPeople(2) && GameMgr.Get<ITeamManager>().GetTeamEloquence() > Eloquence || KonwPeople(1) ? Eloquence.ToString() : "???";
        int Craft = personal.Craft;
        _gos["CraftNumber"].GetComponent<Text>().text = KonwPeople(2) && GameMgr.Get<ITeamManager>().GetTeamCraft() > Craft || KonwPeople(1)? Craft.ToString() : "???";
        int Intelligence = personal.Intelligence;
        _gos["IntelligenceNumber"].GetComponent<Text>().text = KonwPeople(2) && GameMgr.Get<ITeamManager>().GetTeamEloquence() > Intelligence || KonwPeople(1) ? Intelligence.ToString() : "???";
        int Morality = personal.Morality;
        // Morality has no team comparison; only KonwPeople(1) reveals it.
        _gos["MoralityNumber"].GetComponent<Text>().text = KonwPeople(1) ? Morality.ToString():"???";

        _gos["FarmNumber"].GetComponent<Text>().text = personal.Farm.ToString();
        _gos["CultivationNumber"].GetComponent<Text>().text = personal.Cultivation.ToString();
        _gos["CookNumber"].GetComponent<Text>().text = personal.Cook.ToString();
        _gos["FishingNumber"].GetComponent<Text>().text = personal.Fishing.ToString();
        _gos["CollectNumber"].GetComponent<Text>().text = personal.Collect.ToString();
        _gos["HuntNumber"].GetComponent<Text>().text = personal.Hunt.ToString();

        _gos["Hero"].GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + personal.ImageId);
        _gos["RecruitNumber"].GetComponent<Text>().text = personal.Spend.ToString();
        // The pay figure is followed by a localized suffix.
        Get<Text>("PayNumber").text = personal.Pay + Singleton<Localization>.Instance.GetText("EmployeeWindow1Script_CreditPoint");
        // The pay price and attention pay objects are visible only when the map's PayMode is on.
        _gos["PayPrice"].SetActive(MonoSingleton<Common.Data>.Instance.Get<MapDatas>("Default").GameModes.PayMode);
        _gos["AttentionPay"].SetActive(MonoSingleton<Common.Data>.Instance.Get<MapDatas>("Default").GameModes.PayMode);
        _gos["Fraction"].GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("EmployeeWindow1Script_Party")+ GameMgr.Get<IFractionManager>().GetFractionName(personal.FractionID);//派系
        
        #region 按钮事件
        // Removing listeners first stops handlers from piling up when the panel is displayed
        // again.
        _gos["CancleBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["CancleBtn"].GetComponent<Button>().onClick.AddListener(() =>
        {
            Close();
        });
        _gos["RecruitBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["RecruitBtn"].GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
        });
        #endregion
        
        

        GameObject buttonPrefab = Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/PlayerBuff");
        // Clears buff entries from an earlier display. GameObject.Destroy takes effect at the end
        // of the frame, so the transform can be iterated while children are queued for
        // destruction.
        foreach (var item in _gos["BG3"].transform)
        {
            GameObject.Destroy(((Transform)item).gameObject);
        }

        // Looks the person up in the "Default" PeopleData, not through IPeopleManager, and makes
        // one button for each of that person's buffs.
        foreach (var item in MonoSingleton<Common.Data>.Instance.Get<PeopleData>("Default").AllPeople)
        {
            if (item.PeopleID == hero)
            {
                foreach (var person in item.PeopleBuff.Values)
                {
                    GameObject go = GameObject.Instantiate(buttonPrefab, _gos["BG3"].transform);
                    // Each buff button either names the buff and opens its description, or shows
                    // "???" and opens a localized notice instead.
                    if (KonwPeople(0.75f))
                    {
                        go.GetComponentInChildren<Text>().text = person.Name;
                        go.GetComponent<Button>().onClick.RemoveAllListeners();
                        go.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                                new DialogWindowUI.DialogWindowUIArg("Common_Inform", person.Description, null, "Common_Confirm",
                                    () => { },
                                    -1));

                        });
                    }
                    else
                    {
                        go.GetComponentInChildren<Text>().text = "???";
                        go.GetComponent<Button>().onClick.RemoveAllListeners();
                        go.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                                new DialogWindowUI.DialogWindowUIArg("Common_Inform", 
                                    Singleton<Localization>.Instance.GetText("EmployeeWindow1Script_LowAttention1"), null, "Common_Confirm",
                                    () => { },
                                    -1));

                        });

                    }
                }

            }
        }

        //专武显示
        int skillId = -1;
        // If the People table has no DungeonSpecialSkill column, skillId stays -1, which the code
        // below treats as having no skill.
        if (MonoSingleton<Common.Data>.Instance.TableAgent.CollectKey2("People").Contains("DungeonSpecialSkill"))
        {
            skillId = MonoSingleton<Common.Data>.Instance.TableAgent.GetInt("People", personal.PeopleID.ToString(),
                "DungeonSpecialSkill");
        }

        if (KonwPeople(0.65f))
        {
            _gos["DungeonSkill"].GetComponent<Button>().onClick.RemoveAllListeners();
            // The lambda captures skillId. It reads the description first and replaces it with the
            // no-skill text when the ID is -1.
            _gos["DungeonSkill"].GetComponent<Button>().onClick.AddListener(() =>
            {
                string description = MonoSingleton<Common.Data>.Instance.TableAgent.GetString("DungeonSkill",skillId.ToString(),"Description");
                if(skillId == -1)
                {
                    description = Singleton<Localization>.Instance.GetText("HeroWindow_NoDungeonSkill");
                    
                }
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",new DialogWindowUI.DialogWindowUIArg("Common_SkillInfo",description,  null, "Common_Confirm", () => { },-1));
                
            });
            // The table name is written first and then overwritten with the no-skill text when
            // skillId is -1.
            _gos["DungeonSkillNameText"].GetComponent<Text>().text = MonoSingleton<Common.Data>.Instance.TableAgent.GetString("DungeonSkill", skillId.ToString(),
                    "SkillName");
            if (skillId == -1)
            {
                _gos["DungeonSkillNameText"].GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Key_NoSkill");
            }
        }
        else
        {
            _gos["DungeonSkillNameText"].GetComponent<Text>().text = "???";
            _gos["DungeonSkill"].GetComponent<Button>().onClick.RemoveAllListeners();
            _gos["DungeonSkill"].GetComponent<Button>().onClick.AddListener(() =>
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                    new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("EmployeeWindow1Script_LowAttention2"), null, "Common_Confirm",
                        () => { },
                        -1));

            });
        }
    }

    /// <summary>
    /// The caller's Action runs before the window closes; a null Action throws here and the window
    /// stays open.
    /// </summary>
    void OnButtonClick()
    {
        _arg.Action.Invoke();
        Close();
    }

    /// <summary>
    /// Pairs the person to show with the callback the recruit button runs.
    /// </summary>
    public class EmployeeWindowUIArg
    {
        public int PeopleID;
        public Action Action;

        public EmployeeWindowUIArg(int peopleID, Action action)
        {
            this.PeopleID = peopleID;
            this.Action = action;
        }
    }






}
