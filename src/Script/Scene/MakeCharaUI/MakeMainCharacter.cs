/*
 * Runs the main-character creation screen: it keeps the character being built in a value-type
 * record, draws every stat, portrait, orientation icon, buff, item and faction line from that
 * record, and writes the result into game state when the player confirms. OnDisplay calls Init,
 * which resets the budgets and the record and then calls InitPanel. InitPanel is the one refresh
 * routine, and each handler that edits the record calls it again, so the screen is always rebuilt
 * from current data. Confirm copies the record onto people in PeopleData, sets game modes from
 * toggles on the choose-people window, applies goods and faction friendliness, and sets up the
 * vehicle chosen in that window.
 */
using System.Collections.Generic;
using System.Text;
using App.Common;
using Newtonsoft.Json.Linq;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;
 


/// <summary>
/// UI panel that owns the in-progress character in MainCharacter; it reads the choose-people window
/// for mode toggles and the car choice, and only touches global data in Confirm.
/// </summary>
public class MakeMainCharacter : UIBase
{
    /// <summary>
    /// Plain struct holding raw levels; the public stat getters turn a raw level into the value
    /// shown and saved. Because it is a struct, copies share only the reference-type members
    /// (PlayerBuff, Goods, Friendly), not the ints.
    /// </summary>
    public struct MainCharacterData
    {
        public string Name;
        public string RealName;
        public int Image;
        /// <summary>
        /// Image is a 0..5 offset and Hero is 3000, so the portrait ID runs from 3000 to 3005 and
        /// is used both for the sprite path and as the saved image.
        /// </summary>
        public int FinalImage { get { return Image + Hero; } }
        public int Gender;
        public int Orientation;

        /// <summary>
        /// Lookup from raw level to shown value for every stat except Battle; index 0..5 maps to 0,
        /// 6, 10, 13, 16, 18, and levels above 5 add 1 per extra level.
        /// </summary>
        public static readonly int[] Level = { 0, 6, 10, 13, 16, 18 };
        /// <summary>
        /// Lookup for Battle only: raw 0..4 map to 0, 3, 5, 7, 9, and each level above 4 adds 1.
        /// </summary>
        public static readonly int[] BattleLevel = { 0, 3, 5, 7, 9 };

        private int _battle;
        /// <summary>
        /// A raw level below 4 reads the table directly, e.g. raw 2 gives 5; otherwise the result
        /// is 9 plus the excess, e.g. raw 6 gives 9 + 2 = 11. Raw 4 lands on 9 by either route. A
        /// negative raw level would index outside the array.
        /// </summary>
        public int Battle
        {
            get
            {
                if (_battle < 4)
                {
                    return BattleLevel[_battle];
                }
                else
                {
                    return BattleLevel[4] + _battle - 4;
                }
            }
            set { _battle = value; }
        }

        /// <summary>
        /// Fixed at 3 here; it is copied into each person's body value on Confirm and is the base
        /// for Body2.
        /// </summary>
        public int Body { get { return 3; } }

        private int _defence;
        public int Defence
        {
            get
            {
                // Raw levels 0..5 read Level directly (raw 3 gives 13); higher levels extend
                // linearly from 18, so raw 8 gives 18 + 3 = 21. Every stat below repeats this
                // exact mapping.
                if (_defence < 6)
                {
                    return Level[_defence];
                }
                else
                {
                    return Level[5] + _defence - 5;
                }
            }
            set { _defence = value; }
        }

        public int Body2
        {
            // Integer division adds one point per 5 shown Battle: raw 1 gives Battle 3 and Body2 3
            // + 0 = 3, while raw 3 gives Battle 7 and Body2 3 + 1 = 4.
            get { return Body + Battle / 5; }
        }

        private int _attention;
        public int Attention
        {
            get
            {
                if (_attention < 6)
                {
                    return Level[_attention];
                }
                else
                {
                    return Level[5] + _attention - 5;
                }
            }
            set { _attention = value; }
        }

        private int _eloquence;
        public int Eloquence
        {
            get
            {
                if (_eloquence < 6)
                {
                    return Level[_eloquence];
                }
                else
                {
                    return Level[5] + _eloquence - 5;
                }
            }
            set { _eloquence = value; }
        }

        private int _craft;
        public int Craft
        {
            get
            {
                if (_craft < 6)
                {
                    return Level[_craft];
                }
                else
                {
                    return Level[5] + _craft - 5;
                }
            }
            set { _craft = value; }
        }

