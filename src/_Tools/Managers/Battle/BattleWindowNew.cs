/*
 * Runs one turn-based battle screen in which the player's members and car face a single enemy.
 * OnDisplay strips an optional leading "!" from the argument, has the battle manager create the
 * battle, caches its current battle object, picks the enemy art, and then draws the screen.
 * UpdateUI rebuilds the member rows and rewires every button after each action, reading from that
 * cached battle object, which is not fetched again. Button handlers do nothing while Animating is
 * set by a DOTween shake, and otherwise call into the battle manager and redraw. Result strings
 * from the manager are split on '#' and '_' into short-lived floating texts over the enemy or car
 * sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using IxraTor.Core;

using UnityEngine.UI;
using IxraTor;
using IxraTor.Utilities;
using App.Common;
using QxFrame;

using DG.Tweening;
public class BattleWindowNew : UIBase
{
    public override int UILayer => 0;
    /// <summary>
    /// Shoot, Throw and NextRound set this to true when a shake begins, and the final OnComplete
    /// clears it. Every button handler returns early while it is true, so clicks during a shake are
    /// dropped.
    /// </summary>
    bool Animating;
    /// <summary>
    /// Holds the display argument with any leading "!" removed. It is reused by GetEnemySpriteType
    /// and handed to FallBackUI.
    /// </summary>
    private object argsMain;

    /// <summary>
    /// Set in InitEnemy. It chooses between the EnemysHuman and EnemysZombie tables, the Surrender
    /// and Retreat labels, and whether Defend and Surrender are shown.
    /// </summary>
    bool IsHuman;
    /// <summary>
    /// True when the argument began with "!". This hides both the Flee and the Surrender buttons.
    /// </summary>
    bool cantRun;
    /// <summary>
    /// Backing cache for HintDes, built on first use.
    /// </summary>
    string hintDes;

    CurrentBattle currentBattle = new CurrentBattle();
    /// <summary>
    /// The list passed to IBattleManager.CreateBattle, rebuilt each time as [0, infection, type].
    /// </summary>
    List<int> Battles = new List<int>();
    /// <summary>
    /// The second underscore field when the argument has 3 or 4 fields, otherwise -1.
    /// </summary>
    int type;
    /// <summary>
    /// Taken from the first argument field, or from scene params when that field is -1. It drives
    /// the enemy image tier and the flee rate.
    /// </summary>
    int infection;
    /// <summary>
    /// The sprite number loaded from Pic/Img/Zom. Values below 10 show Flee, and for non-human
    /// enemies they hide Surrender.
    /// </summary>
    int EneID;
    /// <summary>
    /// The order matters here. CreateBattle must run before GetCurrentBattle, and every _gos lookup
    /// comes after base.OnDisplay and CollectObject. InitEnemy must set IsHuman and EneID before
    /// UpdateUI reads them.
    /// </summary>
    public override void OnDisplay(object args)
    {

        // For example, "!40_1_2" gives cantRun true and argsMain "40_1_2". A plain "40_1_2" is
        // kept as is.
        if (args.ToString().StartsWith("!"))
        {
            cantRun = true;

            argsMain = args.ToString().Substring(1);

            
        }
        else
        {
            cantRun = false;
            argsMain = args;

            
        }

        CreateBattle(argsMain);
        currentBattle = GameMgr.Get<IBattleManager>().GetCurrentBattle();

        base.OnDisplay(argsMain);
        CollectObject();
        _gos["BackControl"].GetComponent<BackControl>();
        InitEnemy(argsMain);
        UpdateUI();
        NewMapUI.Close();

        // A fixed starting anchored position for the enemy sprite. NextRound later moves it in
        // world space onto the "Filed (n)" markers.
        _gos["EnemySprite"].GetComponent<RectTransform>().anchoredPosition = new Vector2(609f, -8f);
    }

    /// <summary>
    /// Called after every player action. It redraws the stats and member rows first, then rebinds
    /// all the buttons.
    /// </summary>
    public void UpdateUI()
    {
        UpdateItems();
        UpdateButtons();
    }
    /// <summary>
    /// Destroys every child under BattleFiledArea/Content/EnemySprite.
    /// </summary>
    void InitAnimation()
    {
        foreach (Transform child in _gos["BattleFiledArea"].transform.Find("Content/EnemySprite"))
        {
            Destroy(child.gameObject);
        }
    }
    /// <summary>
    /// Builds one line per status ID: the bracketed name, then the description, each read from the
    /// table chosen by IsHuman. An empty status list gives an empty string.
    /// </summary>
    string GetEnemyStatus()
    {
        string enemyStatus = "";
        for (int i = 0; i < currentBattle.EnemyStatus.Count; i++)
        {
            enemyStatus += Localization.Instance.GetText("Commom_LeftBracket") + MonoSingleton<Data>.Instance.TableAgent.GetString(IsHuman ? "EnemysHuman" : "EnemysZombie", currentBattle.EnemyStatus[i], "Name") + Localization.Instance.GetText("Commom_RightBracket") + MonoSingleton<Data>.Instance.TableAgent.GetString(IsHuman ? "EnemysHuman" : "EnemysZombie", currentBattle.EnemyStatus[i], "Description") + "\n";
        }
        return enemyStatus;
    }


    int FinDamage(int PeopleID)
    {
        return currentBattle.CurBattlePersonal[PeopleID].Damage;
    }

   
    void UpdateItems()
    {

        string carDef = "";
        string eneShoot = "";
        // The ranged block appears only when the enemy can shoot. It adds the enemy's shot damage,
        // shot count and accuracy, and appends the car's ranged defense to the car line.
        if (currentBattle.EnemyPersonal.battleSpaecialStatus.CanShoot != 0)
        {
            string eneFinshoot;
            GameMgr.Get<IBattleManager>().CurEneShootDamage(out eneFinshoot);
            
            eneShoot = "\n" + string.Format(Localization.Instance.GetText("BattleWindowScript_PeopleBattleInfo"),
                eneFinshoot,
                GameMgr.Get<IBattleManager>().CurEneShootNum(),
                GameMgr.Get<IBattleManager>().CurEneAccuracy());

            carDef =  Localization.Instance.GetText("BattleWindowScript_RangedDefense") + MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain._buffEffect.DefendEffect.ToString();
        }
        _gos["EnemyValue"].GetComponent<Text>().text = Localization.Instance.GetText("BattleWindowScript_EnemyCombatPoint") + currentBattle.EnemyBattle + "/" + currentBattle.EnemyBattleMax + eneShoot;
        _gos["CarValue"].GetComponent<Text>().text = Localization.Instance.GetText("BattleWindowScript_CarDurability") + MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain.Durable.ToString() + "/" + MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain.MaxDurable.ToString() + Localization.Instance.GetText("BattleWindowScript_Noise") + currentBattle.PlusDanerVale + carDef;
        // PunishValue is active only while NowEnvironmental equals 2.
        _gos["PunishValue"].SetActive(MonoSingleton<Data>.Instance.GetSomethingData().NowEnvironmental == 2);
        Get<Text>("EnemyHint").text = GetEnemyStatus();

        #region 成员
        Transform peopleContent = _gos["PeoplePivot"].transform;

        // Old member rows are removed before new ones are made. Unity's Destroy takes effect at
        // the end of the frame, so both sets exist briefly.
        foreach (Transform child in peopleContent)
        {
            Destroy(child.gameObject);
        }


        // Creates one BattleHeroItem row per member ID in the current battle.
        foreach (int PeopleID in currentBattle.CurBattlePersonal.Keys)
        {
            GameObject people = ResourceManager.Instance.Instantiate("Prefabs/UI/BattleHeroItem", peopleContent);

            people.transform.Find("Hero/Image").GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Hero/" + GameMgr.Get<IPeopleManager>().GetPeopleByID(PeopleID).ImageId);
            people.transform.Find("Hero/Name").GetComponent<Text>().text = currentBattle.CurBattlePersonal[PeopleID].Name;
            if (!currentBattle.CurBattlePersonal[PeopleID].Abnormal)
            {
                // Damage is shown as a spread of plus or minus 2 around Damage. For example,
                // Damage 10 shows "8-12", and Damage 0 shows just "0".
                people.transform.Find("Hero/Status").GetComponent<Text>().text = Localization.Instance.GetText("BattleWindowScript_BulletConsumption") + currentBattle.CurBattlePersonal[PeopleID].ShootNum
                                                                             + "\n" + Localization.Instance.GetText("BattleWindowScript_ShootAccuracy") + currentBattle.CurBattlePersonal[PeopleID].Accuracy + "%"
                                                                             + "\n" + Localization.Instance.GetText("BattleWindowScript_ShootDamage") + (currentBattle.CurBattlePersonal[PeopleID].Damage == 0 ? "0" : ((FinDamage(PeopleID) - 2) + "-" + (FinDamage(PeopleID) + 2)))
                                                                             + "\n" + Localization.Instance.GetText("BattleWindowScript_Defense") + currentBattle.CurBattlePersonal[PeopleID].Defend;
            }
            else
            {
                // Members flagged Abnormal show their State text instead of their combat stats.
                people.transform.Find("Hero/Status").GetComponent<Text>().text = currentBattle.CurBattlePersonal[PeopleID].State;
            }

            // The Fight icon is shown only when the member is not abnormal, is not in
            // GetCurrentShotID, and has a non-zero ShootNum.
            people.transform.Find("Fight").GetComponent<Image>().enabled = !currentBattle.CurBattlePersonal[PeopleID].Abnormal && !GameMgr.Get<IBattleManager>().GetCurrentShotID().Contains(PeopleID) && currentBattle.CurBattlePersonal[PeopleID].ShootNum != 0;
            people.transform.Find("Fight/Text").GetComponent<Text>().enabled = !currentBattle.CurBattlePersonal[PeopleID].Abnormal &&!GameMgr.Get<IBattleManager>().GetCurrentShotID().Contains(PeopleID) && currentBattle.CurBattlePersonal[PeopleID].ShootNum != 0;

            people.transform.Find("Fight").GetComponent<Button>().onClick.RemoveAllListeners();
            // Since C# 5, each foreach iteration gets a fresh PeopleID, so every row's lambda acts
            // on its own member.
            people.transform.Find("Fight").GetComponent<Button>().onClick.AddListener(() => 
            {
                if (Animating)
                {
                    return;
                }
                AudioControl.Instance.PlaySound("Gun",1f);
                Shoot(PeopleID);
                UpdateUI();
            });

            // The Throw button is shown and labelled with the item name only when the member is
            // not abnormal and has a "Throw" equipment slot.
            people.transform.Find("Throw").GetComponent<Image>().enabled = !currentBattle.CurBattlePersonal[PeopleID].Abnormal && GameMgr.Get<IPeopleManager>().GetPeopleByID(PeopleID).Equip.ContainsKey("Throw");
            people.transform.Find("Throw/Text").GetComponent<Text>().text = !currentBattle.CurBattlePersonal[PeopleID].Abnormal && GameMgr.Get<IPeopleManager>().GetPeopleByID(PeopleID).Equip.ContainsKey("Throw") ? Localization.Instance.Format("BattleWindowScript_Throw", GameMgr.Get<IPeopleManager>().GetPeopleByID(PeopleID).Equip["Throw"].Name) : "";

            people.transform.Find("Throw").GetComponent<Button>().onClick.RemoveAllListeners();
            people.transform.Find("Throw").GetComponent<Button>().onClick.AddListener(() =>
            {
                if (Animating)
                {
                    return;
                }
                // Throwing is allowed only at distance 1 or 2. Anything farther opens a notice
                // dialog and consumes no action.
                if (currentBattle.CurDistance>2)
                {
                    UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("BattleWindowScript_CantThrow"), null, "Common_Confirm", () => { }, -1));
                    return;
                }
                AudioControl.Instance.PlaySound("Boom",1f);
                Throw(PeopleID);
                UpdateUI();
            });
        }
        #endregion
    }
    /// <summary>
    /// The manager resolves the shot. An empty result means nothing happened, so no text, shake or
    /// Animating change follows. Otherwise the enemy sprite moves 18 units right in 0.1s and back
    /// in 0.2s.
    /// </summary>
    void Shoot(int PeopleID)
    {
        
        string result;
        GameMgr.Get<IBattleManager>().PeopleShoot(PeopleID, out result);
        if (result == "")
        {
            return;
        }
        Animating = true;
        JumpManyText(result, "EnemySprite", "CarSprite");

        // The position is captured before the shake so the return tween lands where the sprite
        // started.
        Vector3 tempPos = _gos["EnemySprite"].transform.position;
        _gos["EnemySprite"].transform.DOMove(tempPos + new Vector3(18, 0, 0), 0.1f).OnComplete(() =>
        {
            _gos["EnemySprite"].transform.DOMove(tempPos, 0.2f).OnComplete(() =>
            {
                Animating = false;
            });
        });
    }

    /// <summary>
    /// Unlike Shoot, this sets Animating before calling the manager and runs the shake even when
    /// the result is empty. JumpManyText ignores an empty result.
    /// </summary>
    void Throw(int PeopleID)
    {
        Animating = true;
        string result;
        GameMgr.Get<IBattleManager>().PeopleThrow(PeopleID,out result);
        JumpManyText(result, "EnemySprite", "CarSprite");
        Vector3 tempPos = _gos["EnemySprite"].transform.position;
        _gos["EnemySprite"].transform.DOMove(tempPos + new Vector3(18, 0, 0), 0.1f).OnComplete(() =>
        {
            _gos["EnemySprite"].transform.DOMove(tempPos, 0.2f).OnComplete(() =>
            {
                Animating = false;
            });
        });
    }

    /// <summary>
    /// 回合推进
    /// </summary>
    public void NextRound(bool Defend = false,int Speed = 1)
    {
        GameMgr.Get<IBattleManager>().PushForward(Defend, Speed);
        Animating = true;
        // The marker name is built from CurDistance after PushForward. For example, a distance of
        // 3 targets the object "Filed (3)".
        _gos["EnemySprite"].transform.DOMove(_gos[("Filed (" + currentBattle.CurDistance) + ")"].transform.position, 0.3f).OnComplete(() =>
        {
            string result;
            if (GameMgr.Get<IBattleManager>().EnemyShoot(out result, Defend))
            {
                JumpManyText(result, "CarSprite", "EnemySprite");
                Vector3 tempPos = _gos["CarSprite"].transform.position;
                _gos["CarSprite"].transform.DOMove(tempPos + new Vector3(-18, 0, 0), 0.1f).OnComplete(() =>
                {
                    _gos["CarSprite"].transform.DOMove(tempPos, 0.2f).OnComplete(() =>
                    {
                        Animating = false;
                    });
                });
                // The caller already ran UpdateUI before this tween finished, so this second
                // refresh shows the effect of the enemy's fire.
                UpdateUI();
                return;
            }
            Animating = false;
        });
    }

    /// <summary>
    /// 格斗
    /// </summary>
    public void Fight()
    {
        AudioControl.Instance.PlaySound("Fight", 1f);
        string result;
        GameMgr.Get<IBattleManager>().CloseCombat(out result);
        GameMgr.Get<IBattleManager>().PushForward();
        JumpTextFunc(result, "EnemySprite", "CarSprite");

        Vector3 tempPos1 = _gos["EnemySprite"].transform.position;
        _gos["EnemySprite"].transform.DOMove(tempPos1 + new Vector3(-30, 0, 0), 0.1f).OnComplete(() =>
        {
            _gos["EnemySprite"].transform.DOMove(tempPos1, 0.2f).OnComplete(() =>
            {
                Animating = false;
            });
        });
        Vector3 tempPos2 = _gos["CarSprite"].transform.position;
        _gos["CarSprite"].transform.DOMove(tempPos2 + new Vector3(30, 0, 0), 0.1f).OnComplete(() =>
        {
            _gos["CarSprite"].transform.DOMove(tempPos2, 0.2f).OnComplete(() =>
            {
                Animating = false;
            });
        });
        UpdateUI();
    }

    /// <summary>
    /// Joins the seven notice texts with blank lines on first access and reuses the cached string
    /// after that.
    /// </summary>
    private string HintDes
    {
        get
        {
            if (string.IsNullOrEmpty(hintDes))
            {
                hintDes = Localization.Instance.GetText("BattleWindowScript_Notice1") + Localization.Instance.GetText("BattleWindowScript_Notice2") + "\n\n"
                        + Localization.Instance.GetText("BattleWindowScript_Notice3") + "\n\n"
                        + Localization.Instance.GetText("BattleWindowScript_Notice4") + Localization.Instance.GetText("BattleWindowScript_Notice5") + "\n\n"
                        + Localization.Instance.GetText("BattleWindowScript_Notice6") + "\n\n"
                        + Localization.Instance.GetText("BattleWindowScript_Notice7");
            }
            return hintDes;
        }
    }
    /// <summary>
    /// Removes all listeners before adding new ones on each button. UpdateUI calls this repeatedly,
    /// so each click still runs a single handler.
    /// </summary>
    void UpdateButtons()
    {
        #region 提示按钮
        _gos["BtnHint"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BtnHint"].GetComponent<Button>().onClick.AddListener(() =>
        {
            UIManager.Instance.Open("DialogBigWindowUI", 9, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", HintDes, null, Localization.Instance.GetText("Key_TLTR"), () => { },-1));
        });
        #endregion
        #region 下一轮按钮
        // Next Round is shown only while the enemy is farther than distance 1.
        _gos["BattleBtnNext"].transform.Find("Text").GetComponent<Text>().enabled = currentBattle.CurDistance > 1;
        _gos["BattleBtnNext"].GetComponent<Image>().enabled = currentBattle.CurDistance > 1;
        _gos["BattleBtnNext"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BattleBtnNext"].GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Animating)
            {
                return;
            }
            // The enemy's MoveSpeed is passed as the round's advance speed.
            NextRound(Speed:currentBattle.EnemyPersonal.battleSpaecialStatus.MoveSpeed);
            UpdateUI();
        });
        #endregion

        #region 格斗按钮
        _gos["BattleBtnFight"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BattleBtnFight"].GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Animating)
            {
                return;
            }
            // At range, this button calls PushToClose instead of fighting and skips the UI
            // refresh. Melee happens only at distance 1.
            if (currentBattle.CurDistance > 1)
            {
                GameMgr.Get<IBattleManager>().PushToClose();
                return;
            }
            Fight();
            UpdateUI();
        });

        _gos["BattleBtnFight"].transform.Find("Content").GetComponent<Text>().text = Localization.Instance.GetText("BattleWindowScript_CombatPoint") + "\n" + MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain.FightValue;
        #endregion

        #region 射击按钮
        // When GetAllShootBullet returns 0, the label is dimmed to alpha 0.5 and the button is
        // made non-interactable.
        float needBullet = GameMgr.Get<IBattleManager>().GetAllShootBullet() > 0 ? 1f : 0.5f;
        _gos["BattleBtnShoot"].transform.Find("Text").GetComponent<Text>().color = new Color(1, 1, 0.8f, needBullet);
        _gos["BattleBtnShoot"].GetComponent<Button>().interactable = GameMgr.Get<IBattleManager>().GetAllShootBullet() > 0;
        _gos["BattleBtnShoot"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BattleBtnShoot"].GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Animating)
            {
                return;
            }
            // When AllShoot returns true, Shoot runs for every member. Each Shoot that yields a
            // result starts its own shake from the sprite's current, possibly already shifted,
            // position.
            if (GameMgr.Get<IBattleManager>().AllShoot())
            {
                AudioControl.Instance.PlaySound("Gun",1f);
                // The keys are copied into a list first, so the loop does not enumerate
                // CurBattlePersonal while the manager resolves each shot.
                List<int> PeopleIDs = new List<int>();
                foreach (var PeopleID in currentBattle.CurBattlePersonal.Keys)
                {
                    PeopleIDs.Add(PeopleID);
                }
                for (int i = 0; i < PeopleIDs.Count; i++)
                {
                    Shoot(PeopleIDs[i]);
                }
                UpdateUI();
            }
        });

        #endregion

        _gos["BattleBtnShoot"].transform.Find("Content").GetComponent<Text>().text = Localization.Instance.GetText("BattleWindowScript_BulletConsumption") + "\n" + GameMgr.Get<IBattleManager>().GetAllShootBullet();

        // Hidden entirely when cantRun is set. Otherwise the Flee text and image are shown only
        // for EneID below 10.
        _gos["BattleBtnFlee"].gameObject.SetActive(!cantRun);
        #region 逃跑
        _gos["BattleBtnFlee"].transform.Find("Text").GetComponent<Text>().enabled = EneID < 10;
        _gos["BattleBtnFlee"].GetComponent<Image>().enabled = EneID < 10;
        _gos["BattleBtnFlee"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BattleBtnFlee"].GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Animating)
            {
                return;
            }
            // Opens FallBackUI with the stripped argument. Any flee outcome is decided there.
            UIManager.Instance.Open("FallBackUI", 2,"", argsMain);
            UpdateUI();
        });

        // The displayed success rate comes from FallBackRate with the current infection and 30.
        _gos["BattleBtnFlee"].transform.Find("Content").GetComponent<Text>().text = Localization.Instance.GetText("BattleWindowScript_BasicSuccess")+"\n" + GameMgr.Get<IBattleManager>().FallBackRate(infection, 30)+"%";
        #endregion
        _gos["BattleBtnSurrender"].gameObject.SetActive(!cantRun);
        // Surrender is shown for human enemies or for EneID 10 and above. It is labelled Surrender
        // for humans and Retreat for everything else.
        _gos["BattleBtnSurrender"].transform.Find("Text").GetComponent<Text>().enabled = IsHuman || !(EneID < 10);
        _gos["BattleBtnSurrender"].transform.Find("Text").GetComponent<Text>().text = IsHuman ? Localization.Instance.GetText("BattleWindow_Surrender") : Localization.Instance.GetText("BattleWindowScript_Retreat");
        _gos["BattleBtnSurrender"].GetComponent<Image>().enabled = IsHuman || !(EneID < 10);
        _gos["BattleBtnSurrender"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BattleBtnSurrender"].GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Animating)
            {
                return;
            }

            // Ends the battle as a loss right away, with no confirmation step.
            GameMgr.Get<IBattleManager>().BattleLost();
        });

        #region 防御
        // Defend is available at range only, and only against a human enemy or one that can shoot.
        // It runs NextRound with Defend set to true.
        _gos["BattleBtnDefend"].transform.Find("Text").GetComponent<Text>().enabled = (IsHuman||currentBattle.EnemyPersonal.battleSpaecialStatus.CanShoot != 0) && currentBattle.CurDistance > 1;
        _gos["BattleBtnDefend"].GetComponent<Image>().enabled = (IsHuman || currentBattle.EnemyPersonal.battleSpaecialStatus.CanShoot != 0) && currentBattle.CurDistance > 1;
        _gos["BattleBtnDefend"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["BattleBtnDefend"].GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Animating)
            {
                return;
            }
            NextRound(Defend: true,Speed:currentBattle.EnemyPersonal.battleSpaecialStatus.MoveSpeed);
            UpdateUI();
        });
        #endregion
    }

    /// <summary>
    /// Drops element 0 and shows each later '#'-separated part. For example, "x#5#7" shows "5" and
    /// "7", and "x#5" shows "5". Any non-empty input must contain at least one '#'.
    /// </summary>
    private void JumpManyText(string JumpText, string Par1, string Par2)
    {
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
            return;
        }
        JumpTextFunc(JumpText.Split('#')[1], Par1, Par2);
    }

    /// <summary>
    /// A part with '_' is split between two sprites. For example, "12_3" shows "12" over Par1 and
    /// "3" over Par2, and anything after a second '_' is dropped. A part without '_' goes only to
    /// Par1.
    /// </summary>
    private void JumpTextFunc(string Text,string Par1,string Par2)
    {
        if (Text == "")
        {
            return;
        }
        if (Text.Contains("_"))
        {
            JumpTextPrefad(Par1, Text.Split('_')[0]);
            JumpTextPrefad(Par2, Text.Split('_')[1]);
            return;
        }
        JumpTextPrefad(Par1, Text);
    }

    /// <summary>
    /// Spawns a JumpText under the given _gos entry at a random integer offset from -50 to 49 on
    /// each axis. The text is destroyed after 1 second.
    /// </summary>
    private void JumpTextPrefad(string parent,string content)
    {
        GameObject jump = ResourceManager.Instance.Instantiate("Prefabs/UI/JumpText", _gos[parent].transform);
        jump.GetComponent<RectTransform>().anchoredPosition = Vector2.zero + new Vector2(Random.Range(-50, 50), Random.Range(-50, 50));
        jump.GetComponent<Text>().text = content;
        UnityEngine.Object.Destroy(jump, 1f);
    }

    //创建战斗
    void CreateBattle(object args)
    {
        type = -1;
        if (args.ToString().Split('_').Length == 3 || args.ToString().Split('_').Length == 4)
        {
            type = int.Parse(args.ToString().Split('_')[1]);
        }
        Battles.Clear();
        //加载成员
        Battles.Add(0);
        infection = int.Parse(args.ToString().Split('_')[0]);
        Battles.Add(infection);
        Battles.Add(type);
        GameMgr.Get<IBattleManager>().CreateBattle(Battles, args);

    }
    /// <summary>
    /// 初始化敌人
    /// </summary>
    void InitEnemy(object args)
    {

        // A first field of -1 means the infection value comes from the scene params. CreateBattle
        // has already passed the raw -1 to the manager in Battles.
        if (int.Parse(args.ToString().Split(new char[]{'_'})[0]) != -1) 
        {
            infection = int.Parse(args.ToString().Split(new char[] { '_' })[0]);
        }
        else 
        {
            infection = GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult();
        }
        
        IsHuman = GameMgr.Get<IBattleManager>().IsHuman(args.ToString());

        string img = "Pic/Img/";
        // Tiers are below 25, below 45, below 65, and 65 or more. For example, 50 selects Strong.
        // Humans reuse Human_Strong for the top tier, while zombies use Zombie_Extrem.
        if (infection < 25)
        {
            img += GameMgr.Get<IBattleManager>().IsHuman(args.ToString()) ? "Human_Weak" : "Zombie_Weak";
        }
        else if (infection < 45)
        {
            img += GameMgr.Get<IBattleManager>().IsHuman(args.ToString()) ? "Human_Ordinary" : "Zombie_Ordinary";
        }
        else if (infection < 65)
        {
            img += GameMgr.Get<IBattleManager>().IsHuman(args.ToString()) ? "Human_Strong" : "Zombie_Strong";
        }
        else
        {
            img += GameMgr.Get<IBattleManager>().IsHuman(args.ToString()) ? "Human_Strong" : "Zombie_Extrem";
        }

        _gos["EnemyImage"].GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>(img);


        // A type 0 (human) enemy draws EneID 5 to 8, and any other type draws 1 to 4, because
        // Unity's int Random.Range excludes its max. Type 2 then replaces the draw with
        // SpecialArgs.
        if (GetEnemySpriteType()== 0)
        {
            EneID= Random.Range(5, 9);
        }
        else 
        {
            EneID = Random.Range(1, 5);
        }

        if (GetEnemySpriteType() == 2)
        {
            EneID = GameMgr.Get<IBattleManager>().SpecialArgs(args.ToString());
            
        }
        _gos["EnemySprite"].GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Img/Zom/" + EneID);
    }

    //取得敌人类型
    public int GetEnemySpriteType()
    {
        // This local hides the type field, so the battle type parsed in CreateBattle is not
        // changed here.
        int type=0;
        if (GameMgr.Get<IBattleManager>().IsHuman(argsMain.ToString()))
        {
            type = 0;
        }
        else
        {
            type = 1;
        }

        if (GameMgr.Get<IBattleManager>().SpecialArgs(argsMain.ToString())>=10)
        {
            type = 2;
        }

        return type;
    }
}
