/*
 * Runs three area activities that turn team skills and random rolls into inventory items. The hunt
 * is turn-based: Approach, HoldBreath and Shoot act on a HuntData that exists between StartHunt
 * and EndHunt. Fishing is a real-time minigame: Update ticks it on a FishingData that exists
 * between InitFishingData and EndFishing, and UseRod is the player input. Collect is a single
 * gather. Every successful outcome draws items from a tag list, narrowed by numbered scene
 * parameters, adds them through the item manager, shows them in a dialog and records them per
 * region in the AreaItemData registered in Init. Hunting and fishing steps spend game time through
 * StepMinute, and a refused step stops that step.
 */
using App.Common;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using System;
using System.Collections.Generic;
using IxraTor.Utilities;
using DG.Tweening;
using DG.Tweening.Plugins;
using Newtonsoft.Json;

/// <summary>
/// 狩猎、钓鱼、采集
/// </summary>
public class AreaItemManager : LogicModuleBase, IAreaItemManager
{
    /// <summary>
    /// Holds the per-region unlock sets and the remaining gather counts. RegisterData fills it in
    /// Init, so every member that reads it needs Init to have run first.
    /// </summary>
    private AreaItemData itemData;
    /// <summary>
    /// Registers the data under "Default" and gives the game timer RefreshResources as a repeating
    /// callback with GameDateTime(7, 0, 0). That callback refills the gather counts.
    /// </summary>
    public override void Init()
    {
        base.Init();
        this.RegisterData(out itemData, "Default");
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(RefreshResources, new GameDateTime(7, 0, 0), GameTimerFuncTag.Default);
    }

    #region 狩猎

    /// <summary>
    /// Non-null only between StartHunt and EndHunt. Approach, Shoot and HoldBreath test it for
    /// null; GetCurrentShootRate does not.
    /// </summary>
    private HuntData huntData;

    public HuntData HuntData
    {
        get { return huntData; }
    }

    public void StartHunt()
    {
        // Every hunt starts at alert 20 and distance 8. At distance 8 the shoot rate is at most
        // 100 - 160 + 50, which clamps to 0, so the team must approach before a shot can hit.
        huntData = new HuntData(20, 8);
    }