        private int _intelligence;
        public int Intelligence
        {
            get
            {
                if (_intelligence < 6)
                {
                    return Level[_intelligence];
                }
                else
                {
                    return Level[5] + _intelligence - 5;
                }
            }
            set { _intelligence = value; }
        }

        private int _morality;
        public int Morality
        {
            get
            {
                if (_morality < 6)
                {
                    return Level[_morality];
                }
                else
                {
                    return Level[5] + _morality - 5;
                }
            }
            set { _morality = value; }
        }

        private int _farm;
        public int Farm
        {
            get
            {
                if (_farm < 6)
                {
                    return Level[_farm];
                }
                else
                {
                    return Level[5] + _farm - 5;
                }
            }
            set { _farm = value; }
        }

        private int _cultivation;
        public int Cultivation
        {
            get
            {
                if (_cultivation < 6)
                {
                    return Level[_cultivation];
                }
                else
                {
                    return Level[5] + _cultivation - 5;
                }
            }
            set { _cultivation = value; }
        }

        private int _cook;
        public int Cook
        {
            get
            {
                if (_cook < 6)
                {
                    return Level[_cook];
                }
                else
                {
                    return Level[5] + _cook - 5;
                }
            }
            set { _cook = value; }
        }

        private int _fishing;
        public int Fishing
        {
            get
            {
                if (_fishing < 6)
                {
                    return Level[_fishing];
                }
                else
                {
                    return Level[5] + _fishing - 5;
                }
            }
            set { _fishing = value; }
        }

        private int _collect;
        public int Collect
        {
            get
            {
                if (_collect < 6)
                {
                    return Level[_collect];
                }
                else
                {
                    return Level[5] + _collect - 5;
                }
            }
            set { _collect = value; }
        }

        private int _hunt;
        public int Hunt
        {
            get
            {
                if (_hunt < 6)
                {
                    return Level[_hunt];
                }
                else
                {
                    return Level[5] + _hunt - 5;
                }
            }
            set { _hunt = value; }
        }

        private int _charm;
        public int Charm
        {
            get
            {
                if (_charm < 6)
                {
                    return Level[_charm];
                }
                else
                {
                    return Level[5] + _charm - 5;
                }
            }
            set { _charm = value; }
        }
        
        /// <summary>
        /// Returns the raw charm level with no table mapping; both the panel label and Confirm use
        /// this value, not Charm.
        /// </summary>
        public int RealCharm { get { return _charm; } }

        /// <summary>
        /// Buffs keyed by string; InitPanel draws one button per value. On Confirm the same
        /// dictionary instance is handed to each person.
        /// </summary>
        public Dictionary<string, PeopleBuff> PlayerBuff;
        /// <summary>
        /// Item and equipment counts by ID; IDs of 9000 and up are treated as equipment both on
        /// display and on Confirm. InitPanel rewrites key 1006 from the money field on every
        /// refresh.
        /// </summary>
        public Dictionary<int, int> Goods;
        /// <summary>
        /// Friendliness per faction, with the list index used as the Fraction table row key; the
        /// constructor fills six zeros.
        /// </summary>
        public List<int> Friendly;

        /// <summary>
        /// Starts every raw level at 1, so the first screen shows Battle 3, Body2 3 and 6 for each
        /// Level-mapped stat, with charm shown as 1.
        /// </summary>
        public MainCharacterData(int gender)
        {
            Gender = gender;
            Orientation = 0;
            RealName = Localization.Instance.GetText("Key_Anonymous");
            Name = Localization.Instance.GetText("MakeChara_OriginCodeName");
            Image = 0;
            _battle = 1;
            _defence = 1;
            _attention = 1;
            _eloquence = 1;
            _craft = 1;
            _intelligence = 1;
            _morality = 1;
            _farm = 1;
            _cultivation = 1;
            _cook = 1;
            _fishing = 1;
            _collect = 1;
            _hunt = 1;
            _charm = 1;
            // Reference-type members must be created here, since a default struct would leave them
            // null and InitPanel iterates all three.
            PlayerBuff = new Dictionary<string, PeopleBuff>();
            Goods = new Dictionary<int, int>();
            Friendly = new List<int>();
            for (int i = 0; i < 6; i++)
            {
                Friendly.Add(0);
            }
           
        }
    }

