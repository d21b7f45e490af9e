/*
 * Keeps a shared static list of pending AAEvent records and provides helpers that change burden,
 * fatigue or the driver; each of these helpers then calls ChangeTime. ChangeTime removes pending
 * events whose EventID is in the travel system's personnel, tire or engine lists. It also returns
 * distance-gated numbers to the random pool and asks the travel system to rebuild its event lists
 * for the given distance. InitializationEvent replaces any pending event with the same EventID,
 * and CreatEvent runs an event and then drops it. The remaining helpers read table values, pick
 * weighted random events and parse signed integers out of strings.
 */
using App.Common;
using CombatSystem.Cache;
using IxraTor.Core;
using IxraTor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plain container of event lists with no behaviour of its own.
/// </summary>
public class AllEventList
{
  public List<AAEvent> PeopleEventList = new List<AAEvent>();
  public List<AAEvent> FixEventList = new List<AAEvent>();
  public List<AAEvent> AutoEventList = new List<AAEvent>();
  public List<List<int>> PeopleChange = new List<List<int>>();
  public List<StateChange> AutoBurden = new List<StateChange>();
}

/// <summary>
/// Pending event record; the constructor overload chosen decides which of AutoInformation,
/// PeopleInformation or Par comes from the caller.
/// </summary>
public class AAEvent
{
  public int FinishTime;
  public int LastTime;
  public int EventID;
  public int ID;
  public AAEvent.Flag flag;
  public string Type;
  public List<string> Par;
  /// <summary>
  /// This initializer runs for every constructor, so building any AAEvent reads the Data singleton;
  /// the AutoMain constructor then overwrites the field with its argument, which may be null.
  /// </summary>
  private AutoMain AutoInformation = MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain;
  private Personal PeopleInformation = new Personal();

  public AAEvent(int EventID, string Type, int ID, AutoMain information = null, int flag = 0, int value = 0)
  {
    this.ID = ID;
    this.Type = Type;
    this.EventID = EventID;
    this.flag = new AAEvent.Flag(flag, value);
    this.AutoInformation = information;
  }

  public AAEvent(int EventID, string Type, int ID, Personal information = null, int flag = 0, int value = 0)
  {
    this.ID = ID;
    this.Type = Type;
    this.EventID = EventID;
    this.flag = new AAEvent.Flag(flag, value);
    this.PeopleInformation = information;
  }

  public AAEvent(int EventID, string Type, int ID, List<string> Par = null, int flag = 0, int value = 0)
  {
    this.ID = ID;
    this.Type = Type;
    this.EventID = EventID;
    this.Par = Par;
    this.flag = new AAEvent.Flag(flag, value);
  }

  /// <summary>
  /// A flag of 1 stores value as a distance; any other flag treats value as minutes and turns it
  /// into a GameDateTime.
  /// </summary>
  public class Flag
  {
    public int flag;
    public int DistanceValue;
    public GameDateTime TimeValue;

    public Flag(int flag, int value)
    {
      if (flag == 1)
      {
        this.flag = flag;
        this.DistanceValue = value;
      }
      else
      {
        this.flag = flag;
        // For example, a flag of 0 with a value of 90 gives a TimeValue of 90 minutes.
        this.TimeValue = GameDateTime.ByMinutes((double) value);
      }
    }
  }
}

public class StateChange
{
  public int flagtime;
  public int flagvalue;
}

public static class Logic
{
  /// <summary>
  /// Shared by InitializationEvent, CreatEvent and ChangeTime.
  /// </summary>
  public static List<AAEvent> alleventlist = new List<AAEvent>();
  /// <summary>
  /// The helpers pass this accumulated distance to ChangeTime, and ChangeTime resets it to 0 when
  /// it finishes.
  /// </summary>
  public static float ChangeTime_Distance = 0.0f;
  /// <summary>
  /// Matches an optional sign followed by digits, so "a-12b+3" yields "-12" and "+3".
  /// </summary>
  private static Regex _regex = new Regex("(\\-|\\+)?\\d+");
  private static string _tempTechId = "";

  private static List<Personal> _peoplelist
  {
    get
    {
      return MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople;
    }
  }

