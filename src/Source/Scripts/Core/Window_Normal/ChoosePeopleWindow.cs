/*
 * Drives the new-game setup screen where the player picks a starting preset, a starting vehicle
 * and the game-mode switches. The Init coroutine keeps the preset rows flagged for display, and
 * InitPanel then redraws the whole panel from the preset at CurrentID and re-binds every button.
 * Preset stepping goes through Next/Previous and then InitPanel again, while vehicle stepping goes
 * through NextCar/PreviousCar and RefreshPre. Confirm writes the chosen character, modes, starting
 * goods, points, money, faction standings and vehicle into the shared game data. It runs just
 * before the window closes.
 */
using System.Collections;
using System.Collections.Generic;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChoosePeopleWindow : UIBase
{
    /// <summary>
    /// Row keys of the InitModel table whose NeedShow column is 1, in table order; CurrentID
    /// indexes into this list.
    /// </summary>
    private List<string> InitModel = new List<string>();
    /// <summary>
    /// Index into InitModel of the preset on screen; Next and Previous wrap it around both ends.
    /// </summary>
    private int CurrentID;
    /// <summary>
    /// Column suffixes for the Auto table: index 0 reads column "Value", index 1 reads "Value2" and
    /// index 2 reads "Value3". The chosen entry also becomes the car type in Confirm.
    /// </summary>
    public List<string> InitCarModel = new List<string> { "", "2", "3" };
    /// <summary>
    /// Index into InitCarModel. The raw number also picks the preview sprite, so index 1 loads
    /// "Pic/Car/Pre/1" while reading stats from "Value2".
    /// </summary>
    public int CurrentCarID;
    /// <summary>
    /// Each display starts again from the first preset before the coroutine fills the preset list
    /// and draws the panel.
    /// </summary>
    public override void OnDisplay(object args)
    {
        CurrentID = 0;
        CollectObject();
        //预制体上的模式开关，确认时才读取
        foreach (string mode in new[] { "DestineModeBtn", "EasyModeBtn", "InfectModeBtn", "PayModeBtn" })
        {
            Get<Toggle>(mode);
        }
        _gos["ChangeModeText"].GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("ChoosePeopleWindow_GotoCustom");
        StartCoroutine(Init());
        base.OnDisplay(args);
    }

    /// <summary>
    /// Filters the preset rows, waits one frame, then draws the character panel and the car
    /// preview. If the map data reports a main-character setup, it switches the self-mode toggle
    /// on.
    /// </summary>
    IEnumerator Init()
    {
        foreach (var item in Data.Instance.TableAgent.CollectKey1("InitModel"))
        {
            if (Data.Instance.TableAgent.GetInt("InitModel", item, "NeedShow") == 1)
            {
                InitModel.Add(item);
            }
        }
        // Delays the first draw by one frame; InitPanel indexes InitModel[CurrentID], so the list
        // needs at least one row by then.
        yield return 0;
        InitPanel(GetPeopleID());
        RefreshPre();

        if(Data.Instance.CheckMainCharaMap())
        {
            _gos["SelfModeBtn"].GetComponent<Toggle>().isOn = true;
        }
        
    }
    
    /// <summary>
    /// Rebuilds every field of the panel for the given People id: stats, portrait, orientation
    /// icons, buff buttons, starting goods text, faction standings and dungeon skill. It also
    /// re-binds every button with RemoveAllListeners first. Because the navigation and mode buttons
    /// call InitPanel again, skipping that clear would stack one more handler on each redraw.
    /// </summary>
    void InitPanel(int hero)
    {
        _gos["DungeonSkillLayout"].SetActive(Data.Instance.HasDungeon());
        _gos["DungeonSkillLayoutSpace"].SetActive(!Data.Instance.HasDungeon());
        // Vehicle choice is shown only once the RoundDistance15000 achievement exists; otherwise
        // the lock hint takes its place.
        _gos["ChooseCar"].SetActive(MonoSingleton<ArchivementMono>.Instance.HasArchive("RoundDistance15000"));
        _gos["ChooseCarLockHint"].SetActive(!MonoSingleton<ArchivementMono>.Instance.HasArchive("RoundDistance15000"));

        _gos["Name"].GetComponent<Text>().text = Data.Instance.TableAgent.GetString("People", hero.ToString(),"PeopleName").ToString();
        _gos["FightValueNumber"].GetComponent<Text>().text = Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Battle").ToString();
        _gos["BodyNumber"].GetComponent<Text>().text = Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Body").ToString();
        _gos["HungNumber"].GetComponent<Text>().text = Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Body2").ToString();
        _gos["AttentionNumber"].GetComponent<Text>().text = Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Attention").ToString();
        _gos["EloquenceNumber"].GetComponent<Text>().text = Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Eloquence").ToString();
        _gos["CraftNumber"].GetComponent<Text>().text = Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Craft").ToString();
        _gos["IntelligenceNumber"].GetComponent<Text>().text = Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Intelligence").ToString();
        _gos["MoralityNumber"].GetComponent<Text>().text = Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Morality").ToString();
        _gos["FarmNumber"].GetComponent<Text>().text = Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Farm").ToString();
        _gos["CookNumber"].GetComponent<Text>().text = Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Cook").ToString();
        _gos["CultivationNumber"].GetComponent<Text>().text = Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Cultivation").ToString();
        _gos["FishingNumber"].GetComponent<Text>().text = Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Fishing").ToString();
        _gos["CollectNumber"].GetComponent<Text>().text = Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Collect").ToString();
        _gos["HuntNumber"].GetComponent<Text>().text = Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Hunt").ToString();
        // A failed Charm lookup falls back to showing 3 instead of stopping the rest of the panel
        // from drawing.
        try
        {
            _gos["CharmNumber"].GetComponent<Text>().text = Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Charm").ToString();
        }
        catch
        {
            _gos["CharmNumber"].GetComponent<Text>().text = "3";
        }

        _gos["Hero"].GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Hero/" + Data.Instance.TableAgent.GetString("People", hero.ToString(), "ImageID").ToString());
        _gos["Gender"].GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/iTem/" + Data.Instance.TableAgent.GetString("People", hero.ToString(), "Gender").ToString());

        List<int> OrientationList = new List<int>();
        // The preset's InitOrientation picks which orientation icons appear. A value of 0 gives
        // the opposite of the hero's gender (gender 0 gives icon 1, and any other gender gives 0).
        // A value of 1 gives the gender itself, and 2 gives both icons. Any other value leaves the
        // list empty.
        switch (Data.Instance.TableAgent.GetInt("InitModel", InitModel[CurrentID], "InitOrientation"))
        {
            case 0:
                OrientationList.Add(Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Gender") == 0 ? 1 : 0);
                break;
            case 1:
                OrientationList.Add(Data.Instance.TableAgent.GetInt("People", hero.ToString(), "Gender"));
                break;
            case 2:
                OrientationList.Add(0);
                OrientationList.Add(1);
                break;
        }
        
        BuildMultipleItem(this.Get<Transform>("OrientationBG"), OrientationList, (orientationGO, orientation) =>
        {
            orientationGO.GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>(
                    string.Format("Pic/iTem/{0}", orientation));
        });

        var res = ResourceManager.Instance.Load<GameObject>("Prefabs/UI/PlayerBuff");
        // Clears the previous hero's buff buttons so redraws don't pile up duplicates.
        foreach (Transform t in _gos["BGBuff"].transform)
        {
            Destroy(t.gameObject);
        }

        // Buffs come from the live PeopleData entry with the same PeopleID, not from the table.
        // Each button opens a dialog with that buff's description.
        foreach (var p in Data.Instance.Get<PeopleData>().AllPeople)
        {
            if (p.PeopleID == hero)
            {
                foreach (var buff in p.PeopleBuff.Values)
                {
                    GameObject instance = GameObject.Instantiate(res, _gos["BGBuff"].transform);
                    instance.GetComponentInChildren<Text>().text = buff.Name;
                    instance.GetComponent<Button>().onClick.RemoveAllListeners();
                    instance.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", buff.Description,null,Singleton<Localization>.Instance.GetText("Common_Confirm"),() =>
                        {
                            
                        }));
                    });
                }
            }
        }
        


        // The preset index is advanced before redrawing, so the panel shows the new preset's
        // PeopleID.
        _gos["NextBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["NextBtn"].GetComponent<Button>().onClick.AddListener(() =>
        {
            Next();
            InitPanel(GetPeopleID());
        });
        _gos["PreviousBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["PreviousBtn"].GetComponent<Button>().onClick.AddListener(() =>
        {
            Previous();
            InitPanel(GetPeopleID());
        });

        _gos["NextCarBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["NextCarBtn"].GetComponent<Button>().onClick.AddListener(() =>
        {
            NextCar();
        });
        _gos["PreviousCarBtn"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["PreviousCarBtn"].GetComponent<Button>().onClick.AddListener(() =>
        {
            PreviousCar();
        });

        _gos["Confirm"].GetComponent<Button>().onClick.RemoveAllListeners();
        // Confirm runs before the window closes because it reads the toggles and selection from
        // this window.
        _gos["Confirm"].GetComponent<Button>().onClick.AddListener(() =>
        {
            Confirm();
            MonoSingleton<UIManager>.Instance.Close(this);
        });

        // Builds the starting-resources text, one "Name x count" line per InitGoods entry. The
        // PolPoint and Money lines are added only when their preset cells are not empty strings.
        string text = "";
        foreach (var item in InitGoods("AddResources").Keys)
        {
            text += Data.Instance.TableAgent.GetString("Objects", item.ToString(), "Name") + " x " + InitGoods("AddResources")[item] + "\n";
        }
        var PolPoint = 0;
        if (Data.Instance.TableAgent.GetString("InitModel", InitModel[CurrentID].ToString(), "PolPoint") != "")
        {
            PolPoint = Data.Instance.TableAgent.GetInt("InitModel", InitModel[CurrentID].ToString(), "PolPoint");
            text += Singleton<Localization>.Instance.GetText("Key_PoliPoint") + " x " + PolPoint + "\n";

        }
        var Money = 0;
        if (Data.Instance.TableAgent.GetString("InitModel", InitModel[CurrentID].ToString(), "Money") != "")
        {
            Money = Data.Instance.TableAgent.GetInt("InitModel", InitModel[CurrentID].ToString(), "Money");
            text += Singleton<Localization>.Instance.GetText("Key_CreditPoint") + " x " + Money + "\n";
        }

        _gos["Text3"].GetComponent<Text>().text = text;


        string text2 = "";
        foreach (var item in InitGoods("AddItem").Keys)
        {
            text2 += Data.Instance.TableAgent.GetString("Equip", item.ToString(), "Name") + " x " + InitGoods("AddItem")[item] + "\n";
        }
        _gos["Text4"].GetComponent<Text>().text = text2;
        // FractionFriendly is a list of standings by position, where position i is looked up as
        // row i of the Fraction table for its name. For example, entries "5" and "-2" give
        // "name0:5" and "name1:-2".
        var Fraction = Data.Instance.TableAgent.GetStrings("People", GetPeopleID().ToString(), "FractionFriendly");
        string text3 = "";
        for (int i = 0; i < Fraction.Length; i++)
        {
            text3 += Data.Instance.TableAgent.GetString("Fraction", i.ToString(), "Name") + ":" + Fraction[i] + "\n";
        }
        _gos["Text5"].GetComponent<Text>().text = text3;
        _gos["ChangeMode"].GetComponent<Button>().onClick.RemoveAllListeners();
        // The button's label doubles as the mode state. While it reads the GotoCustom text, a
        // click opens MakeMainCharacter, flips the label and forces self mode on. Otherwise a
        // click closes that window and restores the label.
        _gos["ChangeMode"].GetComponent<Button>().onClick.AddListener(() =>
        {
            if (_gos["ChangeModeText"].GetComponent<Text>().text == Singleton<Localization>.Instance.GetText("ChoosePeopleWindow_GotoCustom"))
            {
                MonoSingleton<UIManager>.Instance.Open("MakeMainCharacter");
                _gos["ChangeModeText"].GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("ChoosePeopleWindow_GotoDefault");
                _gos["SelfModeBtn"].GetComponent<Toggle>().isOn = true;
            }
            else
            {
                MonoSingleton<UIManager>.Instance.Close("MakeMainCharacter");
                _gos["ChangeModeText"].GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("ChoosePeopleWindow_GotoCustom");
            }
            InitPanel(GetPeopleID());
        });

        _gos["SelfModeBtn"].GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        // While the custom-character mode is active, any attempt to turn self mode off is undone
        // at once.
        _gos["SelfModeBtn"].GetComponent<Toggle>().onValueChanged.AddListener((value) =>
        {
            if (_gos["ChangeModeText"].GetComponent<Text>().text ==Singleton<Localization>.Instance.GetText("ChoosePeopleWindow_GotoDefault"))
            {
                _gos["SelfModeBtn"].GetComponent<Toggle>().isOn = true;
                
            }
        });
        // Stays -1 when the People table has no DungeonSpecialSkill column. In that case the skill
        // name and description are replaced by the no-skill texts below.
        int skillId = -1;
        if (Data.Instance.TableAgent.CollectKey2("People").Contains("DungeonSpecialSkill"))
        {
            skillId = Data.Instance.TableAgent.GetInt("People", GetPeopleID().ToString(), "DungeonSpecialSkill");
        }
        _gos["DungeonSkill"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["DungeonSkill"].GetComponent<Button>().onClick.AddListener(() =>
            {
                var skillInfo = Data.Instance.TableAgent.GetString("DungeonSkill", skillId.ToString(), "Description");
                if (skillId == -1)
                {
                    skillInfo = Singleton<Localization>.Instance.GetText("HeroWindow_NoDungeonSkill");
                }
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                    new DialogWindowUI.DialogWindowUIArg("Common_SkillInfo", skillInfo, null, "Common_Confirm", delegate
                    {
                    }));
            });
        
        // The name is looked up first and then overwritten when there is no skill id.
        _gos["DungeonSkillNameText"].GetComponent<Text>().text = Data.Instance.TableAgent.GetString("DungeonSkill",
            skillId.ToString(), "SkillName");
        if (skillId == -1)
        {
            _gos["DungeonSkillNameText"].GetComponent<Text>().text =  Singleton<Localization>.Instance.GetText("Key_NoSkill");
        }

    }

    /// <summary>
    /// Steps forward through the presets, wrapping from the last back to 0. With 3 presets, index 2
    /// becomes 0.
    /// </summary>
    void Next()
    {
        CurrentID++;
        if (CurrentID >= InitModel.Count)
        {
            CurrentID = 0;
        }
    }

    /// <summary>
    /// Steps back through the presets, wrapping from 0 to the last index. With 3 presets, index 0
    /// becomes 2.
    /// </summary>
    void Previous()
    {
        CurrentID--;
        if (CurrentID < 0)
        {
            CurrentID = InitModel.Count - 1;
        }
    }

    /// <summary>
    /// Cycles the vehicle choice forward and refreshes only the car preview; the character panel is
    /// left untouched.
    /// </summary>
    void NextCar()
    {
        CurrentCarID++;
        if (CurrentCarID >= InitCarModel.Count)
        {
            CurrentCarID = 0;
        }
        RefreshPre();
    }
    /// <summary>
    /// Cycles the vehicle choice backward, wrapping from 0 to the last entry, and then refreshes
    /// the preview.
    /// </summary>
    void PreviousCar()
    {
        CurrentCarID--;
        if (CurrentCarID < 0)
        {
            CurrentCarID = InitCarModel.Count - 1;
        }
        RefreshPre();
    }

    /// <summary>
    /// Redraws the car picture and its six stat lines for CurrentCarID. It reads each stat through
    /// CarValue, so every line follows the same column suffix.
    /// </summary>
    void RefreshPre()
    {
        this.Get<Image>("CarImg").sprite = ResourceManager.Instance.Load<Sprite>("Pic/Car/Pre/" + CurrentCarID);
        this.Get<Text>("Text8").text = Singleton<Localization>.Instance.GetText("Key_Durability") + CarValue("Durable") + "\n"
            + Singleton<Localization>.Instance.GetText("Key_Comfort") + CarValue("Comfort") + "\n"
            + Singleton<Localization>.Instance.GetText("Key_CarryCap") + CarValue("Load") + "\n"
            + Singleton<Localization>.Instance.GetText("Key_VehiclePower") + CarValue("EnginePower") + "\n"
            + Singleton<Localization>.Instance.GetText("Key_FuelEco") + CarValue("OilConsumptio") + "\n"
            + Singleton<Localization>.Instance.GetText("Key_PassengerCap") + CarValue("MaxPeople");
    }
    /// <summary>
    /// Reads row Key of the Auto table from the column for the current suffix. For example, with
    /// CurrentCarID 2 the EnginePower line reads column "Value3".
    /// </summary>
    string CarValue(string Key)
    {
        return Data.Instance.TableAgent.GetInt("Auto", Key, "Value" + InitCarModel[CurrentCarID]).ToString();
    }


    /// <summary>
    /// Commits the selection to game data. It moves the preset's person from AllPeople into
    /// NowPeople, sets NowPeople[0] as the leader, and copies the five mode toggles. It then grants
    /// the preset's goods, political points, money and faction standings, and finally sets up the
    /// vehicle.
    /// </summary>
    public void Confirm()
    {
        for (int i = 0; i < Data.Instance.Get<PeopleData>().AllPeople.Count; i++)
        {
            if (Data.Instance.Get<PeopleData>().AllPeople[i].PeopleID == GetPeopleID())
            {
                Data.Instance.Get<PeopleData>().NowPeople.Add(Data.Instance.Get<PeopleData>().AllPeople[i]);
                Data.Instance.Get<PeopleData>().AllPeople.RemoveAt(i);
            }
        }
        // Treats NowPeople[0] as the chosen person, so this relies on NowPeople holding no entries
        // before the loop above added one.
        Data.Instance.Get<PeopleData>().NowPeople[0].Identity = 1;
        Data.Instance.Get<PeopleData>().NowPeople[0].PeopleState = 0;
        Data.Instance.Get<PeopleData>().NowPeople[0].PeopleDrunk = 0;
        Data.Instance.Get<PeopleData>().NowPeople[0].IsYou = this.Get<Toggle>("SelfModeBtn").isOn;
        Data.Instance.Get<MapDatas>().GameModes.MainCharaMode = this.Get<Toggle>("SelfModeBtn").isOn;
        Data.Instance.Get<MapDatas>().GameModes.DestineMode = this.Get<Toggle>("DestineModeBtn").isOn;
        Data.Instance.Get<MapDatas>().GameModes.EasyMode = this.Get<Toggle>("EasyModeBtn").isOn;
        Data.Instance.Get<MapDatas>().GameModes.InfectMode = this.Get<Toggle>("InfectModeBtn").isOn;
        Data.Instance.Get<MapDatas>().GameModes.PayMode = this.Get<Toggle>("PayModeBtn").isOn;
        Data.Instance.Get<PeopleData>().NowPeople[0].SetOrientation(Data.Instance.TableAgent.GetInt("InitModel", InitModel[CurrentID], "InitOrientation"));
        // In self mode the character's _name is taken from the People table's PeopleName for its
        // id.
        if (this.Get<Toggle>("SelfModeBtn").isOn)
        {
            Data.Instance.Get<PeopleData>().NowPeople[0]._name = Data.Instance.TableAgent.GetString("People", Data.Instance.Get<PeopleData>().NowPeople[0].PeopleID.ToString(), "PeopleName");
        }
        // Resources are added to the count of goods the item manager already holds, while
        // equipment goes through AddGoods instead.
        foreach (var item in InitGoods("AddResources").Keys)
        {
            GameMgr.Get<IItemManager>().GetGoods(item).GoodsCout += InitGoods("AddResources")[item];
        }
        foreach (var item in InitGoods("AddItem").Keys)
        {
            GameMgr.Get<IItemManager>().AddGoods(item, InitGoods("AddItem")[item]);
        }
        if (Data.Instance.TableAgent.GetString("InitModel", InitModel[CurrentID].ToString(), "PolPoint") != "")
        {
            var PolPoint = Data.Instance.TableAgent.GetInt("InitModel", InitModel[CurrentID].ToString(), "PolPoint");
            GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint += PolPoint;
        }
        if (Data.Instance.TableAgent.GetString("InitModel", InitModel[CurrentID].ToString(), "Money") != "")
        {
            var Money = Data.Instance.TableAgent.GetInt("InitModel", InitModel[CurrentID].ToString(), "Money");
            Data.Instance.Get<ItemData>().Money += Money;
        }

        var Fraction = Data.Instance.TableAgent.GetStrings("People", GetPeopleID().ToString(), "FractionFriendly");
        // Overwrites faction standings by position, parsing each entry as an integer. Position i
        // of the list maps to faction index i.
        for (int i = 0; i < Fraction.Length; i++)
        {
            GameMgr.Get<IFractionManager>().fractionData().AllFractionFriendly[i] = int.Parse(Fraction[i]);
        }
        // CarType must be set before InitializationAuto so the vehicle is built for the chosen
        // suffix. The scene's AniControl and the map runner are updated afterwards.
        GameMgr.Get<IAutoManager>().GetAuto().CarType = InitCarModel[CurrentCarID];
        GameMgr.Get<IAutoManager>().InitializationAuto();
        FindObjectOfType<AniControl>().InitCarModel(InitCarModel[CurrentCarID]);
        GameMgr.Get<IMapSystem>().UpdateMainRunner();
    }

    /// <summary>
    /// Maps the current preset row to the PeopleID it names, so every lookup about the hero follows
    /// the preset selection.
    /// </summary>
    int GetPeopleID()
    {
        var peopleID = Data.Instance.TableAgent.GetInt("InitModel", InitModel[CurrentID], "PeopleID");
        return peopleID;
    }

    /// <summary>
    /// Parses a preset cell of the form "id_count|id_count" into an id-to-count map, so
    /// "101_5|102_2" gives {101: 5, 102: 2}. A repeated id makes Dictionary.Add throw, and each
    /// pair is read by its first two parts split on '_'.
    /// </summary>
    public Dictionary<int, int> InitGoods(string Key)
    {
        Dictionary<int, int> dic = new Dictionary<int, int>();
        string[] Values = Data.Instance.TableAgent.GetString("InitModel", InitModel[CurrentID].ToString(), Key).Split('|') ?? throw new System.ArgumentNullException("Data.Instance.TableAgent.GetString(\"InitModel\", InitModel[CurrentID].ToString(), Key).Split('|')");
        for (int i = 0; i < Values.Length; i++)
        {
            dic.Add(int.Parse(Values[i].Split('_')[0]), int.Parse(Values[i].Split('_')[1]));
        }
        return dic;
    }
    

    
}
