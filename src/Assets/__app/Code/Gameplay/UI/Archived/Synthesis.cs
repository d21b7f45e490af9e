/*
 * Drives a crafting screen: each category button, refresh or finished action rebuilds a scrollable
 * list of recipe nodes from ISynthesisController. Each node carries handlers for learning the
 * recipe, crafting once, opening a batch-quantity panel, and jumping to the recipe that makes one
 * of its materials. Those handlers advance the game clock through IGameTimer, call the controller
 * to craft, learn or deduct materials, and report through DialogWindowUI before calling
 * SetChooseList again. The current category, the visible nodes and the full model list are shared
 * between rebuilds and jump handlers. Each frame, Update runs a fade that highlights the node a
 * jump landed on and refreshes the quantity title.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine.Events;
using System;
using System.Text;
using System.Linq;
using App.Common;

public class Synthesis : UIBase {
    /// <summary>
    /// Recipe categories. A member's ToString() is passed to GetList as the category key and
    /// compared with the first field of a SynsMenu "SyType" cell, so names must match those strings
    /// exactly. Null is the "no match" result of that lookup and has no button in RegisterButton.
    /// </summary>
    enum SynthesisType
    {
        Resources,
        Knife,
        Gun,
        //枪械进阶
        GunPlus,
        //衣服
        Cloth,
        //帽子
        Hat,
        //投掷物
        Throw,
        //天气
        Wheather,
        //状态
        State,
        //耐久
        Durable,
        //速度
        Speed,
        //战斗
        Battle,
        //其他
        Others,
        Null
    }
    /// <summary>
    /// Category currently listed; category buttons and material jumps set it, and Refresh rebuilds
    /// from it.
    /// </summary>
    SynthesisType Index = SynthesisType.Others;
    /// <summary>
    /// Nodes instantiated by the last SetChooseList, in display order and only for recipes that
    /// were shown, so an index here counts visible entries only.
    /// </summary>
    List<GameObject> Items;
    /// <summary>
    /// Full recipe list from the last GetList call, including recipes hidden because they are
    /// unlearned; the jump handlers walk it to map a recipe to its index in Items.
    /// </summary>
    List<SynthesisModel.SynWeightPositon> SynthesisModel;

    /// <summary>
    /// True while no highlight is rising; set false by a jump to start the fade-in of _flashNode,
    /// and set true again by FlashLock once the fade passes 1.
    /// </summary>
    bool _flashlock=true;
    /// <summary>
    /// 滚动条
    /// </summary>
    public Scrollbar _Scrollbar;
    /// <summary>
    /// 内容可滚动的位置数
    /// </summary>
    public int _AllSlider;

    Slider slider;
    /// <summary>
    /// Highest quantity the batch panel allows; the slider's 0..1 value is scaled by it.
    /// </summary>
    int _totalCount;
    /// <summary>
    /// Alpha applied to _flashNode's Image; rises from 0 to just over 1, then falls back to 0.
    /// </summary>
    float _flashtime;
    GameObject _flashNode;

    /// <summary>
    /// Looks up the slider and the scrollbar, lets the base class finish displaying, then builds
    /// the list for the current category and wires the close button.
    /// </summary>
    public override void OnDisplay(object args)
    {
        slider = Get<Slider>("Slider");
        CollectObject();
        _Scrollbar = _gos["Scrollbar1"].GetComponent<Scrollbar>();
        base.OnDisplay(args);
        SetChooseList(Index);
        _gos["Close"].GetComponent<Button>().onClick.AddListener(Close);
    }

    // Update is called once per frame
    void Update()
    {
        FlashLock();
        ItemFlashBang();
        // Shows the same quantity the Confirm handler will use: with _totalCount 10 and the slider
        // at 0.3, RoundToInt(3.0) gives 3.
        Get<Text>("TitleText").text = Singleton<Localization>.Instance.GetText("Key_SelectQuantity") + Mathf.RoundToInt(slider.value * _totalCount); 
    }
    void Start()
    {
        CollectObject();
        RegisterButton();
    }

    void Close()
    {
        MonoSingleton<UIManager>.Instance.Close(this, "");
    }

    public void Refresh()
    {
        SetChooseList(Index);
    }

    /// <summary>
    /// When on, unlearned recipes are listed too, and the jump handlers count them when mapping a
    /// recipe to its Items index.
    /// </summary>
    public bool ShowAll()
    {
        return _gos["ShowAllToggle"].GetComponent<Toggle>().isOn;
    }
    /// <summary>
    /// Read on every rebuild and passed to GetList as its third argument.
    /// </summary>
    public bool TopCan()
    {
        return Get<Toggle>("TopCanToggle").isOn;
    }

    /// <summary>
    /// Rebuilds the whole list for one category. Old nodes are destroyed, the model list is fetched
    /// again, and each recipe that is learned (or every recipe when ShowAll is on) gets a fresh
    /// node whose buttons capture that recipe and the category Type. Handlers rebuild with Type,
    /// not Index.
    /// </summary>
    void SetChooseList(SynthesisType Type)
    {
        // Shows the held count of item 1008, the item the learn handler checks and spends.
        Get<Text>("LabelBook").text = Singleton<Localization>.Instance.GetText("Synthesis_NowBook") + GameMgr.Get<IItemManager>().GetGoodsCout(1008);
        Items = new List<GameObject>();
        foreach (Transform child in _gos["Content"].transform)
        {
            Destroy(child.gameObject);
        }
        SynthesisModel = new List<SynthesisModel.SynWeightPositon>();

        SynthesisModel = GameMgr.Get<ISynthesisController>().GetList(SynthesisModel, Type.ToString(),TopCan());
        _AllSlider = SynthesisModel.Count;
        float Height = _gos["Content"].GetComponent<GridLayoutGroup>().cellSize.y;

        // Subtracts the whole rows that fit in the view. Example: 20 recipes, cell height 100,
        // view height 450 gives 450/100 = 4.5, cast to 4, so _AllSlider is 16.
        _AllSlider -= (int)(_gos["Scroll View"].transform.GetComponent<RectTransform>().sizeDelta.y / Height);

        foreach (var a in SynthesisModel)
        {
            bool CanSynthesisbool = true;
            int maxCraftCount = int.MaxValue;
            // Learned state of the recipe: 0 means not learned, and 1 shows the status and craft
            // buttons further down. Any other value shows neither block.
            int id = GameMgr.Get<ISynthesisController>().HaveSynsMenu(a.YourGoods.ID.ToString());

            GameObject go = Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/SynthesisNodes");
            // Unlearned recipes get a node only when ShowAll is on; otherwise nothing is added to
            // Items for them.
            if (id != 0 || ShowAll())
            {

                GameObject Node = Instantiate(go, _gos["Content"].transform);
                Items.Add(Node);
                Node.transform.Find("Describe").GetComponentInChildren<Text>().text = a.YourGoods.Description.Replace("\\r\\n", "\r\n");
                Node.transform.Find("Status/TimeStatus").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Synthesis_TimeNeed") + GetTimeStr(MonoSingleton<Data>.Instance.TableAgent.GetInt(GetListName(a.YourGoods.ID), a.YourGoods.ID.ToString(), "Time"));
                Node.transform.Find("Status/CraftLevelStatus").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Synthesis_RecommendCraftLevel") + MonoSingleton<Data>.Instance.TableAgent.GetString(GetListName(a.YourGoods.ID), a.YourGoods.ID.ToString(), "Level");
                // The displayed craft rate is capped at 100, so 130 shows as "100%"; "f0" rounds
                // to a whole number.
                Node.transform.Find("Status/SuccessProbability").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Synthesis_SuccessRateCraft") + (GameMgr.Get<ISynthesisController>().GetPercentage(a.YourGoods.ID, 1f) > 100 ? 100 : GameMgr.Get<ISynthesisController>().GetPercentage(a.YourGoods.ID, 1f)).ToString("f0") + "%";
                string EPPs = "";
                if (GameMgr.Get<IItemManager>().GoodsIsParts(a.YourGoods.ID))
                { EPPs = Singleton<Localization>.Instance.GetText("Synthesis_Parts"); }
                // Checked after the parts check, so an item that is both shows the equipment
                // label.
                if (GameMgr.Get<IItemManager>().GoodsIsEquip(a.YourGoods.ID))
                { EPPs = Singleton<Localization>.Instance.GetText("Synthesis_Equipt"); }

                Node.transform.Find("SynthesisIcon").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + a.YourGoods.ID.ToString());
                Node.transform.Find("Name").transform.Find("TypeEP").GetComponent<Text>().text = EPPs;
                Node.transform.Find("Name").GetComponentInChildren<Text>().text = a.YourGoods.Name;
                // Clears the craft button listeners on the fresh node before this pass adds its
                // own.
                Node.transform.Find("SynthesisButton").GetComponent<Button>().onClick.RemoveAllListeners();
                // One clickable row per required material, showing held/needed, with a color tag
                // chosen by whether that requirement is met.
                foreach (SynthesisModel.BoolSynMarities b in a.SynMarities)
                {
                    string TextStr = "";
                    string str1 = "";
                    string str2 = "";
                    if (!b.Can)
                    {
                        str1 = "<color=#FFFFE1>";
                        str2 = "</color>";
                    }
                    else
                    {
                        str1 = "<color=#00FF2A>";
                        str2 = "</color>"; 
                    }
                    CollectObject();
                    GameObject Textnode = Instantiate(Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/ContentTextButton"), Node.transform.Find("ScrollView2/Viewport2/ContentText"));
                    Textnode.transform.Find("ResourceIcon").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + b.ID.ToString());
                    Textnode.GetComponent<Button>().onClick.AddListener(() => {
                    // Source items (GoodsIsSource) open the AreaType window for that item. For
                    // other materials the handler jumps to the recipe that makes them, either by
                    // looking up its category (JumpPosition -1) or by a stored position in the
                    // current list.
                    if (!GameMgr.Get<IItemManager>().GoodsIsSource(b.ID))
                    {
                        if(b.JumpPosition==-1)
                        {
                            SynthesisType enumtype = SynthesisType.Null;
                                // Only the first comma-separated field of the SynsMenu "SyType"
                                // cell is used; if it names no enum member, enumtype stays Null
                                // and nothing happens.
                                string[] Typestr = MonoSingleton<Data>.Instance.TableAgent.GetString("SynsMenu", b.ID.ToString(), "SyType").Split(',');
                                foreach (SynthesisType Syenumtype in Enum.GetValues(typeof(SynthesisType)))
                            {
                                if(Syenumtype.ToString()==Typestr[0])
                                {
                                    enumtype = Syenumtype;
                                    Index = enumtype;
                                    Debug.Log(enumtype);
                                    break;
                                }
                            }
                            if (enumtype!=SynthesisType.Null)
                            {
                                // Rebuilds with the target category, which replaces SynthesisModel
                                // and Items before the search below.
                                SetChooseList(enumtype);
                                int _p = -1;
                                int _n = 0;
                                // Counts only recipes that SetChooseList would have shown, so _n
                                // stays equal to the node's index in Items. Example: if the target
                                // is the 5th model and two earlier models were hidden, _p is 2.
                                foreach (var model in SynthesisModel)
                                {
                                    if (GameMgr.Get<ISynthesisController>().HaveSynsMenu(model.YourGoods.ID.ToString()) == 0 && !ShowAll())
                                    {
                                        continue;
                                    }
                                    if (model.YourGoods.ID == b.ID)
                                    {
                                            _p = _n;
                                    }
                                    _n++;
                                }
                                if (_p != -1)
                                {
                                      _Scrollbar.value = GameMgr.Get<ISynthesisController>().JumpOverSector(Get<GridLayoutGroup>("Content").cellSize.y, Items.Count, Get<RectTransform>("Scroll View").rect.height, _p);
                                    _flashNode = Items[_p].gameObject;
                                    // Starts the highlight: FlashLock raises _flashtime and
                                    // ItemFlashBang applies it as the node's alpha.
                                    _flashlock = false;
                                }
                            }                      
                        }
                        else
                        {
                            // JumpPosition indexes the full model list. Counting the visible
                            // models before it gives the Items index. Example: JumpPosition 5 with
                            // 3 of the first 5 models visible gives _j 3.
                            int _j = SynthesisModel.Take(b.JumpPosition).Count(m => GameMgr.Get<ISynthesisController>().HaveSynsMenu(m.YourGoods.ID.ToString()) != 0 || ShowAll());
                            _Scrollbar.value = GameMgr.Get<ISynthesisController>().JumpTo(_Scrollbar, _j, _AllSlider);
                            _flashNode = Items[_j].gameObject;
                            _flashlock = false;
                        }
                    }
                    else
                    {
                        MonoSingleton<UIManager>.Instance.Open(nameof(AreaType), 8, "AreaType",b.ID) ;
                    }

                    });
                    Node.transform.Find("Describe").GetComponentInChildren<Text>().text = a.YourGoods.Description.Replace("\\r\\n", "\r\n");
                    // Falls back to GetGoodsFromCsv for the material name when GetGoods returns
                    // null; the text reads "name: held/needed".
                    if (GameMgr.Get<IItemManager>().GetGoods(b.ID) == null)
                    {
                        TextStr += str1 + GameMgr.Get<IItemManager>().GetGoodsFromCsv(b.ID).Name + ": " + GameMgr.Get<IItemManager>().GetGoodsCout(b.ID) + "/" + b.Cout + str2;
                    }
                    else
                    {
                        TextStr += str1 + GameMgr.Get<IItemManager>().GetGoods(b.ID).Name + ": " + GameMgr.Get<IItemManager>().GetGoodsCout(b.ID) + "/" + b.Cout + str2;
                    }

                    Textnode.GetComponentInChildren<Text>().text = TextStr;

                }
                Node.transform.Find("MenuBlock").gameObject.SetActive(id == 0);
                Node.transform.Find("Status").gameObject.SetActive(id == 1);
                Node.transform.Find("SynthesisButton").gameObject.SetActive(id == 1);
                Node.transform.Find("SynthesisManyButton").gameObject.SetActive(id == 1);
                Node.transform.Find("MenuBlock/MenuStatus/IQRecommandStatus").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Synthesis_RecommendIQLevel") + MonoSingleton<Data>.Instance.TableAgent.GetString(GetListName(a.YourGoods.ID), a.YourGoods.ID.ToString(), "Level");
                Node.transform.Find("MenuBlock/MenuStatus/LearnSucProbability").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Synthesis_SuccessRayeLearn") + (GameMgr.Get<ISynthesisController>().GetLearnPercentage(a.YourGoods.ID) > 100 ? 100 : GameMgr.Get<ISynthesisController>().GetLearnPercentage(a.YourGoods.ID)).ToString("f0") + "%";

                // Craftable only if every material is met. The batch limit is the smallest
                // maxCraftCount among met materials. With no materials the recipe counts as
                // craftable and the limit stays int.MaxValue.
                foreach (SynthesisModel.BoolSynMarities b in a.SynMarities)
                {
                    
                    if (!b.Can)
                    {
                        CanSynthesisbool = false;
                    }
                    else
                    {
                        maxCraftCount = Mathf.Min(maxCraftCount, b.maxCraftCount);
                    }

                }
                Node.transform.Find("SynthesisButton").GetComponent<Button>().onClick.AddListener(() => {
                    if (CanSynthesisbool)
                    {
                        string str = "";
                        // Advances the clock by the recipe's "Time" minutes first; if StepMinute
                        // returns false the handler returns before crafting, deducting or
                        // rebuilding.
                        if (!GameMgr.Get<IGameTimer>().StepMinute(MonoSingleton<Data>.Instance.TableAgent.GetInt(GetListName(a.YourGoods.ID), a.YourGoods.ID.ToString(), "Time"), GameTimerFuncTag.OnlyNoDrive, true))
                        {
                            return;
                        }
                        int QualityIndex;
                        if (GameMgr.Get<ISynthesisController>().CraftSynthesis(a.YourGoods.ID, 1, GameMgr.Get<ISynthesisController>().GetPercentage(a.YourGoods.ID, 1f), out QualityIndex))
                        {

                            str = Singleton<Localization>.Instance.GetText("Synthesis_SynthesisResult");
                            string EPPstr;
                            // Quality 1 and 2 add a localized tier label after the item name; any
                            // other quality adds nothing.
                            switch (QualityIndex)
                            {
                                case 1:
                                    EPPstr = Singleton<Localization>.Instance.GetText("Synthesis_Pro");
                                    break;
                                case 2:
                                    EPPstr = Singleton<Localization>.Instance.GetText("Synthesis_Legend");
                                    break;
                                default:
                                    EPPstr = "";
                                    break;
                            }

                            var EPP = EPPstr;
                            str += a.YourGoods.Name + " " + EPP;
                            MonoSingleton<UIManager>.Instance.Open(nameof(DialogWindowUI), 0, "",
                                 new DialogWindowUI.DialogWindowUIArg("Common_Inform", str, null, "Common_Confirm", () => { }));
                        }
                        else
                        {
                            str = Singleton<Localization>.Instance.GetText("Synthesis_SynthesisFail");
                            MonoSingleton<UIManager>.Instance.Open(nameof(DialogWindowUI), 0, "",
                                 new DialogWindowUI.DialogWindowUIArg("Common_Inform", str, null, "Common_Confirm", () => { }));
                        }
                        //扣除材料
                        foreach (SynthesisModel.BoolSynMarities b in a.SynMarities)
                        {
                            if (b.Can)
                            {
                                GameMgr.Get<ISynthesisController>().SynthesisCost(b.ID, b.Cout);
                            }

                        }
                    }
                    else
                    {
                        MonoSingleton<UIManager>.Instance.Open(nameof(DialogWindowUI), 0, "",
                            new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("Synthesis_LackParts"), null, "Common_Confirm", () => { }));
                    }
                    // Rebuilds with the category captured at build time so counts and button
                    // states reflect the new stock.
                    SetChooseList(Type);
                }
                );
                Node.transform.Find("SynthesisManyButton").GetComponent<Button>().onClick.AddListener(() => {
                    if (CanSynthesisbool)
                    {
                        // Batch crafting is offered only at a rate of 100 or more; otherwise a
                        // notice is shown.
                        if (GameMgr.Get<ISynthesisController>().GetPercentage(a.YourGoods.ID, 1f) >= 100)
                        {

                            // The panel's maximum is the material limit capped at 10; with
                            // materials for 4 crafts it is 4.
                            OpenChooseAmountPanel(maxCraftCount > 10 ? 10 : maxCraftCount, a, Type);

                        }
                        else
                        {
                            MonoSingleton<UIManager>.Instance.Open(nameof(DialogWindowUI), 0, "",
                       new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("Synthesis_Cant"), null, "Confirm_WoZhiDaoLe", () => { }));
                        }
                    }
                    else
                    {
                        MonoSingleton<UIManager>.Instance.Open(nameof(DialogWindowUI), 0, "",
                             new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("Synthesis_LackParts"), null, "Common_Confirm", () => { }));
                    }

                });
                // Learning needs a Library base command in the current city, or a current city
                // whose AppearanceName contains "SelfCity". City id 0 skips both checks and
                // learning is refused.
                Node.transform.Find("MenuBlock/GetMenuButton").GetComponent<Button>().onClick.AddListener(() => {
                    bool HasLibrary=false;
                    int _CityId = GameMgr.Get<ICityManager>().GetCityId();
                    if (_CityId != 0)
                    {
                        CityData _Data;

                        HasLibrary = GameMgr.Get<ICityManager>().CityContainsBaseCommand(_CityId, "Library") ||
                        (GameMgr.Get<ICityManager>().TryGetCurrent(out _Data) && _Data.AppearanceName.Contains("SelfCity"));
                    }
                    int BookCount = 0;

 
                    // Integer division: a recipe "Level" of 7 costs 3 of item 1008, and Level 1
                    // costs 0.
                    BookCount = (MonoSingleton<Data>.Instance.TableAgent.GetInt(GetListName(a.YourGoods.ID), a.YourGoods.ID.ToString(), "Level") / 2);

                    if (HasLibrary)
                    {

                        MonoSingleton<UIManager>.Instance.Open(nameof(DialogWindowUI), 0, "",
                            new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("Synthesis_BatchSynthesis"), BookCount)
                            + Singleton<Localization>.Instance.GetText("Synthesis_NowIQ") + GameMgr.Get<ITeamManager>().GetTeamIntelligence()
                            + Singleton<Localization>.Instance.GetText("Synthesis_SuccessRate") + (GameMgr.Get<ISynthesisController>().GetLearnPercentage(a.YourGoods.ID)>100? 100 : GameMgr.Get<ISynthesisController>().GetLearnPercentage(a.YourGoods.ID)).ToString("f0")+"%"
                            , null, "Common_Confirm", "Common_Cancel", () => {
                                // Re-checks the stock on confirm, since it may have changed while
                                // the dialog was open.
                                if (GameMgr.Get<IItemManager>().GetGoodsCout(1008) < BookCount)
                                {
                                    MonoSingleton<UIManager>.Instance.Open(nameof(DialogWindowUI), 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("Common_LackBook"), null, "Common_Confirm", () => { }));
                                }
                                else
                                {
                                    string Logstr = "";
                                    // Learning costs 60 game minutes; if the clock cannot advance,
                                    // the handler returns before anything is spent.
                                    if (!GameMgr.Get<IGameTimer>().StepMinute(60, GameTimerFuncTag.OnlyNoDrive, true))
                                    {
                                        return;
                                    }
                                    GameMgr.Get<IItemManager>().AddGoods(1008, -BookCount);

                                    Logstr = (GameMgr.Get<ISynthesisController>().LearnSynthesis(a.YourGoods.ID, GameMgr.Get<ISynthesisController>().GetLearnPercentage(a.YourGoods.ID), BookCount) ?
                                     Singleton<Localization>.Instance.GetText("Synthesis_LearnSuccess") : Singleton<Localization>.Instance.GetText("Synthesis_LearnFail"));

                                    MonoSingleton<UIManager>.Instance.Open(nameof(DialogWindowUI), 0,"",
                                         new DialogWindowUI.DialogWindowUIArg("Common_Inform", Logstr, null, "Common_Confirm", () => { SetChooseList(Type); }));
                                }
                            }));
                    }
                    else
                    {
                        MonoSingleton<UIManager>.Instance.Open(nameof(DialogWindowUI), 0, "",
                                      new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("Synthesis_CantLearn"), null, "Common_Confirm", () => {  }));
                    }
                    // Runs as soon as the learn button is clicked, before any confirmation dialog
                    // is answered.
                    SetChooseList(Type);
                });
            }
        }
    }
    /// <summary>
    /// Opens the quantity panel for one recipe. Listeners are cleared and re-added on each call so
    /// the buttons act only on the current recipe. TotalCount becomes the slider scale and the
    /// slider starts at 0.
    /// </summary>
    void OpenChooseAmountPanel(int TotalCount, SynthesisModel.SynWeightPositon a, SynthesisType Type)
    {
        //增加监听
        Get<Button>("Plus").onClick.RemoveAllListeners();
        Get<Button>("Plus").onClick.AddListener(() => { ChangeCount(1); });
        Get<Button>("PlusMuch").onClick.RemoveAllListeners();
        Get<Button>("PlusMuch").onClick.AddListener(() => { ChangeCount(10); });
        Get<Button>("Minus").onClick.RemoveAllListeners();
        Get<Button>("Minus").onClick.AddListener(() => { ChangeCount(-1); });
        Get<Button>("MinusMuch").onClick.RemoveAllListeners();
        Get<Button>("MinusMuch").onClick.AddListener(() => { ChangeCount(-10); });
        _gos["ChooseAmountPanel"].transform.Find("Panel/Cancle").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["ChooseAmountPanel"].transform.Find("Panel/Cancle").GetComponent<Button>().onClick.AddListener(() => { _gos["ChooseAmountPanel"].SetActive(false); });


        _totalCount = TotalCount;
        _gos["ChooseAmountPanel"].SetActive(true);
        slider.value = 0;

        _gos["ChooseAmountPanel"].transform.Find("Panel/Confirm").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["ChooseAmountPanel"].transform.Find("Panel/Confirm").GetComponent<Button>().onClick.AddListener(() => {
            // A quantity of 0 skips crafting, but the list is still rebuilt and the panel hidden.
            if (Mathf.RoundToInt(slider.value * _totalCount) > 0)
            {
                GameDateTime BeforeNow = GameMgr.Get<IGameTimer>().GetNow();
                GameMgr.Get<IGameTimer>().StepMinute(MonoSingleton<Data>.Instance.TableAgent.GetInt(GetListName(a.YourGoods.ID), a.YourGoods.ID.ToString(), "Time") * Mathf.RoundToInt(slider.value * _totalCount), GameTimerFuncTag.OnlyNoDrive, true);
                // The number of crafts comes from the minutes that actually elapsed, not the
                // requested quantity. Example: Time 30 with 120 elapsed minutes gives 4, and 100
                // elapsed minutes gives 3 because integer division drops the remainder.
                int _needCount =(GameMgr.Get<IGameTimer>().GetNow() - BeforeNow).TotalMinutes / MonoSingleton<Data>.Instance.TableAgent.GetInt(GetListName(a.YourGoods.ID), a.YourGoods.ID.ToString(), "Time");
                //记录制作成功失败与品质
                Dictionary<int, int> _Dic = new Dictionary<int, int>();
                for (int i = 0; i < Mathf.RoundToInt(_needCount); i++)
                {
                    int QualityIndex;
                    // Tallies successes by quality and deducts materials only for successful
                    // crafts; failed attempts in this loop cost no materials.
                    if (GameMgr.Get<ISynthesisController>().CraftSynthesis(a.YourGoods.ID, 1, GameMgr.Get<ISynthesisController>().GetPercentage(a.YourGoods.ID, 1f), out QualityIndex))
                    {
                        if(_Dic.ContainsKey(QualityIndex))
                        {
                            _Dic[QualityIndex]++;
                        }
                        else
                        {
                            _Dic[QualityIndex] = 1;
                        }
                        foreach (SynthesisModel.BoolSynMarities b in a.SynMarities)
                        {
                            if (b.Can)
                            {
                                GameMgr.Get<ISynthesisController>().SynthesisCost(b.ID, b.Cout);
                            }

                        }
                    }
                    
                }
                // An empty tally means no craft succeeded, including when no time elapsed.
                if(_Dic.Count==0)
                {
                    MonoSingleton<UIManager>.Instance.Open(nameof(DialogWindowUI), 0, "",
                           new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("Synthesis_WeSynthesisNothing"), null, "Common_Confirm", () => { }));
                }
                else
                {
                    StringBuilder str = new StringBuilder( Singleton<Localization>.Instance.GetText("Synthesis_SynthesisResult"));
                    // Lists counts for qualities 0, 1 and 2 only; other quality values are tallied
                    // but not shown.
                    if (_Dic.ContainsKey(0))
                    {
                        str.Append(a.YourGoods.Name);
                        str.Append( string.Format(":{0}\n", _Dic[0]));
                    }
                    if (_Dic.ContainsKey(1))
                    {
                        str.Append(Singleton<Localization>.Instance.GetText("Synthesis_Pro"));
                        str.Append(a.YourGoods.Name);
                        str.Append( string.Format(":{0}\n", _Dic[1]));
                    }
                    if (_Dic.ContainsKey(2))
                    {
                        str.Append(Singleton<Localization>.Instance.GetText("Synthesis_Legend"));
                        str.Append(a.YourGoods.Name);
                        str.Append(string.Format(":{0}\n", _Dic[2]));
                    }
                    MonoSingleton<UIManager>.Instance.Open(nameof(DialogWindowUI), 0, "",
                          new DialogWindowUI.DialogWindowUIArg("Common_Inform", str.ToString(), null, "Common_Confirm", () => { }));
                }
                
            }

            SetChooseList(Type);
            _gos["ChooseAmountPanel"].SetActive(false);
        });

    }

    /// <summary>
    /// Steps the selected quantity by value and clamps it to 0.._totalCount. Example: total 10,
    /// slider 0.3 (quantity 3), +10 clamps to 10 and sets the slider to 1. A total of 0 returns
    /// early, which also avoids dividing by it.
    /// </summary>
    protected void ChangeCount(int value)
    {
        if (_totalCount == 0)
        {
            return;
        }
        int index = Mathf.RoundToInt(slider.value * _totalCount);
        if (index + value > _totalCount)
        {
            index = _totalCount;
        }
        else if (index + value < 0)
        {
            index = 0;
        }
        else { index += value; }

        slider.value = (float)index / (float)_totalCount;
    }

    /// <summary>
    /// Picks the data table from the ID range: below 4999 "Objects", below 8999 "Parts", below
    /// 10999 "Equip". So 4999 maps to "Parts", and 10999 or above returns an empty name.
    /// </summary>
    string GetListName(int ID)
    {
        if(ID < 4999)
        {
            return "Objects";
        }
        if(ID<8999)
        {
            return "Parts";
        }
        if (ID < 10999)
        {
            return "Equip";
        }
        return "";
    }
    /// <summary>
    /// Each name must match a key in _gos; RgistBtn looks the button up directly.
    /// </summary>
    public void RegisterButton()
    {

        RgistBtn("Resources", SynthesisType.Resources);
        RgistBtn("Knife", SynthesisType.Knife);
        RgistBtn("Gun", SynthesisType.Gun);
        RgistBtn("GunPlus", SynthesisType.GunPlus);
        RgistBtn("Cloth", SynthesisType.Cloth);
        RgistBtn("Hat", SynthesisType.Hat);
        RgistBtn("Throw", SynthesisType.Throw);
        RgistBtn("Wheather", SynthesisType.Wheather);
        RgistBtn("State", SynthesisType.State);
        RgistBtn("Durable", SynthesisType.Durable);
        RgistBtn("Speed", SynthesisType.Speed);
        RgistBtn("Battle", SynthesisType.Battle);
        RgistBtn("Others", SynthesisType.Others);

    }
    /// <summary>
    /// A category button switches Index, sets the scrollbar value to 1 and rebuilds the list.
    /// </summary>
    void RgistBtn(string BtnName, SynthesisType synthesisType)
    {
        _gos[BtnName].GetComponent<Button>().onClick.AddListener(() => {
            Index = synthesisType;
            _Scrollbar.value = 1;
            SetChooseList(Index);
        });
    }
    /// <summary>
    /// Runs every frame at 1.5 alpha per second. While unlocked, _flashtime climbs past 1 (about
    /// 0.67 s from 0) and locks. Once locked, it falls to 0 and then clears _flashNode, which ends
    /// the highlight.
    /// </summary>
    void FlashLock()
    {
        float _FlashTime=1.5f;
        if (!_flashlock)
        {
            _flashtime += Time.deltaTime* _FlashTime;
            if (_flashtime > 1)
            {
                _flashlock = true;
            }

        }
        else
        {
            if (_flashtime > 0)
            {
                _flashtime-= Time.deltaTime * _FlashTime;
            }
            else
            {
                _flashtime = 0;
                _flashNode = null;
            }

        }
    }

    /// <summary>
    /// Keeps the node's RGB and replaces only its alpha with _flashtime, so the node fades in and
    /// back out.
    /// </summary>
    void ItemFlashBang()
    {
        if (_flashNode != null)
        {
            var a = _flashNode.GetComponent<Image>().color;
            _flashNode.GetComponent<Image>().color = new Color(a.r, a.g, a.b, _flashtime);
        }
    }

    /// <summary>
    /// Formats minutes for the time label. Example: 45 gives "45min" and 125 gives "2h5min". A
    /// negative value logs an error and returns an empty string.
    /// </summary>
    string GetTimeStr(int minute)
    {
        if(minute<0)
        {
            Debug.LogError("时间还能是负的来？");
            return "";
        }
        else if(minute < 60)
        {
            return minute+"min";
        }
        else
        {
            return minute/60 + "h"+ minute%60 + "min";
        }
    }
}
