/*
 * Runs the turn-based fights between the player's side and a generated enemy group, plus the
 * danger meter that starts them. A repeating game-timer callback raises DangerValue from the
 * infection value and opens the attack screen once it beats a random roll. CreateBattle then fills
 * battleData.currentBattle with enemy strength, table-driven enemy traits and one BattlePersonal
 * entry per fighter. Player actions (PushForward, PeopleShoot, PeopleThrow, CloseCombat) and
 * EnemyShoot change that shared state, and each ends by calling UpdatePeopleState, which rebuilds
 * fighter stats and calls BattleWin once enemy strength is gone. When SelfCity is non-empty, most
 * steps use a settlement's store, defenders and health instead of AutoData's ammo, Durable and
 * party.
 */
using App.Common;
using App.Common.MapInfo;
using App.Common.Mission;
using Personality;
using Personality.CharacterEvent;
using System;
using System.Collections.Generic;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

public class BattleManager : LogicModuleBase, IBattleManager
{
    /// <summary>
    /// Persistent battle record registered under "Default". It holds the current battle, the IDs
    /// that have already fired this round and the positions that still have a bonus shot.
    /// </summary>
    public BattleData battleData;

    /// <summary>
    /// Whether the enemy of the latest CreateBattle is human. It selects the trait table, whether
    /// the enemy can shoot, the reward types and whether TryAffectPeople runs on wounded members,
    /// and it keeps its value after the battle ends.
    /// </summary>
    private bool Ishuman;

    /// <summary>
    /// When RegisterData returns false, DangerValue starts at 0. The battle check is then scheduled
    /// to repeat every 55 game minutes under the Battle timer tag.
    /// </summary>
    public override void Init()
    {
        if (!this.RegisterData(out battleData, "Default"))
        {
            battleData.DangerValue = 0;
        }
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(UpdateCheckBattle, GameDateTime.ByMinutes(55), GameTimerFuncTag.Battle);
    }

    /// <summary>
    /// Timer callback that grows DangerValue and may start an ambush. Its return value goes back to
    /// the repeating timer: false on the tick that starts a battle, true on every other tick.
    /// </summary>
    private bool UpdateCheckBattle(GameDateTime nowTime)
    {
        // Nothing happens at game minute zero.
        if (GameMgr.Get<IGameTimer>().GetNow().TotalMinutes != 0)
        {
            // Infection threshold from AutoData's buff effects; below it, danger does not grow
            // this tick.
            int num = Data.Instance.Get<AutoData>("Default")._autoMain._buffEffect.LowMeetMonsterEffect;
            if (GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult() >= num)
            {
                // Danger grows by a fifth of the infection value, with a minimum step of 1 for
                // small non-zero values: infection 23 adds 4, while infection 3 adds 1 instead of
                // 0.
                if (GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult() / 5 <= 0 && GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult() != 0)
                {
                    Data.Instance.Get<BattleData>("Default").DangerValue += 1;
                }
                else
                {
                    Data.Instance.Get<BattleData>("Default").DangerValue += GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult() / 5;
                }
            }
            // A battle needs DangerValue above both this random roll and 5.
            int proAttack = GameMgr.Get<IRandomPro>().GetProAttack(1);
            if (Data.Instance.Get<BattleData>("Default").DangerValue > proAttack && Data.Instance.Get<BattleData>("Default").DangerValue > 5)
            {
                // Passes -1 to StartBattle as the UI argument, then shows a dialog with the
                // current DangerValue.
                StartBattle(-1);
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("BattleManager_UnderAtk"), Data.Instance.Get<BattleData>("Default").DangerValue.ToString()), null, "Confirm_WoZhiDaoLe", () =>
                {
                }, -1));
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// Opens UnderAttackUI with the given argument unless one is already open, so overlapping
    /// triggers do not stack a second attack screen.
    /// </summary>
    public void StartBattle(object _tempArgs)
    {
        if (UIManager.Instance.FindUI("UnderAttackUI", ""))
        {
            return;
        }
        UIManager.Instance.Open("UnderAttackUI", 2, "", _tempArgs);
    }

    /// <summary>
    /// Returns a blurred estimate "low—high" of RealValue whose spread shrinks as team attention
    /// rises. With RealValue 100 and attention 80, low is drawn from 80..100 and high from
    /// 100..120; at attention 100 both collapse to 100. The Min and Max calls keep low ≤ RealValue
    /// ≤ high even if attention leaves 0..100.
    /// </summary>
    public string AttentionFixEnemyValue(int RealValue)
    {
        int num = (int)UnityEngine.Random.Range((float)RealValue * ((float)GameMgr.Get<ITeamManager>().GetTeamAttention() / 100f), (float)RealValue);
        num = Mathf.Min(num, RealValue);
        int num2 = (int)UnityEngine.Random.Range((float)RealValue, (float)RealValue + (float)RealValue * (1f - (float)GameMgr.Get<ITeamManager>().GetTeamAttention() / 100f));
        num2 = Mathf.Max(num2, RealValue);
        return num.ToString() + "—" + num2.ToString();
    }

    /// <summary>
    /// Subtracts the infection value from TotalRate and clamps the result to 0..100; when
    /// TeamHasStatus(22) is true, infection counts at 75%. Example: TotalRate 90 with infection 40
    /// and that status gives 90 - 30 = 60, and infection above TotalRate gives 0.
    /// </summary>
    public int FallBackRate(int Infection, int TotalRate)
    {
        if (GameMgr.Get<IPeopleManager>().TeamHasStatus(22))
        {
            Infection = (int)((float)Infection * 0.75f);
        }
        int num = TotalRate - ((Infection > TotalRate) ? TotalRate : Infection);
        num = ((num > 0) ? num : 0);
        return (num < 100) ? num : 100;
    }

    public CurrentBattle GetCurrentBattle()
    {
        return battleData.currentBattle;
    }

    public List<int> GetCurrentShotID()
    {
        return battleData.CurrentShotID;
    }

    /// <summary>
    /// Starts a battle from a list and an argument string. a[1] is the base strength, with -1
    /// meaning BattleValueFix, and a[2] becomes BattleType. args is split on '_' by IsHuman and
    /// SpecialArgs, so its checked parts must be integers. No settlement is involved, so AutoData's
    /// extra-shot positions apply.
    /// </summary>
    public void CreateBattle(List<int> a, object args)
    {
        battleData.currentBattle = new CurrentBattle();
        battleData.currentBattle.SelfCity = "";
        battleData.currentBattle.BattleWin = false;
        battleData.currentBattle.PlusDanerVale = 0;
        battleData.currentBattle.Round = 0;
        // Every battle opens at the full MaxDistance of 10.
        battleData.currentBattle.CurDistance = this.MaxDistance;
        int num = a[1];
        num = ((num == -1) ? this.BattleValueFix() : num);
        int @int = Data.Instance.TableAgent.GetInt("Base", "EnemyRatio", "Value");
        // Enemy strength is the base times the EnemyRatio table value times a ±15% roll: base 40
        // with ratio 2 gives 68..92. The same value is kept as EnemyBattleMax for rewards and the
        // trait budget.
        int num2 = (int)((float)num * @int * UnityEngine.Random.Range(0.85f, 1.15f));
        battleData.currentBattle.EnemyBattleMax = num2;
        battleData.currentBattle.EnemyBattle = num2;
        this.Ishuman = this.IsHuman(args.ToString());
        this.SpecialArg = this.SpecialArgs(args.ToString());
        // Traits must be generated before UpdateEnemyData, because CalcBattleBuff applies whatever
        // EnemyStatus holds.
        this.GenEnemyStatus(this.Ishuman ? "EnemysHuman" : "EnemysZombie", this.SpecialArg);
        // UpdatePeopleState calls BattleWin at once if the rolled strength is zero or less.
        this.UpdatePeopleState();
        battleData.CurrentShotID.Clear();
        // This assigns the buff list itself rather than a copy; PeopleShoot copies it before
        // removing a position.
        battleData.ExtraShootID = Data.Instance.Get<AutoData>("Default")._autoMain._buffEffect.ExtrShootPos;
        int itemID = a[2];
        battleData.currentBattle.BattleType = itemID;
        this.UpdateEnemyData(battleData.currentBattle.EnemyBattle, "Enemy");
    }