    /// <summary>
    /// The table values are read once, when the class initializes. For the mood rows, the key gets
    /// "Easy" appended when EasyMode is on (for example "PeopleMoodEasy"), so a later change of
    /// mode is not picked up.
    /// </summary>
    public static class SurfaceParameter
    {
        public static readonly int PeopleFatigue = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "PeopleFatigue", "Value");
        public static readonly int DriverFatigue = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "DriverFatigue", "Value");
        public static readonly int PeopleMood = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "PeopleMood" + (!MonoSingleton<Data>.Instance.Get<MapDatas>("Default").GameModes.EasyMode ? "" : "Easy"), "Value");
        public static readonly int DriverMood = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "DriverMood" + (!MonoSingleton<Data>.Instance.Get<MapDatas>("Default").GameModes.EasyMode ? "" : "Easy"), "Value");
        public static readonly int AutoBurden = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "AutoBurden", "Value");
        public static readonly int SleepRecoveryPeople = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "SleepRecoveryPeople", "Value");
        public static readonly int SleepRecoveryAuto = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "SleepRecoveryAuto", "Value");
        /// <summary>
        /// Fixed at 2 rather than read from the table.
        /// </summary>
        public static readonly int NotDriveRecoveryAuto = 2;
        public static readonly float CombatFatigue = MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "CombatFatigue", "Value");
        public static readonly int DefaultCombatEnemy = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "DefaultCombatEnemy", "Value");
        public static readonly int DeathTime = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "DeathTime", "Value");
        public static readonly int OverworkValue = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "OverworkValue", "Value");
        public static readonly int MissionTimeSpeed = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "MissionTimeSpeed", "Value");
        public static readonly int BottomGuardBurdenEngine = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "BottomGuardBurdenEngine", "Value");
        public static readonly int BottomGuardBurdenTire = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "BottomGuardBurdenTire", "Value");
        public static readonly int BottomGuardFatigue = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "BottomGuardFatigue", "Value");
    }

  /// <summary>
  /// The driver is any person whose Identity is 1; with an empty people list this returns false.
  /// </summary>
  public static bool HasDriver()
  {
    foreach (Personal final in MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople)
    {
      if (final.Identity == 1)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Only the upper bound is enforced: 190 plus 25 becomes 200, while negative results are left as
  /// they are.
  /// </summary>
  public static void ChangeBurden(ref int Burden, int ChangeValue)
  {
    Burden += ChangeValue;
    if (Burden >= 200)
      Burden = 200;
    Logic.ChangeTime(Logic.ChangeTime_Distance);
  }

  /// <summary>
  /// Clamps to the range 0 to the person's maximum; with a maximum of 100, 95 plus 10 gives 100 and
  /// 5 minus 10 gives 0.
  /// </summary>
  public static void ChangeFatigue(ref int Fatigue, int ChangeValue, Personal personal)
  {
    Fatigue += ChangeValue;
    if (Fatigue >= HardCode.Get_People_Fatigue_Max(personal))
      Fatigue = HardCode.Get_People_Fatigue_Max(personal);
    if (Fatigue <= 0)
      Fatigue = 0;
    Logic.ChangeTime(Logic.ChangeTime_Distance);
  }

  /// <summary>
  /// The three passes walk backwards so that RemoveAt does not shift entries that are still to be
  /// checked, and the break stops the inner loop from reading a shifted index.
  /// </summary>
  public static void ChangeTime(float ChangeTime_Distance)
  {
    for (int index = Logic.alleventlist.Count - 1; index >= 0; --index)
    {
      foreach (AAEvent people in GameMgr.Get<ITravel>().PersonnelEventList)
      {
        if (Logic.alleventlist[index].EventID == people.EventID)
        {
          Logic.alleventlist.RemoveAt(index);
          break;
        }
      }
    }
    for (int index = Logic.alleventlist.Count - 1; index >= 0; --index)
    {
      foreach (AAEvent tireEvent in GameMgr.Get<ITravel>().AutoTireEventList)
      {
        if (Logic.alleventlist[index].EventID == tireEvent.EventID)
        {
          Logic.alleventlist.RemoveAt(index);
          break;
        }
      }
    }
    for (int index = Logic.alleventlist.Count - 1; index >= 0; --index)
    {
      foreach (AAEvent engineEvent in GameMgr.Get<ITravel>().AutoEngineEventList)
      {
        if (Logic.alleventlist[index].EventID == engineEvent.EventID)
        {
          Logic.alleventlist.RemoveAt(index);
          break;
        }
      }
    }
    // Numbers whose Distance is still ahead of the total distance travelled go back into
    // RandomNumbers; the rest are lost when the list is cleared.
    foreach (RandomPro.RandomDistance takeAwayNumber in GameMgr.Get<IRandomPro>().TakeAwayNumbers)
    {
      if (MonoSingleton<Data>.Instance.AllDistance < takeAwayNumber.Distance)
        GameMgr.Get<IRandomPro>().RandomNumbers.Add(takeAwayNumber.ProNumber);
    }
    GameMgr.Get<IRandomPro>().TakeAwayNumbers.Clear();
    // The rebuild uses the parameter rather than the static field, which is reset only afterwards.
    GameMgr.Get<ITravel>().GetTireEventList(ChangeTime_Distance);
    GameMgr.Get<ITravel>().GetEngineEventList(ChangeTime_Distance);
    GameMgr.Get<ITravel>().GetPeopleEventList(ChangeTime_Distance);
    Logic.ChangeTime_Distance = 0.0f;
  }

  /// <summary>
  /// Starts the game timer when a driver exists. Otherwise it makes the first person the driver
  /// (which also runs ChangeTime), stops driving and time, and returns false, even if a driver was
  /// just assigned.
  /// </summary>
  public static bool TimeStart()
  {
    bool flag = false;
    foreach (Personal people in MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople)
    {
      if (people.Identity == 1)
      {
        flag = true;
        break;
      }
    }
    if (flag)
    {
      GameMgr.Get<IGameTimer>().DoStart();
      return true;
    }
    Debug.Log((object) NewMapUI.IsOpened());
    Logic.SetDriver(0);
    GameMgr.Get<IMapSystem>().StopDriveAndTime();
    return false;
  }

  /// <summary>
  /// Two-step lookup: the ID column of row w in table q gives the row key into the Description
  /// table, and column e of that row is returned.
  /// </summary>
  public static string GetDescription(string q, string w, string e)
  {
    return MonoSingleton<Data>.Instance.TableAgent.GetString("Description", MonoSingleton<Data>.Instance.TableAgent.GetString(q, w, "ID"), e);
  }

  public static List<string> GetNumbs(string tmp)
  {
    List<string> stringList = new List<string>();
    foreach (object match in Logic._regex.Matches(tmp))
      stringList.Add(match.ToString());
    return stringList;
  }

  /// <summary>
  /// Removing entries with the same EventID first keeps at most one event per ID among those added
  /// here.
  /// </summary>
  public static AAEvent InitializationEvent(int EventID, string Type, int ID = 0, AutoMain auto = null, int flag = 0, int value = 0)
  {
    for (int index = Logic.alleventlist.Count - 1; index >= 0; --index)
    {
      if (Logic.alleventlist[index].EventID == EventID)
        Logic.alleventlist.RemoveAt(index);
    }
    AAEvent aaEvent = new AAEvent(EventID, Type, ID, auto, flag, value);
    Logic.alleventlist.Add(aaEvent);
    return aaEvent;
  }

  /// <summary>
  /// Same replace-then-add behaviour, but it builds the event with the Personal constructor.
  /// </summary>
  public static AAEvent InitializationEvent(
    int EventID,
    string Type,
    int ID,
    Personal people,
    int flag = 0,
    int value = 0)
  {
    for (int index = Logic.alleventlist.Count - 1; index >= 0; --index)
    {
      if (Logic.alleventlist[index].EventID == EventID)
        Logic.alleventlist.RemoveAt(index);
    }
    AAEvent aaEvent = new AAEvent(EventID, Type, ID, people, flag, value);
    Logic.alleventlist.Add(aaEvent);
    return aaEvent;
  }

  /// <summary>
  /// Same replace-then-add behaviour, carrying a string parameter list instead of an information
  /// object.
  /// </summary>
  public static AAEvent InitializationEvent(
    int EventID,
    string Type,
    int ID,
    List<string> Par,
    int flag = 0,
    int value = 0)
  {
    for (int index = Logic.alleventlist.Count - 1; index >= 0; --index)
    {
      if (Logic.alleventlist[index].EventID == EventID)
        Logic.alleventlist.RemoveAt(index);
    }
    AAEvent aaEvent = new AAEvent(EventID, Type, ID, Par, flag, value);
    Logic.alleventlist.Add(aaEvent);
    return aaEvent;
  }

  /// <summary>
  /// Runs the event through SystemEvent before dropping every pending entry with that EventID.
  /// </summary>
  public static void CreatEvent(AAEvent Event)
  {
    MonoSingleton<SystemEvent>.Instance.ImplementEvent(Event.EventID, null);
    for (int index = Logic.alleventlist.Count - 1; index >= 0; --index)
    {
      if (Logic.alleventlist[index].EventID == Event.EventID)
        Logic.alleventlist.RemoveAt(index);
    }
  }

  /// <summary>
  /// Clears Identity for everyone, then makes index a the driver; an index outside the list makes
  /// the List indexer throw ArgumentOutOfRangeException after the identities have already been
  /// cleared.
  /// </summary>
  public static void SetDriver(int a)
  {
    if (MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Count <= 0)
      return;
    foreach (Personal people in MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople)
      people.Identity = 0;
    MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[a].Identity = 1;
    Logic.ChangeTime(Logic.ChangeTime_Distance);
  }

  /// <summary>
  /// Each member ID is repeated Weight times, so the pick is proportional to weight. For example,
  /// "5" with weight 2 and "7" with weight 1 give [5,5,7], the total is 3, and Range(0,3) returning
  /// 2 picks 7.
  /// </summary>
  public static int RandomEvent(int EventType, string[] EventMember)
  {
    int num1 = 0;
    MonoSingleton<Data>.Instance.TableAgent.CollectKey1("Event");
    List<int> intList = new List<int>();
    foreach (string str in EventMember)
    {
      int num2 = MonoSingleton<Data>.Instance.TableAgent.GetInt("Event", str, "Weight");
      num1 += num2;
      for (int index = 0; index < num2; ++index)
        intList.Add(int.Parse(str));
    }
    int index1 = UnityEngine.Random.Range(0, num1);
    // Event type 0 removes the chosen ID from InitEvent; any other type removes it from
    // InitSpecialEvent.
    if (EventType == 0)
    {
      for (int index2 = 0; index2 < GameMgr.Get<ITravel>().InitEvent.Count; ++index2)
      {
        try
        {
          if (GameMgr.Get<ITravel>().InitEvent[index2] == intList[index1].ToString())
            GameMgr.Get<ITravel>().InitEvent.RemoveAt(index2);
        }
        catch
        {
          // On an exception this logs the list count, the loop index, the weighted list size and
          // the chosen index.
          UnityEngine.Debug.LogError((object) (GameMgr.Get<ITravel>().InitEvent.Count.ToString() + "  " + (object) index2 + (object) intList.Count + " " + (object) index1));
        }
      }
    }
    else
    {
      for (int index3 = 0; index3 < GameMgr.Get<ITravel>().InitSpecialEvent.Count; ++index3)
      {
        if (GameMgr.Get<ITravel>().InitSpecialEvent[index3] == intList[index1].ToString())
          GameMgr.Get<ITravel>().InitSpecialEvent.RemoveAt(index3);
      }
    }
    return intList[index1];
  }

  /// <summary>
  /// Unlike SetDriver(int), this does not clear other identities and does not call ChangeTime.
  /// </summary>
  public static void SetDriver()
  {
    if (MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Count == 0)
      return;
    MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[0].Identity = 1;
    UnityEngine.Debug.Log((object) (MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[0].Name + "是新的司机"));
  }

  /// <summary>
  /// An empty string logs a message and returns null. Otherwise the loop returns on its first pass,
  /// so only the integers of the text before the first '|' come back; for example "3:-2|5" gives
  /// [3, -2].
  /// </summary>
  public static List<int> ExtractionParameter(string Str)
  {
    string str = Str;
    if (str == "")
    {
      UnityEngine.Debug.Log((object) "没有字符串，没有字符串");
      return (List<int>) null;
    }
    string[] strArray = str.Split('|');
    str.Split(':', '|');
    int num1 = 0;
    for (int index = 0; index < strArray.Length; ++index)
    {
      List<string> numbs = Logic.GetNumbs(strArray[index]);
      List<int> intList = new List<int>();
      foreach (string tmp in numbs)
        intList.Add(int.Parse(tmp));
      ++num1;
      return intList;
    }
    return (List<int>) null;
  }
}