    /// <summary>
    /// Loads the localized default code name on first access and caches it in initName; an empty
    /// cache triggers another lookup.
    /// </summary>
    private string InitName => string.IsNullOrEmpty(initName) ? initName = Localization.Instance.GetText("MakeChara_OriginCodeName") : initName;

    /// <summary>
    /// Same lazy caching as InitName, for the default real name stored in initRealName.
    /// </summary>
    private string InitRealName => string.IsNullOrEmpty(initRealName) ? initRealName = Localization.Instance.GetText("Key_Anonymous") : initRealName;

    //预设主角ID
    public const int Hero = 3000;

    /// <summary>
    /// Held as a field, so lambdas that write MainCharacter.X change this stored copy through the
    /// panel rather than a local copy.
    /// </summary>
    public MainCharacterData MainCharacter;
    public ChoosePeopleWindow choosePeopleWindow;
    /// <summary>
    /// Public counters reset by Init; surplusBook and buffPoint feed the two "left" labels each
    /// time InitPanel runs.
    /// </summary>
    public int surplusBook;
    public int friendlyPoint;
    public int buffPoint;
    public int buffCount;
    public int money;
    /// <summary>
    /// Matches the 0..5 wraparound done by the previous and next buttons.
    /// </summary>
    private const int ImageCount = 6;
    private const int InitBook = 40;
    private const int InitFriendlyPoint = 55;
    private const int InitBuffPoint = 2;
    private const int InitBuffCount = 4;
    private const int InitMoney = 4000;
    private string initName ;
    private string initRealName ;
    /// <summary>
    /// Each time the panel is shown, all data is reset through Init, so an earlier unconfirmed
    /// character is discarded.
    /// </summary>
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        Init();
    }
 
    private void Init()
    {
        // Budgets come back to their starting constants before the record is rebuilt, so InitPanel
        // never shows leftovers from a previous visit.
        surplusBook =InitBook;
        friendlyPoint = InitFriendlyPoint;
        buffPoint = InitBuffPoint;
        buffCount = InitBuffCount;
        money = InitMoney;
        // Filling the inputs from code does not call onEndEdit, so the record's names come from
        // the constructor, which uses the same localization keys.
        Get<InputField>("PlayerName").text = InitName;
        Get<InputField>("PlayerRealName").text = InitRealName;
        // Gender 0 is the starting value; ChangeGender flips between 0 and 1.
        MainCharacter = new MainCharacterData(0);
        // Cached here because Confirm reads its toggles and car selection and the Confirm button
        // closes it.
        choosePeopleWindow = UIManager.Instance.GetUI("ChoosePeopleWindow").GetComponent<ChoosePeopleWindow>();
        InitPanel();
    }

    /// <summary>
    /// Rebuilds every label, sprite, list and listener from MainCharacter and the counters. Each
    /// listener is removed before it is added, so the many repeat calls to this method never stack
    /// handlers.
    /// </summary>
    public void InitPanel()
    {
        _gos["FightValueNumber"].GetComponent<Text>().text = MainCharacter.Battle.ToString();
        _gos["DefenceValueNumber"].GetComponent<Text>().text = MainCharacter.Defence.ToString();
        _gos["BodyNumber"].GetComponent<Text>().text = MainCharacter.Body.ToString();
        _gos["HungNumber"].GetComponent<Text>().text = MainCharacter.Body2.ToString();
        _gos["AttentionNumber"].GetComponent<Text>().text = MainCharacter.Attention.ToString();
        _gos["EloquenceNumber"].GetComponent<Text>().text = MainCharacter.Eloquence.ToString();
        _gos["CraftNumber"].GetComponent<Text>().text = MainCharacter.Craft.ToString();
        _gos["IntelligenceNumber"].GetComponent<Text>().text = MainCharacter.Intelligence.ToString();
        _gos["MoralityNumber"].GetComponent<Text>().text = MainCharacter.Morality.ToString();
        _gos["FarmNumber"].GetComponent<Text>().text = MainCharacter.Farm.ToString();
        _gos["CookNumber"].GetComponent<Text>().text = MainCharacter.Cook.ToString();
        _gos["CultivationNumber"].GetComponent<Text>().text = MainCharacter.Cultivation.ToString();
        _gos["FishingNumber"].GetComponent<Text>().text = MainCharacter.Fishing.ToString();
        _gos["CollectNumber"].GetComponent<Text>().text = MainCharacter.Collect.ToString();
        _gos["HuntNumber"].GetComponent<Text>().text = MainCharacter.Hunt.ToString();
        // Charm shows the raw level through RealCharm, unlike the mapped values above it.
        _gos["CharmNumber"].GetComponent<Text>().text = MainCharacter.RealCharm.ToString();
        // The gender icon and the orientation icons share the Pic/iTem folder, keyed by 0 or 1.
        _gos["Gender"].GetComponent<Image>().sprite =Singleton<ResourceManager>.Instance.Load<Sprite>($"Pic/iTem/{MainCharacter.Gender}"); 
        var orientations = new List<int>();
        // Orientation 0 shows the gender opposite to Gender, 1 shows Gender itself and 2 shows
        // both icons; e.g. Gender 0 with Orientation 0 gives the single icon 1.
        switch (MainCharacter.Orientation)
        {
            case 0:
                orientations.Add(MainCharacter.Gender==0?1:0);
                break;
            case 1:
                orientations.Add(MainCharacter.Gender);
                break;
            case 2:
                orientations.Add(0);
                orientations.Add(1);
                break;
        }
        // Builds one child under OrientationBG for each list entry, then sets its sprite from that
        // entry.
        BuildMultipleItem(Get<Transform>("OrientationBG"), orientations, (orientationGO,orientation) =>
        {
            orientationGO.GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>($"Pic/iTem/{orientation}");
        });

        // Portrait sprite path uses FinalImage, e.g. Image 2 loads Pic/Hero/3002.
        _gos["Hero"].GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>($"Pic/Hero/{MainCharacter.FinalImage}");
       
        _gos["SurplusBook"].GetComponent<Text>().text = Singleton<Localization>.Instance.Format("MakeMainCharacter_BooksLeft", surplusBook.ToString());
        _gos["SurplusBuffPoint"].GetComponent<Text>().text = Singleton<Localization>.Instance.Format("MakeMainCharacter_PointsLeft", buffPoint.ToString());

        // Previous and Next step Image through 0..5 with wraparound, then refresh the panel to
        // reload the portrait.
        _gos["PreviousBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["PreviousBtn"].GetComponent<Button>().onClick.AddListener(() =>
        {
            if (MainCharacter.Image == 0)
            {
                MainCharacter.Image = 5;
            }
            else
            {
                MainCharacter.Image--;
            }
            InitPanel();
            Debug.Log($"当前头像：{MainCharacter.FinalImage}");

        });

        _gos["NextBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["NextBtn"].GetComponent<Button>().onClick.AddListener(() =>
        {
            if (MainCharacter.Image == 5)
            {
                MainCharacter.Image = 0;
            }
            else
            {
                MainCharacter.Image++;
            }
            InitPanel();
            Debug.Log($"当前头像：{MainCharacter.FinalImage}");
        });

        // Reassigned on each refresh so the goods list always carries the current money field
        // under key 1006.
        MainCharacter.Goods[1006] = money;

        _gos["ChangeGender"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["ChangeGender"].GetComponent<Button>().onClick.AddListener(() =>
        {
            // Toggles between 0 and 1; the refresh then redraws the gender icon and the
            // orientation icons that depend on it.
            MainCharacter.Gender = MainCharacter.Gender == 0 ? 1 : 0;
            InitPanel();
        });
        _gos["ChangeOrientation"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["ChangeOrientation"].GetComponent<Button>().onClick.AddListener(() =>
        {
            // Cycles 0 to 1 to 2 and back to 0; any other value stays unchanged.
            if (MainCharacter.Orientation == 0)
            {
                MainCharacter.Orientation = 1;
            }
            else if (MainCharacter.Orientation==1)
            {
                MainCharacter.Orientation=2;
            }
            else if (MainCharacter.Orientation==2)
            {
                MainCharacter.Orientation = 0;
            }
            InitPanel();
        });


        // Names are written to the record only when editing ends, not on each keystroke.
        _gos["PlayerName"].GetComponent<InputField>().onEndEdit.RemoveAllListeners();
        _gos["PlayerName"].GetComponent<InputField>().onEndEdit.AddListener(mainCharacterName =>
        {
            MainCharacter.Name = mainCharacterName;
        });
        _gos["PlayerRealName"].GetComponent<InputField>().onEndEdit.RemoveAllListeners();
        _gos["PlayerRealName"].GetComponent<InputField>().onEndEdit.AddListener(realName =>
        {
            MainCharacter.RealName = realName;
        });

        // Opens the point and buff windows by name; this panel redraws only on its own refresh,
        // and the counters and record are public fields.
        _gos["MainCharacterPointBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["MainCharacterPointBtn"].GetComponent<Button>().onClick.AddListener(() => 
        { 
            UIManager.Instance.Open("MakeMainCharacterPointWindow");
        }); 


        GameObject go = Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/PlayerBuff");
        // Clears the buff buttons from the last refresh before new ones are made, so buffs do not
        // appear twice.
        foreach (Transform f in _gos["BGBuff"].transform)
        {
            Destroy(f.gameObject);
        }
        // The foreach variable is scoped per iteration, so each button's lambda shows the
        // description of its own buff.
        foreach (PeopleBuff p in MainCharacter.PlayerBuff.Values)
        {
            GameObject newGo = Instantiate(go, _gos["BGBuff"].transform);
            newGo.GetComponentInChildren<Text>().text = p.Name;
            newGo.GetComponent<Button>().onClick.RemoveAllListeners();
            newGo.GetComponent<Button>().onClick.AddListener(() =>
            { 
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",p.Description,null, Singleton<Localization>.Instance.GetText("Common_Confirm"),() => { }));
            });
        }

        _gos["MainCharacterBuffBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["MainCharacterBuffBtn"].GetComponent<Button>().onClick.AddListener(() =>
        { 
            UIManager.Instance.Open("MakeMainCharacterBuffWindow");
        });

        // Splits goods into two text blocks: IDs of 9000 and up are named from the Equip table
        // into Text4, and the rest from the Objects table into Text3, one "name x count" line
        // each.
        StringBuilder sb1 = new StringBuilder(16);
        StringBuilder sb2 = new StringBuilder(16);
        foreach (var pair in MainCharacter.Goods)
        {
            if (pair.Key >= 9000)
            {
                sb2.Append(MonoSingleton<Data>.Instance.TableAgent.GetString("Equip",pair.Key.ToString(),"Name") + " x " + pair.Value + "\n");
            }
            else
            {
                sb1.Append(MonoSingleton<Data>.Instance.TableAgent.GetString("Objects",pair.Key.ToString(),"Name") + " x " + pair.Value + "\n");
            }
        }

        _gos["Text3"].GetComponent<Text>().text = sb1.ToString();
        _gos["Text4"].GetComponent<Text>().text = sb2.ToString();
        _gos["MainCharacterResourceBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["MainCharacterResourceBtn"].GetComponent<Button>().onClick.AddListener(() =>
        {
            UIManager.Instance.Open("MakeMainCharacterSource", 0, "", "Item");
        });
        _gos["MainCharacterEquipBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["MainCharacterEquipBtn"].GetComponent<Button>().onClick.AddListener(() =>
        {
            UIManager.Instance.Open("MakeMainCharacterSource", 0, "", "equip");
        });
        
        // One line per Friendly entry, named from the Fraction table by index, e.g. index 0 with
        // value 0 gives "<name>: 0".
        StringBuilder sb3 = new StringBuilder(60);
        for (int i = 0; i < MainCharacter.Friendly.Count; i++)
        {
            sb3.Append(MonoSingleton<Data>.Instance.TableAgent.GetString("Fraction",i.ToString(),"Name") + ": " + MainCharacter.Friendly[i] + "\n");
        }

        _gos["Text5"].GetComponent<Text>().text = sb3.ToString();

        _gos["MainCharacterFriendlyBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["MainCharacterFriendlyBtn"].GetComponent<Button>().onClick.AddListener(() =>
        {
            UIManager.Instance.Open("MakeMainCharacterFriendlyPointWindow");
        });


        // Confirm must run before the closes, since it reads toggles and the car choice from
        // choosePeopleWindow.
        _gos["Confirm"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Confirm"].GetComponent<Button>().onClick.AddListener(() =>
        {
            Confirm();
            UIManager.Instance.Close(choosePeopleWindow);
            UIManager.Instance.Close(this);
        });
    }


    /// <summary>
    /// Commits the built character to game data. Order matters: people are moved and filled first,
    /// NowPeople[0] is marked, then modes, goods, faction friendliness and the vehicle are applied.
    /// </summary>
    private void Confirm()
    {
        for (int i = 0; i < Data.Instance.Get<PeopleData>().AllPeople.Count; i++)
        {
            // The person whose ID equals Hero is moved from AllPeople into NowPeople before the
            // stats are copied.
            if (Data.Instance.Get<PeopleData>().AllPeople[i].PeopleID == Hero)
            {
                Data.Instance.Get<PeopleData>().NowPeople.Add(Data.Instance.Get<PeopleData>().AllPeople[i]);
                Data.Instance.Get<PeopleData>().AllPeople.RemoveAt(i);

                // The copy loop runs over the whole NowPeople list, so each person in it gets the
                // creation values.
                foreach (Personal p in Data.Instance.Get<PeopleData>().NowPeople)
                {
                    // Mapped values are stored, not raw levels, so a person gets e.g. 3 for battle
                    // rather than level 1.
                    p._battle = MainCharacter.Battle;
                    p._body = MainCharacter.Body;
                    p._defence = MainCharacter.Defence;
                    p._body2 = MainCharacter.Body2;
                    p._attention = MainCharacter.Attention;
                    p._eloquence = MainCharacter.Eloquence;
                    p._craft = MainCharacter.Craft;
                    p._intelligence = MainCharacter.Intelligence;
                    p._morality = MainCharacter.Morality;
                    p._farm = MainCharacter.Farm;
                    p._cook = MainCharacter.Cook;
                    p._cultivation = MainCharacter.Cultivation;
                    p._fishing = MainCharacter.Fishing;
                    p._collect = MainCharacter.Collect;
                    p._hunt = MainCharacter.Hunt;
                    // Charm is the one stat saved as its raw level.
                    p._charm = MainCharacter.RealCharm;
                    p.Gender = MainCharacter.Gender;
                    p.SetOrientation(MainCharacter.Orientation);
                    p._image = MainCharacter.FinalImage;
                    // Assigns the dictionary reference, so people given it share one buff
                    // collection with the record.
                    p.PeopleBuff = MainCharacter.PlayerBuff;
                    p._name = MainCharacter.Name;
                    p._realname = MainCharacter.RealName;
                }
            }
        }

        // Marks the first entry of NowPeople as the player; the list must be non-empty here or the
        // indexer throws.
        Data.Instance.Get<PeopleData>().NowPeople[0].Identity = 1;
        Data.Instance.Get<PeopleData>().NowPeople[0].PeopleState = 0;
        Data.Instance.Get<PeopleData>().NowPeople[0].PeopleDrunk = 0;
        Data.Instance.Get<PeopleData>().NowPeople[0].IsYou = true;


        // Main-character mode is always set, while the other four modes copy the toggles on the
        // choose-people window.
        Data.Instance.Get<MapDatas>().GameModes.MainCharaMode =true;
        Data.Instance.Get<MapDatas>().GameModes.DestineMode = choosePeopleWindow.Get<Toggle>("DestineModeBtn").isOn;
        Data.Instance.Get<MapDatas>().GameModes.EasyMode = choosePeopleWindow.Get<Toggle>("EasyModeBtn").isOn;
        Data.Instance.Get<MapDatas>().GameModes.InfectMode = choosePeopleWindow.Get<Toggle>("InfectModeBtn").isOn;
        Data.Instance.Get<MapDatas>().GameModes.PayMode = choosePeopleWindow.Get<Toggle>("PayModeBtn").isOn;
        
        // Equipment IDs (9000 and up) are added as new goods; other IDs add to the count of an
        // existing entry returned by GetGoods.
        foreach (var pair in MainCharacter.Goods)
        {
            if (pair.Key >= 9000)
            {
                GameMgr.Get<IItemManager>().AddGoods(pair.Key, pair.Value);
            }
            else
            {
                GameMgr.Get<IItemManager>().GetGoods(pair.Key).GoodsCout += pair.Value;
            }
        }

        // Copies each faction value by index into the global friendliness table, which must have
        // at least as many entries as Friendly.
        for (int i = 0; i < MainCharacter.Friendly.Count; i++)
        {
            GameMgr.Get<IFractionManager>().fractionData().AllFractionFriendly[i] = MainCharacter.Friendly[i];
        }

        // The car type must be set before InitializationAuto runs; the same model ID then goes to
        // the AniControl found in the scene.
        GameMgr.Get<IAutoManager>().GetAuto().CarType = choosePeopleWindow.InitCarModel[choosePeopleWindow.CurrentCarID];
        GameMgr.Get<IAutoManager>().InitializationAuto();
        FindObjectOfType<AniControl>().InitCarModel(choosePeopleWindow.InitCarModel[choosePeopleWindow.CurrentCarID]);
        // Runs last, after the player, goods and vehicle are all set.
        GameMgr.Get<IMapSystem>().UpdateMainRunner();
    }

}
