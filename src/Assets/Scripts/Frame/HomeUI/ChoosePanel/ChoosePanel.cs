/*
 * Fills an event choice panel from a SystemEvent.Infor: the title, description and picture, then
 * one button per required choice id that matches a key of the "Choice" table. Each button's label
 * shows a time cost and an item cost, taken from table values and, for large values, scaled by the
 * default vehicle's Speed and engine OilConsumptio. The follow-up event is drawn by the weighted
 * roll in GetEvent while the list is built, not on click. A click first checks the required item
 * count, except for item 1002, then closes the panel and runs the drawn event.
 */
using System.Collections.Generic;
using UnityEngine;
using App.Common;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;
using DG.Tweening;
using App.Common.Proj;

public class ChoosePanel : UIBase
{
    /// <summary>
    /// Static log of roll traces. SetChooseList clears it, and each GetEvent call adds one line.
    /// </summary>
    public static List<string> DebugInformation = new List<string>();
    List<List<int>> Battle;
    List<int> Battle_1 = new List<int>();
    List<int> Battle_2 = new List<int>();
    List<int> Battle_3 = new List<int>();
    List<int> Battle_4 = new List<int>();
    #region UI元素
    
    private void Start()
    {
        // _gos is read by child name straight after this, so CollectObject must run first.
        CollectObject();
        _gos["CloseButton"].GetComponent<Button>().onClick.AddListener(CloseAll);
    }
    /// <summary>
    /// 关闭面板
    /// </summary>
    public void CloseAll()
    {
        UIManager.Instance.Close("ChoosePanel", "");
    }
    
    #endregion
    #region 初始化先后顺序
   
