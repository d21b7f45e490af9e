/*
 * Runs one battle screen. OnDisplay passes the BattleArg to the battle manager to create the
 * fight, keeps the CurrentBattle it returns, picks enemy artwork from the infection value and
 * enemy type, and then draws the UI. Most buttons call the battle manager (shoot, throw, advance,
 * defend, close combat, surrender) and then redraw through UpdateUI, which rebuilds the fighter
 * list and rewires every listener. Results come back as Cause strings, which JumpManyText and
 * JumpTextFunc split on '#' and '_' into floating texts over the enemy and wall sprites. A shared
 * Animating flag stays set while DOTween nudges play, and the click handlers ignore input until it
 * clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;
using DG.Tweening;
using App.Common;
using Random = UnityEngine.Random;

/// <summary>
/// Options handed to OnDisplay and then to the battle manager's CreateBattle.
/// </summary>
public class BattleArg
{
    public string selfCity;
    /// <summary>
    /// -1 means the value is read from the scene manager's infection result in InitEnemy.
    /// </summary>
    public int infection;
    public bool isHuman;
    /// <summary>
    /// Values of 10 or more make GetEnemySpriteType return 2, and this number then becomes the
    /// sprite id under Pic/Img/Zom/.
    /// </summary>
    public int specialArg = -1;
    public int battleType = -1;
}
public class SCBattleWindow : UIBase
{
    public override int UILayer
    {
        get
        {
            return 0;
        }
    }
    #region  字段
    private BattleArg battleArg;
    /// <summary>
    /// Set while a shoot, throw or advance tween plays. Every click handler returns early while it
    /// is true, so the battle cannot advance mid-animation.
    /// </summary>
    private bool Animating;
    private int infection;
    private int EneID;
    private string hintDes;

    /// <summary>
    /// Replaced in OnDisplay by the manager's current battle. Every label and button state below is
    /// read from it.
    /// </summary>
    CurrentBattle currentBattle = new CurrentBattle();
    #endregion

    #region 接口
    /// <summary>
    /// 显示UI
    /// </summary>
    /// <param name="args">参数</param>
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);

        battleArg = args as BattleArg;

        //创建战局
        GameMgr.Get<IBattleManager>().CreateBattle(battleArg);
        // Read after CreateBattle, so this is the battle just built from battleArg.
        currentBattle = GameMgr.Get<IBattleManager>().GetCurrentBattle();
        //初始化敌人
        InitEnemy();
        //更新UI
        UpdateUI();

        // NextRound tweens EnemySprite onto the field markers, so each opening puts it back at its
        // start position.
        _gos["EnemySprite"].GetComponent<RectTransform>().anchoredPosition = new Vector2(609, -8);
    }

    //初始化敌人
    private void InitEnemy()
    {
        // Thresholds example: infection 50 fails <25 and <45 and passes <65, so the "_Strong"
        // picture is used. At 65 or more, humans keep Human_Strong and only zombies switch to
        // Zombie_Extrem.
        infection = battleArg.infection == -1 ? GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult() : battleArg.infection;

        string tip = "Pic/Img/";

        if (infection < 25)
        {
            tip += battleArg.isHuman ? "Human_Weak" : "Zombie_Weak";
        }
        else if (infection < 45)
        {
            tip += battleArg.isHuman ? "Human_Ordinary" : "Zombie_Ordinary";
        }
        else if (infection < 65)
        {
            tip += battleArg.isHuman ? "Human_Strong" : "Zombie_Strong";
        }
        else
        {
            tip += battleArg.isHuman ? "Human_Strong" : "Zombie_Extrem";
        }

        _gos["EnemyImage"].GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>(tip);


        // Unity's integer Random.Range excludes the upper bound, so humans get ids 5–8 and other
        // enemies 1–4.
        if (GetEnemySpriteType() == 0)
        {
            EneID = Random.Range(5, 9);
        }
        else
        {
            EneID = Random.Range(1, 5);
        }
        // A special enemy (specialArg >= 10) replaces the random id with specialArg itself.
        if (GetEnemySpriteType() == 2)
        {
            EneID = battleArg.specialArg;
        }

        _gos["EnemySprite"].GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Img/Zom/" + EneID);


    }

    /// <summary>
    /// 更新UI
    /// </summary>
    public void UpdateUI()
    {
        // Items first, then buttons. Both read currentBattle fresh, so calling this after any
        // manager call shows the new state.
        UpdateItems();
        UpdateButtons();
    }

    /// <summary>
    /// 更新每一项
    /// </summary>
    private void UpdateItems()
    {
        // These stay empty for enemies that cannot shoot, so the extra damage and defence lines
        // only appear against ranged enemies.
        string tipEne = "";
        string tipCar = "";
        //敌人信息更新
        if (currentBattle.EnemyPersonal.battleSpaecialStatus.CanShoot != 0)
        {
            string ShootDamage;
            GameMgr.Get<IBattleManager>().CurEneShootDamage(out ShootDamage);
            string defPlus = string.Format(Singleton<Localization>.Instance.GetText("BattleWindowScript_PeopleBattleInfo"),
                ShootDamage, GameMgr.Get<IBattleManager>().CurEneShootNum(), GameMgr.Get<IBattleManager>().CurEneAccuracy());
            tipEne = "\n" + defPlus;
            tipCar = Singleton<Localization>.Instance.GetText("BattleWindowScript_RangedDefense") +
				MonoSingleton<Data>.Instance.Get<CurrentSelfCityData>("Default").SelfCities[currentBattle.SelfCity].GetCityDefence();
        }
        _gos["EnemyValue"].GetComponent<Text>().text =
			Singleton<Localization>.Instance.GetText("BattleWindowScript_EnemyCombatPoint") + currentBattle.EnemyBattle +
            "/" + currentBattle.EnemyBattleMax + tipEne;
        //车辆信息更新
        _gos["CarValue"].GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("SCBattleWindowScript_WallDurability") +
            Data.Instance.Get<CurrentSelfCityData>("Default").SelfCities[currentBattle.SelfCity].cityHealth.ToString() +
            "/" + Data.Instance.Get<CurrentSelfCityData>("Default").SelfCities[currentBattle.SelfCity].GetCityHealth().ToString() + tipCar;
        //惩罚宣告提示
        _gos["PunishValue"].SetActive(MonoSingleton<Data>.Instance.GetSomethingData().NowEnvironmental == 2);

        Get<Text>("EnemyHint").text = this.GetEnemyStatus();

        //出战列表信息更新
        Transform PeoplePivot = _gos["PeoplePivot"].transform;
        // Unity's Destroy is deferred to the end of the frame, so destroying the children while
        // enumerating them leaves the enumeration intact. New items are added after the old ones
        // are cleared.
        IEnumerator enumerator = PeoplePivot.GetEnumerator();
        while (enumerator.MoveNext())
        {
            Transform PeopleItem = (Transform)enumerator.Current;
            GameObject.Destroy(PeopleItem.gameObject);
        }
        // One BattleHeroItem per fighter in CurBattlePersonal. Each lambda below captures its own
        // PeopleID.
        foreach (int PeopleID in currentBattle.CurBattlePersonal.Keys)
        {
            //实例化
            GameObject People = ResourceManager.Instance.Instantiate("Prefabs/UI/BattleHeroItem", PeoplePivot);
            People.transform.Find("Hero/Image").GetComponent<Image>().sprite =
                ResourceManager.Instance.Load<Sprite>("Pic/Hero/" + GameMgr.Get<IPeopleManager>().GetPeopleByID(PeopleID).ImageId);
            People.transform.Find("Hero/Name").GetComponent<Text>().text = currentBattle.CurBattlePersonal[PeopleID].Name;
            // Healthy fighters show their stats. Abnormal ones show only their State text.
            if (!currentBattle.CurBattlePersonal[PeopleID].Abnormal)
            {
                // The damage line shows a ±2 range, for example Damage 10 gives "8-12". Damage 0
                // is shown as a plain "0".
                People.transform.Find("Hero/Status").GetComponent<Text>().text =
					Singleton<Localization>.Instance.GetText("BattleWindowScript_BulletConsumption") + currentBattle.CurBattlePersonal[PeopleID].ShootNum +
                    "\n" + Singleton<Localization>.Instance.GetText("BattleWindowScript_ShootAccuracy") + currentBattle.CurBattlePersonal[PeopleID].Accuracy +
                    "%\n" + Singleton<Localization>.Instance.GetText("BattleWindowScript_ShootDamage") + (currentBattle.CurBattlePersonal[PeopleID].Damage == 0 ? "0" :
                    (FinDamage(PeopleID) - 2) + "-" + (FinDamage(PeopleID) + 2)) + "\n" + Singleton<Localization>.Instance.GetText("BattleWindowScript_Defense") +
                    currentBattle.CurBattlePersonal[PeopleID].Defend;
            }
            else
            {
                People.transform.Find("Hero/Status").GetComponent<Text>().text = currentBattle.CurBattlePersonal[PeopleID].State;
            }
            //射击按钮
            People.transform.Find("Fight").GetComponent<Image>().enabled = !currentBattle.CurBattlePersonal[PeopleID].Abnormal && !GameMgr.Get<IBattleManager>().GetCurrentShotID().Contains(PeopleID)
                    && currentBattle.CurBattlePersonal[PeopleID].ShootNum != 0;
            People.transform.Find("Fight" + "/Text").GetComponent<Text>().enabled = !currentBattle.CurBattlePersonal[PeopleID].Abnormal && !GameMgr.Get<IBattleManager>().GetCurrentShotID().Contains(PeopleID)
                    && currentBattle.CurBattlePersonal[PeopleID].ShootNum != 0;
            // The old listener is removed first, because this method runs after every action and
            // would otherwise stack handlers.
            People.transform.Find("Fight").GetComponent<Button>().onClick.RemoveAllListeners();
            People.transform.Find("Fight").GetComponent<Button>().onClick.AddListener(() =>
            {
                if (Animating)
                { return; }
                AudioControl.Instance.PlaySound("Gun");
                Shoot(PeopleID);
                UpdateUI();
            });
            //投掷按钮
            People.transform.Find("Throw").GetComponent<Image>().enabled = !currentBattle.CurBattlePersonal[PeopleID].Abnormal && GameMgr.Get<IPeopleManager>().GetPeopleByID(PeopleID).Equip.ContainsKey("Throw");
            People.transform.Find("Throw" + "/Text").GetComponent<Text>().text = (!currentBattle.CurBattlePersonal[PeopleID].Abnormal && GameMgr.Get<IPeopleManager>().GetPeopleByID(PeopleID).Equip.ContainsKey("Throw"))
                    ? Singleton<Localization>.Instance.GetText("BattleWindow_Throw") + GameMgr.Get<IPeopleManager>().GetPeopleByID(PeopleID).Equip["Throw"].Name : "";
            People.transform.Find("Throw").GetComponent<Button>().onClick.RemoveAllListeners();
            People.transform.Find("Throw").GetComponent<Button>().onClick.AddListener(() =>
            {
                if (Animating)
                { return; }
                // Throwing is allowed only at distance 2 or closer. Farther out, an info dialog
                // opens and nothing happens.
                if (currentBattle.CurDistance > 2)
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BattleWindowScript_CantThrow"), null, "Common_Confirm", () => { }));
                    return;
                }
                AudioControl.Instance.PlaySound("Boom");
                Throw(PeopleID);
                UpdateUI();
            });
        }


    }
    /// <summary>
    /// 提示按钮描述
    /// </summary>
    string HintDes
    {
        // Joins the five notice texts once and caches them in hintDes. Later clicks reuse the
        // cached string.
        get
        {
            if (string.IsNullOrEmpty(hintDes))
            {
                hintDes = Singleton<Localization>.Instance.GetText("SCBattleWindowScript_SelfCityNotice1") +
                    Singleton<Localization>.Instance.GetText("SCBattleWindowScript_SelfCityNotice2") +
                    Singleton<Localization>.Instance.GetText("SCBattleWindowScript_SelfCityNotice3") +
                    Singleton<Localization>.Instance.GetText("SCBattleWindowScript_SelfCityNotice4") +
                    Singleton<Localization>.Instance.GetText("SCBattleWindowScript_SelfCityNotice5");
            }
            return hintDes;
        }
    }

    /// <summary>
    /// 更新按钮
    /// </summary>
    private void UpdateButtons()
    {
        //提示按钮
        _gos["BtnHint"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BtnHint"].GetComponent<Button>().onClick.AddListener(() =>
        {
            MonoSingleton<UIManager>.Instance.Open("DialogBigWindowUI", 9, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", HintDes, null,
                Singleton<Localization>.Instance.GetText("Key_TLTR"), () => { }));
        });
        //暂时撤退按钮
        _gos["BattleBtnNext"].transform.Find("Text").GetComponent<Text>().enabled = currentBattle.CurDistance > 1;
        _gos["BattleBtnNext"].GetComponent<Image>().enabled = currentBattle.CurDistance > 1;
        _gos["BattleBtnNext"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BattleBtnNext"].GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Animating)
            { return; }
            // Retreat advances the round without defending, using the enemy's MoveSpeed as the
            // step.
            NextRound(false, currentBattle.EnemyPersonal.battleSpaecialStatus.MoveSpeed);
            UpdateUI();
        });
        //接敌射击按钮
        _gos["BattleBtnFight"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BattleBtnFight"].GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Animating)
            { return; }
            // At range, this button only asks the manager to close in (PushToClose) and skips the
            // redraw. Close combat runs only at distance 1 or less.
            if (currentBattle.CurDistance > 1)
            {
                GameMgr.Get<IBattleManager>().PushToClose();
                return;
            }
            Fight();
            UpdateUI();

        });
        _gos["BattleBtnFight"].transform.Find("Content").GetComponent<Text>().text =
			Singleton<Localization>.Instance.GetText("BattleWindowScript_CombatPoint") + "\n" + MonoSingleton<Data>.Instance.Get<CurrentSelfCityData>("Default").SelfCities[currentBattle.SelfCity].GetCityBattle();
        //全体射击按钮
        float alpha = GameMgr.Get<IBattleManager>().GetAllShootBullet() > 0 ? 1 : 0.5f;
        _gos["BattleBtnShoot"].transform.Find("Text").GetComponent<Text>().color = new Color(1, 1, 0.8f, alpha);
        _gos["BattleBtnShoot"].GetComponent<Button>().interactable = GameMgr.Get<IBattleManager>().GetAllShootBullet() > 0;
        _gos["BattleBtnShoot"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BattleBtnShoot"].GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Animating)
            { return; }
            // The per-person Shoot calls run only when the manager's AllShoot returns true.
            bool AllShoot = GameMgr.Get<IBattleManager>().AllShoot();
            if (AllShoot)
            {
                AudioControl.Instance.PlaySound("Gun");
                // The ids are copied to a list first because each Shoot goes through the manager,
                // and the loop then does not enumerate CurBattlePersonal while those calls run.
                // Animating set by the first Shoot does not stop the rest, because only the click
                // handler checks it.
                List<int> temp = new List<int>();
                foreach (int PeopleID in this.currentBattle.CurBattlePersonal.Keys)
                {
                    temp.Add(PeopleID);
                }
                for (int i = 0; i < temp.Count; i++)
                {
                    Shoot(temp[i]);
                }
                UpdateUI();
            }
        });

        GoodsStore goodsStore;
        // SelfCity is an "x_y" string. The part after '_' is passed as the first argument and the
        // part before as the second. For example, "3_7" passes 7, then 3.
        if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(int.Parse(currentBattle.SelfCity.Split('_')[1]), int.Parse(currentBattle.SelfCity.Split('_')[0]), out goodsStore))
        {
            // The remaining-bullet label is only rewritten when the store module is found.
            // Otherwise the previous text stays.
            _gos["BattleBtnShoot"].transform.Find("Content").GetComponent<Text>().text =
				Singleton<Localization>.Instance.GetText("SCBattleWindowScript_RemainBullet") + (goodsStore.storeData.GetItemCount(1003)) + "\n" +
				Singleton<Localization>.Instance.GetText("BattleWindowScript_BulletConsumption") + GameMgr.Get<IBattleManager>().GetAllShootBullet() ;
        }

        //投降按钮
        _gos["BattleBtnSurrender"].transform.Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("BattleWindow_Surrender");
        _gos["BattleBtnSurrender"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BattleBtnSurrender"].GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Animating)
            { return; }
            // Surrender ends the battle through the manager with no animation.
            GameMgr.Get<IBattleManager>().BattleLost();
        });
        //等待按钮
        _gos["BattleBtnDefend"].transform.Find("Text").GetComponent<Text>().enabled = (battleArg.isHuman || currentBattle.EnemyPersonal.battleSpaecialStatus.CanShoot != 0) && currentBattle.CurDistance > 1;
        _gos["BattleBtnDefend"].GetComponent<Image>().enabled = (battleArg.isHuman || currentBattle.EnemyPersonal.battleSpaecialStatus.CanShoot != 0) && currentBattle.CurDistance > 1;
        _gos["BattleBtnDefend"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BattleBtnDefend"].GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Animating)
            { return; }
            // Same advance as retreat, but with Defend true, which is also passed on to
            // EnemyShoot.
            NextRound(true, currentBattle.EnemyPersonal.battleSpaecialStatus.MoveSpeed);
            UpdateUI();
        });
    }


    #endregion
    #region 方法
    /// <summary>
    /// 获取敌人特殊状态
    /// </summary>
    /// <returns></returns>
    private string GetEnemyStatus()
    {
        // Builds one "【Name】Description" line per status id, looked up in the human or zombie
        // table. No statuses give an empty hint.
        string status = "";
        for (int i = 0; i < currentBattle.EnemyStatus.Count; i++)
        {
            status += "【"+ MonoSingleton<Data>.Instance.TableAgent.GetString(battleArg.isHuman ? "EnemysHuman" : "EnemysZombie", currentBattle.EnemyStatus[i], "Name") + "】" 
                + MonoSingleton<Data>.Instance.TableAgent.GetString(battleArg.isHuman ? "EnemysHuman" : "EnemysZombie", currentBattle.EnemyStatus[i], "Description")+"\n";
        }
        return status;
    }

    /// <summary>
    /// 获取最终的伤害
    /// </summary>
    private int FinDamage(int PeopleID)
    {
        // Returns the stored Damage unchanged. UpdateItems builds the displayed range around it.
        return currentBattle.CurBattlePersonal[PeopleID].Damage;
    }

    /// <summary>
    /// 角色射击
    /// </summary>
    /// <param name="PeopleID"></param>
    private void Shoot(int PeopleID)
    {
        string Cause;
        GameMgr.Get<IBattleManager>().PeopleShoot(PeopleID, out Cause);
        // An empty Cause means the manager produced nothing to show, so no animation starts and
        // Animating is left as it was.
        if (Cause == "")
        {
            return;
        }
        Animating = true;

        // Enemy values go over EnemySprite and the text after '_' goes over CarSprite.
        JumpManyText(Cause, "EnemySprite", "CarSprite");

        Vector3 tempPos = _gos["EnemySprite"].transform.position;
        // Nudges the enemy 18 units right in 0.1s, then back in 0.2s. Only the final tween clears
        // Animating.
        _gos["EnemySprite"].transform.DOMove(tempPos + new Vector3(18, 0, 0), 0.1f)
            .OnComplete(() =>
            {
                _gos["EnemySprite"].transform.DOMove(tempPos, 0.2f)
                    .OnComplete(() =>
                    {
                        Animating = false;
                    });
            });
    }
    /// <summary>
    /// 扔道具
    /// </summary>
    /// <param name="PeopleID"></param>
    private void Throw(int PeopleID)
    {
        // Unlike Shoot, Animating is set before the manager call and the tween always runs, even
        // when Cause is empty.
        Animating = true;
        string Cause;
        GameMgr.Get<IBattleManager>().PeopleThrow(PeopleID, out Cause);
        JumpManyText(Cause, "EnemySprite", "CarSprite");

        Vector3 tempPos = _gos["EnemySprite"].transform.position;
        _gos["EnemySprite"].transform.DOMove(tempPos + new Vector3(18, 0, 0), 0.1f)
            .OnComplete(() =>
            {
                _gos["EnemySprite"].transform.DOMove(tempPos, 0.2f)
                    .OnComplete(() =>
                    {
                        Animating = false;

                    });
            });
    }
    /// <summary>
    /// 前移
    /// </summary>
    public void NextRound(bool Defend = false, int Speed = 1)
    {
        // The manager advances first, so the CurDistance read next names the "Filed (n)" marker
        // the enemy moves to.
        GameMgr.Get<IBattleManager>().PushForward(Defend, Speed);
        Animating = true;
        _gos["EnemySprite"].transform.DOMove(_gos["Filed (" + currentBattle.CurDistance.ToString() + ")"].transform.position, 0.3f)
            .OnComplete(() =>
            {
                string Cause;
                // The enemy fires only after the move tween completes. Its Cause is shown with the
                // wall sprite first, which is the reverse of Shoot.
                if (GameMgr.Get<IBattleManager>().EnemyShoot(out Cause, Defend))
                {
                    JumpManyText(Cause, "CarSprite", "EnemySprite");

                    Vector3 tempPos = _gos["CarSprite"].transform.position;
                    _gos["CarSprite"].transform.DOMove(tempPos + new Vector3(-18, 0, 0), 0.1f)
                        .OnComplete(() =>
                        {
                            _gos["CarSprite"].transform.DOMove(tempPos, 0.2f)
                                .OnComplete(() =>
                                {
                                    Animating = false;
                                });
                        });
                    // The redraw happens right away, without waiting for the wall nudge. Animating
                    // still stays true until that nudge returns.
                    UpdateUI();
                }
                else
                {
                    // No enemy shot means no second animation, so input is unblocked as soon as
                    // the move ends.
                    Animating = false;
                }
            });
    }
    /// <summary>
    /// 战斗
    /// </summary>
    public void Fight()
    {
        AudioControl.Instance.PlaySound("Fight");
        //回合刷新
        string Cause;
        // CloseCombat resolves the exchange, then PushForward runs with its defaults (no defend,
        // speed 1).
        GameMgr.Get<IBattleManager>().CloseCombat(out Cause);
        GameMgr.Get<IBattleManager>().PushForward();
        // Calls JumpTextFunc directly, so the whole Cause is one segment split only on '_', with
        // no '#' parsing.
        JumpTextFunc(Cause, "EnemySprite", "CarSprite");

        // Enemy and wall each nudge 30 units toward the other and back. Each tween clears
        // Animating when it returns.
        Vector3 tempPos1 = _gos["EnemySprite"].transform.position;
        _gos["EnemySprite"].transform.DOMove(tempPos1 + new Vector3(-30, 0, 0), 0.1f)
            .OnComplete(() =>
            {
                _gos["EnemySprite"].transform.DOMove(tempPos1, 0.2f)
                    .OnComplete(() =>
                    {
                        Animating = false;
                    });
            });
        Vector3 tempPos2 = _gos["CarSprite"].transform.position;
        _gos["CarSprite"].transform.DOMove(tempPos2 + new Vector3(30, 0, 0), 0.1f)
            .OnComplete(() =>
            {
                _gos["CarSprite"].transform.DOMove(tempPos2, 0.2f)
                    .OnComplete(() =>
                    {
                        Animating = false;
                    });
            });

        UpdateUI();
    }
    /// <summary>
    /// 弹出多个文字
    /// </summary>
    /// <param name="JumpText"></param>
    /// <param name="Par1"></param>
    /// <param name="Par2"></param>
    private void JumpManyText(string JumpText, string Par1, string Par2)
    {
        // Format: segments start after '#', and anything before the first '#' is skipped. For
        // example, "#12_3#5" splits to ["", "12_3", "5"], which shows "12" over Par1 and "3" over
        // Par2, and then "5" over Par1.
        if (JumpText == "")
        {
            return;
        }
        if (JumpText.Split('#').Length > 2)
        {
            for (int i = 1; i < JumpText.Split('#').Length; i++)
            {
                JumpTextFunc(JumpText.Split('#')[i], Par1, Par2);
            }
        }
        else
        {
            // With exactly one '#', such as "#7", the split is ["", "7"] and only index 1 is
            // shown.
            JumpTextFunc(JumpText.Split('#')[1], Par1, Par2);
        }
    }
    /// <summary>
    /// 检验是否有下划线
    /// </summary>
    /// <param name="Text"></param>
    /// <param name="Par1"></param>
    /// <param name="Par2"></param>
    private void JumpTextFunc(string Text, string Par1, string Par2)
    {
        if (Text == "")
        {
            return;
        }
        // "a_b" puts a over Par1 and b over Par2. Text after a second '_' is dropped, so "1_2_3"
        // shows "1" and "2". Text without '_' goes over Par1 only.
        if (Text.Contains("_"))
        {
            JumpTextPrefad(Par1, Text.Split('_')[0]);
            JumpTextPrefad(Par2, Text.Split('_')[1]);
        }
        else
        {
            JumpTextPrefad(Par1, Text);
        }
    }
    /// <summary>
    /// 实际的弹出文本方法
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="content"></param>
    private void JumpTextPrefad(string parent, string content)
    {
        GameObject prefad = ResourceManager.Instance.Instantiate("Prefabs/UI/JumpText", _gos[parent].transform);
        // Random offset of -50 to 49 on each axis, because the integer Range excludes its maximum,
        // so repeated hits do not stack exactly.
        prefad.GetComponent<RectTransform>().anchoredPosition = Vector2.zero + new Vector2(Random.Range(-50, 50), Random.Range(-50, 50));
        prefad.GetComponent<Text>().text = content;
        // Each popup removes itself after one second.
        GameObject.Destroy(prefad, 1.0f);
    }

    /// <summary>
    /// The return value is 0 for humans and 1 for other enemies. A specialArg of 10 or more
    /// overrides both with 2.
    /// </summary>
    public int GetEnemySpriteType()
    {
        int spriteType;
        if (battleArg.isHuman)
        {
            spriteType = 0;//为人类
        }
        else
        {
            spriteType = 1;//为丧尸/变异体/蜘蛛
        }

        if (battleArg.specialArg >= 10)
        {
            spriteType = 2;//为特殊外形
        }

        return spriteType;
    }

    protected override void OnClose()
    {
        base.OnClose();

        // The same "x_y" split of SelfCity as in UpdateButtons, here used to fetch the city's
        // "Defence" people.
        var personalList = GameMgr.Get<ISelfCityManager>().GetCityData(int.Parse(currentBattle.SelfCity.Split('_')[1]),int.Parse(currentBattle.SelfCity.Split('_')[0])).GetCityPeople("Defence");

        for (int i = 0; i < personalList.Count; i++)
        {
            if(personalList[i].PeopleState==1)//如果有治疗中的人员，则弹出治疗界面
            {
                // The treatment window opens at most once, and the return stops the check at the
                // first match.
                MonoSingleton<UIManager>.Instance.Open("CureSelfCityUI", 2, "", currentBattle.SelfCity);
                return;
            }
        }

    }


    #endregion

}