    /// <summary>
    /// Same setup driven by a BattleArg. Here infection -1 means the current infection value as is,
    /// not BattleValueFix, and a non-empty selfCity makes this a settlement defence.
    /// </summary>
    public void CreateBattle(BattleArg arg)
    {
        battleData.currentBattle = new CurrentBattle();
        battleData.currentBattle.SelfCity = arg.selfCity;
        battleData.currentBattle.BattleWin = false;
        battleData.currentBattle.PlusDanerVale = 0;
        battleData.currentBattle.Round = 0;
        battleData.currentBattle.CurDistance = this.MaxDistance;
        int num = arg.infection;
        num = ((num == -1) ? GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult() : num);
        int @int = Data.Instance.TableAgent.GetInt("Base", "EnemyRatio", "Value");
        int num2 = (int)((float)num * @int * UnityEngine.Random.Range(0.85f, 1.15f));
        battleData.currentBattle.EnemyBattleMax = num2;
        battleData.currentBattle.EnemyBattle = num2;
        this.Ishuman = arg.isHuman;
        this.SpecialArg = arg.specialArg;
        this.GenEnemyStatus(arg.isHuman ? "EnemysHuman" : "EnemysZombie", arg.specialArg);
        this.UpdatePeopleState();
        if (!string.IsNullOrEmpty(arg.selfCity))
        {
            // Refreshes the settlement's stored health from GetCityHealth before the fight begins.
            Data.Instance.Get<CurrentSelfCityData>("Default").SelfCities[battleData.currentBattle.SelfCity].cityHealth = Data.Instance.Get<CurrentSelfCityData>("Default").SelfCities[battleData.currentBattle.SelfCity].GetCityHealth();
        }
        battleData.CurrentShotID.Clear();
        // Settlement battles get no extra-shot positions.
        battleData.ExtraShootID = (string.IsNullOrEmpty(arg.selfCity)?Data.Instance.Get<AutoData>("Default")._autoMain._buffEffect.ExtrShootPos : new List<int>());
        int battleType = arg.battleType;
        battleData.currentBattle.BattleType = battleType;
        this.UpdateEnemyData(battleData.currentBattle.EnemyBattle, "Enemy");
    }

    /// <summary>
    /// Base strength for random encounters: infection plus a bonus from DangerValue, which is first
    /// capped at twice the infection and at 100. The bonus is 0 under 16, (d-16)/2 from 16 to 31
    /// and d-24 from 32, so both formulas give 8 at d=32. Example: infection 20 with danger 50 is
    /// capped to 40, gives bonus 16, and returns 36. The result is never below 8.
    /// </summary>
    public int BattleValueFix()
    {
        int infectionValueResult = GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult();
        int num = Data.Instance.Get<BattleData>("Default").DangerValue;
        num = Mathf.Min(num, infectionValueResult * 2);
        num = Mathf.Min(num, 100);
        if (num < 16)
        {
            num = 0;
        }
        else if (num < 32)
        {
            num = (num - 16) / 2;
        }
        else
        {
            num -= 24;
        }
        int num2 = infectionValueResult + num;
        return Mathf.Max(8, num2);
    }

    /// <summary>
    /// Picks trait keys into EnemyStatus. With SpecialArg 10 or more, it takes the fixed Buffs list
    /// of that EnemysBoss row; otherwise it spends a level budget on random distinct rows of the
    /// given table.
    /// </summary>
    private void GenEnemyStatus(string TableType, int SpecialArg)
    {
        // The budget is (EnemyBattleMax-50)/15 clamped to 0..9: a max of 140 gives 6, and anything
        // up to 64 gives 0 and no traits.
        int num = (battleData.currentBattle.EnemyBattleMax - 50) / 15;
        num = Mathf.Clamp(num, 0, 9);
        List<string> list = Data.Instance.TableAgent.CollectKey1(TableType);
        List<string> list2 = new List<string>();
        if (SpecialArg < 10)
        {
            if (num <= 0)
            {
                return;
            }
            while (num > 0)
            {
                // Random draws repeat until the budget is spent. A row is taken only if it is
                // unused, its Level is non-negative and fits the budget, with level-1 rows allowed
                // only when under 3 remain and level-2 rows only when under 6 remain. Budget 6
                // allows a level-4 row, leaving 2, which a level 1 or 2 row can finish.
                int index = UnityEngine.Random.Range(0, list.Count);
                if (!list2.Contains(list[index]))
                {
                    int @int = Data.Instance.TableAgent.GetInt(TableType, list[index], "Level");
                    if (num >= @int && (@int != 1 || num < 3) && (@int != 2 || num < 6) && @int >= 0)
                    {
                        num -= @int;
                        list2.Add(list[index]);
                    }
                }
            }
        }
        else
        {
            string[] strings = Data.Instance.TableAgent.GetStrings("EnemysBoss", SpecialArg.ToString(), "Buffs");
            for (int i = 0; i < strings.Length; i++)
            {
                list2.Add(strings[i]);
            }
        }
        battleData.currentBattle.EnemyStatus = list2;
    }

    /// <summary>
    /// Rebuilds the enemy's BattlePersonal from the current EnemyBattle and reapplies every trait
    /// to a fresh special status, so trait values never stack across refreshes. ShootNum and
    /// Accuracy are evaluated before the new object is assigned, so CurEneShootNum reads AddShootN
    /// from the previous EnemyPersonal.
    /// </summary>
    private void UpdateEnemyData(int EnemyValue, string name)
    {
        this.battleData.currentBattle.EnemyPersonal = new BattlePersonal
        {
            Name = name,
            Abnormal = false,
            State = "",
            ShootNum = this.CurEneShootNum(),
            Accuracy = this.CurEneAccuracy(),
            Defend = 0,
            battleSpaecialStatus = new BattleSpaecialStatus()
        };
        // Zombies start unable to shoot and humans able to; a CanShoot trait adds to this base.
        battleData.currentBattle.EnemyPersonal.battleSpaecialStatus.CanShoot = ((!this.Ishuman) ? 0 : 1);
        this.CalcBattleBuff(this.Ishuman ? "EnemysHuman" : "EnemysZombie");
    }

    /// <summary>
    /// Enemy shots per volley: strength plus AddShootN, divided by 10. Strength 85 with AddShootN 5
    /// fires 9 shots.
    /// </summary>
    public int CurEneShootNum()
    {
        return (battleData.currentBattle.EnemyBattle + this.battleData.currentBattle.EnemyPersonal.battleSpaecialStatus.AddShootN) / 10;
    }

    /// <summary>
    /// Enemy hit chance in percent: half the strength plus 5 per step closed from MaxDistance,
    /// halved when NowEnvironmental is 2. Strength 60 at distance 4 gives 30 + 30 = 60, or 30 in
    /// that environment.
    /// </summary>
    public int CurEneAccuracy()
    {
        return (int)((battleData.currentBattle.EnemyBattle / 2 + (this.MaxDistance - battleData.currentBattle.CurDistance) * 5) * ((Data.Instance.GetSomethingData().NowEnvironmental != 2) ? 1f : 0.5f));
    }

    /// <summary>
    /// Rolls one enemy shot as 1..6 plus AddShoot, since Random.Range excludes 7, and reports that
    /// range in Text, e.g. "3-8" for AddShoot 2.
    /// </summary>
    public int CurEneShootDamage(out string Text)
    {
        int enemyBattle = battleData.currentBattle.EnemyBattle;
        int addShoot = battleData.currentBattle.EnemyPersonal.battleSpaecialStatus.AddShoot;
        Text = string.Format("{0}-{1}", 1 + addShoot, 6 + addShoot);
        return UnityEngine.Random.Range(1, 7) + addShoot;
    }