    public override void OnDisplay(object args)
    {
        // args must be a SystemEvent.Infor, because both the choice list and the picture path read
        // from it.
        SystemEvent.Infor infor= args as SystemEvent.Infor;
        SetChooseList(infor);
        // The sprite path is built from the event id, so EventID 12 loads "Pic/Event/12".
        _gos["Photo"].GetComponent<Image>().sprite= Resources.Load("Pic/Event/" + infor.EventID, typeof(Sprite)) as Sprite;
    }
    #endregion
    //设置选项列表
    #region 设置选项列表
    /// <summary>
    /// 设置选项列表
    /// </summary>
    /// <param name="Infor">事件信息</param>
    public void SetChooseList(SystemEvent.Infor Infor) {
        DebugInformation = new List<string>();
        // Collects again so the _gos lookups below do not depend on Start having already run.
        CollectObject();

        // Removes the nodes from an earlier display before the list is rebuilt.
        foreach (Transform transform in _gos["ChooseList"].transform)
        {
            Destroy(transform.gameObject);
        }
        _gos["Title"].GetComponent<Text>().text = Logic.GetDescription("Event", Infor.EventID.ToString(), "Title");
        _gos["Describe"].GetComponent<Text>().text = Logic.GetDescription("Event", Infor.EventID.ToString(), "Description");
        // Reserves 120 units of height per needed option, so 3 options give 360. The count comes
        // from NeedOption, even for ids that have no Choice row.
        float sizeY = Infor.NeedOption.Count*120 ;
        _gos["ChooseList"].GetComponent<RectTransform>().sizeDelta = new Vector2(_gos["ChooseList"].GetComponent<RectTransform>().sizeDelta.x, sizeY);
        // Every key is compared through int.Parse, so each Choice key must be an integer string.
        List<string> Options = MonoSingleton<Data>.Instance.TableAgent.CollectKey1("Choice");
        // Nodes follow NeedOption order, and a duplicated id produces a duplicate node.
        foreach (int need in Infor.NeedOption) {
            foreach (string option in Options) {
                if (need == int.Parse(option)) {
                    // The roll happens here, at build time. Reopening the panel rerolls, and the
                    // click uses this stored value.
                    int NextEventID = GetEvent(MonoSingleton<Data>.Instance.TableAgent.GetString("Choice",option,"CreatEvent"));
                    GameObject node = GameObject.Instantiate(Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/ChooseNode"), _gos["ChooseList"].transform);
                    node.transform.Find("Text").GetComponent<Text>().text = MonoSingleton<Data>.Instance.TableAgent.GetString("Choice", option.ToString(),"Description");
                    //汽油比较特殊 汽油时间占用大 汽油损耗也大 需要单独区分出来
                    if (MonoSingleton<Data>.Instance.TableAgent.GetInt("Choice", option.ToString(), "Time")!=0)
                    {
                        // Time values of 10 or more are distances divided by vehicle speed and
                        // rounded up: Time 25 with Speed 10 gives ceil(2.5) = 3h.
                        if (MonoSingleton<Data>.Instance.TableAgent.GetInt("Choice", option.ToString(), "Time") >= 10)
                        {
                            int costTime = (int)(System.Math.Ceiling(1.0 * MonoSingleton<Data>.Instance.TableAgent.GetInt("Choice", option.ToString(), "Time") / MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Speed));
                            node.transform.Find("Description").GetComponent<Text>().text = "消耗时间: " + costTime + "h";
                        }
                        else if (MonoSingleton<Data>.Instance.TableAgent.GetInt("Choice", option.ToString(), "Time") < 0)
                        {
                            int time = MonoSingleton<Data>.Instance.TableAgent.GetInt("Choice", option.ToString(), "Time");
                            if (time == -1) {
                                time = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "Search_1", "Value");
                            }
                            else if(time == -2) {
                                time = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "Search_2", "Value");
                            }
                            node.transform.Find("Description").GetComponent<Text>().text = "消耗时间: " + time + "h";
                        }
                        else {
                            // Times from 1 to 9 are shown unscaled.
                            node.transform.Find("Description").GetComponent<Text>().text = "消耗时间: " + MonoSingleton<Data>.Instance.TableAgent.GetInt("Choice", option.ToString(), "Time")+"h";
                        }
                    }
                    if (MonoSingleton<Data>.Instance.TableAgent.GetInt("Choice", option.ToString(), "CostObject")!=0)
                    {
                        // The Object field has the form "id_count". Part [0] is looked up in
                        // Objects for the name, and part [1] is the count.
                        string Name = MonoSingleton<Data>.Instance.TableAgent.GetString("Objects", MonoSingleton<Data>.Instance.TableAgent.GetString("Choice", option.ToString(), "Object").Split('_')[0], "Name");
                        int ItemCount = int.Parse(MonoSingleton<Data>.Instance.TableAgent.GetString("Choice", option.ToString(), "Object").Split('_')[1]) ;
                        //如果是汽油
                        if (int.Parse(MonoSingleton<Data>.Instance.TableAgent.GetString("Choice", option.ToString(), "Object").Split('_')[0])==1002&& ItemCount>=10)
                        {
                            ItemCount= (int)(System.Math.Ceiling(1.0* ItemCount / MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Speed))* (MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.OilConsumptio);
                        }

                        // When a time was shown, the item cost is appended after it; otherwise it
                        // replaces the label.
                        if (MonoSingleton<Data>.Instance.TableAgent.GetInt("Choice", option.ToString(), "Time")!=0)
                        {
                            node.transform.Find("Description").GetComponent<Text>().text += "  需要消耗: " + Name + " " + ItemCount;
                        }
                        else {
                            node.transform.Find("Description").GetComponent<Text>().text = "需要消耗: " + Name + " " + ItemCount;
                        }
                    }
                    // The handler captures option and the NextEventID that was already rolled.
                    node.GetComponent<Button>().onClick.AddListener(() => {
                        // An empty id part skips the item check entirely.
                        if (MonoSingleton<Data>.Instance.TableAgent.GetString("Choice", option.ToString(), "Object").Split('_')[0]!="") {
                            int ID = int.Parse(MonoSingleton<Data>.Instance.TableAgent.GetString("Choice", option.ToString(), "Object").Split('_')[0]) ;
                            int Count = int.Parse(MonoSingleton<Data>.Instance.TableAgent.GetString("Choice", option.ToString(), "Object").Split('_')[1]) ;
                            // This compares the raw table count, not the scaled count shown on the
                            // label, and item 1002 is exempt. A shortage opens a notice dialog and
                            // leaves the panel open.
                            if (GameMgr.Get<IItemManager>().GetGoodsCout(ID) < Count && ID != 1002) {
                                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
                                (
                                title: "Common_Inform",
                                info: MonoSingleton<Data>.Instance.TableAgent.GetString("Objects", ID.ToString(), "Name") + "不足",
                                confirmText: "Confirm_WoZhiDaoLe",
                                onConfirm: () => {
                                    return;
                                }
                                ));

                                return;
                            }
                        }
                        // The panel is closed before the rolled event is run.
                        UIManager.Instance.Close("ChoosePanel", "");
                        MonoSingleton<SystemEvent>.Instance.ImplementEvent(NextEventID);
                        return;
                        });
                }
            
            }
        }
    }

    /// <summary>
    /// 计算得出概率事件
    /// </summary>
    /// <param name="AllEvent"></param>
    /// <returns></returns>
    public int GetEvent(string AllEvent) {
        // AllEvent holds weight/id pairs such as "3_101|1_102". Splitting on both separators puts
        // weights at even indexes and ids at odd ones, so the token count must be even.
        int MaxNum = 0;
        List<int> Gailv = new List<int>();
        string[] AllNumber = AllEvent.Split('_','|');
        for (int i = 0; i < AllNumber.Length; i += 2) {
            MaxNum += int.Parse(AllNumber[i]);
            // Each id is added once per unit of its weight, so the example builds
            // [101,101,101,102] with MaxNum 4.
            for (int j = 0; j < int.Parse(AllNumber[i]); j++) {
                Gailv.Add(int.Parse(AllNumber[i + 1]));
            }
        }
        int SelectTime = 0;
         // The integer Random.Range excludes its upper bound, so this picks 0 to 3 and gives 101 a
         // 3/4 chance. The total weight must be positive for Gailv to have an entry.
         SelectTime = Random.Range(0, MaxNum);
        // The trace records the total weight, the roll, the raw string and the chosen id.
        DebugInformation.Add("随机的最大值是多少" + MaxNum + "随机出来的数据" + SelectTime+"  "+AllEvent+ "我要执行的事件的ID"+ Gailv[SelectTime]);
        return Gailv[SelectTime];
    }


   #endregion
}
