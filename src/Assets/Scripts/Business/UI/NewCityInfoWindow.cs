/*
 * Shows one city in a window with two tabs, a building list and a job list, along with pop-up
 * panels for one building's jobs, for picking a job's craft and for switching a job to another
 * kind. OnDisplay resolves the city's CityData and SelfCity record. UpdateAll then rebuilds the
 * building list, the job list, the header (prosperity, population, stock, output) and any open
 * building pop-up, in that order. Nearly every label is built from TableAgent rows and
 * Localization keys, and each list is filled by BuildMultipleItem with one callback per entry.
 * Buttons inside list entries call ISelfCityManager to upgrade a building, change a job's craft or
 * kind, or open other windows, and their callbacks refresh the lists. The state shared between
 * calls is the three fields below, so OnDisplay has to run before any refresh; an UpdateCityInfo
 * message also triggers UpdateAll, and the window closes itself while SCBattleWindow is open.
 */
using App.Common;
using DG.Tweening;
using IxraTor.Core;
using IxraTor.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CityJob;

/// <summary>
/// Derives from UIBase; OnDisplay below overrides the base entry point and calls it first.
/// </summary>
public class NewCityInfoWindow : UIBase
{
    /// <summary>
    /// The city's job and output record from ISelfCityManager. It is read by both list builders, by
    /// the pop-up and by the craft panel, and it is set only in OnDisplay.
    /// </summary>
    SelfCity selfCity;
    /// <summary>
    /// The city from ICityManager. It supplies CityId, CityName and BaseCommand, the list of
    /// building keys that drives the building list and the job list.
    /// </summary>
    CityData cityData;

    /// <summary>
    /// Building key whose job pop-up was last opened through OpenTempJobs. It stays null until
    /// then, which makes UpdateTempJobs return at once when UpdateAll passes it. Closing the pop-up
    /// does not clear it.
    /// </summary>
    string currentBuild;
    #region 生命周期
    /// <summary>
    /// Runs once per window instance. CollectObject is called before any of the Get and _gos
    /// lookups below; then the buttons are wired and the starting tab state is set.
    /// </summary>
    void Awake()
    {
        CollectObject();
        Get<Button>("Close").onClick.AddListener(() => MonoSingleton<UIManager>.Instance.Close(this));
        // The selected tab is tinted 60% grey and the other reset to white, and only the matching
        // list stays active; the SwitchJobs handler below mirrors this with the roles swapped.
        Get<Button>("SwitchBuilding").onClick.AddListener(() =>
        {
            Get<Image>("SwitchBuilding").color = new Color(0.6f, 0.6f, 0.6f, 1);
            Get<Image>("SwitchJobs").color = new Color(1, 1, 1, 1);
            Get<Transform>("BuildingList").gameObject.SetActive(true);
            Get<Transform>("JobList").gameObject.SetActive(false);
        });

        Get<Button>("SwitchJobs").onClick.AddListener(() =>
        {
            Get<Image>("SwitchJobs").color = new Color(0.6f, 0.6f, 0.6f, 1);
            Get<Image>("SwitchBuilding").color = new Color(1, 1, 1, 1);
            Get<Transform>("JobList").gameObject.SetActive(true);
            Get<Transform>("BuildingList").gameObject.SetActive(false);
        });

        // Opens the exchange window with 2 as the second argument to Open, the same value this
        // class passes when it opens other secondary windows.
        Get<Button>("ButtonExchange").onClick.AddListener(() => MonoSingleton<UIManager>.Instance.Open("StoreExchangeWindow", 2));

        // Starting state: the building tab is selected, as if SwitchBuilding had been clicked, and
        // all three pop-up panels (building jobs, craft choice, job change) start hidden.
        Get<Image>("SwitchBuilding").color = new Color(0.6f, 0.6f, 0.6f, 1);
        Get<Image>("SwitchJobs").color = new Color(1, 1, 1, 1);
        Get<Transform>("BuildingList").gameObject.SetActive(true);
        Get<Transform>("JobList").gameObject.SetActive(false);
        Get<Transform>("TempJobs").gameObject.SetActive(false);
        Get<Transform>("SelectCraftPanel").gameObject.SetActive(false);
        Get<Transform>("ChangeJobPanel").gameObject.SetActive(false);
        // Any UpdateCityInfo message sent through MessageManager rebuilds the whole window, so
        // changes made elsewhere, such as in ChangeCityPeopleWindow, show up here without a
        // reopen.
        Singleton<MessageManager>.Instance.Get<UIMsg>(true).RegisterHandler(UIMsg.UpdateCityInfo, (s, a) =>
        {
            UpdateAll();
        });
    }

    /// <summary>
    /// Polls every frame. The window closes itself as soon as the UI manager reports an
    /// SCBattleWindow, so the two are not shown together.
    /// </summary>
    private void Update()
    {
        if (MonoSingleton<UIManager>.Instance.GetUI("SCBattleWindow"))
        {
            MonoSingleton<UIManager>.Instance.Close(this);
        }
    }

