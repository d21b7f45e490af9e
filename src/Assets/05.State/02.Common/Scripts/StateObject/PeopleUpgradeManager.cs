/*
 * Tracks experience and levels for characters and turns level-up points into attribute raises or
 * changes to their buffs. Experience enters through GetExp, GetExpAll and the first-visit and
 * first-meeting checks, all scaled by Intelligence, and CheckLevelUp then turns surplus experience
 * into levels and one special point each. The spending methods check the stock of goods 1008, the
 * special points and the buff limits, and change the character only after every check passes. Each
 * result is shown to the player through a dialog, a hint or the main UI's red point.
 */
using App.Common;
using Bifrost.Asset;
using IxraTor.Core;
using IxraTor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Contract for the upgrade manager; callers reach the implementation through
/// GameMgr.Get&lt;IPeopleUpgradeManager&gt;() style lookups, so the defaults declared here are the
/// ones that apply.
/// </summary>
public interface IPeopleUpgradeManager
{
    void Init();

    /// <summary>
    /// The defaults needDialog = true and text = "" exist only on this interface signature, so a
    /// call made through a PeopleUpgradeManager reference must pass every argument.
    /// </summary>
    void GetExp(Personal p, int value,bool needDialog = true,string text = "");

    void GetExpAll(int value);


    bool CheckUnusedPoint(Personal p);

    int GetUpgradePoint(Personal p, string Type);
    int GetUpgradeBookUse(Personal p, string type);
    void UsePointToUpgrade(Personal p, string Type, string TypeName);


    void UsePointToGetBuff(Personal b, int Book);
    void UseBuffToGetPoint(Personal b, int Book);

    void UsePointToRemoveBuff(Personal b, int Book);
    void UseBookToRemoveChosenPeopleBuff(int Book);
    void RemoveBuffToGetPoint(Personal b, int Book);


    void CheckArrivedCity(CityData City, bool Heard = false);
    void CheckFirstMeetEvent(int TempID, string TempName, bool Heard = false);
    void CheckFirstMeetPeople(int PeopleID, bool Heard = false);
    void CheckPeopleInCar();

    int GetCurrentUpdateExpNeed(Personal p);

    void UpgradeCityPeopleCityExp();
    void UpdateCityPeopleMeetPeople(int PeopleID);
}
/// <summary>
/// State is kept on each Personal (Experience, PeopleBuff, seedPool), not on this manager, whose
/// only fields are the constant tuning values below.
/// </summary>
public class PeopleUpgradeManager : LogicModuleBase, IPeopleUpgradeManager
{
    /// <summary>
    /// Experience needed to leave level 0; each further level adds LevelUpExpGrowth, so level 0
    /// needs 1000, level 1 needs 1250 and level 4 needs 2000.
    /// </summary>
    readonly int LevelUpExp = 1000;
    readonly int LevelUpExpGrowth = 250;
    /// <summary>
    /// Per-command experience for a first city arrival (multiplied by the city's BaseCommand count)
    /// and the flat award for a first event.
    /// </summary>
    readonly int CityGetExpBase = 100;
    /// <summary>
    /// Flat base experience for meeting, or hearing of, another person for the first time.
    /// </summary>
    readonly int PeopleExpBase = 40;


    public override void Init()
    {
        base.Init();
    }
    /// <summary>
    /// Threshold is linear in the current level: 1000 + level * 250, so a level 2 character needs
    /// 1500.
    /// </summary>
    public int GetCurrentUpdateExpNeed(Personal p)
    {
        return LevelUpExp + p.Experience.level * LevelUpExpGrowth;
    }