    /// <summary>
    /// Moves the team one step closer and returns true while the hunt goes on. Returns false when
    /// there is no hunt, when the prey spots the team, or when distance reaches 0 and the prey is
    /// caught without a shot. None of these cases clears huntData.
    /// </summary>
    public bool Approach()
    {
        if (huntData == null)
        {
            return false;
        }
        // Spotting can only happen above alert 50. The roll is uniform in [50, 100), so alert 80
        // is spotted 60% of the time and alert 100 or more is always spotted.
        if (huntData.alert > 50 && UnityEngine.Random.Range(50f, 100f) < huntData.alert)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
                "Common_Inform",
                Singleton<Localization>.Instance.GetText("AreaItemManager_HuntSpotted"),
                null,
                "Common_Confirm", () =>
                {
                }
            ));
            return false;
        }

        // The step costs 15 game minutes. If the timer refuses it, alert and distance stay as they
        // are, but the distance check below still runs.
        if (GameMgr.Get<IGameTimer>().StepMinute(15, GameTimerFuncTag.OnlyNoDrive))
        {
            // Alert rises by 50 minus team hunt skill plus noise, clamped to 5..100. With skill 30
            // it rises by about 15 to 25 per step, so a low-skill team is spotted sooner.
            huntData.alert += Mathf.RoundToInt(Mathf.Clamp(50 - GameMgr.Get<ITeamManager>().GetTeamHunt() + UnityEngine.Random.Range(-5f, 5f), 5f, 100f));
            // Integer Random.Range excludes its maximum, so distance drops by 1 to 5.
            huntData.distance -= UnityEngine.Random.Range(1, 6);
        }
        if (huntData.distance <= 0)
        {
            // The number of units is a float roll between the table's HuntCountMin and
            // HuntCountMax, then rounded.
            int huntCount = Mathf.RoundToInt(UnityEngine.Random.Range(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "HuntCountMin", "Value"), MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "HuntCountMax", "Value")));
            //优先改地区已经解锁的生物
            string name = "";
            // The first TriggerRegion found by FindTrigger with limit 500 whose infos include
            // CanHunt0 supplies the region. Its name keys the unlock records, and its infos are a
            // fallback source of candidates.
            TriggerRegion triggerRegion = null;
            List<MapTrigger> list = new List<MapTrigger>();
            if (GameMgr.Get<IMapSystem>().FindTrigger((item) => item.TriggerController is TriggerRegion, 500, list))
            {
                foreach (var item in list)
                {
                    TriggerRegion region = item.TriggerController as TriggerRegion;
                    if (region != null)
                    {
                        if (region.Infos.Contains((item) => item.Name == "CanHunt0"))
                        {
                            triggerRegion = region;
                            name = region.Name;
                            break;
                        }
                    }
                }
            }
            var huntList = GameMgr.Get<IItemManager>().FindItemsWithTag("CanHunt");
            var curList = new List<Items>();
            foreach (var item in huntList)
            {
                // This loop has no end condition and stops only when TryGetParams fails. The
                // parameters CanHunt0, CanHunt1, ... must therefore be contiguous from 0; a gap
                // hides every index after it.
                for (int i = 0; ; i++)
                {
                    if (!GameMgr.Get<IStateSceneManager>().TryGetParams("CanHunt" + i, out int id))
                    {
                        break;
                    }
                    if (item.ID == id)
                    {
                        curList.Add(item);
                    }
                }
            }

            // Candidates come first from the scene parameters, then from the region's CanHunt*
            // info values, then from the whole tagged list when no region was found. If a region
            // was found but none of its values match an item, curList stays empty.
            if (curList.Count == 0)
            {
                if (triggerRegion != null)
                {
                    foreach (var item1 in huntList)
                    {
                        foreach (var item2 in triggerRegion.Infos)
                        {
                            if (item2.Name.Contains("CanHunt") && item1.ID == item2.Value)
                            {
                                curList.Add(item1);
                            }
                        }
                    }
                }
                else
                {
                    curList = huntList;
                }
            }

            StockInfo stock = new StockInfo();
            // One species is drawn for the whole catch, so all huntCount units share the same id.
            // Collect instead draws each unit separately.
            var huntResult = MathUtil.RandomGet(curList);
            for (int i = 0; i < huntCount; i++)
            {
                GameMgr.Get<IItemManager>().AddGoods(huntResult.ID, 1);
                stock.Add(huntResult.ID, 1);
                // Unlock runs once per unit, but the set makes repeats harmless. A region is
                // recorded only when a CanHunt0 region was found.
                if (!string.IsNullOrEmpty(name))
                {
                    Unlock(name, "CanHunt", huntResult.ID);
                }
            }
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
                "Common_Inform",
                string.Format(Singleton<Localization>.Instance.GetText("AreaItemManager_HuntSucceed"), stock.ToString("Objects")),
                null,
                "Common_Confirm", () =>
                {
                }
            ));
            // A catch made by approaching also returns false, the same as being spotted, so false
            // alone does not tell the two outcomes apart.
            return false;
        }

        return true;
    }

    /// <summary>
    /// Hit chance in percent: 100, minus 20 per distance unit, plus team accuracy capped at 50,
    /// floored at 0. Distance 4 with accuracy 30 gives 50. Distance 1 with accuracy 50 gives 130,
    /// which always hits.
    /// </summary>
    public float GetCurrentShootRate()
    {
        int accuracy = GameMgr.Get<ITeamManager>().GetTeamAccuracy();
        accuracy = Mathf.Min(accuracy, 50);     //技能不得超过50点
        float rate = 100 - huntData.distance * 20 + accuracy;
        rate = Mathf.Max(0, rate);
        return rate;
    }

    /// <summary>
    /// Rolls once against GetCurrentShootRate. A hit awards the catch the same way Approach does
    /// and returns true. A miss shows a failure dialog and returns false. huntData is left
    /// unchanged either way.
    /// </summary>
    public bool Shoot()
    {
        if (huntData == null)
        {
            return false;
        }
        //根据距离和队伍技能决定命中率
        if (UnityEngine.Random.Range(0f, 100f) < GetCurrentShootRate())
        {
            int huntCount = Mathf.RoundToInt(UnityEngine.Random.Range(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "HuntCountMin", "Value"), MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "HuntCountMax", "Value")));

            //优先改地区已经解锁的生物
            string name = "";
            TriggerRegion triggerRegion = null;
            List<MapTrigger> list = new List<MapTrigger>();
            // The region lookup and candidate selection are the same as in Approach; only the
            // dialog text key differs.
            if (GameMgr.Get<IMapSystem>().FindTrigger((item) => item.TriggerController is TriggerRegion, 500, list))
            {
                foreach (var item in list)
                {
                    TriggerRegion region = item.TriggerController as TriggerRegion;
                    if (region != null)
                    {
                        if (region.Infos.Contains((item) => item.Name == "CanHunt0"))
                        {
                            triggerRegion = region;
                            name = region.Name;
                            break;
                        }
                    }
                }
            }
            var huntList = GameMgr.Get<IItemManager>().FindItemsWithTag("CanHunt");
            var curList = new List<Items>();
            foreach (var item in huntList)
            {
                for (int i = 0; ; i++)
                {
                    if (!GameMgr.Get<IStateSceneManager>().TryGetParams("CanHunt" + i, out int id))
                    {
                        break;
                    }
                    if (item.ID == id)
                    {
                        curList.Add(item);
                    }
                }
            }
            if (curList.Count == 0)
            {
                if (triggerRegion != null)
                {
                    foreach (var item1 in huntList)
                    {
                        foreach (var item2 in triggerRegion.Infos)
                        {
                            if (item2.Name.Contains("CanHunt") && item1.ID == item2.Value)
                            {
                                curList.Add(item1);
                            }
                        }
                    }
                }
                else
                {
                    curList = huntList;
                }
            }
            StockInfo stock = new StockInfo();
            var huntResult = MathUtil.RandomGet(curList);
            for (int i = 0; i < huntCount; i++)
            {
                GameMgr.Get<IItemManager>().AddGoods(huntResult.ID, 1);
                stock.Add(huntResult.ID, 1);
                if (!string.IsNullOrEmpty(name))
                {
                    Unlock(name, "CanHunt", huntResult.ID);
                }
            }
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
                "Common_Inform",
                string.Format(Singleton<Localization>.Instance.GetText("AreaItemManager_HuntObtain"), stock.ToString("Objects")),
                null,
                "Common_Confirm", () =>
                {
                }
            ));

            return true;
        }
        else
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
                "Common_Inform",
                Singleton<Localization>.Instance.GetText("AreaItemManager_HuntFail"),
                null,
                "Common_Confirm", () =>
                {
                }
            ));
            return false;
        }
    }

    /// <summary>
    /// Spends 30 game minutes calming the prey. Returns false if the timer step is refused, if the
    /// prey spots the team, or if it drifts past distance 10. True means the hunt can go on.
    /// </summary>
    public bool HoldBreath()
    {
        if (huntData == null)
        {
            return false;
        }
        if (GameMgr.Get<IGameTimer>().StepMinute(30, GameTimerFuncTag.OnlyNoDrive))
        {
            // Alert drops by team hunt skill plus noise, clamped to 0..25, and is then floored at
            // 0. Skill 30 gives the full 25; skill 10 gives about 5 to 15.
            huntData.alert -= Mathf.RoundToInt(Mathf.Clamp(GameMgr.Get<ITeamManager>().GetTeamHunt() + UnityEngine.Random.Range(-5f, 5f), 0f, 25f));
            if (huntData.alert < 0)
            {
                huntData.alert = 0;
            }
            // Distance grows by 0 to 2, so waiting trades closeness for lower alert. Past distance
            // 10 the prey is lost.
            huntData.distance += UnityEngine.Random.Range(0, 3);
        }
        else
        {
            return false;
        }
        // Spotting is checked after the calming, using the same rule as Approach, so high alert
        // can still end the hunt.
        if (huntData.alert > 50 && UnityEngine.Random.Range(50f, 100f) < huntData.alert)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
                "Common_Inform",
                Singleton<Localization>.Instance.GetText("AreaItemManager_HuntSpotted"),
                null,
                "Common_Confirm", () =>
                {
                }
            ));
            return false;
        }
        if (huntData.distance > 10)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
                "Common_Inform",
                Singleton<Localization>.Instance.GetText("AreaItemManager_HuntDisappear"),
                null,
                "Common_Confirm", () =>
                {
                }
            ));
            return false;
        }
        return true;
    }

    public void EndHunt()
    {
        huntData = null;
    }

    /// <summary>
    /// Rolls 0..99 against team hunt skill times HuntTrackRate. Skill 40 with rate 1.5 gives 60, a
    /// 60% chance; a product of 100 or more always succeeds. Touches no hunt state.
    /// </summary>
    public bool TryTrackHunt()
    {
        return UnityEngine.Random.Range(0, 100) < GameMgr.Get<ITeamManager>().GetTeamHunt() * MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "HuntTrackRate", "Value");
    }
    #endregion

    #region 钓鱼
    /// <summary>
    /// Non-null between InitFishingData and EndFishing. While it is set and pause is false,
    /// UpdateTime ticks UpdateFishing.
    /// </summary>
    private FishingData fishingData;
    /// <summary>
    /// Seconds between UpdateTime checks when fishing logic does not run. MaxCounterFishing is the
    /// shorter interval between UpdateFishing ticks.
    /// </summary>
    private const float MaxCounterNotFishing = 0.2f;
    /// <summary>
    /// Fishing logic runs at most once per frame and at most about 20 times per second.
    /// </summary>
    private const float MaxCounterFishing = 0.05f;
    //每过maxCounter，进行一次逻辑
    private float counter;

    public FishingData FishingData
    {
        get { return fishingData; }
    }

    /// <summary>
    /// Starts a fresh session: line not cast, no fish, rod strength 100 and a bite delay of 10 to
    /// 40 game minutes. The callback is invoked when the rod breaks or a one-minute step is
    /// refused.
    /// </summary>
    public void InitFishingData(Action interruptAtion)
    {
        fishingData = new FishingData(interruptAtion);
        fishingData.fishing = false;
        fishingData.hasFish = false;
        fishingData.currentTime = 0;
        fishingData.escape = 0;
        fishingData.strength = 100;
        waitFishCounter = UnityEngine.Random.Range(10, 41);
    }

    public void EndFishing()
    {
        fishingData = null;
    }

    /// <summary>
    /// The one player input, toggling the fishing flag. Taking the two flags together: fishing
    /// without a fish means the line is cast and waiting; a fish without fishing means a hooked
    /// fish on slack line; both set means reeling in. Requires fishingData to be set.
    /// </summary>
    public void UseRod()
    {
        //本次消耗体力
        Personal personal = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople[fishingData.fishingPerson];
        Logic.ChangeFatigue(ref personal.Fatigue, MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "FishFatigue", "Value"), personal);
        // Pulling in an empty line resets escape and rerolls the bite delay. Lucky halves the
        // delay with integer division, so 25 becomes 12.
        if (fishingData.fishing && !fishingData.hasFish)
        {
            fishingData.escape = 0;
            waitFishCounter = UnityEngine.Random.Range(10, 41);
            if (personal.characterEffect.SpecialEffect.status.Contains(CharacterStatus.Lucky))
            {
                waitFishCounter /= 2;
            }
        }
        // Any press while fishing stops it. Pulling in a hooked fish plays a sound and halts the
        // Fishing loop, but UpdateFishing decides the catch.
        if (fishingData.fishing)
        {
            if (fishingData.hasFish)
            {
                AudioControl.Instance.PlaySound("FishSuccess", 1);
                AudioControl.Instance.SoundStop("Fishing");
            }
            else
            {
                AudioControl.Instance.PlaySound("FishStop", 1);
            }
            fishingData.fishing = false;
        }
        else
        {
            // A press with a hooked fish starts reeling. A press with no fish casts the line and
            // picks the fisher.
            if (fishingData.hasFish)
            {
                AudioControl.Instance.PlaySound("Fishing", 1);
            }
            else
            {
                AudioControl.Instance.PlaySound("FishStart", 1);
                //选择疲劳值不满90%的人去钓鱼
                for (int i = 0; i < MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople.Count; i++)
                {
                    Personal person = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople[i];
                    // Picks the first person below 90% of their fatigue maximum. If nobody
                    // qualifies, fishingPerson keeps its previous value.
                    if (person.Fatigue < HardCode.Get_People_Fatigue_Max(person) * 0.9f)
                    {
                        fishingData.fishingPerson = i;
                        break;
                    }
                }
            }
            fishingData.fishing = true;
        }
    }
    /// <summary>
    /// Lands the fish. Clears the fight state and pauses ticking until the dialog is confirmed.
    /// Awards round(Weight × FishingRate) units of one drawn species, clamped to 1..100, and
    /// changes the fisher's mood. With Weight 20 and FishingRate 0.5 that is 10 units.
    /// </summary>
    private void GetFish()
    {
        fishingData.hasFish = false;
        fishingData.escape = 0;
        fishingData.struggling = false;
        Pause(true);
        int huntCount = Mathf.RoundToInt(Mathf.Clamp(fishingData.Weight * MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "FishingRate", "Value"), 1, 100));
        var fishList = GameMgr.Get<IItemManager>().FindItemsWithTag("CanFishing");
        var curList = new List<Items>();
        foreach (var item in fishList)
        {
            for (int i = 0; ; i++)
            {
                if (!GameMgr.Get<IStateSceneManager>().TryGetParams("CanFishing" + i, out int id))
                {
                    break;
                }
                if (item.ID == id)
                {
                    curList.Add(item);
                }
            }
        }
        // Unlike hunting, there is no region fallback here. With no matching scene parameters
        // every CanFishing item is a candidate, and the region lookup below only names the unlock
        // record.
        if (curList.Count == 0)
        {
            curList = fishList;
        }
        //优先改地区已经解锁的生物
        string name = "";
        List<MapTrigger> list = new List<MapTrigger>();
        if (GameMgr.Get<IMapSystem>().FindTrigger((item) => item.TriggerController is TriggerRegion, 500, list))
        {
            foreach (var item in list)
            {
                TriggerRegion region = item.TriggerController as TriggerRegion;
                if (region != null)
                {
                    if (region.Infos.Contains((item) => item.Name == "CanFishing0"))
                    {
                        name = region.Name;
                        break;
                    }
                }
            }
        }
        StockInfo stock = new StockInfo();
        var huntResult = MathUtil.RandomGet(curList);
        for (int i = 0; i < huntCount; i++)
        {
            GameMgr.Get<IItemManager>().AddGoods(huntResult.ID, 1);
            stock.Add(huntResult.ID, 1);
            if (!string.IsNullOrEmpty(name))
            {
                Unlock(name, "CanFishing", huntResult.ID);
            }
        }
        AudioControl.Instance.PlaySound("bonus", 1);
        // FishSucMood is subtracted here, while FishEscape and RodBreak add FishFailMood.
        MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople[fishingData.fishingPerson].Mood -= MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "FishSucMood", "Value");
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
            "Common_Inform",
            string.Format(Singleton<Localization>.Instance.GetText("AreaItemManager_HuntObtain"), stock.ToString("Objects")),
            null,
            "Common_Confirm", () =>
            {
                // Resumes UpdateFishing, which UpdateTime skips while pause is set.
                Pause(false);
            }
        ));
    }

    /// <summary>
    /// Ends the fight with the line out of the water, so the next UseRod press casts again.
    /// </summary>
    private void FishEscape()
    {
        fishingData.hasFish = false;
        fishingData.fishing = false;
        fishingData.escape = 0;
        fishingData.struggling = false;
        MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople[fishingData.fishingPerson].Mood += MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "FishFailMood", "Value");
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
            "Common_Inform",
            Singleton<Localization>.Instance.GetText("AreaItemManager_FishFlee"),
            null,
            "Common_Confirm", () =>
            {
            }
        ));
    }

    /// <summary>
    /// Unlike FishEscape, resets none of the fishing flags and hands control to interruptAction.
    /// </summary>
    private void RodBreak()
    {
        MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>("Default").NowPeople[fishingData.fishingPerson].Mood += MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "FishFailMood", "Value");
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
            "Common_Inform",
            Singleton<Localization>.Instance.GetText("AreaItemManager_FishBroke"),
            null,
            "Common_Confirm", () =>
            {
            }
        ));
        fishingData.interruptAction?.Invoke();
    }

    private void Pause(bool pause)
    {
        this.pause = pause;
    }
    /// <summary>
    /// Set while a catch dialog is open. UpdateTime skips UpdateFishing while it is true.
    /// </summary>
    private bool pause;
    /// <summary>
    /// Game minutes left before the next bite. UpdateFishing counts it down only while the line is
    /// cast and no fish is on.
    /// </summary>
    private int waitFishCounter;
    /// <summary>
    /// One tick of the fishing minigame. With a fish on, reeling lowers escape and rod strength
    /// while slack line raises both. Escape below 0 lands the fish, escape above 100 loses it, and
    /// strength below 0 breaks the rod, checked in that order. With no fish, a cast line advances
    /// one game minute per tick toward a bite, and the rod recovers.
    /// </summary>
    private void UpdateFishing()
    {
        if (fishingData.hasFish)
        {
            fishingData.currentTime++;
            if (fishingData.fishing)
            {
                fishingData.escape -= MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "FishingArg1", "Value");
                // Reeling wear is FishingArg2 minus a random relief of up to team fishing skill /
                // 20. Skill 40 takes off up to 2 per tick.
                fishingData.strength -= MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "FishingArg2", "Value") - UnityEngine.Random.Range(0, GameMgr.Get<ITeamManager>().GetTeamFising() / 20f);
                if (fishingData.struggling)
                {
                    if (fishingData.struggleCounter > 0)
                    {
                        // During a struggle the counter runs from fishEscape down to 1, so the
                        // sine starts at 0, peaks midway and falls again. fishEscape 4 with
                        // multiplier 1 removes about 0, 2.8, 4 and 2.8 strength, near 9.7 in all.
                        fishingData.strength -= Mathf.Sin(fishingData.struggleCounter * Mathf.PI / fishingData.fishEscape) * fishingData.fishEscape * MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "FishingStruggleMultipler", "Value");
                        fishingData.struggleCounter -= 1;
                    }
                    else
                    {
                        fishingData.struggling = false;
                        // A struggle is followed by a rest of FishingStruggleOffset minus
                        // fishStruggle plus -5..5 ticks, so fish with more struggle rest less. A
                        // result of 0 or less starts the next struggle on the following tick.
                        fishingData.struggleCounter = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "FishingStruggleOffset", "Value") - fishingData.fishStruggle + UnityEngine.Random.Range(-5, 6);
                    }
                }
                else
                {
                    if (fishingData.struggleCounter > 0)
                    {
                        fishingData.struggleCounter -= 1;
                    }
                    else
                    {
                        fishingData.struggling = true;
                        // The rest is over, and the next struggle lasts fishEscape ticks.
                        fishingData.struggleCounter = fishingData.fishEscape;
                    }
                }
            }
            else
            {
                // Slack line lets the fish pull away and lets the rod recover.
                fishingData.escape += MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "FishingArg3", "Value");
                fishingData.strength += MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "FishingArg4", "Value");
            }
            // Escape is clamped to 0..100 at the end of every tick, so these thresholds can only
            // be crossed in the tick that changed escape.
            if (fishingData.escape < 0)
            {
                GetFish();
            }
            else if (fishingData.escape > 100)
            {
                FishEscape();
            }
            else if (fishingData.strength < 0)
            {
                RodBreak();
            }
        }
        else
        {
            if (fishingData.fishing)
            {
                // A refused one-minute step ends the tick early through interruptAction and skips
                // the window check and the clamps below.
                if (GameMgr.Get<IGameTimer>().StepMinute(1, GameTimerFuncTag.OnlyNoDrive, false))
                {
                    fishingData.currentTime++;
                    // A bite comes after waitFishCounter + 1 accepted minutes: a counter of 10
                    // reaches the else branch on the 11th.
                    if (waitFishCounter > 0)
                    {
                        waitFishCounter--;
                    }
                    else
                    {
                        waitFishCounter = UnityEngine.Random.Range(10, 41);
                        fishingData.RandomGetFish();
                    }
                }
                else
                {
                    fishingData.interruptAction?.Invoke();
                    return;
                }
            }
            // Without a fish the rod recovers 3 per tick, whether or not the line is cast, capped
            // at 100 below.
            fishingData.strength += 3;
        }
        if (fishingData != null)
        {
            // Any open event, dialog or attack window clears the fishing flag, including the
            // result dialogs this class opens. A hooked fish then sits on slack line, with escape
            // rising, until UseRod is pressed again.
            if (MonoSingleton<UIManager>.Instance.FindUI("NewEventUI") || MonoSingleton<UIManager>.Instance.FindUI("DialogWindowUI") || MonoSingleton<UIManager>.Instance.FindUI("UnderAttackUI"))
            {
                AudioControl.Instance.SoundStop("Fishing");
                fishingData.fishing = false;
            }
            fishingData.strength = Mathf.Clamp(fishingData.strength, 0, 100);
            fishingData.escape = Mathf.Clamp(fishingData.escape, 0, 100);
        }
        else
        {
            AudioControl.Instance.SoundStop("Fishing");
        }

    }
    #endregion

    #region 公共
    /// <summary>
    /// Throttles fishing ticks by frame time. counter counts down by Time.deltaTime; once it is
    /// below 0, this either runs one fishing tick and waits MaxCounterFishing, or just waits
    /// MaxCounterNotFishing. The overshoot is discarded on reset, so a slow frame yields one tick,
    /// not several.
    /// </summary>
    private void UpdateTime()
    {
        if (counter < 0)
        {
            if (fishingData != null && !pause)
            {
                UpdateFishing();
                counter = MaxCounterFishing;
            }
            else
            {
                counter = MaxCounterNotFishing;
            }
        }
        counter -= Time.deltaTime;
    }

    #region 采集

    /// <summary>
    /// Gathers once. The count is round(team collect × CollectRate ± 5), at least 1. In a region
    /// carrying CanCollect0, the count is multiplied by that region's remaining gathers, which then
    /// drop by one; at 0 a notice is shown and nothing is gathered.
    /// </summary>
    public void Collect()
    {
        int gatherCount = Mathf.RoundToInt(GameMgr.Get<ITeamManager>().GetTeamCollect() * MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "CollectRate", "Value") + UnityEngine.Random.Range(-5f, 5f));
        gatherCount = gatherCount > 0 ? gatherCount : 1;
        var list = GameMgr.Get<IItemManager>().FindItemsWithTag("CanCollect");
        var curList = new List<Items>();
        foreach (var item in list)
        {
            for (int i = 0; ; i++)
            {
                if (!GameMgr.Get<IStateSceneManager>().TryGetParams("CanCollect" + i, out int id))
                {
                    break;
                }
                if (item.ID == id)
                {
                    curList.Add(item);
                }
            }
        }
        if (curList.Count == 0)
        {
            curList = list;
        }
        //优先改地区已经解锁的生物
        string name = "";
        List<MapTrigger> list2 = new List<MapTrigger>();
        if (GameMgr.Get<IMapSystem>().FindTrigger((item) => item.TriggerController is TriggerRegion, 500, list2))
        {
            foreach (var item in list2)
            {
                TriggerRegion region = item.TriggerController as TriggerRegion;
                if (region != null)
                {
                    if (region.Infos.Contains((item) => item.Name == "CanCollect0"))
                    {
                        name = region.Name;
                        break;
                    }
                }
            }
        }
        // Outside such a region there is no gather limit, and nothing is recorded as unlocked.
        if (!string.IsNullOrEmpty(name))
        {
            if (!itemData.areaItemCollectData.ContainsKey(name))
            {
                // The first gather in a region starts its count at MaxCanCollectTimes.
                itemData.areaItemCollectData[name] = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "MaxCanCollectTimes", "Value");
            }
            if (itemData.areaItemCollectData[name] > 0)
            {
                // Yield shrinks as a region is used. With MaxCanCollectTimes 3 and a base count of
                // 4, successive gathers give 12, 8 and 4 units, then nothing until
                // RefreshResources.
                gatherCount *= itemData.areaItemCollectData[name];
                itemData.areaItemCollectData[name]--;
            }
            else
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
                    "Common_Inform",
                    Singleton<Localization>.Instance.GetText("AreaItemManager_GatherAll"),
                    null,
                    "Common_Confirm", () =>
                    {
                    }
                ));
                return;
            }
        }
        StockInfo stock = new StockInfo();
        for (int i = 0; i < gatherCount; i++)
        {
            // Each unit is drawn separately, so one gather can mix several items.
            var huntResult = MathUtil.RandomGet(curList);
            GameMgr.Get<IItemManager>().AddGoods(huntResult.ID, 1);
            stock.Add(huntResult.ID, 1);
            if (!string.IsNullOrEmpty(name))
            {
                Unlock(name, "CanCollect", huntResult.ID);
            }
        }
        AudioControl.Instance.PlaySound("Event/Collect", 1);
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(
           "Common_Inform",
           string.Format(Singleton<Localization>.Instance.GetText("AreaItemManager_Gather"), stock.ToString("Objects")),
           null,
           "Common_Confirm", () =>
           {
           }
       ));
    }

    /// <summary>
    /// Timer callback that restores every region already in areaItemCollectData to
    /// MaxCanCollectTimes. Regions never gathered stay absent until their first Collect. The keys
    /// are copied first so the dictionary is not written while it is being enumerated.
    /// </summary>
    private bool RefreshResources(GameDateTime time)
    {
        List<string> list = new List<string>();
        foreach (var item in itemData.areaItemCollectData)
        {
            list.Add(item.Key);
        }
        foreach (var item in list)
        {
            itemData.areaItemCollectData[item] = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "MaxCanCollectTimes", "Value");
        }
        return true;
    }

    #endregion

    /// <summary>
    /// Drives the fishing clock every frame through UpdateTime. Hunting and gathering advance only
    /// when they are called.
    /// </summary>
    public override void Update()
    {
        base.Update();
        UpdateTime();
    }

    /// <summary>
    /// True only when the region, the category key and the id are all recorded. A missing level
    /// gives false rather than throwing.
    /// </summary>
    public bool Unlocked(string regionName, string str, int id)
    {
        if (itemData.areaItemUnlockData.ContainsKey(regionName) && itemData.areaItemUnlockData[regionName].ContainsKey(str) && itemData.areaItemUnlockData[regionName][str].Contains(id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Creates the region and category levels on demand, then adds the id. Repeated calls leave the
    /// set unchanged but still log.
    /// </summary>
    public void Unlock(string regionName, string str, int id)
    {
        if (!itemData.areaItemUnlockData.ContainsKey(regionName))
        {
            itemData.areaItemUnlockData[regionName] = new Dictionary<string, HashSet<int>>();
        }
        if (!itemData.areaItemUnlockData[regionName].ContainsKey(str))
        {
            itemData.areaItemUnlockData[regionName][str] = new HashSet<int>();
        }
        if (!itemData.areaItemUnlockData[regionName][str].Contains(id))
        {
            itemData.areaItemUnlockData[regionName][str].Add(id);
        }
        Debug.Log("Unlock:" + regionName + "," + str + "," + id);
    }

    #endregion
}

/// <summary>
/// 狩猎数据
/// </summary>
public class HuntData
{
    /// <summary>
    /// Above 50, each Approach or HoldBreath step may end with the team being spotted.
    /// </summary>
    public int alert;       //警戒值
    /// <summary>
    /// At 0 or less Approach ends with a catch; above 10 HoldBreath ends with the prey gone. Each
    /// unit costs 20 points of shoot rate.
    /// </summary>
    public int distance;    //距离值

    public HuntData(int alert, int distance)
    {
        this.alert = alert;
        this.distance = distance;
    }
}
/// <summary>
/// 钓鱼数据
/// </summary>
public class FishingData
{
    /// <summary>
    /// Index into NowPeople, chosen when casting and used for fatigue and mood changes.
    /// </summary>
    public int fishingPerson;         //钓鱼的人
    public int currentTime;               //单位：分钟
    /// <summary>
    /// Kept in 0..100 by UpdateFishing; a value below 0 within a tick breaks the rod.
    /// </summary>
    public float strength;          //钓鱼竿强度
    /// <summary>
    /// Kept in 0..100 and set to 15..44 when a fish bites.
    /// </summary>
    public float escape;            //脱逃进度
    public bool fishing;            //正在甩钩
    public bool hasFish;            //拉鱼线动作
    public Action interruptAction;
    /// <summary>
    /// fishEscape sets the length and power of each struggle, and fishStruggle shortens the rest
    /// between struggles. Their sum is at most 30.
    /// </summary>
    public int fishEscape;          //逃脱属性
    public int fishStruggle;        //挣扎属性
    public bool struggling;         //正在挣扎
    /// <summary>
    /// Ticks left in the current struggle or rest, depending on struggling.
    /// </summary>
    public int struggleCounter;     //挣扎倒计时

    /// <summary>
    /// 权重
    /// </summary>
    public int Weight
    {
        get
        {
            // Equals the fishWeight rolled in RandomGetFish, so it is at most 30, and it scales
            // the catch size in GetFish.
            return fishEscape + fishStruggle;
        }
    }

    public FishingData(Action interruptAtion)
    {
        interruptAction = interruptAtion;
    }

    /// <summary>
    /// A bite; does nothing if a fish is already on. Otherwise it hooks a fish, rolls a total
    /// weight of team fishing skill ± 10 clamped to 0..30, and splits it into fishEscape and the
    /// remaining fishStruggle. Skill 15 with a roll of +3 gives weight 18, split as a fishEscape of
    /// 1..17.
    /// </summary>
    public void RandomGetFish()
    {
        if (!hasFish)
        {
            AudioControl.Instance.PlaySound("FishSuccess", 1);
            hasFish = true;
            // With fishing false the fish starts on slack line, and escape climbs until UseRod
            // starts reeling.
            fishing = false;
            escape = UnityEngine.Random.Range(15, 45);
            int fishWeight = Mathf.RoundToInt(Mathf.Clamp(GameMgr.Get<ITeamManager>().GetTeamFising() + UnityEngine.Random.Range(-10, 11), 0, 30));
            int escapeWeight = UnityEngine.Random.Range(1, fishWeight);
            fishEscape = escapeWeight;
            fishStruggle = fishWeight - escapeWeight;
            struggling = true;
            struggleCounter = fishEscape;
            Debug.Log("钓上来一条逃脱度" + fishEscape + ", 挣扎度" + fishStruggle + "的鱼");
        }
    }

}

#region 数据交互
/// <summary>
/// Registered by AreaItemManager.Init under "Default". Unlock, Collect and RefreshResources write
/// to it.
/// </summary>
public class AreaItemData : GameDataBase
{
    public Dictionary<string, Dictionary<string, HashSet<int>>> areaItemUnlockData = new Dictionary<string, Dictionary<string, HashSet<int>>>();      //key:地区名称，里面是一个字典，key:CanHunt/CanCollect/CanFishing,HashSet是已经解锁的道具
    public Dictionary<string, int> areaItemCollectData = new Dictionary<string, int>();   //key：地区名称，value：剩余采集次数
}
#endregion