    /// <summary>
    /// Rebuilds the player-side BattlePersonal of every fighter, keyed by PeopleID, from current
    /// needs, gear and distance, then declares victory when enemy strength is gone. Entries are
    /// overwritten, never removed. Each battle action here ends with this call, so it is also where
    /// a win is detected.
    /// </summary>
    public void UpdatePeopleState()
    {
        CurrentBattle currentBattle = this.battleData.currentBattle;
        if (!string.IsNullOrEmpty(currentBattle.SelfCity))
        {
            int num = 0;
            // In a settlement, only the first CityJobs key containing "Defences" is used; the
            // break after it ends the search. Pos counts staffed Defence jobs in order.
            foreach (KeyValuePair<string, List<CityJob>> keyValuePair in Data.Instance.Get<CurrentSelfCityData>("Default").SelfCities[currentBattle.SelfCity].CityJobs)
            {
                if (keyValuePair.Key.Contains("Defences"))
                {
                    foreach (CityJob cityJob in keyValuePair.Value)
                    {
                        if (!(cityJob.jobName != "Defence") && cityJob.personal != null)
                        {
                            Personal personal = cityJob.personal;
                            // Fatigue is zeroed before the checks, so exhaustion never marks a
                            // defender as abnormal.
                            personal.Fatigue = 0;
                            // A fighter is abnormal when injured, drunk, or at the fatigue, hunger
                            // or thirst maximum. Abnormal fighters and those without a Gun in
                            // Equip get ShootNum and Accuracy 0.
                            bool flag = personal.PeopleState != 0 || personal.PeopleDrunk != 0 || personal.Fatigue >= HardCode.Get_People_Fatigue_Max(personal) || personal.Hungry >= HardCode.Get_People_Hungry_Max(personal) || personal.Thirsty >= HardCode.Get_People_Thirsty_Max(personal);
                            bool flag2 = personal.Equip.ContainsKey("Gun");
                            int shoot = personal.Shoot;
                            BattlePersonal value = new BattlePersonal
                            {
                                Name = personal.Name,
                                Pos = num,
                                Abnormal = flag,
                                State = ((personal.PeopleState != 0) ? (Localization.Instance.GetText("Key_Injured") + " ") : "") + ((personal.PeopleDrunk != 0) ? (Localization.Instance.GetText("Key_Drunk") + " ") : "") + ((personal.Fatigue < HardCode.Get_People_Fatigue_Max(personal)) ? "" : (Localization.Instance.GetText("Key_Exhausted") + " ")) + ((personal.Hungry < HardCode.Get_People_Hungry_Max(personal)) ? "" : (Localization.Instance.GetText("Key_Hunger") + " ")) + ((personal.Thirsty < HardCode.Get_People_Thirsty_Max(personal)) ? "" : (Localization.Instance.GetText("Key_Dehydration") + " ")),
                                ShootNum = ((flag || !flag2) ? 0 : shoot),
                                Accuracy = (int)((flag || !flag2) ? 0f : ((float)personal.Accuracy + (float)(this.MaxDistance - currentBattle.CurDistance) * 5f) * ((Data.Instance.GetSomethingData().NowEnvironmental != 2) ? 1f : 0.5f)),
                                Damage = personal.Damage + ((GameMgr.Get<IFractionManager>().GetCurrentFraction() == 3) ? 2 : 0),
                                Defend = personal.Defence
                            };
                            if (currentBattle.CurBattlePersonal.ContainsKey(personal.PeopleID))
                            {
                                currentBattle.CurBattlePersonal[personal.PeopleID] = value;
                            }
                            else
                            {
                                currentBattle.CurBattlePersonal.Add(personal.PeopleID, value);
                            }
                            num++;
                        }
                    }
                    break;
                }
            }
        }
        else
        {
            // Away from a settlement, every current party member fights, with Pos equal to the
            // list index.
            for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; i++)
            {
                Personal personal2 = GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i];
                bool flag3 = personal2.PeopleState != 0 || personal2.PeopleDrunk != 0 || personal2.Fatigue >= HardCode.Get_People_Fatigue_Max(personal2) || personal2.Hungry >= HardCode.Get_People_Hungry_Max(personal2) || personal2.Thirsty >= HardCode.Get_People_Thirsty_Max(personal2);
                bool flag4 = personal2.Equip.ContainsKey("Gun");
                // Shots scale by the AllShootNum percent buff and truncate: Shoot 3 with 50 gives
                // 4.
                int shootNum = (int)((float)personal2.Shoot * (1f + Data.Instance.Get<AutoData>("Default")._autoMain._buffEffect.AllShootNum / 100f));
                // Accuracy adds AllAccuracy and 5 per step closed, halved in environment 2. Damage
                // adds 2 under fraction 3, plus DamagePlus.
                BattlePersonal value2 = new BattlePersonal
                {
                    Name = personal2.Name,
                    Pos = i,
                    Abnormal = flag3,
                    State = ((personal2.PeopleState != 0) ? (Localization.Instance.GetText("Key_Injured") + " ") : "") + ((personal2.PeopleDrunk != 0) ? (Localization.Instance.GetText("Key_Drunk") + " ") : "") + ((personal2.Fatigue < HardCode.Get_People_Fatigue_Max(personal2)) ? "" : (Localization.Instance.GetText("Key_Exhausted") + " ")) + ((personal2.Hungry < HardCode.Get_People_Hungry_Max(personal2)) ? "" : (Localization.Instance.GetText("Key_Hunger") + " ")) + ((personal2.Thirsty < HardCode.Get_People_Thirsty_Max(personal2)) ? "" : (Localization.Instance.GetText("Key_Dehydration") + " ")),
                    ShootNum = ((flag3 || !flag4) ? 0 : shootNum), 
                    Accuracy = (int)((flag3 || !flag4) ? 0f : ((float)personal2.Accuracy + (float)Data.Instance.Get<AutoData>("Default")._autoMain._buffEffect.AllAccuracy + (float)(this.MaxDistance - currentBattle.CurDistance) * 5) * ((Data.Instance.GetSomethingData().NowEnvironmental != 2) ? 1f : 0.5f)),
                    Damage = personal2.Damage + ((GameMgr.Get<IFractionManager>().GetCurrentFraction() == 3) ? 2 : 0) + Data.Instance.Get<AutoData>("Default")._autoMain.DamagePlus,
                    Defend = personal2.Defence
                };
                if (currentBattle.CurBattlePersonal.ContainsKey(personal2.PeopleID))
                {
                    currentBattle.CurBattlePersonal[personal2.PeopleID] = value2;
                }
                else
                {
                    currentBattle.CurBattlePersonal.Add(personal2.PeopleID, value2);
                }
            }
        }
        // Victory check shared by every action that ends here; BattleWin guards itself against
        // running twice.
        if (currentBattle.EnemyBattle <= 0)
        {
            this.BattleWin();
        }
    }


    /// <summary>
    /// Starts a new round: clears who has fired, restores extra-shot positions outside settlements,
    /// closes distance and refreshes fighter accuracy for the new range.
    /// </summary>
    public void PushForward(bool defend = false, int SpeedPlus = 1)
    {
        battleData.currentBattle.Round++;
        this.battleData.CurrentShotID.Clear();
        battleData.ExtraShootID = (string.IsNullOrEmpty(battleData.currentBattle.SelfCity)?Data.Instance.Get<AutoData>("Default")._autoMain._buffEffect.ExtrShootPos:new List<int>());
        if (battleData.currentBattle.CurDistance > 1)
        {
            // The step is 1 + SpeedPlus, or 3 + SpeedPlus when defend is true, so from 10 with
            // SpeedPlus 1 the distance becomes 8. The clamp below keeps it at least 1, the melee
            // range CloseCombat needs.
            battleData.currentBattle.CurDistance -= ((!defend) ? 1 : 3) + SpeedPlus;
        }
        battleData.currentBattle.CurDistance = Mathf.Max(1, battleData.currentBattle.CurDistance);
        this.UpdatePeopleState();
    }

    /// <summary>
    /// Offers a rush to melee only when the enemy cannot shoot; confirming calls NextRound(false,
    /// 99) on whichever battle window is open. Against a shooting enemy, it only shows an
    /// information dialog.
    /// </summary>
    public void PushToClose()
    {
        if (battleData.currentBattle.EnemyPersonal.battleSpaecialStatus.CanShoot == 0)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "BattleManager_Combat1", null, "Common_Confirm", "Common_Cancel", () =>
                {
                    BattleWindowNew battleWindowNew;
                    if ((battleWindowNew = UnityEngine.Object.FindObjectOfType<BattleWindowNew>()) != null)
                    {
                        battleWindowNew.NextRound(false, 99);
                    }
                    SCBattleWindow scbattleWindow;
                    if ((scbattleWindow = UnityEngine.Object.FindObjectOfType<SCBattleWindow>()) != null)
                    {
                        scbattleWindow.NextRound(false, 99);
                    }
                }, -1));
            return;
        }
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "BattleManager_Combat2", null, "Common_Confirm", () =>
        {
        }, -1));
    }

    /// <summary>
    /// Rolls whether a wounded member receives buff 85 after a zombie fight. Status 13 skips the
    /// roll and shows a dialog only when event history 1268 matches; status 12 skips it silently.
    /// </summary>
    public void TryAffectPeople(Personal p)
    {
        if (p.characterEffect.SpecialEffect.status.Contains(13))
        {
            if (GameMgr.Get<IEventManager>().ContainsEventHistory(1268, 2, 1))
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.Format("BattleManager_Zombie1", new string[]
                {
                    p.Name
                }), null, "Common_Confirm", () =>
                {
                    this.UpdateUI();
                }, -1));
            }
            return;
        }
        if (p.characterEffect.SpecialEffect.status.Contains(12))
        {
            return;
        }
        // Random.Range(0, 6) yields 0..5, so Body 3 is hit on 4 or 5 (one in three) and Body 5 or
        // more never is. AddBuff runs only when the roll beats Body, and the dialog opens only
        // when AddBuff returns true.
        if (UnityEngine.Random.Range(0, 6) > p.Body && GameMgr.Get<IPeopleManager>().AddBuff(p, 85))
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.Format("BattleManager_Zombie2", new string[]
            {
                p.Name
            }), null, "Common_Confirm", () =>
            {
            }, -1));
        }
    }

    /// <summary>
    /// Refreshes both battle window types, whichever are present in the scene.
    /// </summary>
    private void UpdateUI()
    {
        if (UnityEngine.Object.FindObjectOfType<BattleWindowNew>() != null)
        {
            UnityEngine.Object.FindObjectOfType<BattleWindowNew>().UpdateUI();
        }
        if (UnityEngine.Object.FindObjectOfType<SCBattleWindow>() != null)
        {
            UnityEngine.Object.FindObjectOfType<SCBattleWindow>().UpdateUI();
        }
    }

    /// <summary>
    /// Melee exchange, allowed only at distance 1; Text stays empty otherwise. Our fight value, cut
    /// by the enemy's DownDamage percent, is subtracted from enemy strength. The enemy hits back
    /// with its strength raised by Fang percent minus that value, floored at 0.
    /// </summary>
    public void CloseCombat(out string Text)
    {
        Text = "";
        if (battleData.currentBattle.CurDistance > 1)
        {
            return;
        }
        CurrentBattle currentBattle = battleData.currentBattle;
        // The fight value comes from AutoData outside settlements and from GetCityBattle inside
        // one. Example: 50 with DownDamage 20 gives 40.
        int num = (int)((((string.IsNullOrEmpty(battleData.currentBattle.SelfCity))?Data.Instance.Get<AutoData>("Default")._autoMain.FightValue : Data.Instance.Get<CurrentSelfCityData>("Default").SelfCities[battleData.currentBattle.SelfCity].GetCityBattle()) * (1f - (float)currentBattle.EnemyPersonal.battleSpaecialStatus.DownDamage / 100f)));
        // Counter damage: an enemy of 70 with Fang 10 gives 77 - 40 = 37.
        int num2 = Mathf.Clamp((int)((float)currentBattle.EnemyBattle * (1f + (float)currentBattle.EnemyPersonal.battleSpaecialStatus.Fang / 100f)) - num, 0, int.MaxValue);
        currentBattle.EnemyBattle -= num;
        // num + EnemyBattle is the strength before the hit, so this is the damage actually
        // absorbed: 40 against 70, but only 30 against an enemy of 30. It scales combat fatigue.
        int num3 = Mathf.Min(num + currentBattle.EnemyBattle, num);
        this.UpdateEnemyData(currentBattle.EnemyBattle, currentBattle.EnemyPersonal.Name);
        // Text holds the damage dealt in green, then "_" and half the counter damage in orange,
        // e.g. "<color=green>-40</color>_<color=orange>-18</color>".
        Text = "<color=green>" + -num + "</color>";
        if (string.IsNullOrEmpty(battleData.currentBattle.SelfCity))
        {
            foreach (Personal personal in Data.Instance.Get<PeopleData>("Default").NowPeople)
            {
                if (personal.PeopleDrunk <= 0)
                {
                    Logic.ChangeFatigue(ref personal.Fatigue, (int)((float)Logic.SurfaceParameter.CombatFatigue * num3), personal);
                }
                // Injury chance in percent is counter damage minus Defence (37 - 5 = 32). A Boom
                // trait of exactly 1 wounds everyone when the enemy falls to zero. Members already
                // injured are skipped, which also skips their mood recovery.
                int num4 = num2 - personal.Defence;
                int num5 = UnityEngine.Random.Range(0, 100);
                if (num4 > num5 || (currentBattle.EnemyBattle <= 0 && currentBattle.EnemyPersonal.battleSpaecialStatus.Boom == 1))
                {
                    if (personal.PeopleState == 1)
                    {
                        continue;
                    }
                    personal.PeopleState = 1;
                    personal.HurtTime = GameMgr.Get<IGameTimer>().GetNow();
                    // Wounds add 1 + damage/30, clamped to 1..3, to Attention, but only while
                    // Attention is under 30: 37 damage adds 2.
                    int num6 = 1 + num2 / 30;
                    num6 = Mathf.Clamp(num6, 1, 3);
                    string str = "";
                    if (personal.Attention < 30)
                    {
                        personal.Attention += num6;
                        str += string.Format(Localization.Instance.GetText("BattleManager_Hurt1"), num6);
                    }
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("BattleManager_Hurt2"), personal.Name, str), null, "Common_Confirm", () =>
                    {
                        this.UpdateUI();
                    }, -1));
                }
                GameMgr.Get<IPeopleEvent>().RecoverMood(0, personal.PeopleID, 5);
            }
            // Half the counter damage comes off Durable; 37 removes 18.
            Data.Instance.Get<AutoData>("Default")._autoMain.Durable -= num2 / 2;
        }
        else
        {
            // Settlement defenders follow the same injury rules but get no mood recovery. The
            // settlement's health takes the half damage, and reaching 0 ends the battle in
            // BattleLost.
            foreach (Personal personal2 in Data.Instance.Get<CurrentSelfCityData>("Default").SelfCities[battleData.currentBattle.SelfCity].GetCityPeople("Defence"))
            {
                if (personal2.PeopleDrunk <= 0)
                {
                    Logic.ChangeFatigue(ref personal2.Fatigue, (int)((float)Logic.SurfaceParameter.CombatFatigue * num3), personal2);
                }
                int num7 = num2 - personal2.Defence;
                int num8 = UnityEngine.Random.Range(0, 100);
                if ((num7 > num8 || (currentBattle.EnemyBattle <= 0 && currentBattle.EnemyPersonal.battleSpaecialStatus.Boom == 1)) && personal2.PeopleState != 1)
                {
                    personal2.PeopleState = 1;
                    personal2.HurtTime = GameMgr.Get<IGameTimer>().GetNow();
                    int num9 = 1 + num2 / 30;
                    num9 = Mathf.Clamp(num9, 1, 3);
                    string str3 = "";
                    if (personal2.Attention < 30)
                    {
                        personal2.Attention += num9;
                        str3 += string.Format(Localization.Instance.GetText("BattleManager_Hurt1"), num9);
                    }
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("BattleManager_Hurt2"), personal2.Name, str3), null, "Common_Confirm", () =>
                    {
                        this.UpdateUI();
                    }, -1));
                }
            }
            Data.Instance.Get<CurrentSelfCityData>("Default").SelfCities[currentBattle.SelfCity].cityHealth -= num2 / 2;
            if (Data.Instance.Get<CurrentSelfCityData>("Default").SelfCities[currentBattle.SelfCity].cityHealth <= 0)
            {
                this.BattleLost();
            }
        }
        Text = Text + "_<color=orange>-" + num2 / 2 + "</color>";
        // May trigger BattleWin if the melee finished the enemy.
        this.UpdatePeopleState();
    }

    /// <summary>
    /// Fires one fighter's volley; BattlePersonID is a PeopleID key into CurBattlePersonal. A
    /// fighter whose Pos is in ExtraShootID spends that bonus shot; otherwise it may fire once per
    /// round. The shot is recorded before the ammo check, so running short of ammo still uses the
    /// turn.
    /// </summary>
    public void PeopleShoot(int BattlePersonID, out string Text)
    {
        CurrentBattle currentBattle = this.battleData.currentBattle;
        Text = "";
        if (battleData.ExtraShootID.Contains(currentBattle.CurBattlePersonal[BattlePersonID].Pos))
        {
            // The list is copied before removal because ExtraShootID may be the same list object
            // as the AutoData buff list, which must keep all its positions for the next round.
            battleData.ExtraShootID = new List<int>(battleData.ExtraShootID);
            battleData.ExtraShootID.Remove(currentBattle.CurBattlePersonal[BattlePersonID].Pos);
        }
        else
        {
            if (this.battleData.CurrentShotID.Contains(BattlePersonID))
            {
                return;
            }
            this.battleData.CurrentShotID.Add(BattlePersonID);
        }
        if (string.IsNullOrEmpty(currentBattle.SelfCity))
        {
            // Outside settlements, ammo item 1003 comes from inventory. A volley needs one per
            // bullet, all deducted before any roll.
            if (GameMgr.Get<IItemManager>().GetGoods(1003).GoodsCout < currentBattle.CurBattlePersonal[BattlePersonID].ShootNum)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "BattleManager_NoAmmo", null, "Common_Confirm", () =>
                {
                }, -1));
                return;
            }
            GameMgr.Get<IItemManager>().AddGoods(1003, -currentBattle.CurBattlePersonal[BattlePersonID].ShootNum);
        }
        else
        {
            GoodsStore goodsStore;
            // The settlement's GoodsStore is looked up from the two '_'-separated integers of
            // SelfCity, passing the second part before the first.
            if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(int.Parse(currentBattle.SelfCity.Split(new char[]
            {
                '_'
            })[1]), int.Parse(currentBattle.SelfCity.Split(new char[]
            {
                '_'
            })[0]), out goodsStore))
            {
                if (goodsStore.storeData.GetItemCount(1003) < currentBattle.CurBattlePersonal[BattlePersonID].ShootNum)
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "BattleManager_NoAmmo", null, "Common_Confirm", () =>
                    {
                    }, -1));
                    return;
                }
                goodsStore.storeData.Add(1003, -currentBattle.CurBattlePersonal[BattlePersonID].ShootNum);
            }
        }
        for (int i = 0; i < currentBattle.CurBattlePersonal[BattlePersonID].ShootNum; i++)
        {
            int num = 0;
            // Per-bullet damage is Damage-2..Damage+2 minus the enemy's Hard, capped by MaxDamage
            // when that is positive, and at least 1. Damage 6 with Hard 3 gives 1..5.
            num = UnityEngine.Random.Range(currentBattle.CurBattlePersonal[BattlePersonID].Damage - 2, currentBattle.CurBattlePersonal[BattlePersonID].Damage + 3) - currentBattle.EnemyPersonal.battleSpaecialStatus.Hard;
            if (currentBattle.EnemyPersonal.battleSpaecialStatus.MaxDamage > 0)
            {
                num = Mathf.Min(num, currentBattle.EnemyPersonal.battleSpaecialStatus.MaxDamage);
            }
            num = Mathf.Max(1, num);
            // Hit chance is Accuracy cut by the DownAcc percent: 70 with 20 gives 56. Each hit
            // refreshes enemy shots and accuracy and adds to PlusDanerVale, which BattleWin folds
            // into the danger value.
            if (UnityEngine.Random.Range(0, 100) < (float)currentBattle.CurBattlePersonal[BattlePersonID].Accuracy * (1f - (float)currentBattle.EnemyPersonal.battleSpaecialStatus.DownAcc / 100f))
            {
                currentBattle.EnemyBattle -= num;
                this.UpdateEnemyData(currentBattle.EnemyBattle, currentBattle.EnemyPersonal.Name);
                Text = Text + "#<color=green>" + -num + "</color>";
                battleData.currentBattle.PlusDanerVale++;
            }
            else
            {
                Text += "#";
                Text += Localization.Instance.GetText("BattleManager_Miss");
            }
        }
        this.UpdatePeopleState();
    }

    /// <summary>
    /// Throws the equipped Throw item, only at distance 2 or less. Damage is ThrowEffect cut by the
    /// enemy's Resist percent (30 with Resist 50 gives 15), and the item is removed from Equip
    /// after use. Unlike in PeopleShoot, BattlePersonID goes to GetPeopleByID, and throwing is not
    /// limited per round.
    /// </summary>
    public void PeopleThrow(int BattlePersonID, out string Text)
    {
        CurrentBattle currentBattle = this.battleData.currentBattle;
        Text = "";
        if (!GameMgr.Get<IPeopleManager>().GetPeopleByID(BattlePersonID).Equip.ContainsKey("Throw"))
        {
            return;
        }
        if (battleData.currentBattle.CurDistance > 2)
        {
            return;
        }
        int num = (int)((float)GameMgr.Get<IPeopleManager>().GetPeopleByID(BattlePersonID).equipEffect.ThrowEffect * (1f - (float)currentBattle.EnemyPersonal.battleSpaecialStatus.Resist / 100f));
        currentBattle.EnemyBattle -= num;
        this.UpdateEnemyData(currentBattle.EnemyBattle, currentBattle.EnemyPersonal.Name);
        Text = "#<color=green>" + -num + "</color>";
        GameMgr.Get<IPeopleManager>().GetPeopleByID(BattlePersonID).Equip.Remove("Throw");
        this.UpdatePeopleState();
    }

    /// <summary>
    /// Runs once per battle thanks to the BattleWin flag. Danger is halved and gains a tenth of the
    /// hits scored, or resets to 0 when infection is 0: danger 30 with 25 hits becomes 17. Rewards
    /// are granted in the victory dialog's callback, while both battle windows close at once.
    /// </summary>
    public void BattleWin()
    {
        CurrentBattle currentBattle = battleData.currentBattle;
        if (currentBattle.BattleWin)
        {
            return;
        }
        if (GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult() != 0)
        {
            Data.Instance.Get<BattleData>("Default").DangerValue = Data.Instance.Get<BattleData>("Default").DangerValue / 2 + (int)(currentBattle.PlusDanerVale / 10);
        }
        else
        {
            Data.Instance.Get<BattleData>("Default").DangerValue = 0;
        }
        currentBattle.BattleWin = true;
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("BattleManager_CombatResult", "BattleManager_Victory", null, "Common_Confirm", () =>
        {
            // Optional bonus item offer: a roll over 0..99 plus the owned counts of items 1070 and
            // 1071 must fall under EnemyBattleMax, only for BattleType below 100 outside
            // settlements. Accepting costs 60 game minutes and gives max/40, clamped to 1..4, of
            // item 1070 for humans or 1071 for zombies.
            if (UnityEngine.Random.Range(0, 100 + GameMgr.Get<IItemManager>().GetGoodsCout(1070) + GameMgr.Get<IItemManager>().GetGoodsCout(1071)) < currentBattle.EnemyBattleMax && currentBattle.BattleType < 100 && string.IsNullOrEmpty(currentBattle.SelfCity))
            {
                int value = (int)(currentBattle.EnemyBattleMax / 40);
                value = Mathf.Clamp(value, 1, 4);
                int ItmID = this.Ishuman ? 1070 : 1071;
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "BattleManager_PeopleMeat", null, "BattleManager_OK", "BattleManager_NO", () =>
                {
                    GameMgr.Get<IGameTimer>().StepMinute(60f, GameTimerFuncTag.NoDriveNoBattle, true);
                    GameMgr.Get<IItemManager>().AddGoods(ItmID, value);
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("BattleManager_Get"), value, Data.Instance.TableAgent.GetString("Objects", ItmID.ToString(), "Name")), null, "Common_Confirm", () =>
                    {
                    }, -1));
                }, -1));
            }
            // A BattleType above 100 is an event ID that is forced instead of goods rewards;
            // otherwise goods need an EnemyBattleMax over 50.
            if (currentBattle.BattleType > 100)
            {
                GameMgr.Get<IEventManager>().ForceEvent(currentBattle.BattleType, null);
            }
            else if (currentBattle.EnemyBattleMax > 50)
            {
                if (string.IsNullOrEmpty(currentBattle.SelfCity))
                {
                    int num = 0;
                    // Item 1006 reward: max plus 10..99, times 5 for BattleType 1, capped at 1000,
                    // then ±100 and at least 10. Max 80 with a roll of 40 gives 120, or 600 for
                    // type 1, before the final jitter.
                    num = (currentBattle.EnemyBattleMax + UnityEngine.Random.Range(10, 100));
                    num *= ((currentBattle.BattleType == 1) ? 5 : 1);
                    num = Mathf.Min(num, 1000);
                    num += UnityEngine.Random.Range(-100, 100);
                    num = Mathf.Max(num, 10);
                    GameMgr.Get<IItemManager>().AddGoods(1006, num);
                    int num2 = num / 5;
                    if (this.Ishuman)
                    {
                        // Human enemies also give ammo: the reward capped at 100, with -50..49
                        // jitter and a minimum of 5.
                        num2 = Mathf.Min(num, 100);
                        num2 += UnityEngine.Random.Range(-50, 50);
                        num2 = Mathf.Max(num2, 5);
                        GameMgr.Get<IItemManager>().AddGoods(1003, num2);
                    }
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("BattleManager_Gain2"), (currentBattle.BattleType == 1) ? Localization.Instance.GetText("BattleManager_Rob") : Localization.Instance.GetText("BattleManager_Vic"), num, this.Ishuman ? string.Format(Localization.Instance.GetText("BattleManager_AndAmmo"), num2) : ""), null, "Common_Confirm", () =>
                    {
                        // Zombie fights other than type 1 with a max over 100 grant max/40
                        // political points, at most 5: a max of 180 gives 4.
                        if (currentBattle.BattleType != 1 && !this.Ishuman && currentBattle.EnemyBattleMax > 100)
                        {
                            int num3 = (int)(currentBattle.EnemyBattleMax / 40);
                            num3 = Mathf.Min(num3, 5);
                            GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint += num3;
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("BattleManager_Gain3"), this.Ishuman ? Localization.Instance.GetText("BattleManager_BeatRob") : Localization.Instance.GetText("BattleManager_KillZombie"), (num3 >= 0) ? Localization.Instance.GetText("Key_Gain") : Localization.Instance.GetText("Key_Lost"), (num3 >= 0) ? num3 : (-num3)), null, "Common_Confirm", null, -1));
                        }
                    }, -1));
                }
                else
                {
                    GoodsStore goodsStore;
                    if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(int.Parse(currentBattle.SelfCity.Split(new char[]
                    {
                        '_'
                    })[1]), int.Parse(currentBattle.SelfCity.Split(new char[]
                    {
                        '_'
                    })[0]), out goodsStore))
                    {
                        // In a settlement, the reward goes to its GoodsStore with no cap or
                        // jitter, and human enemies add a fifth of it as ammo.
                        int num4 = 0;
                        num4 = (currentBattle.EnemyBattleMax + UnityEngine.Random.Range(10, 100));
                        num4 *= ((currentBattle.BattleType == 1) ? 5 : 1);
                        goodsStore.storeData.Add(1006, num4);
                        if (this.Ishuman)
                        {
                            goodsStore.storeData.Add(1003, num4 / 5);
                        }
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("BattleManager_Gain2"), (currentBattle.BattleType == 1) ? Localization.Instance.GetText("BattleManager_Rob") : Localization.Instance.GetText("BattleManager_Vic"), num4, this.Ishuman ? string.Format(Localization.Instance.GetText("BattleManager_AndAmmo"), num4 / 5) : ""), null, "Common_Confirm", () =>
                        {
                            if (currentBattle.BattleType != 1 && !this.Ishuman && currentBattle.EnemyBattleMax > 100)
                            {
                                int num3 = (int)(currentBattle.EnemyBattleMax / 40);
                                num3 = Mathf.Min(num3, 5);
                                GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint += num3;
                                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("BattleManager_Gain3"), this.Ishuman ? Localization.Instance.GetText("BattleManager_BeatRob") : Localization.Instance.GetText("BattleManager_KillZombie"), (num3 >= 0) ? Localization.Instance.GetText("Key_Gain") : Localization.Instance.GetText("Key_Lost"), (num3 >= 0) ? num3 : (-num3)), null, "Common_Confirm", null, -1));
                            }
                        }, -1));
                    }
                }
            }
            if (string.IsNullOrEmpty(currentBattle.SelfCity))
            {
                // Outside settlements, the party shares max/2 experience, then wounded members go
                // through CheckDieOfZombie.
                GameMgr.Get<IPeopleUpgradeManager>().GetExpAll(currentBattle.EnemyBattleMax / 2);
                this.CheckDieOfZombie();
            }
            else
            {
                SelfCity selfCity = Data.Instance.Get<CurrentSelfCityData>("Default").SelfCities[currentBattle.SelfCity];
                // In a settlement, every Defence and Repair worker gets max/2 experience.
                int num5 = currentBattle.EnemyBattleMax / 2;
                foreach (Personal personal in selfCity.GetCityPeople("Defence"))
                {
                    GameMgr.Get<IPeopleUpgradeManager>().GetExp(personal, num5, false, "");
                }
                foreach (Personal personal2 in selfCity.GetCityPeople("Repair"))
                {
                    GameMgr.Get<IPeopleUpgradeManager>().GetExp(personal2, num5, false, "");
                }
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("BattleManager_SCGain"), num5), null, "MissionManager_Hurry", () =>
                {

                }, -1));
            }
            // Both achievement counters count each victory.
            GameMgr.Get<IArchivementManager>().GetArchivementRoundData().PlayerRoundStatus.EnemyDefeat++;
            ArchivementMono.Instance.archivementGlobalData.PlayerStatus.EnemyDefeat++;
        }, -1));
        UIManager.Instance.Close("BattleWindow", "");
        UIManager.Instance.Close("SCBattleWindow", "");
    }

    /// <summary>
    /// Goes through injured party members. Those with status 11 get a death dialog and are deleted
    /// on confirm, and after a zombie fight the rest go to TryAffectPeople. The inner loop matches
    /// only the member's own slot and breaks after a death, so each member is handled once.
    /// </summary>
    public void CheckDieOfZombie()
    {
        for (int i = 0; i < Data.Instance.Get<PeopleData>("Default").NowPeople.Count; i++)
        {
            Personal personal = Data.Instance.Get<PeopleData>("Default").NowPeople[i];
            if (personal.PeopleState != 0)
            {
                int j = 0;
                while (j < Data.Instance.Get<PeopleData>("Default").NowPeople.Count)
                {
                    if (Data.Instance.Get<PeopleData>("Default").NowPeople[j] == personal)
                    {
                        if (personal.characterEffect.SpecialEffect.status.Contains(11))
                        {
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("BattleManager_Death"), personal.Name), null, "Common_Confirm", () =>
                            {
                                // The index is looked up when the dialog is confirmed, so earlier
                                // deletions do not shift it.
                                GameMgr.Get<IPeopleManager>().Deletepeople(Data.Instance.Get<PeopleData>("Default").NowPeople.IndexOf(personal), 0);
                            }, -1));
                            break;
                        }
                        // Ishuman is still the value from the last CreateBattle.
                        if (!this.Ishuman)
                        {
                            this.TryAffectPeople(personal);
                        }
                    }
                    int num = j;
                    j = num + 1;
                }
            }
        }
    }

    /// <summary>
    /// Shows a defeat dialog chosen by BattleType: types 1 to 3 try a fixed event, type 4 runs
    /// SelfCityLose and any other type lets the party run. Every branch closes both battle windows
    /// only after confirmation.
    /// </summary>
    public void BattleLost()
    {
        switch (battleData.currentBattle.BattleType)
        {
            case 1:
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("BattleManager_Surrender", "BattleManager_Surrender1", null, "Common_Confirm", () =>
                {
                    GameMgr.Get<IEventManager>().TryEvent(247, null);
                    UIManager.Instance.Close("BattleWindow", "");
                    UIManager.Instance.Close("SCBattleWindow", "");
                }, -1));
                return;
            case 2:
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("BattleManager_Surrender", "BattleManager_Surrender1", null, "Common_Confirm", () =>
                {
                    GameMgr.Get<IEventManager>().TryEvent(248, null);
                    UIManager.Instance.Close("BattleWindow", "");
                    UIManager.Instance.Close("SCBattleWindow", "");
                }, -1));
                return;
            case 3:
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("BattleManager_Surrender", "BattleManager_Surrender1", null, "Common_Confirm", () =>
                {
                    GameMgr.Get<IEventManager>().TryEvent(9175, null);
                    UIManager.Instance.Close("BattleWindow", "");
                    UIManager.Instance.Close("SCBattleWindow", "");
                }, -1));
                return;
            case 4:
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("BattleManager_Surrender", "BattleManager_Surrender2", null, "Common_Confirm", () =>
                {
                    this.SelfCityLose("");
                    UIManager.Instance.Close("BattleWindow", "");
                    UIManager.Instance.Close("SCBattleWindow", "");
                }, -1));
                return;
            default:
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("BattleManager_Surrender", "BattleManager_Run", null, "Common_Confirm", () =>
                {
                    // A boss fight (SpecialArg 10 or more) forces event 8200 plus that value, e.g.
                    // 8212 for 12. Afterwards, wounded members go through CheckDieOfZombie.
                    if (this.SpecialArg >= 10)
                    {
                        GameMgr.Get<IEventManager>().ForceEvent(8200 + this.SpecialArg, null);
                    }
                    UIManager.Instance.Close("BattleWindow", "");
                    UIManager.Instance.Close("SCBattleWindow", "");
                    this.CheckDieOfZombie();
                }, -1));
                return;
        }
    }

    /// <summary>
    /// Penalty for a lost settlement defence; selfcity overrides the current battle's settlement
    /// when non-empty. Human attackers take goods, and zombies take people.
    /// </summary>
    public void SelfCityLose(string selfcity = "")
    {
        CurrentBattle currentBattle = battleData.currentBattle;
        if (this.Ishuman)
        {
            GoodsStore goodsStore;
            if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(int.Parse((string.IsNullOrEmpty(selfcity) ? currentBattle.SelfCity : selfcity).Split(new char[]
            {
                '_'
            })[1]), int.Parse((string.IsNullOrEmpty(selfcity) ? currentBattle.SelfCity : selfcity).Split(new char[]
            {
                '_'
            })[0]), out goodsStore))
            {
                StockInfo stockInfo = new StockInfo();
                foreach (Items items in goodsStore.storeData.items)
                {
                    // Each stack loses the ceiling of a fraction drawn between the SelfCityLoseMin
                    // and SelfCityLoseMax table values: 37 items at 0.2 lose 8. Refresh runs after
                    // all counts change.
                    int num = Mathf.CeilToInt((float)items.GoodsCout * UnityEngine.Random.Range(Data.Instance.TableAgent.GetFloat("Base", "SelfCityLoseMin", "Value"), Data.Instance.TableAgent.GetFloat("Base", "SelfCityLoseMax", "Value")));
                    items.GoodsCout -= num;
                    stockInfo.Add(items.ID, num);
                }
                goodsStore.storeData.Refresh();
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("BattleManager_LostThing"), stockInfo.ToString("Objects")), null, "Common_Confirm", () =>
                {
                }, -1));
                return;
            }
        }
        else
        {
            SelfCity selfCity = Data.Instance.Get<CurrentSelfCityData>("Default").SelfCities[string.IsNullOrEmpty(selfcity) ? currentBattle.SelfCity : selfcity];
            if (selfCity.GetCityPeople("").Count > 0)
            {
                // The +1 makes SelfCityLosePeopleMax inclusive, because integer Random.Range
                // excludes its upper bound.
                int num2 = UnityEngine.Random.Range(Data.Instance.TableAgent.GetInt("Base", "SelfCityLosePeopleMin", "Value"), Data.Instance.TableAgent.GetInt("Base", "SelfCityLosePeopleMax", "Value") + 1);
                string str = "";
                for (int i = 0; i < num2; i++)
                {
                    // A separator is added before every name after the first, even when
                    // LoseRandomPeople returned null and no name follows.
                    if (i != 0)
                    {
                        str += Localization.Instance.GetText("Common_Comma");
                    }
                    Personal personal = selfCity.LoseRandomPeople();
                    if (personal != null)
                    {
                        str += personal.Name;
                    }
                }
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.Format("BattleManager_LostPeople", new string[]
                {
                    str
                }), null, "Common_Confirm", () =>
                {

                }, -1));
            }
        }
    }

    /// <summary>
    /// Ammo a full volley would need: ShootNum summed over fighters that are not abnormal and have
    /// not fired this round. Bonus extra shots are not counted.
    /// </summary>
    public int GetAllShootBullet()
    {
        CurrentBattle currentBattle = this.battleData.currentBattle;
        int num = 0;
        foreach (int key in currentBattle.CurBattlePersonal.Keys)
        {
            if (!currentBattle.CurBattlePersonal[key].Abnormal && !this.battleData.CurrentShotID.Contains(key))
            {
                num += currentBattle.CurBattlePersonal[key].ShootNum;
            }
        }
        return num;
    }

    /// <summary>
    /// Only checks that stock covers GetAllShootBullet, showing the no-ammo dialog when short;
    /// nothing is deducted here. In a settlement without a GoodsStore, it returns true.
    /// </summary>
    public bool AllShoot()
    {
        CurrentBattle currentBattle = this.battleData.currentBattle;
        if (string.IsNullOrEmpty(currentBattle.SelfCity))
        {
            if (GameMgr.Get<IItemManager>().GetGoods(1003).GoodsCout < this.GetAllShootBullet())
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "BattleManager_NoAmmo", null, "Common_Confirm", () =>
                {
                }, -1));
                return false;
            }
        }
        else
        {
            GoodsStore goodsStore;
            if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(int.Parse(currentBattle.SelfCity.Split(new char[]
            {
                '_'
            })[1]), int.Parse(currentBattle.SelfCity.Split(new char[]
            {
                '_'
            })[0]), out goodsStore) && goodsStore.storeData.GetItemCount(1003) < this.GetAllShootBullet())
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "BattleManager_NoAmmo", null, "Common_Confirm", () =>
                {

                }, -1));
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Reads a '_'-separated argument string. With 4 parts, the enemy is human when part 1 is 1, 2
    /// or 3 or part 2 is 2; with 3 parts, when part 1 is 1, 2 or 3; any other count means zombies.
    /// Checked parts must be integers or int.Parse throws. Example: "5_2_0_7" is human, and
    /// "5_4_12_7" is not.
    /// </summary>
    public bool IsHuman(string args)
    {
        return (args.ToString().Split(new char[]
        {
            '_'
        }).Length == 4 && (int.Parse(args.ToString().Split(new char[]
        {
            '_'
        })[1]) == 1 || int.Parse(args.ToString().Split(new char[]
        {
            '_'
        })[1]) == 2 || int.Parse(args.ToString().Split(new char[]
        {
            '_'
        })[1]) == 3 || int.Parse(args.ToString().Split(new char[]
        {
            '_'
        })[2]) == 2)) || (args.ToString().Split(new char[]
        {
            '_'
        }).Length == 3 && (int.Parse(args.ToString().Split(new char[]
        {
            '_'
        })[1]) == 1 || int.Parse(args.ToString().Split(new char[]
        {
            '_'
        })[1]) == 2 || int.Parse(args.ToString().Split(new char[]
        {
            '_'
        })[1]) == 3));
    }

    /// <summary>
    /// Returns part 2 of a 4-part argument string, else -1. Values of 10 or more select a boss row
    /// in GenEnemyStatus and the event in BattleLost; "5_4_12_7" gives 12.
    /// </summary>
    public int SpecialArgs(string args)
    {
        if (args.ToString().Split(new char[]
        {
            '_'
        }).Length == 4)
        {
            return int.Parse(args.ToString().Split(new char[]
            {
                '_'
            })[2]);
        }
        return -1;
    }

    /// <summary>
    /// Enemy volley, skipped with false when CanShoot is 0. Each shot rolls CurEneShootDamage, less
    /// 3 under fraction 5, less AutoData's DefendEffect or the settlement's defence, and less 2..5
    /// (or 2 in a settlement) when Defend is true, floored at 0. A roll of 6 with DefendEffect 1
    /// and a defend roll of 3 deals 2.
    /// </summary>
    public bool EnemyShoot(out string Text, bool Defend = false)
    {
        Text = "";
        if (battleData.currentBattle.EnemyPersonal.battleSpaecialStatus.CanShoot == 0)
        {
            return false;
        }
        for (int i = 0; i < battleData.currentBattle.EnemyPersonal.ShootNum; i++)
        {
            int num = 0;
            string str;
            num = this.CurEneShootDamage(out str) - ((GameMgr.Get<IFractionManager>().GetCurrentFraction() == 5) ? 3 : 0) - ((string.IsNullOrEmpty(battleData.currentBattle.SelfCity)) ? Data.Instance.Get<AutoData>("Default")._autoMain._buffEffect.DefendEffect : Data.Instance.Get<CurrentSelfCityData>("Default").SelfCities[battleData.currentBattle.SelfCity].GetCityDefence()) - ((!Defend) ? 0 : ((string.IsNullOrEmpty(battleData.currentBattle.SelfCity)) ? UnityEngine.Random.Range(2, 6) : 2));
            num = ((num < 0) ? 0 : num);
            // Each shot hits when a 0..99 roll is under enemy Accuracy; a hit of 0 shows the
            // defend text instead of damage.
            if (UnityEngine.Random.Range(0, 100) < battleData.currentBattle.EnemyPersonal.Accuracy)
            {
                if (num > 0)
                {
                    Text = Text + "#<color=orange>" + -num + "</color>";
                    if (string.IsNullOrEmpty(battleData.currentBattle.SelfCity))
                    {
                        Data.Instance.Get<AutoData>("Default")._autoMain.Durable -= num;
                    }
                    else
                    {
                        Data.Instance.Get<CurrentSelfCityData>("Default").SelfCities[battleData.currentBattle.SelfCity].cityHealth -= num;
                        if (Data.Instance.Get<CurrentSelfCityData>("Default").SelfCities[battleData.currentBattle.SelfCity].cityHealth <= 0)
                        {
                            // A settlement at 0 health ends in BattleLost, and the break stops the
                            // rest of the volley.
                            this.BattleLost();
                            break;
                        }
                    }
                }
                else
                {
                    Text += "#";
                    Text += Localization.Instance.GetText("BattleManager_Defend");
                }
            }
            else
            {
                Text += "#";
                Text += Localization.Instance.GetText("BattleManager_Miss2");
            }
        }
        this.UpdatePeopleState();
        return true;
    }

    /// <summary>
    /// Applies each EnemyStatus row's Func column to the current EnemyPersonal. Func is
    /// "Name:value" entries joined by '|', e.g. "AddHard:2|DownAcc:15" adds 2 Hard and 15 DownAcc.
    /// The handler map is cleared and refilled on each call, since Add throws on an existing key.
    /// An unknown name throws KeyNotFoundException and a missing ':' throws
    /// IndexOutOfRangeException; an empty Func only logs an error. Always returns true.
    /// </summary>
    public bool CalcBattleBuff(string Table)
    {
        this.DciE.Clear();
        this.DciE.Add("AddHard", AddHard);
        this.DciE.Add("AddFang", AddFang);
        this.DciE.Add("DownAcc", DownAcc);
        this.DciE.Add("DownDamage", DownDamage);
        this.DciE.Add("MoveSpeed", MoveSpeed);
        this.DciE.Add("Boom", Boom);
        this.DciE.Add("CanShoot", CanShoot);
        this.DciE.Add("AddShoot", AddShoot);
        this.DciE.Add("AddShootN", AddShootN);
        this.DciE.Add("MaxDamage", MaxDamage);
        this.DciE.Add("AddResist", AddResist);
        foreach (string key in battleData.currentBattle.EnemyStatus)
        {
            string @string = Data.Instance.TableAgent.GetString(Table, key, "Func");
            if (@string == "")
            {
                Debug.LogError("这个装备没有效果");
            }
            else
            {
                foreach (string text in @string.Split(new char[]
                {
                    '|'
                }))
                {
                    string[] array = text.Split(new char[]
                    {
                        ':'
                    });
                    List<int> list = new List<int>();
                    list.Add(int.Parse(array[1]));
                    this.DciE[array[0]].Invoke(list, battleData.currentBattle.EnemyPersonal);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Hard is subtracted from every player bullet in PeopleShoot.
    /// </summary>
    private int AddHard(List<int> Par, BattlePersonal EnemyPersonal)
    {
        EnemyPersonal.battleSpaecialStatus.Hard += Par[0];
        return 0;
    }

    /// <summary>
    /// Fang raises enemy strength by that percent when CloseCombat computes counter damage.
    /// </summary>
    private int AddFang(List<int> Par, BattlePersonal EnemyPersonal)
    {
        EnemyPersonal.battleSpaecialStatus.Fang += Par[0];
        return 0;
    }

    /// <summary>
    /// Cuts the player hit chance in PeopleShoot by this percent.
    /// </summary>
    private int DownAcc(List<int> Par, BattlePersonal EnemyPersonal)
    {
        EnemyPersonal.battleSpaecialStatus.DownAcc += Par[0];
        return 0;
    }

    /// <summary>
    /// Cuts our fight value in CloseCombat by this percent.
    /// </summary>
    private int DownDamage(List<int> Par, BattlePersonal EnemyPersonal)
    {
        EnemyPersonal.battleSpaecialStatus.DownDamage += Par[0];
        return 0;
    }

    private int MoveSpeed(List<int> Par, BattlePersonal EnemyPersonal)
    {
        EnemyPersonal.battleSpaecialStatus.MoveSpeed += Par[0];
        return 0;
    }

    /// <summary>
    /// CloseCombat wounds all fighters on the enemy's death only when the sum equals exactly 1.
    /// </summary>
    private int Boom(List<int> Par, BattlePersonal EnemyPersonal)
    {
        EnemyPersonal.battleSpaecialStatus.Boom += Par[0];
        return 0;
    }

    /// <summary>
    /// Added to the 0 or 1 base set in UpdateEnemyData; EnemyShoot and PushToClose test for 0.
    /// </summary>
    private int CanShoot(List<int> Par, BattlePersonal EnemyPersonal)
    {
        EnemyPersonal.battleSpaecialStatus.CanShoot += Par[0];
        return 0;
    }

    /// <summary>
    /// Added to each enemy shot's 1..6 damage roll.
    /// </summary>
    private int AddShoot(List<int> Par, BattlePersonal EnemyPersonal)
    {
        EnemyPersonal.battleSpaecialStatus.AddShoot += Par[0];
        return 0;
    }

    /// <summary>
    /// Added to enemy strength before dividing by 10 for shots per volley.
    /// </summary>
    private int AddShootN(List<int> Par, BattlePersonal EnemyPersonal)
    {
        EnemyPersonal.battleSpaecialStatus.AddShootN += Par[0];
        return 0;
    }

    /// <summary>
    /// Assigned rather than added, so the last entry wins; 0 means no cap on player bullet damage.
    /// </summary>
    private int MaxDamage(List<int> Par, BattlePersonal EnemyPersonal)
    {
        EnemyPersonal.battleSpaecialStatus.MaxDamage = Par[0];
        return 0;
    }

    /// <summary>
    /// Also assigned, so the last entry wins. Resist is the percent cut on thrown damage in
    /// PeopleThrow.
    /// </summary>
    private int AddResist(List<int> Par, BattlePersonal EnemyPersonal)
    {
        EnemyPersonal.battleSpaecialStatus.Resist = Par[0];
        return 0;
    }

    /// <summary>
    /// Opening distance; each step closed from it adds 5 to both sides' accuracy, so distance 1
    /// adds 45.
    /// </summary>
    private int MaxDistance = 10;

    /// <summary>
    /// Set per battle from the argument string or BattleArg, and -1 when absent.
    /// </summary>
    private int SpecialArg = -1;

    /// <summary>
    /// Maps Func names from the trait tables to the handlers above; rebuilt by CalcBattleBuff.
    /// </summary>
    public Dictionary<string, Func<List<int>, BattlePersonal, int>> DciE = new Dictionary<string, Func<List<int>, BattlePersonal, int>>();
}