    /// <summary>
    /// Scales the raw award by (50 + Intelligence) / 50 and truncates: 100 exp at Intelligence 25
    /// gives 150, at Intelligence 0 gives 100, and at Intelligence -50 gives 0.
    /// </summary>
    public void GetExp(Personal p, int value, bool NeedDialog, string Text)
    {
        int Value = (int)(value * ((50 + p.Intelligence) / 50f));
        p.Experience.CurrentExp += Value;

        // Level-ups run before the gain dialog, so any level-up dialogs are opened before the
        // experience message.
        CheckLevelUp(p);
        // A scaled gain of zero or less opens no dialog, even when one was requested.
        if (NeedDialog && Value > 0)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_XPAdd"),Text, p.Name, Value), null, "MissionManager_Hurry", () =>
            {

            }));
        }
    }
    /// <summary>
    /// Gives every current party member the same raw award, each scaled by their own Intelligence,
    /// and then shows a single summary dialog that reports the unscaled value.
    /// </summary>
    public void GetExpAll(int value)
    {
        foreach (Personal p in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
        {
            p.Experience.CurrentExp += (int)(value * ((50 + p.Intelligence) / 50f));
            CheckLevelUp(p);
        }
        if (value > 0)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_XPAllAdd"), value), null, "MissionManager_Hurry", () =>
            {

            }));
        }

    }
    /// <summary>
    /// Strict greater-than: experience exactly equal to the threshold does not level. With 2300 exp
    /// at level 0, 2300 &gt; 1000 leaves 1300 at level 1, 1300 &gt; 1250 leaves 50 at level 2, and
    /// the loop stops with two points gained.
    /// </summary>
    void CheckLevelUp(Personal p)
    {
        while (p.Experience.CurrentExp > GetCurrentUpdateExpNeed(p))
        {
            // The threshold is read again before the level is raised, so the amount subtracted is
            // always the need of the level being left.
            p.Experience.CurrentExp -= GetCurrentUpdateExpNeed(p);
            p.Experience.level += 1;
            p.Experience.SpecialPoint += 1;

            // The wage note is added to the message only when the map's pay mode is on and this
            // character needs pay; otherwise it is an empty format argument.
            string Pay = MonoSingleton<Data>.Instance.Get<MapDatas>("Default").GameModes.PayMode && p.payData.needPay ? string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_WageAdd"),p.Name) : "";


            // Party members get a modal dialog; anyone else gets a hint message for each self city
            // whose people list contains them.
            if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Contains(p))
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_XPUpgrade"), p.Name, p.Experience.level, Pay), null, "MissionManager_Hurry", () => {

                }));
            }
            else
            {
                foreach (KeyValuePair<string, SelfCity> s in MonoSingleton<Data>.Instance.Get<CurrentSelfCityData>("Default").SelfCities)
                {
                    if (s.Value.GetCityPeople("").Contains(p))
                    {
                        Singleton<MessageManager>.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_XPUpgrade"), p.Name, p.Experience.level, Pay)));
                    }
                }
            }

            // Looks up MainUI in the scene, so in a scene without it no red point is refreshed.
            if (UnityEngine.Object.FindObjectOfType<MainUI>())
            {
                UnityEngine.Object.FindObjectOfType<MainUI>().ActiveRedPoint();
            }
        }
    }

    /// <summary>
    /// Visits are keyed by (current map, city ID), so the same city ID on another map counts as a
    /// new arrival.
    /// </summary>
    public void CheckArrivedCity(CityData City,bool Heard = false)
    {
        foreach (Personal p in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
        {
            if (!p.Experience.ArrivedCityWithMap.Contains(new Vector2Int(MonoSingleton<Data>.Instance.CurrentMap, City.CityId)))
            {
                // Raw award before Intelligence scaling: a city with 3 base commands and an
                // infection result of 10 gives 100 * 3 + 10 * 4 = 340.
                int Value = CityGetExpBase * City.BaseCommand.Count + GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult() * 4;
                // The visit is recorded before GetExp, so a second call during the same arrival
                // awards nothing.
                p.Experience.ArrivedCityWithMap.Add(new Vector2Int(MonoSingleton<Data>.Instance.CurrentMap, City.CityId));

                GetExp(p, Value, true,Heard? string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_FirstTimeHear"), City.CityName): string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_FirstTimeCome"), City.CityName));

                // Tries a favourable first impression and falls back to an unfavourable one only
                // if TryLikeCity returns false; this runs once for each party member who had not
                // yet visited.
                if (!GameMgr.Get<IPeopleManager>().TryLikeCity(40, true, Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_FirstImpressionGood"), City))
                {
                    GameMgr.Get<IPeopleManager>().TryLikeCity(40, false, Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_FirstImpressionBad"), City);
                }
            }
        }
    }
    /// <summary>
    /// Events are recorded per character by TempID; only the first encounter awards the flat 100
    /// base experience.
    /// </summary>
    public void CheckFirstMeetEvent(int TempID, string TempName,bool Heard = false)
    {
        foreach (Personal p in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
        {
            if (!p.Experience.MeetEvent.Contains(TempID))
            {
                p.Experience.MeetEvent.Add(TempID);

                // Heard selects the "heard of" text instead of the first-encounter text; the award
                // is the same either way.
                GetExp(p,CityGetExpBase,true,Heard? string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_FirstTimeHear"),TempName) : string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_FirstEncounter"), TempName));
            }
        }
    }
    public void CheckFirstMeetPeople(int PeopleID, bool Heard = false)
    {
        foreach (Personal p in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
        {
            // Skips the character's own ID and anyone already met, so each pair is processed once
            // per direction.
            if (p.PeopleID != PeopleID && !p.Experience.MeetPeople.Contains(PeopleID))
            {
                p.Experience.MeetPeople.Add(PeopleID);

                // The first attitude is set before experience is granted, using the met person's
                // Personal looked up by ID.
                GameMgr.Get<IPeopleManager>().PeopleFirstAttitude(p, GameMgr.Get<IPeopleManager>().GetPeopleByID(PeopleID));

                // The met person's display name is read from the People table by ID rather than
                // from a Personal object.
                GetExp(p, PeopleExpBase, true,Heard? string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_FirstHeard"),p.Name,MonoSingleton<Data>.Instance.TableAgent.GetString("People", PeopleID.ToString(), "PeopleName")) : string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_FirstMeet"), p.Name, MonoSingleton<Data>.Instance.TableAgent.GetString("People", PeopleID.ToString(), "PeopleName")));
            }
        }
    }
    /// <summary>
    /// Runs the first-meeting check once for every party member, so each member registers every
    /// other member and gains 40 base experience per new acquaintance.
    /// </summary>
    public void CheckPeopleInCar()
    {
        foreach(Personal p in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
        {
            CheckFirstMeetPeople(p.PeopleID);
        }
    }

    public bool CheckUnusedPoint(Personal p)
    {
        return p.Experience.SpecialPoint > 0;
    }

    /// <summary>
    /// Reads an int field named by Type through reflection, so Type must be the exact field name on
    /// the runtime type of p. Low values gain more: 5 gives (25 - 5) / 4 = 5, and "_battle" halves
    /// that to 2.5, truncated to 2.
    /// </summary>
    public int GetUpgradePoint(Personal p,string Type)
    {
        int value = (int)p.GetType().GetField(Type).GetValue(p);

        // Anything above 25 gains 1, and values from 22 to 25 also end at the floor of 1 below; a
        // negative value such as -3 gives 28 / 4 = 7.
        if(value > 25)
        {
            return 1;
        }
        float Result = (25 - value) / 4f;
        if (Type == "_battle")
        {
            Result *= 0.5f;
        }

        if(Result < 1)
        {
            return 1;
        }
        else
        {
            return (int)Result;
        }
    }
    /// <summary>
    /// Goods cost is half the current field value with integer division, never below zero: 13 costs
    /// 6, 1 costs 0, and -3 gives -1, which is clamped to 0.
    /// </summary>
    public int GetUpgradeBookUse(Personal p,string Type)
    {
        int Result = (int)p.GetType().GetField(Type).GetValue(p);
        Result /= 2;

        Result = Mathf.Max(0, Result);

        return Result;
    }
    public void UsePointToUpgrade(Personal p, string Type, string TypeName)
    {
        // Goods are checked before points, so a player short of both sees only the goods message.
        if (GetUpgradeBookUse(p, Type) > GameMgr.Get<IItemManager>().GetGoodsCout(1008))
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("Common_LackBook"), null, "Confirm_HaoDe", () => {

            }, -1));
            return;
        }

        if (p.Experience.SpecialPoint <= 0)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_LackPoints"), null, "Confirm_HaoDe", () => {

            }, -1));
            return;
        }
        // The cost and the gain are both computed from the value before the SetValue below;
        // reordering them would price and size the raise from the already raised value.
        p.Experience.SpecialPoint -= 1;
        GameMgr.Get<IItemManager>().AddGoods(1008, -GetUpgradeBookUse(p, Type));
        int value = GetUpgradePoint(p,Type);
        p.GetType().GetField(Type).SetValue(p, (int)p.GetType().GetField(Type).GetValue(p) + value);
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_AttributeAdd"), p.Name,TypeName, value), null, "MissionManager_Hurry", () => {

        }, -1));
    }


    /// <summary>
    /// Needs more than one special point because two are spent; a character with more than 8 buffs
    /// is refused before any selection is made.
    /// </summary>
    public void UsePointToGetBuff(Personal b,int Book)
    {
        if (GameMgr.Get<IItemManager>().GetGoodsCout(1008) < Book)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("Common_LackBook"), null, "Confirm_HaoDe", () => {

            }, -1));
            return;
        }
        if (b.Experience.SpecialPoint <= 1)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_LackPoints"), null, "Confirm_HaoDe", () => {

            }, -1));
            return;
        }
        if (b.PeopleBuff.Count > 8)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_BuffTooMuch"), null, "Confirm_HaoDe", () => {

            }, -1));
            return;
        }
        int Count = 3;
        List<int> PointList = new List<int>();
        // One point value is drawn from the character's own BuffPointPool; when it is 2, a -1
        // entry is added as well, which later adds the negative-attribute note to the message.
        PointList.Add(MathUtil.GetSeedFromPool(1, 3, b.seedPool.BuffPointPool));
        if (PointList.Contains(2))
        {
            PointList.Add(-1);
        }
        Dictionary<int, List<int>> Selections;
        // GetBuffSelections fills candidate buff IDs keyed by point, which the ChooseBuffUI
        // presents as the three choices.
        GameMgr.Get<IPeopleManager>().GetBuffSelections(b, PointList, Count, out Selections);


        UpgradeInfo info = new UpgradeInfo();
        info.Count = Count;
        info.BuffIDsPrepare = Selections;
        // Goods and the two points are spent only inside this callback, when the player confirms a
        // choice in ChooseBuffUI; closing the window without choosing costs nothing.
        info.act = (List<int> BuffIDs) =>
        {
            GameMgr.Get<IItemManager>().AddGoods(1008, -Book);
            b.Experience.SpecialPoint -= 2;

            GameMgr.Get<IPeopleManager>().GenBuff(b, BuffIDs);
            StringBuilder _sb = new StringBuilder();
            _sb.Append(string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_GetAttribute"), b.Name));


            foreach (int i in BuffIDs)
            {
                _sb.Append(" " + MonoSingleton<Data>.Instance.TableAgent.GetString("PeopleBuff", i.ToString(), "Name"));
            }
            if (PointList.Contains(-1))
            {
                _sb.Append(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_GetBad"));
            }
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", _sb.ToString(), null, "Confirm_HaoDe", () => {

            }, -1));
            // ChooseBuffUI is closed only after the result dialog is opened, from inside the
            // callback it supplied.
            MonoSingleton<UIManager>.Instance.Close("ChooseBuffUI", "");
        };
        MonoSingleton<UIManager>.Instance.Open("ChooseBuffUI", 0, "", info);
        MainUI.SetPersonRedPoint(b);
    }
    /// <summary>
    /// Takes a negative buff in exchange for points; a character holding three or more buffs with a
    /// negative Positive is refused.
    /// </summary>
    public void UseBuffToGetPoint(Personal b, int Book)
    {
        if (GameMgr.Get<IItemManager>().GetGoodsCout(1008) < Book)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("Common_LackBook"), null, "Confirm_HaoDe", () => {

            }, -1));
            return;
        }

        int Count = 0;
        foreach (PeopleBuff t in b.PeopleBuff.Values)
        {
            // Counts negatives from the Positive value stored on each PeopleBuff, not from the
            // PeopleBuff table used elsewhere.
            if (t.Positive < 0)
            {
                Count += 1;
            }
        }
        if(Count >= 3)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_BadTooMuch"), null, "Confirm_HaoDe", () => {

            }, -1));
            return;
        }
        if (b.PeopleBuff.Count > 8)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_BuffTooMuch"), null, "Confirm_HaoDe", () => {

            }, -1));
            return;
        }
        // Goods are spent here, before the random draw, once all checks have passed.
        GameMgr.Get<IItemManager>().AddGoods(1008, -Book);

        List<int> PointList = new List<int>();
        // The draw is negated, so a roll of 2 gives point = -2, creates buffs for -2 and adds 2
        // special points.
        int point = -MathUtil.GetSeedFromPool(1, 3, b.seedPool.BuffPointPool);
        PointList.Add(point);
        b.Experience.SpecialPoint += -point;
        StringBuilder _sb = new StringBuilder();

        _sb.Append(string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_GainPoint"), -point));

        List<int> BuffIDs;
        GameMgr.Get<IPeopleManager>().CreatePeopleBuff(b, PointList, out BuffIDs);
        _sb.Append( "   "+string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_GetAttribute"),b.Name));

        foreach (int i in BuffIDs)
        {
            _sb.Append(" " + MonoSingleton<Data>.Instance.TableAgent.GetString("PeopleBuff", i.ToString(), "Name"));
        }
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", _sb.ToString(), null, "Confirm_HaoDe", () => {

        }, -1));
        MainUI.SetPersonRedPoint(b);
    }

    /// <summary>
    /// Needs more than two special points because three are spent; goods are checked first.
    /// </summary>
    public void UsePointToRemoveBuff(Personal b, int Book)
    {
        if (GameMgr.Get<IItemManager>().GetGoodsCout(1008) < Book)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("Common_LackBook"), null, "Confirm_HaoDe", () => {

            }, -1));
            return;
        }
        if (b.Experience.SpecialPoint <= 2)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_LackPoints"), null, "Confirm_HaoDe", () => {

            }, -1));
            return;
        }
        List<string> NegativeBuffs = new List<string>();
        foreach (string key in b.PeopleBuff.Keys)
        {
            // The Positive score is read from the PeopleBuff table by key; only negatives with
            // magnitude below 10 qualify, so -10 and below can never be removed here.
            int positive = MonoSingleton<Data>.Instance.TableAgent.GetInt("PeopleBuff", key.ToString(), "Positive");
            if (positive < 0 && Mathf.Abs(positive) < 10)
            {
                NegativeBuffs.Add(key);
            }
        }

        string buffchosentodelete = "";
        if (NegativeBuffs.Count > 0)
        {
            // The removed buff is picked from the qualifying list by drawing an index from the
            // character's BuffSeedPool, not chosen by the player.
            int chosen = MathUtil.GetSeedFromPool(0, NegativeBuffs.Count, b.seedPool.BuffSeedPool);
            buffchosentodelete = NegativeBuffs[chosen];
        }

        // An empty name means no qualifying buff was found; the method returns without spending
        // goods or points.
        if (buffchosentodelete == "")
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_NoBad"), null, "Confirm_HaoDe", () => {

            }, -1));
            return;
        }

        // The buff is removed and the points spent before the dialog opens; goods are taken after
        // it is opened.
        b.PeopleBuff.Remove(buffchosentodelete);
        b.Experience.SpecialPoint -= 3;
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_RemoveBad"), MonoSingleton<Data>.Instance.TableAgent.GetString("PeopleBuff", buffchosentodelete.ToString(), "Name")), null, "MissionManager_Hurry", () => {

        }, -1));
        GameMgr.Get<IItemManager>().AddGoods(1008, -Book);

        MainUI.SetPersonRedPoint(b);
    }

    /// <summary>
    /// Builds a two-level menu: first a party member, then one of their buffs whose Positive
    /// magnitude is below 3. Goods are checked only when the menu is built, and too few goods
    /// simply return with no message.
    /// </summary>
    public void UseBookToRemoveChosenPeopleBuff(int Book)
    {
        if (GameMgr.Get<IItemManager>().GetGoodsCout(1008) < Book)
        {
            return;
        }

        List<string> PersonChoice = new List<string>();
        List<Action> Acts = new List<Action>();

        for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; i++)
        {
            PersonChoice.Add(GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].Name);

            // b is declared inside the loop, so each lambda captures its own party member rather
            // than the last one.
            Personal b = GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i];

            Acts.Add(() =>
            {
                List<string> BuffChoice = new List<string>();
                List<Action> BuffActs = new List<Action>();

                foreach(KeyValuePair<string,PeopleBuff> buffPair in b.PeopleBuff)
                {
                    // The magnitude test lets both mildly positive and mildly negative buffs
                    // through; scores of 3 or more either way are not offered.
                    int positive = Mathf.Abs(MonoSingleton<Data>.Instance.TableAgent.GetInt("PeopleBuff", buffPair.Key.ToString(), "Positive"));
                    if (positive < 3)
                    {
                        BuffChoice.Add(buffPair.Value.Name);
                        // buffPair is a foreach variable, so each removal action captures its own
                        // key and name; goods are spent only when a buff is picked.
                        BuffActs.Add(() =>
                        {
                            b.PeopleBuff.Remove(buffPair.Key);
                            GameMgr.Get<IItemManager>().AddGoods(1008, -Book);
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_LoseAttribute"), buffPair.Value.Name), null, "MissionManager_Hurry", () => {

                            }, -1));
                        });
                    }
                }
                // The final option in each list does nothing, so the player can leave either menu
                // at no cost.
                BuffChoice.Add(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_GiveUp"));
                BuffActs.Add(() =>
                {

                });

                MonoSingleton<UIManager>.Instance.Open("DialogPeople2WindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_OutWithOld", Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_AttributeToRemove"), null, BuffChoice, BuffActs));
            });
        }
        PersonChoice.Add(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_NextTime"));
        Acts.Add(() =>
        {

        });

        MonoSingleton<UIManager>.Instance.Open("DialogPeople2WindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_OutWithOld", Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_ChooseMan"), null, PersonChoice, Acts));

    }
    /// <summary>
    /// Removes a random buff with a Positive score of 1 or 2 and refunds that score as special
    /// points.
    /// </summary>
    public void RemoveBuffToGetPoint(Personal b, int Book)
    {
        if (GameMgr.Get<IItemManager>().GetGoodsCout(1008) < Book)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("Common_LackBook"), null, "Confirm_HaoDe", () => {

            }, -1));
            return;
        }
        List<string> PositiveBuffs = new List<string>();
        int positive = 0;
        foreach (string key in b.PeopleBuff.Keys)
        {
            positive = MonoSingleton<Data>.Instance.TableAgent.GetInt("PeopleBuff", key.ToString(), "Positive");
            // With positive between 1 and 2, the magnitude check below 10 always holds, so only
            // the first two conditions narrow the list.
            if (positive > 0 && positive < 3 && Mathf.Abs(positive) < 10)
            {
                PositiveBuffs.Add(key);
            }
        }

        string buffchosentodelete = "";
        if (PositiveBuffs.Count > 0)
        {
            // The index comes from the character's BuffSeedPool, as in UsePointToRemoveBuff.
            int chosen = MathUtil.GetSeedFromPool(0, PositiveBuffs.Count, b.seedPool.BuffSeedPool);
            buffchosentodelete = PositiveBuffs[chosen];
        }

        if (buffchosentodelete == "")
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_NoGood"), null, "Confirm_HaoDe", () => {

            }, -1));
            return;
        }
        // The buff and refund are applied at once, but the goods are spent only when the result
        // dialog's callback runs.
        b.PeopleBuff.Remove(buffchosentodelete);
        // The refund is read again from the table, so a score of 2 adds 2 special points.
        b.Experience.SpecialPoint += MonoSingleton<Data>.Instance.TableAgent.GetInt("PeopleBuff", buffchosentodelete.ToString(), "Positive");
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("PeopleUpgradeManager_RemoveGood"), MonoSingleton<Data>.Instance.TableAgent.GetString("PeopleBuff", buffchosentodelete.ToString(), "Name"), MonoSingleton<Data>.Instance.TableAgent.GetInt("PeopleBuff", buffchosentodelete.ToString(), "Positive")), null, "MissionManager_Hurry", () => {
            GameMgr.Get<IItemManager>().AddGoods(1008, -Book);
        }, -1));
        MainUI.SetPersonRedPoint(b);
    }


    /// <summary>
    /// Grants first-visit city experience, with no dialog, to people listed for the current city
    /// who are neither in the party nor living in any self city.
    /// </summary>
    public void UpgradeCityPeopleCityExp()
    {
        CityData City;
        GameMgr.Get<ICityManager>().TryGetCurrent(out City);

        bool Every;

        foreach (int key in GameMgr.Get<ICityPeopleManager>().GetCityPeopleData(City.CityId).CityPeoplePair.Keys)
        {
            // Every is reset for each listed ID and becomes true if that ID is found in the party
            // or in any self city's people list.
            Every = false;
            Personal p;
            foreach (Personal p2 in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
            {
                if (key == p2.PeopleID)
                {
                    Every = true;
                }
            }

            // A null SelfCities collection skips the self-city search, so the person is judged
            // only by party membership.
            if (GameMgr.Get<ISelfCityManager>().GetAllSelfcity().SelfCities != null)
            {
                foreach (SelfCity sc in GameMgr.Get<ISelfCityManager>().GetAllSelfcity().SelfCities.Values)
                {
                    foreach (Personal p2 in sc.GetCityPeople(""))
                    {
                        if (key == p2.PeopleID)
                        {
                            Every = true;
                        }
                    }

                }
            }
            if (!Every)
            {
                p = GameMgr.Get<IPeopleManager>().GetPeopleByID(key);
                // Any exception while granting experience for this ID is caught and logged with
                // the ID, and the loop continues with the next person.
                try
                {
                    if (!p.Experience.ArrivedCityWithMap.Contains(new Vector2Int(MonoSingleton<Data>.Instance.CurrentMap, City.CityId)))
                    {
                        p.Experience.ArrivedCityWithMap.Add(new Vector2Int(MonoSingleton<Data>.Instance.CurrentMap, City.CityId));

                        // Unlike CheckArrivedCity, the raw award is only 100 per base command,
                        // with no infection bonus and no impression roll.
                        GetExp(p, CityGetExpBase * City.BaseCommand.Count, false, "");

                    }
                }
                catch
                {
                    Debug.LogError(key);
                }
            }
        }
    }
    /// <summary>
    /// Works in the opposite direction to CheckFirstMeetPeople: the given person records each party
    /// member they have not met, gets a first attitude toward them and gains 40 base experience per
    /// new meeting, with no dialog.
    /// </summary>
    public void UpdateCityPeopleMeetPeople(int PeopleID)
    {
        Personal p = GameMgr.Get<IPeopleManager>().GetPeopleByID(PeopleID);
        foreach (Personal p2 in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
        {
            if (!p.Experience.MeetPeople.Contains(p2.PeopleID))
            {
                p.Experience.MeetPeople.Add(p2.PeopleID);
                GameMgr.Get<IPeopleManager>().PeopleFirstAttitude(p, p2,false);
                GetExp(p, PeopleExpBase, false, "");

            }
        }
    }

}
/// <summary>
/// Payload passed to ChooseBuffUI: Count is the number of choices, BuffIDsPrepare holds the
/// candidate buff IDs keyed by point value, and act receives the buff IDs the player picks.
/// </summary>
public class UpgradeInfo
{
    public int Count;
    public Dictionary<int, List<int>> BuffIDsPrepare = new Dictionary<int, List<int>>();

    public Action<List<int>> act;
}