    /// <summary>
    /// Resolves which city to show and then rebuilds everything. UpdateAll depends on cityData and
    /// selfCity being set here first.
    /// </summary>
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        // A string argument has the form "A_B": part [1] goes where the else branch passes CityId
        // and part [0] where it passes CurrentMap. For example, "3_12" looks up city 12 on map 3.
        // A missing underscore or a non-numeric part throws before anything is shown.
        if (args is string cityId)
        {
            GameMgr.Get<ICityManager>().FindCity(int.Parse(cityId.Split('_')[1]), int.Parse(cityId.Split('_')[0]), out cityData);
            selfCity = GameMgr.Get<ISelfCityManager>().GetCityData(int.Parse(cityId.Split('_')[1]), int.Parse(cityId.Split('_')[0]));
        }
        else
        {
            // Without a string argument, the city is the manager's current one, and its SelfCity
            // record is looked up on the current map.
            GameMgr.Get<ICityManager>().TryGetCurrent(out cityData);
            selfCity = GameMgr.Get<ISelfCityManager>().GetCityData(cityData.CityId, MonoSingleton<Data>.Instance.CurrentMap);
        }
        // The first full build happens here rather than in Awake because Awake runs before any
        // city is known.
        UpdateAll();
    }
    #endregion
    #region 内部方法
    /// <summary>
    ///  更新城市信息
    /// </summary>
    void UpdataCityInfo()
    {
        // Fills the header with the name, prosperity, population, next trade time and stock
        // summary, and then two row lists: the goods held in the city store and the city's
        // outputs.
        string name = cityData.CityName;

        // The PayHint object is shown or hidden according to the PayMode flag of the "Default"
        // MapDatas entry, independent of the city shown.
        _gos["PayHint"].SetActive(MonoSingleton<Data>.Instance.Get<MapDatas>("Default").GameModes.PayMode);
        Get<Text>("CityName").text = name;
        Get<Text>("CityProsperity").text = Localization.Instance.GetText("NewCityInfoWindowScript_Prosperity") + GameMgr.Get<ISelfCityManager>().GetCityProsperity(cityData.CityId);
        // Population is shown as current/max for the current map, for example a label followed by
        // "12/20".
        Get<Text>("CityPeople").text = Localization.Instance.GetText("NewCityInfoWindowScript_CityPeople") + GameMgr.Get<ISelfCityManager>().GetCityPeopleCurrentCount(cityData.CityId, MonoSingleton<Data>.Instance.CurrentMap) + "/" + GameMgr.Get<ISelfCityManager>().GetCityMaxPeople(cityData.CityId, MonoSingleton<Data>.Instance.CurrentMap);
        Get<Text>("CityTrade").text = Localization.Instance.Format("NewCityInfoWindowScript_NextTradeTime", new string[] {GameMgr.Get<ISelfCityManager>().NextOutputTime().ToString()});
        Get<Text>("CargoSituation").text = Localization.Instance.GetText("NewCityInfoWindowScript_Stock")+ GameMgr.Get<ISelfCityManager>().CargoSituation(cityData.CityId);
        // This overload is called without a map argument, unlike the one in BuildBuildingList. The
        // store's items feed the cargo rows below.
        GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(cityData.CityId, out GoodsStore goodsStore);

        
        // Each stored item becomes one row, formatted by its ToString with the "Objects" table.
        List <string> allCargoList = new List<string>();

        foreach (var item in goodsStore.storeData.items)
        {
            allCargoList.Add(item.ToString("Objects"));
        }

        // An empty store still shows one row with the localized "none" text, so the cargo list
        // never renders blank.
        if (allCargoList.Count == 0)
        {
            allCargoList.Add(Localization.Instance.GetText("Key_None"));
        }

        BuildMultipleItem(Get<Transform>("AllCargoItem"), allCargoList, (go, str) =>
        {
            go.transform.Find("Text").GetComponent<Text>().text = str;
        });

        // The output text is split on the localized comma, and each piece becomes one row; "A,B"
        // gives two rows. StringSplitOptions.None keeps empty pieces, so an empty output text
        // yields a single empty row.
        BuildMultipleItem(Get<Transform>("AllOutputItem"), selfCity.GetOutputText("Objects").Split(new string[] { Localization.Instance.GetText("Common_Comma") }, StringSplitOptions.None), (go, str) =>
        {
            go.transform.Find("Text").GetComponent<Text>().text = str;
        });
    }

    /// <summary>
    /// Full refresh, run in this order: building list, job list, header, then the building pop-up
    /// for currentBuild. The last step does nothing until OpenTempJobs has set a building.
    /// Upgrades, craft changes and staffing changes all end up here.
    /// </summary>
    public void UpdateAll()
    {
        BuildBuildingList();
        BuildJobsList();
        UpdataCityInfo();
        UpdateTempJobs(currentBuild);
    }

    /// <summary>
    /// 创建建筑列表
    /// </summary>
    void BuildBuildingList()
    {

        // Looks up the store for the current map. The "own" label shows item 1009 counted twice
        // over: the IItemManager goods count plus the store count. For example, 5 + 7 shows 12,
        // and that same sum is what each building's UpgradeNeed is compared against.
        GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(cityData.CityId, MonoSingleton<Data>.Instance.CurrentMap, out GoodsStore store);
        Get<Text>("MaterialOwn").text = Localization.Instance.GetText("NewCityInfoWindowScript_ConstructionHave") + (GameMgr.Get<IItemManager>().GetGoods(1009).GoodsCout + store.storeData.GetItemCount(1009));

        // Builds one entry per key in BaseCommand. Keys have the form "Type_Level", for example
        // "Warehouse_2". The whole key selects the SelfCity row, and Split('_')[1] gives the level
        // shown.
        BuildMultipleItem(Get<Transform>("BuildingListItems"), cityData.BaseCommand, (go, build) =>
        {
            // An UpgradeNeed of 0 marks a building at its top level. In that case the next-level
            // line is hidden and the upgrade text becomes the max-grade message instead of the
            // requirements.
            int UpgradeNeed = MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCity", build, "UpGradeNeed");
            go.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Map/CityOwnTexture/" + MonoSingleton<Data>.Instance.TableAgent.GetString("SelfCity", build, "Image"));
            go.transform.Find("BuildingName").GetComponent<Text>().text = "[" + MonoSingleton<Data>.Instance.TableAgent.GetString("SelfCity", build, "Name") + "]";
            go.transform.Find("BuildingLevel").GetComponent<Text>().text = Localization.Instance.Format("Key_Level",new string[] {build.Split('_')[1]});
            go.transform.Find("BuildingProsperity").GetComponent<Text>().text = Localization.Instance.GetText("NewCityInfoWindowScript_Prosperity") + MonoSingleton<Data>.Instance.TableAgent.GetString("SelfCity", build, "Prosperity") ; 
            if (UpgradeNeed != 0)
            {
                // The next level's prosperity comes from the row built as Type_(Level+1); for
                // example, "Warehouse_2" reads row "Warehouse_3".
                go.transform.Find("BuildingNextLevel").GetComponent<Text>().text = Localization.Instance.GetText("NewCityInfoWindowScript_NextGrade") + MonoSingleton<Data>.Instance.TableAgent.GetString("SelfCity", build.Split('_')[0]+"_"+(int.Parse(build.Split('_')[1]) + 1), "Prosperity");
            }
            else
            {
                go.transform.Find("BuildingNextLevel").gameObject.SetActive(false);
            }

            // The middle text depends on the building type. Defences show wall health, Warehouse
            // shows storage capacity, and every other type shows the jobs it provides. All three
            // share the same upgrade-requirement layout.
            string Text = "";
            switch (build.Split('_')[0])
            {
                case "Defences":
                    // The current wall value is read live from selfCity.GetCityHealth, not from
                    // the table.
                    Text = Localization.Instance.Format("NewCityInfoWindowScript_NowEffectWall", new string[] { selfCity.GetCityHealth().ToString() });
                    if (UpgradeNeed == 0)
                    {
                        go.transform.Find("Jobs").GetComponent<Text>().text = Text;
                        Text = Localization.Instance.GetText("NewCityInfoWindowScript_BuildingMaxGrade");
                        go.transform.Find("GameObject/UpgradeNeed").GetComponent<Text>().text = Text;
                    }
                    else
                    {
                        // The next-level wall value is the Base table's SelfCityHealthMul value,
                        // shown as-is with no arithmetic applied.
                        Text = Text + Localization.Instance.Format("NewCityInfoWindowScript_NextEffectWall", new string[] { MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "SelfCityHealthMul", "Value").ToString() });
                        go.transform.Find("Jobs").GetComponent<Text>().text = Text;
                        // The material line is wrapped in #FF4F4A color markup only when the need
                        // exceeds the combined holdings. An equal amount counts as enough: a need
                        // of 12 with 12 held stays uncolored.
                        if (UpgradeNeed > (GameMgr.Get<IItemManager>().GetGoods(1009).GoodsCout + store.storeData.GetItemCount(1009)))
                        {
                            Text = Localization.Instance.GetText("NewCityInfoWindowScript_UpgradeNeed") + "\n<color=#FF4F4A>" + Localization.Instance.GetText("NewCityInfoWindowScript_ConstructionMaterial") + UpgradeNeed + "</color>";
                        }
                        else
                        {
                            Text = Localization.Instance.GetText("NewCityInfoWindowScript_UpgradeNeed") + "\n" + Localization.Instance.GetText("NewCityInfoWindowScript_ConstructionMaterial") + UpgradeNeed.ToString();
                        }
                        // The prosperity requirement is appended after a localized comma. It is
                        // compared as an int against current prosperity but displayed as the raw
                        // table string, and it turns red only when it is strictly greater.
                        if (MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCity", build, "UpgradeProsperityNeed") > GameMgr.Get<ISelfCityManager>().GetCityProsperity(cityData.CityId))
                        {
                            Text = Text + Localization.Instance.GetText("Common_Comma") + "<color=#FF4F4A>" + Localization.Instance.GetText("NewCityInfoWindowScript_Prosperity") + MonoSingleton<Data>.Instance.TableAgent.GetString("SelfCity", build, "UpgradeProsperityNeed") + "</color>";
                        }
                        else
                        {
                            Text = Text + Localization.Instance.GetText("Common_Comma")+ Localization.Instance.GetText("NewCityInfoWindowScript_Prosperity") + MonoSingleton<Data>.Instance.TableAgent.GetString("SelfCity", build, "UpgradeProsperityNeed");
                        }
                        go.transform.Find("GameObject/UpgradeNeed").GetComponent<Text>().text = Text;
                    }
                    // The question button opens an informational dialog; its confirm callback
                    // returns without doing anything.
                    Utils.SetListener(go.transform.Find("Question").GetComponent<Button>().onClick,()=>
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("NewCityInfoWindowScript_JobProvide"), null, "Common_Confirm", () =>
                        {
                            return;
                        }));
                    });
                    break;

                case "Warehouse":
                    // Capacity comes from a CargoUpgrade row keyed by the level alone.
                    // "Warehouse_2" reads row "2", and the next-level text below reads row "3".
                    Text = Localization.Instance.Format("NewCityInfoWindowScript_NowEffectStock",new string[] {MonoSingleton<Data>.Instance.TableAgent.GetInt("CargoUpgrade", build.Split('_')[1], "Capacity").ToString()});
                    if (UpgradeNeed == 0)
                    {
                        go.transform.Find("Jobs").GetComponent<Text>().text = Text;
                        Text = Localization.Instance.GetText("NewCityInfoWindowScript_BuildingMaxGrade");
                        go.transform.Find("GameObject/UpgradeNeed").GetComponent<Text>().text = Text;
                    }
                    else
                    {
                        Text = Text + Localization.Instance.Format("NewCityInfoWindowScript_NextEffectStock", new string[] { MonoSingleton<Data>.Instance.TableAgent.GetInt("CargoUpgrade", (int.Parse(build.Split('_')[1]) + 1).ToString(), "Capacity").ToString() });
                        go.transform.Find("Jobs").GetComponent<Text>().text = Text;
                        if (UpgradeNeed > (GameMgr.Get<IItemManager>().GetGoods(1009).GoodsCout + store.storeData.GetItemCount(1009)))
                        {
                            Text = Localization.Instance.GetText("NewCityInfoWindowScript_UpgradeNeed") + "\n<color=#FF4F4A>" + Localization.Instance.GetText("NewCityInfoWindowScript_ConstructionMaterial") + UpgradeNeed + "</color>";
                        }
                        else
                        {
                            Text = Localization.Instance.GetText("NewCityInfoWindowScript_UpgradeNeed") + "\n" + Localization.Instance.GetText("NewCityInfoWindowScript_ConstructionMaterial") + UpgradeNeed.ToString();
                        }
                        if (MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCity", build, "UpgradeProsperityNeed") > GameMgr.Get<ISelfCityManager>().GetCityProsperity(cityData.CityId))
                        {
                            Text = Text + Localization.Instance.GetText("Common_Comma") + "<color=#FF4F4A>" + Localization.Instance.GetText("NewCityInfoWindowScript_Prosperity") + MonoSingleton<Data>.Instance.TableAgent.GetString("SelfCity", build, "UpgradeProsperityNeed") + "</color>";
                        }
                        else
                        {
                            Text = Text + Localization.Instance.GetText("Common_Comma") + Localization.Instance.GetText("NewCityInfoWindowScript_Prosperity") + MonoSingleton<Data>.Instance.TableAgent.GetString("SelfCity", build, "UpgradeProsperityNeed");
                        }
                        go.transform.Find("GameObject/UpgradeNeed").GetComponent<Text>().text = Text;
                    }
                    Utils.SetListener(go.transform.Find("Question").GetComponent<Button>().onClick, () =>
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("NewCityInfoWindowScript_StockDiscription"), null, "Common_Confirm", () =>
                        {
                            return;
                        }));
                    });
                    break;

                default:
                    // Other building types list their current job slots through GetCurrentJobs,
                    // for example "Name x2".
                    Text = Localization.Instance.Format("NewCityInfoWindowScript_NowJob", new string[] { GetCurrentJobs(build) });
                    // When the building has slots, a filled/total count is appended, where a slot
                    // counts as filled when it has a person. For example, two staffed slots out of
                    // three add "(2/3)".
                    if (selfCity.CityJobs[build].Count > 0)
                    {
                        int cout = 0;
                        foreach (var item in selfCity.CityJobs[build])
                        {
                            if (item.personal != null)
                                cout++;
                        }
                        Text = Text + $"<color=#E3DE42>({cout}/{ selfCity.CityJobs[build].Count})</color>";
                    }
                    if (UpgradeNeed == 0)
                    {
                        go.transform.Find("Jobs").GetComponent<Text>().text = Text;
                        Text = Localization.Instance.GetText("NewCityInfoWindowScript_BuildingMaxGrade");
                        go.transform.Find("GameObject/UpgradeNeed").GetComponent<Text>().text = Text;
                    }
                    else
                    {
                        // The extra-jobs text comes from GetNextJobs, which reads the Jobs column
                        // of this same build row.
                        Text = Text + Localization.Instance.Format("NewCityInfoWindowScript_NextGradeProvideExtraJob", new string[] { GetNextJobs(build) });
                        go.transform.Find("Jobs").GetComponent<Text>().text = Text;
                        if (UpgradeNeed > (GameMgr.Get<IItemManager>().GetGoods(1009).GoodsCout + store.storeData.GetItemCount(1009)))
                        {
                            Text = Localization.Instance.GetText("NewCityInfoWindowScript_UpgradeNeed") + "\n<color=#FF4F4A>" + Localization.Instance.GetText("NewCityInfoWindowScript_ConstructionMaterial") + UpgradeNeed + "</color>";
                        }
                        else
                        {
                            Text = Localization.Instance.GetText("NewCityInfoWindowScript_UpgradeNeed") + "\n" + Localization.Instance.GetText("NewCityInfoWindowScript_ConstructionMaterial") + UpgradeNeed.ToString();
                        }
                        if (MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCity", build, "UpgradeProsperityNeed") > GameMgr.Get<ISelfCityManager>().GetCityProsperity(cityData.CityId))
                        {
                            Text = Text + Localization.Instance.GetText("Common_Comma") + "<color=#FF4F4A>" + Localization.Instance.GetText("NewCityInfoWindowScript_Prosperity") + MonoSingleton<Data>.Instance.TableAgent.GetString("SelfCity", build, "UpgradeProsperityNeed") + "</color>";
                        }
                        else
                        {
                            Text = Text + Localization.Instance.GetText("Common_Comma") + Localization.Instance.GetText("NewCityInfoWindowScript_Prosperity") + MonoSingleton<Data>.Instance.TableAgent.GetString("SelfCity", build, "UpgradeProsperityNeed");
                        }
                        go.transform.Find("GameObject/UpgradeNeed").GetComponent<Text>().text = Text;
                    }
                    // This question dialog lists every job kind the building type can offer across
                    // all its levels, with one line per craft of each kind.
                    Utils.SetListener(go.transform.Find("Question").GetComponent<Button>().onClick, () =>
                    {
                        // Text is the variable shared with the entry-building code above, and at
                        // click time it still holds the last upgrade text. Clearing it here stops
                        // that text from leaking into the dialog.
                        Text = "";
                        HashSet<string> jobs = new HashSet<string>();
                        string jobType = build.Split('_')[0];
                        // Walks levels upward from 0 and stops at the first row key missing from
                        // SelfCity. With rows Type_0, Type_1 and Type_3, only levels 0 and 1 are
                        // read.
                        for (int i = 0; ; i++)
                        {
                            string str = jobType + "_" + i;
                            if (!MonoSingleton<Data>.Instance.TableAgent.CollectKey1("SelfCity").Contains(str)) break;

                            foreach (var job in MonoSingleton<Data>.Instance.TableAgent.GetStrings("SelfCity",str, "Jobs"))
                            {
                                if (!string.IsNullOrEmpty(job))
                                {
                                    // Job entries may carry a "_count" suffix, and only the kind
                                    // before it is kept. The HashSet merges duplicates, so
                                    // "Kind_2" and "Kind" add one entry.
                                    jobs.Add(job.Split('_')[0]);
                                }
                            }
                        }

                        // For each kind, the dialog shows its name and then one line per craft id
                        // in the Jobs Craft column. A throwaway CityJob has its craftId set to
                        // each id in turn so that its ToString describes that craft.
                        foreach (var job in jobs)
                        {
                            Text += MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job, "Name")+"\n";
                            CityJob cityJob = new CityJob(job);
                            foreach (var cID in MonoSingleton<Data>.Instance.TableAgent.GetStrings("Jobs", job, "Craft"))
                            {
                                cityJob.craftId = int.Parse(cID);
                                Text = Text + cityJob.ToString() + "\n";
                            }
                        }
                        // If no kind was found, the dialog body shows the localized "none" text
                        // after its heading.
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("NewCityInfoWindowScript_TheConstructionCanProvideTheseLine") + (string.IsNullOrEmpty(Text)? Localization.Instance.GetText("Key_None") : Text), null, "Common_Confirm", () =>
                        {
                            return;
                        }));
                    });
                    break;
            }

            // The level-up button passes the city, the current map and the full build key to
            // UpgradeBuilding. It then rebuilds everything, because level, prosperity and holdings
            // can all change.
            Utils.SetListener(go.transform.Find("GameObject/ButtonLvlUp").GetComponent<Button>().onClick, () =>
            {
                GameMgr.Get<ISelfCityManager>().UpgradeBuilding(cityData.CityId, MonoSingleton<Data>.Instance.CurrentMap, build);
                UpdateAll();
            });

            // The job-info button is visible only when the building has at least one job slot.
            // This indexer expects every BaseCommand key to have a CityJobs entry.
            List<CityJob> jobs = selfCity.CityJobs[build];
            go.transform.Find("JobInfoBtn").gameObject.SetActive(jobs.Count!=0);

            Utils.SetListener(go.transform.Find("JobInfoBtn").GetComponent<Button>().onClick, () =>
            {
                OpenTempJobs(build);
            });
        });
    }

    /// <summary>
    /// 创建居住地列表
    /// </summary>
    void BuildJobsList()
    {
        // Flattens the job slots of every building in BaseCommand order. A building without a
        // CityJobs entry adds nothing, so the list order follows building order and then slot
        // order.
        List<CityJob> allJobs = new List<CityJob>();
        foreach (var build in cityData.BaseCommand)
        {
            if (selfCity.CityJobs.ContainsKey(build))
                foreach (var job in selfCity.CityJobs[build])
                {
                    allJobs.Add(job);
                }
        }
        // Each job entry shows its title, its production status, its craft routine, a layout
        // specific to its kind, an alert, its ability requirement and its assigned person.
        BuildMultipleItem(Get<Transform>("JobListItems"), allJobs, (child, job) =>
        {
            child.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Map/CityOwnTexture/Job/" + MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "Image"));
            // noCargo uses StockInfo's < operator between the store and the job's default raw
            // material. noMaterial is set when any needed item id is absent from the city's
            // combined output, which picks the wording of the alert further down.
            GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(cityData.CityId, out GoodsStore store);
            StockInfo need = job.GetRawMaterial();
            StockInfo output = selfCity.GetAllOutput();
            bool noCargo = store.storeData < need;


            bool noMaterial = false;
            foreach (var item in need.items)
            {
                if (!output.HasItem(item.ID))
                    noMaterial = true;
            }

            string title = "";
            // The title wraps the job's display name in the localized left and right brackets.
            title += (Localization.Instance.GetText("Commom_LeftBracket") + MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "Name") + Localization.Instance.GetText("Commom_RightBracket"));
            child.transform.Find("JobTitle").GetComponent<Text>().text = title;

            string text = "";

            // A status line appears only for a staffed job with a craft chosen, since a craftId of
            // -1 is treated as no craft. The line either says production is blocked or gives the
            // time left: nextOutputTime minus the game timer's now, formatted as a duration.
            if (job.personal != null && job.craftId != -1)
            {
                if (noCargo)
                {
                    text = Localization.Instance.GetText("NewCityInfoWindowScript_CantProduce");
                }
                else
                {
                    text = text + Localization.Instance.Format("NewCityInfoWindowScript_NextProduceTime", new string[] {(job.nextOutputTime - GameMgr.Get<IGameTimer>().GetNow()).ToDurationString() });
                }
            }


            // With no status text, the Title/Text object is hidden rather than left empty.
            if (text == "")
            {
                child.transform.Find("Title/Text").gameObject.SetActive(false);
            }
            else
            {
                child.transform.Find("Title/Text").gameObject.SetActive(true);
                child.transform.Find("Title/Text").GetComponent<Text>().text = text;
            }

            // The Change button appears only when the Jobs Change column has a real entry. Both an
            // empty array and a single empty string count as none, the same test OpenChangeJob
            // repeats.
            string[] crafts = MonoSingleton<Data>.Instance.TableAgent.GetStrings("Jobs", job.jobName, "Change");
            if (crafts.Length == 0 || (crafts.Length == 1 && string.IsNullOrEmpty(crafts[0])))
            {
                child.transform.Find("Title/Change").gameObject.SetActive(false);
            }
            else
            {
                child.transform.Find("Title/Change").gameObject.SetActive(true);
                Utils.SetListener(child.transform.Find("Title/Change").GetComponent<Button>().onClick, () =>
                {
                    OpenChangeJob(job);
                });
            }

            // Both routine buttons call OpenRoutine without a build, so a craft change made there
            // refreshes this job list rather than the pop-up.
            Utils.SetListener(child.transform.Find("Layout/Current/Button").GetComponent<Button>().onClick, () =>
            {
                OpenRoutine(job);
            });

            Utils.SetListener(child.transform.Find("Layout/Routine").GetComponent<Button>().onClick, () =>
            {
                OpenRoutine(job);
            });

            //设置crafts的文字描述
            int index = 0;
            // data2 is a token list for the routine row. An "id_count" token renders as an icon
            // with a name and amount, and any other token renders as plain text. Inputs are joined
            // with "+", the last "+" becomes ">>", and index remembers that slot. Outputs follow
            // the same pattern, with their last "+" replaced by the craft time. For example,
            // inputs {7:2, 9:1} and output {4:1} give ["7_2","+","9_1",">>","4_1",time] with index
            // 3.
            List<string> data2 = new List<string>();
            if (job.craftId != -1)
            {
                need = job.GetRawMaterial(job.craftId);
                // A craft with no inputs starts with a plain "produce" word instead. index stays
                // 0, so no token is colored as an input.
                if (need.items.Count == 0)
                {
                    data2.Add(Localization.Instance.GetText("NewCityInfoWindowScript_Produce"));
                }
                else
                {
                    foreach (var item in need.items)
                    {
                        data2.Add(item.ID + "_" + item.GoodsCout);
                        data2.Add("+");
                    }
                    index = data2.Count - 1;
                    data2[data2.Count - 1] = ">>";
                }

                output = job.GetOutput(false, job.craftId);
                foreach (var item in output.items)
                {
                    data2.Add(item.ID + "_" + item.GoodsCout);
                    data2.Add("+");
                }
                // The craft time comes from the SelfCityCraft Time column, read as minutes and
                // shown as a duration.
                data2[data2.Count - 1] = string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_ProduceTime"),GameDateTime.ByMinutes(MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCityCraft", job.craftId.ToString(), "Time")).ToDurationString());
            }
            else
            {
                // With no craft chosen, the routine shows only a small "none" text.
                data2.Add("<size=12>" + Localization.Instance.GetText("Key_None") + "</size>");
            }
            BuildMultipleItem(child.transform.Find("Layout/Routine/Item"), data2, (child2, str) =>
            {
                // Splitting on '_' separates item tokens (two parts) from text tokens (one part).
                // Tokens with any other part count change no child visibility.
                string[] strings = str.Split('_');

                if (strings.Length == 1)
                {
                    child2.transform.Find("Image").gameObject.SetActive(false);
                    child2.transform.Find("ItemInfo").gameObject.SetActive(false);
                    child2.transform.Find("Text").gameObject.SetActive(true);
                    child2.transform.Find("Text").GetComponent<Text>().text = strings[0];
                }
                else if (strings.Length == 2)
                {
                    child2.transform.Find("Image").gameObject.SetActive(true);
                    child2.transform.Find("ItemInfo").gameObject.SetActive(true);
                    child2.transform.Find("Text").gameObject.SetActive(false);
                    
                    child2.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + strings[0]);
                    child2.transform.Find("ItemInfo").GetComponent<Text>().text = MonoSingleton<Data>.Instance.TableAgent.GetString("Objects", strings[0], "Name") + ":" + strings[1];
                    // Tokens before index are inputs. An input is white when the store holds the
                    // amount, yellow when the city produces that id itself, and red otherwise. The
                    // two Color values equal the #E3DE42 and #FF4F4A markup colors used in this
                    // class. Outputs stay white.
                    if (data2.IndexOf(str) < index)
                    {
                        if (store.storeData.HasItem(int.Parse(strings[0]), int.Parse(strings[1])))
                        {
                            child2.transform.Find("ItemInfo").GetComponent<Text>().color = new Color(1,1,1);
                        }
                        else if (selfCity.GetAllOutput().HasItem(int.Parse(strings[0])))
                        {
                            child2.transform.Find("ItemInfo").GetComponent<Text>().color = new Color(0.8901961f, 0.8705882f, 0.2588235f);
                        }
                        else
                        {
                            child2.transform.Find("ItemInfo").GetComponent<Text>().color = new Color(1, 0.3098039f, 0.2901961f);
                        }
                    }
                    else
                    {
                        child2.transform.Find("ItemInfo").GetComponent<Text>().color = new Color(1,1,1);
                    }
                }
            });

            // Defence and Repair jobs replace the routine Layout with DefenceLayout and a one-line
            // status. Every other job keeps the routine Layout.
            switch (job.jobName)
            {
                case "Defence":
                    {
                        child.transform.Find("Layout").gameObject.SetActive(false);
                        child.transform.Find("DefenceLayout").gameObject.SetActive(true);
                        string abilityString = "";
                        if (job.personal == null)
                        {
                            abilityString = Localization.Instance.GetText("NewCityInfoWindowScript_NoPeopleIn");
                        }
                        else
                        {
                            // The warnings add up: a nonzero PeopleState, a missing "Gun"
                            // equipment key and a missing "HandFight" key each append their own
                            // text. Only when none apply is the all-good text shown.
                            if (job.personal.PeopleState != 0)
                            {
                                abilityString += Localization.Instance.GetText("NewCityInfoWindowScript_PeopleHurt");
                            }
                            if (!job.personal.Equip.ContainsKey("Gun"))
                            {
                                abilityString += Localization.Instance.GetText("NewCityInfoWindowScript_NoGun");
                            }
                            if (!job.personal.Equip.ContainsKey("HandFight"))
                            {
                                abilityString += Localization.Instance.GetText("NewCityInfoWindowScript_NoCombatWeapon");
                            }
                            if (string.IsNullOrEmpty(abilityString))
                            {
                                abilityString = Localization.Instance.GetText("NewCityInfoWindowScript_PeopleGood");
                            }
                        }
                        child.transform.Find("DefenceLayout/Text").GetComponent<Text>().text = abilityString;
                    }
                    break;
                case "Repair":
                    {
                        child.transform.Find("Layout").gameObject.SetActive(false);
                        child.transform.Find("DefenceLayout").gameObject.SetActive(true);
                        string abilityString = "";
                        if (job.personal == null)
                        {
                            // An unstaffed Repair job shows the Base RepairJob value as its
                            // potential.
                            abilityString = string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_NoPeopleForRangedDefense"), MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "RepairJob", "Value"));
                        }
                        else
                        {

                            if (job.personal.PeopleState != 0)
                            {
                                abilityString += Localization.Instance.GetText("NewCityInfoWindowScript_PeopleHurt");
                            }
                            if (string.IsNullOrEmpty(abilityString))//人员单位*(1-属性*0.05)
                            {
                                // A staffed, unhurt Repair job shows the RepairJob value times
                                // GetOutputRate, rounded to an int. The person's stat is read by
                                // reflection from the property named in the Jobs NeedStatus
                                // column, so a missing property or a non-int value throws here.
                                abilityString = string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_PeopleFineRangedDenfenseUp1"), Mathf.RoundToInt(MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "RepairJob", "Value") * GetOutputRate(MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", "Repair", "NeedStatusNum"),
                                (int)job.personal.GetType().GetProperty(MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", "Repair", "NeedStatus")).GetValue(job.personal))));
                            }
                        }
                        child.transform.Find("DefenceLayout/Text").GetComponent<Text>().text = abilityString;
                    }
                    break;
                default:
                    child.transform.Find("Layout").gameObject.SetActive(true);
                    child.transform.Find("DefenceLayout").gameObject.SetActive(false);
                    break;
            }
            // The alert shows only for a staffed job whose store comparison reports missing cargo.
            // noMaterial then decides whether the text also says the city cannot produce the
            // missing input.
            Text text2 = child.transform.Find("Layout/Alert").GetComponent<Text>();
            text2.gameObject.SetActive(true);
            if (noCargo && job.personal != null)
            {
                if (noMaterial)
                {
                    text2.text = Localization.Instance.GetText("NewCityInfoWindowScript_NoMaterialInStockAndProduce");
                }
                else
                {
                    text2.text = Localization.Instance.GetText("NewCityInfoWindowScript_NoMaterialInStock");
                }
            }
            else
            {
                text2.gameObject.SetActive(false);
            }

            // Builds the ability text by job kind. Repair shows requirement, actual stat and
            // effect, then a low suffix when the stat is below the requirement and a high suffix
            // when above. For example, with a requirement of 5, a stat of 3 gives the low suffix,
            // 7 the high suffix and 5 neither.
            text = "";
            switch (job.jobName)
            {
                case "Repair":
                    if (job.personal != null)
                    {
                        string item = job.GetOutput(true).ToString("Objects");
                        int needStatusNum = MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", job.jobName, "NeedStatusNum");
                        int needStatus = (int)job.personal.GetType().GetProperty(MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatus")).GetValue(job.personal);
                        text += string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_BuffNeed"),
                         MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription"), needStatusNum,
                         MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription") + " " + needStatus,
                         Mathf.RoundToInt(MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "RepairJob", "Value") * GetOutputRate(MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", "Repair", "NeedStatusNum"), (int)job.personal.GetType().GetProperty(MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", "Repair", "NeedStatus")).GetValue(job.personal))));
                        if (needStatusNum > needStatus)
                        {
                            text += Localization.Instance.GetText("NewCityInfoWindowScript_LowAbility");
                        }
                        else
                        {
                            if (needStatusNum < needStatus)
                            {
                                text += Localization.Instance.GetText("NewCityInfoWindowScript_HighAbility");
                            }
                        }
                    }
                    else
                    {
                        text += string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_NeedAbility1"), MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription"), MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", job.jobName, "NeedStatusNum"));
                    }
                    child.transform.Find("Property").GetComponent<Text>().text = text;
                    break;
                // Defence compares the same NeedStatusNum against the reflected stat, but it has
                // only two outcomes: below the requirement shows the no-ability text, and equal or
                // above shows the can-defend text.
                case "Defence":
                    if (job.personal != null)
                    {
                        int needDefence = MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", job.jobName, "NeedStatusNum");
                        int PeopleDefence = (int)job.personal.GetType().GetProperty(MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatus")).GetValue(job.personal);

                        text += string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_NeedAbility2"), MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription"), needDefence,
                        MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription") + " " + PeopleDefence);
                        if (needDefence > PeopleDefence)
                        {
                            text += Localization.Instance.GetText("NewCityInfoWindowScript_NoAbility");
                        }
                        else
                        {
                            if (needDefence <= PeopleDefence)
                            {
                                text += Localization.Instance.GetText("NewCityInfoWindowScript_CanDefend");
                            }
                        }
                    }
                    else
                    {
                        text += string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_NeedAbility1"), MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription"), MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", job.jobName, "NeedStatusNum"));
                    }
                    child.transform.Find("Property").GetComponent<Text>().text = text;
                    break;
                // Other jobs show requirement, stat and the job's current output text, with the
                // localized "none" text when that output is empty. The suffixes follow the same
                // below/above rule as Repair.
                default:
                    if (job.personal != null)
                    {
                        string item = job.GetOutput(true).ToString("Objects");
                        int needStatusNum = MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", job.jobName, "NeedStatusNum");
                        int needStatus = (int)job.personal.GetType().GetProperty(MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatus")).GetValue(job.personal);

                        text += string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_NeedAbility3"),
        MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription"), needStatusNum,
        MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription") + " " + needStatus, string.IsNullOrEmpty(item) ?
        Localization.Instance.GetText("Key_None") : item);
                        if (needStatusNum > needStatus)
                        {
                            text += Localization.Instance.GetText("NewCityInfoWindowScript_LowAbilityForProduce");
                        }
                        else
                        {
                            if (needStatusNum < needStatus)
                            {
                                text += Localization.Instance.GetText("NewCityInfoWindowScript_HighAbilityForProduce");
                            }
                        }
                    }
                    else
                    {
                        // Unstaffed jobs of any kind show only the stat description and the
                        // required number.
                        text += string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_NeedAbility1"), MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription"), MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", job.jobName, "NeedStatusNum"));
                    }
                    child.transform.Find("Property").GetComponent<Text>().text = text;
                    break;
            }

            // A staffed slot shows the hero portrait from Pic/Hero and a red point when the person
            // has unspent SpecialPoint. An empty slot shows its text and hides both.
            if (job.personal != null)
            {
                child.transform.Find("People/Text").gameObject.SetActive(false);
                child.transform.Find("People/Image").gameObject.SetActive(true);
                child.transform.Find("People/RedPoint").gameObject.SetActive(job.personal.Experience.SpecialPoint>0);
                child.transform.Find("People/Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + job.personal.ImageId);
            }
            else
            {
                child.transform.Find("People/Text").gameObject.SetActive(true);
                child.transform.Find("People/Image").gameObject.SetActive(false);
                child.transform.Find("People/RedPoint").gameObject.SetActive(false);
            }

            // Clicking the person slot opens ChangeCityPeopleWindow for this job, and that
            // window's callback rebuilds the whole window.
            Utils.SetListener(child.transform.Find("People").GetComponent<Button>().onClick, () =>
            {
                MonoSingleton<UIManager>.Instance.Open("ChangeCityPeopleWindow", 2, "", new ChangeCityPeopleWindow.ChangeCityPeopleWindowArg(cityData.CityId, job, () =>
                {
                    UpdateAll();
                }));
            });
            // Status opens the hero window for the assigned person, or a notice dialog when the
            // slot is empty.
            Utils.SetListener(child.transform.Find("Status").GetComponent<Button>().onClick, () =>
            {
                if (job.personal != null)
                    MonoSingleton<UIManager>.Instance.Open("HeroWindowTemp", 2, "", job.personal);
                else
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("NewCityInfoWindowScript_NoPeopleInJob"), null, "Common_Confirm", () =>
                    {
                        return;
                    }));
            });
        });
    }

    void OpenTempJobs(string build)
    {
        // currentBuild is stored before the panel is filled, so later UpdateAll calls keep this
        // pop-up in sync.
        currentBuild = build;

        Get<Transform>("TempJobs").gameObject.SetActive(true);
        UpdateTempJobs(currentBuild);
    }

    void UpdateTempJobs(string build)
    {
        // An empty build means no pop-up was ever opened, so this returns silently. UpdateAll
        // relies on this on every refresh.
        if (string.IsNullOrEmpty(build))
        {
            return;
        }
        // A building with no CityJobs entry hides the pop-up instead of showing it empty.
        if (!selfCity.CityJobs.ContainsKey(build))
        {
            Get<Transform>("TempJobs").gameObject.SetActive(false);
            return;
        }

        // Close3 only hides the panel and leaves currentBuild set, so UpdateAll keeps rebuilding
        // the pop-up's list while it is hidden.
        Utils.SetListener(Get<Button>("Close3").onClick, () =>
        {
            Get<Transform>("TempJobs").gameObject.SetActive(false);
        });

        List<CityJob> jobs = selfCity.CityJobs[build];
        // A building with zero slots shows a no-jobs dialog and hides the panel. This path runs on
        // every refresh for as long as currentBuild points at such a building.
        if (jobs.Count == 0)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("NewCityInfoWindowScript_NoJobProvide"), null, "Common_Confirm", () =>
            {
                return;
            }));
            Get<Transform>("TempJobs").gameObject.SetActive(false);
            return;
        }

        // Fills the pop-up with one entry per slot of this building, using the same layout rules
        // as BuildJobsList. Here the name goes inside literal 【】 brackets, and the routine, change
        // and staffing callbacks carry build so that their refresh passes through this method.
        BuildMultipleItem(Get<Transform>("TempJobListItems"), jobs, (child, job) =>
        {
            child.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Map/CityOwnTexture/Job/" + MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "Image"));
            GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(cityData.CityId, out GoodsStore store);
            StockInfo need = job.GetRawMaterial();
            StockInfo output = selfCity.GetAllOutput();
            bool noCargo = store.storeData < need;


            bool noMaterial = false;
            foreach (var item in need.items)
            {
                if (!output.HasItem(item.ID))
                    noMaterial = true;
            }

            string title = "";
            title += "【" + MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "Name") + "】";
            // The production status is appended to the title itself instead of being shown in a
            // separate line.
            if (job.personal != null && job.craftId != -1)
            {
                if (noCargo)
                {
                    title += Localization.Instance.GetText("NewCityInfoWindowScript_CantProduce");
                }
                else
                {
                    title = title + Localization.Instance.Format("NewCityInfoWindowScript_NextProduceTime", new string[] { (job.nextOutputTime - GameMgr.Get<IGameTimer>().GetNow()).ToDurationString() });
                }
            }
            child.transform.Find("Title/Text").GetComponent<Text>().text = title;

            string[] crafts = MonoSingleton<Data>.Instance.TableAgent.GetStrings("Jobs", job.jobName, "Change");
            if (crafts.Length == 0 || (crafts.Length == 1 && string.IsNullOrEmpty(crafts[0])))
            {
                child.transform.Find("Title/Change").gameObject.SetActive(false);
            }
            else
            {
                child.transform.Find("Title/Change").gameObject.SetActive(true);
                Utils.SetListener(child.transform.Find("Title/Change").GetComponent<Button>().onClick, () =>
                {
                    // Passing build makes OpenChangeJob refresh this pop-up before its full
                    // UpdateAll.
                    OpenChangeJob(job, build);
                });
            }

            Utils.SetListener(child.transform.Find("Layout/Current/Button").GetComponent<Button>().onClick, () =>
            {
                // Passing build makes a craft change refresh this pop-up instead of the main job
                // list.
                OpenRoutine(job, build);
            });

            Utils.SetListener(child.transform.Find("Layout/Routine").GetComponent<Button>().onClick, () =>
            {
                OpenRoutine(job, build);
            });

            //设置crafts的文字描述
            int index = 0;
            List<string> data2 = new List<string>();
            if (job.craftId != -1)
            {
                need = job.GetRawMaterial(job.craftId);
                if (need.items.Count == 0)
                {
                    data2.Add(Localization.Instance.GetText("NewCityInfoWindowScript_Produce"));
                }
                else
                {
                    foreach (var item in need.items)
                    {
                        data2.Add(item.ID + "_" + item.GoodsCout);
                        data2.Add("+");
                    }
                    index = data2.Count - 1;
                    // Same token scheme as in BuildJobsList, except that the ">>" separator is
                    // wrapped in size-12 markup.
                    data2[data2.Count - 1] = "<size=12>>></size>";
                }

                output = job.GetOutput(false, job.craftId);
                foreach (var item in output.items)
                {
                    data2.Add(item.ID + "_" + item.GoodsCout);
                    data2.Add("+");
                }
                data2[data2.Count - 1] = string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_ProduceTime"), GameDateTime.ByMinutes(MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCityCraft", job.craftId.ToString(), "Time")).ToDurationString());
            }
            else
            {
                data2.Add("<size=12>" + Localization.Instance.GetText("Key_None") + "</size>");
            }
            BuildMultipleItem(child.transform.Find("Layout/Routine/Item"), data2, (child2, str) =>
            {
                string[] strings = str.Split('_');

                if (strings.Length == 1)
                {
                    child2.transform.Find("Image").gameObject.SetActive(false);
                    child2.transform.Find("ItemInfo").gameObject.SetActive(false);
                    child2.transform.Find("Text").gameObject.SetActive(true);
                    child2.transform.Find("Text").GetComponent<Text>().text = strings[0];
                }
                else if (strings.Length == 2)
                {
                    child2.transform.Find("Image").gameObject.SetActive(true);
                    child2.transform.Find("ItemInfo").gameObject.SetActive(true);
                    child2.transform.Find("Text").gameObject.SetActive(false);

                    child2.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + strings[0]);
                    child2.transform.Find("ItemInfo").GetComponent<Text>().text = MonoSingleton<Data>.Instance.TableAgent.GetString("Objects", strings[0], "Name") + ":" + strings[1];
                    // Input coloring matches BuildJobsList: white when stocked, yellow when the
                    // city produces the id, red otherwise.
                    if (data2.IndexOf(str) < index)
                    {
                        if (store.storeData.HasItem(int.Parse(strings[0]), int.Parse(strings[1])))
                        {
                            child2.transform.Find("ItemInfo").GetComponent<Text>().color = new Color(1, 1, 1);
                        }
                        else if (selfCity.GetAllOutput().HasItem(int.Parse(strings[0])))
                        {
                            child2.transform.Find("ItemInfo").GetComponent<Text>().color = new Color(0.8901961f, 0.8705882f, 0.2588235f);
                        }
                        else
                        {
                            child2.transform.Find("ItemInfo").GetComponent<Text>().color = new Color(1, 0.3098039f, 0.2901961f);
                        }
                    }
                    else
                    {
                        child2.transform.Find("ItemInfo").GetComponent<Text>().color = new Color(1, 1, 1);
                    }
                }
            });

            switch (job.jobName)
            {
                case "Defence":
                    {
                        child.transform.Find("Layout").gameObject.SetActive(false);
                        child.transform.Find("DefenceLayout").gameObject.SetActive(true);
                        string abilityString = "";
                        if (job.personal == null)
                        {
                            abilityString = Localization.Instance.GetText("NewCityInfoWindowScript_NoPeopleIn");
                        }
                        else
                        {
                            if (job.personal.PeopleState != 0)
                            {
                                abilityString += Localization.Instance.GetText("NewCityInfoWindowScript_PeopleHurt");
                            }
                            if (!job.personal.Equip.ContainsKey("Gun"))
                            {
                                abilityString += Localization.Instance.GetText("NewCityInfoWindowScript_NoGun");
                            }
                            if (!job.personal.Equip.ContainsKey("HandFight"))
                            {
                                abilityString += Localization.Instance.GetText("NewCityInfoWindowScript_NoCombatWeapon");
                            }
                            if (string.IsNullOrEmpty(abilityString))
                            {
                                abilityString = Localization.Instance.GetText("NewCityInfoWindowScript_PeopleGood");
                            }
                        }
                        child.transform.Find("DefenceLayout/Text").GetComponent<Text>().text = abilityString;
                    }
                    break;
                case "Repair":
                    {
                        child.transform.Find("Layout").gameObject.SetActive(false);
                        child.transform.Find("DefenceLayout").gameObject.SetActive(true);
                        string abilityString = "";
                        if (job.personal == null)
                        {
                            abilityString = string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_NoPeopleForRangedDefense"), MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "RepairJob", "Value"));
                        }
                        else
                        {

                            if (job.personal.PeopleState != 0)
                            {
                                abilityString += Localization.Instance.GetText("NewCityInfoWindowScript_PeopleHurt");
                            }
                            if (string.IsNullOrEmpty(abilityString))
                            {
                                abilityString = string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_PeopleFineRangedDenfenseUp1"), Mathf.RoundToInt(MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "RepairJob", "Value") * GetOutputRate(MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", "Repair", "NeedStatusNum"),
                                    (int)job.personal.GetType().GetProperty(MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", "Repair", "NeedStatus")).GetValue(job.personal))));
                            }
                        }
                        child.transform.Find("DefenceLayout/Text").GetComponent<Text>().text = abilityString;

                    }
                    break;
                default:
                    child.transform.Find("Layout").gameObject.SetActive(true);
                    child.transform.Find("DefenceLayout").gameObject.SetActive(false);
                    break;
            }
            Text text2 = child.transform.Find("Layout/Alert").GetComponent<Text>();
            text2.gameObject.SetActive(true);
            if (noCargo && job.personal != null)
            {
                if (noMaterial)
                {
                    text2.text = Localization.Instance.GetText("NewCityInfoWindowScript_NoMaterialInStockAndProduce");
                }
                else
                {
                    text2.text = Localization.Instance.GetText("NewCityInfoWindowScript_NoMaterialInStock");
                }
            }
            else
            {
                text2.gameObject.SetActive(false);
            }

            // title is reused here for the ability text, which goes into Property and not into the
            // title.
            title = "";
            switch (job.jobName)
            {
                case "Repair":
                    if (job.personal != null)
                    {
                        string item = job.GetOutput(true).ToString("Objects");
                        int needStatusNum = MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", job.jobName, "NeedStatusNum");
                        int needStatus = (int)job.personal.GetType().GetProperty(MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatus")).GetValue(job.personal);
                        title += string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_BuffNeed"),
                         MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription"), needStatusNum,
                         MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription") + needStatus,
                         Mathf.RoundToInt(MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "RepairJob", "Value") * GetOutputRate(MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", "Repair", "NeedStatusNum"), (int)job.personal.GetType().GetProperty(MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", "Repair", "NeedStatus")).GetValue(job.personal))));
                        if (needStatusNum > needStatus)
                        {
                            title += Localization.Instance.GetText("NewCityInfoWindowScript_LowAbility");
                        }
                        else
                        {
                            if (needStatusNum < needStatus)
                            {
                                title += Localization.Instance.GetText("NewCityInfoWindowScript_HighAbility");
                            }
                        }
                    }
                    else
                    {
                        title += string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_NeedAbility1"), MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription"), MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", job.jobName, "NeedStatusNum"));
                    }
                    child.transform.Find("Property").GetComponent<Text>().text = title;
                    break;
                case "Defence":
                    if (job.personal != null)
                    {
                        int needDefence = MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", job.jobName, "NeedStatusNum");
                        int PeopleDefence = (int)job.personal.GetType().GetProperty(MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatus")).GetValue(job.personal);

                        title += string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_NeedAbility2"), MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription"), needDefence,
                        MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription") + PeopleDefence);
                        if (needDefence > PeopleDefence)
                        {
                            title += Localization.Instance.GetText("NewCityInfoWindowScript_NoAbility");
                        }
                        else
                        {
                            if (needDefence <= PeopleDefence)
                            {
                                title += Localization.Instance.GetText("NewCityInfoWindowScript_CanDefend");
                            }
                        }
                    }
                    else
                    {
                        title += string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_NeedAbility1"), MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription"), MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", job.jobName, "NeedStatusNum"));
                    }
                    child.transform.Find("Property").GetComponent<Text>().text = title;
                    break;
                default:
                    if (job.personal != null)
                    {
                        string item = job.GetOutput(true).ToString("Objects");
                        int needStatusNum = MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", job.jobName, "NeedStatusNum");
                        int needStatus = (int)job.personal.GetType().GetProperty(MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatus")).GetValue(job.personal);

                        title += string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_NeedAbility3"),
        MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription"), needStatusNum,
        MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription") + needStatus, string.IsNullOrEmpty(item) ?
        Localization.Instance.GetText("Key_None") : item);
                        if (needStatusNum > needStatus)
                        {
                            title += Localization.Instance.GetText("NewCityInfoWindowScript_LowAbilityForProduce");
                        }
                        else
                        {
                            if (needStatusNum < needStatus)
                            {
                                title += Localization.Instance.GetText("NewCityInfoWindowScript_HighAbilityForProduce");
                            }
                        }
                    }
                    else
                    {
                        title += string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_NeedAbility1"), MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", job.jobName, "NeedStatusDescription"), MonoSingleton<Data>.Instance.TableAgent.GetInt("Jobs", job.jobName, "NeedStatusNum"));
                    }
                    child.transform.Find("Property").GetComponent<Text>().text = title;
                    break;
            }

            if (job.personal != null)
            {
                child.transform.Find("People/Text").gameObject.SetActive(false);
                child.transform.Find("People/Image").gameObject.SetActive(true);
                child.transform.Find("People/RedPoint").gameObject.SetActive(job.personal.Experience.SpecialPoint > 0);
                child.transform.Find("People/Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + job.personal.ImageId);
            }
            else
            {
                child.transform.Find("People/Text").gameObject.SetActive(true);
                child.transform.Find("People/Image").gameObject.SetActive(false);
                child.transform.Find("People/RedPoint").gameObject.SetActive(false);
            }

            Utils.SetListener(child.transform.Find("People").GetComponent<Button>().onClick, () =>
            {
                MonoSingleton<UIManager>.Instance.Open("ChangeCityPeopleWindow", 2, "", new ChangeCityPeopleWindow.ChangeCityPeopleWindowArg(cityData.CityId, job, () =>
                {
                    // The pop-up is rebuilt for build first. UpdateAll then rebuilds it again
                    // through currentBuild, which normally holds the same key.
                    UpdateTempJobs(build);
                    UpdateAll();
                }));
            });
            Utils.SetListener(child.transform.Find("Status").GetComponent<Button>().onClick, () =>
            {
                if (job.personal != null)
                    MonoSingleton<UIManager>.Instance.Open("HeroWindowTemp", 2, "", job.personal);
                else
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("NewCityInfoWindowScript_NoPeopleInJob"), null, "Common_Confirm", () =>
                    {
                        return;
                    }));
            });

        });
    }

    /// <summary>
        /// 设置工种生产路线的信息
        /// </summary>
        /// <param name="build"></param>
    void OpenRoutine(CityJob job, string build = "")
    {
        // Lists every craft in the job's Jobs Craft column, each as a button containing its own
        // routine tokens. Close2 hides the panel without changing anything.
        Get<Transform>("SelectCraftPanel").gameObject.SetActive(true);
        Utils.SetListener(Get<Button>("Close2").onClick, () =>
         {
             Get<Transform>("SelectCraftPanel").gameObject.SetActive(false);
         });

        GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(cityData.CityId, out GoodsStore store);
        // Each craft string becomes one button, with its routine tokens built directly under that
        // button's transform.
        BuildMultipleItem(Get<Transform>("SelectCraft"), MonoSingleton<Data>.Instance.TableAgent.GetStrings("Jobs", job.jobName, "Craft"), (go, craft) =>
         {
             int index = 0;
             List<string> data= new List<string>();
             // An empty craft string renders as a large "none" entry, and clicking it only closes
             // the panel.
             if (!string.IsNullOrEmpty(craft))
             {
                 StockInfo need = job.GetRawMaterial(int.Parse(craft));
                 if (need.items.Count == 0)
                 {
                     data.Add(Localization.Instance.GetText("NewCityInfoWindowScript_Produce"));
                 }
                 else
                 {
                     foreach (var item in need.items)
                     {
                         data.Add(item.ID + "_" + item.GoodsCout);
                         data.Add("+");
                     }
                     // As in the job list, index marks the ">>" slot so that only tokens before it
                     // are colored as inputs.
                     index = data.Count - 1;
                     data[data.Count - 1] = ">>";
                 }

                 // need is reused to hold the craft's outputs, and no longer refers to its inputs.
                 need = job.GetOutput(false, int.Parse(craft));
                 foreach (var item in need.items)
                 {
                     data.Add(item.ID + "_" + item.GoodsCout);
                     data.Add("+");
                 }
                 data[data.Count - 1] = string.Format(Localization.Instance.GetText("NewCityInfoWindowScript_ProduceTime"), (GameDateTime.ByMinutes(MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCityCraft", craft, "Time"))).ToDurationString());
             }
             else
             {
                 data.Add("<size=24>" + Localization.Instance.GetText("Key_None") + "</size>");
             }

             // A valid choice goes through ChangeJobCraft. Its callback refreshes the main job
             // list when no build was given, or the pop-up when one was, then the header, and
             // finally closes the panel. The building list is not rebuilt here.
             Utils.SetListener(go.GetComponent<Button>().onClick, () =>
             {
                 if (string.IsNullOrEmpty(craft))
                 {
                     Get<Transform>("SelectCraftPanel").gameObject.SetActive(false);
                     return;
                 }
                 GameMgr.Get<ISelfCityManager>().ChangeJobCraft(job, int.Parse(craft), () =>
                 {
                     if (string.IsNullOrEmpty(build))
                     {
                         BuildJobsList();
                     }
                     else
                     {
                         UpdateTempJobs(build);
                     }
                     UpdataCityInfo();
                     Get<Transform>("SelectCraftPanel").gameObject.SetActive(false);
                 });
             });
             BuildMultipleItem(go.transform, data, (child, str) =>
             {
                 string[] strings = str.Split('_');

                 if (strings.Length == 1)
                 {
                     child.transform.Find("Image").gameObject.SetActive(false);
                     child.transform.Find("ItemInfo").gameObject.SetActive(false);
                     child.transform.Find("Text").gameObject.SetActive(true);
                     child.transform.Find("Text").GetComponent<Text>().text = strings[0];
                 }
                 else if (strings.Length == 2)
                 {
                     child.transform.Find("Image").gameObject.SetActive(true);
                     child.transform.Find("ItemInfo").gameObject.SetActive(true);
                     child.transform.Find("Text").gameObject.SetActive(false);

                     child.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + strings[0]);
                     child.transform.Find("ItemInfo").GetComponent<Text>().text = MonoSingleton<Data>.Instance.TableAgent.GetString("Objects", strings[0], "Name") + ":" + strings[1];
                     // Coloring of input tokens follows the same white, yellow and red rule as the
                     // job list.
                     if (data.IndexOf(str) < index)
                     {
                         if (store.storeData.HasItem(int.Parse(strings[0]), int.Parse(strings[1])))// 仓库够了
                         {
                             child.transform.Find("ItemInfo").GetComponent<Text>().color = new Color(1, 1, 1);
                         }
                         else if (selfCity.GetAllOutput().HasItem(int.Parse(strings[0])))
                         {
                             child.transform.Find("ItemInfo").GetComponent<Text>().color = new Color(0.8901961f, 0.8705882f, 0.2588235f);
                         }
                         else
                         {
                             child.transform.Find("ItemInfo").GetComponent<Text>().color = new Color(1, 0.3098039f, 0.2901961f);
                         }
                     }
                     else
                     {
                         child.transform.Find("ItemInfo").GetComponent<Text>().color = new Color(1, 1, 1);
                     }
                 }
             });
         });
    }

    void OpenChangeJob(CityJob job, string build = "")
    {
        // A job with no alternatives in its Change column gets a dialog, and the panel stays
        // closed.
        string[] crafts = MonoSingleton<Data>.Instance.TableAgent.GetStrings("Jobs", job.jobName, "Change");
        if (crafts.Length == 0 || (crafts.Length == 1 && string.IsNullOrEmpty(crafts[0])))
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("NewCityInfoWindowScript_BuildingCantTransform"), null, "Common_Confirm", () =>
            {
                return;
            }));
            return;
        }

        // Shows the alternatives as buttons; Close4 hides the panel without any change.
        Get<Transform>("ChangeJobPanel").gameObject.SetActive(true);
        Utils.SetListener(Get<Button>("Close4").onClick, () =>
        {
            Get<Transform>("ChangeJobPanel").gameObject.SetActive(false);
        });
        BuildMultipleItem(Get<Transform>("ChangeJob"), crafts, (child, data)  =>
        {
            // Each entry's label is the display name of the alternative job key taken from the
            // Jobs table.
            child.transform.Find("Text").GetComponent<Text>().text = MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", data, "Name");
            Utils.SetListener(child.GetComponent<Button>().onClick, () =>
            {
                // After ChangeJob confirms, the pop-up is refreshed when a build was given, then
                // everything is rebuilt and the panel is closed.
                GameMgr.Get<ISelfCityManager>().ChangeJob(job, data, () =>
                {
                    if (!string.IsNullOrEmpty(build))
                    {
                        UpdateTempJobs(build);
                    }

                    UpdateAll();
                    Get<Transform>("ChangeJobPanel").gameObject.SetActive(false);
                });
            });
        });
    }

    string GetNextJobs(string build)
    {
        // Reads the Jobs column of this build row. Each entry is "Kind" or "Kind_Count" and shows
        // as "Name xN", with a bare kind counting as x1. For example, ["A", "B_2"] gives "A's name
        // x1" and "B's name x2" joined by a comma. Empty entries are skipped.
        string[] jobs = MonoSingleton<Data>.Instance.TableAgent.GetStrings("SelfCity", build, "Jobs");
        string text = "";
        List<string> list = new List<string>();
        foreach (var job in jobs)
        {
            if (!string.IsNullOrEmpty(job))
            {
                string[] strings3 = job.Split('_');
                if (strings3.Length == 1)
                {
                    list.Add(MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", strings3[0], "Name") + " x1");
                }
                else if (strings3.Length == 2)
                {
                    list.Add(MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", strings3[0], "Name") + " x" + strings3[1]);
                }
                else
                {
                    // An entry with more than one underscore raises ArgumentException, which
                    // propagates out of the building-list callback.
                    throw new ArgumentException();
                }
            }
        }
        // Joins the entries with the localized comma, placing it only between items so there is no
        // trailing separator.
        for (int i = 0; i < list.Count; i++)
        {
            text += list[i];
            if (i < list.Count - 1)
            {
                text += Localization.Instance.GetText("Common_Comma");
            }
        }
        // With no valid entries, the localized "none" text is returned instead of an empty string.
        if (string.IsNullOrEmpty(text))
        {
            text = Localization.Instance.GetText("Key_None");
        }
        return text;
    }

    string GetCurrentJobs(string build)
    {
        // Counts this building's slots per jobName. The SortedDictionary orders the result by job
        // key, not by display name. For example, slots [B, A, B] give "A's name x1" and "B's name
        // x2".
        string text = "";
        SortedDictionary<string, int> sortedDictionary = new SortedDictionary<string, int>();
        if (selfCity.CityJobs.ContainsKey(build))
        {
            foreach (var item in selfCity.CityJobs[build])
            {
                if (sortedDictionary.ContainsKey(item.jobName))
                {
                    sortedDictionary[item.jobName]++;
                }
                else
                {
                    sortedDictionary[item.jobName] = 1;
                }
            }
        }
        // num tracks position so that the comma goes between entries but not after the last one.
        int num = 0;
        foreach (KeyValuePair<string, int> item2 in sortedDictionary)
        {
            num++;
            text = text + MonoSingleton<Data>.Instance.TableAgent.GetString("Jobs", item2.Key, "Name") + " x" + item2.Value;
            if (num < sortedDictionary.Count)
            {
                text = text + Localization.Instance.GetText("Common_Comma");
            }
        }
        // A building with no CityJobs entry or no slots yields the localized "none" text.
        if (string.IsNullOrEmpty(text))
        {
            text =  Localization.Instance.GetText("Key_None");

        }
        return text;
    }
    #endregion
}
