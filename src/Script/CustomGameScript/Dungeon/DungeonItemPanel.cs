/*
 * A context popup for one item held by a dungeon team member: it places itself at the mouse
 * position and offers use or equip, an info dialog, discard, and one transfer button per other
 * team member. Discard and transfer share a quantity chooser whose slider holds a fraction of the
 * item count, turned into a whole amount by rounding slider.value times _totalCount. OnDisplay
 * must run first: it stores the argument, wires every button through Init, and registers a
 * DungeonMsg.UpdateUI handler that calls Close. Any action that dispatches UpdateUI therefore also
 * closes this popup.
 */
using System.Collections.Generic;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class DungeonItemPanel : UIBase
{

    /// <summary>
    /// Filled by OnDisplay with an as-cast, so an argument of another type leaves it null and Init
    /// then fails on args.item.
    /// </summary>
    public DungeonItemPanelArg args;

    public Canvas canvas;
    RectTransform canvasRect;

    Slider slider;
    /// <summary>
    /// Item count that the slider fraction scales. Close and ChangeCount treat zero as no chooser
    /// in use.
    /// </summary>
    int _totalCount;

    private void Awake()
    {
        // The first Canvas found in the scene becomes the space that Init converts mouse positions
        // into.
        canvas = FindObjectOfType<Canvas>();
        canvasRect = canvas.GetComponent<RectTransform>();
        slider = Get<Slider>("Slider");
    }

    private void Update()
    {
        // The title shows the chosen amount only while the chooser is visible. Example: slider 0.5
        // of 7 gives RoundToInt(3.5) = 4.
        if (Get<Transform>("ChooseAmountPanel").gameObject.activeInHierarchy)
        {
            Get<Text>("TitleText").text =Localization.Instance.GetText("Key_SelectQuantity") +
                                         Mathf.RoundToInt(slider.value * _totalCount);
        }
    }

    public class DungeonItemPanelArg
    {
        public Vector3 MousePos;
        public int HeroId;

        public string TeamId;
        public Items item;
        public DungeonItemPanelArg(Vector3 pos, int heroID, string teamId, Items _item)
        {
            MousePos = pos;
            HeroId = heroID;
            TeamId = teamId;
            item = _item;
        }
    }
    /// <summary>
    /// 打开对话框
    /// </summary>
    /// <param name="_args"></param>
    public override void OnDisplay(object _args)
    {
        base.OnDisplay(_args);
        args = _args as DungeonItemPanelArg;

        Init();
		
		// RemoveAbout(this) is called before registering, so each display starts from a fresh
		// registration for this panel.
		Singleton<MessageManager>.Instance.Get<DungeonMsg>().RemoveAbout(this);
		Singleton<MessageManager>.Instance.Get<DungeonMsg>().RegisterHandler(DungeonMsg.UpdateUI,delegate(object sender, System.EventArgs e)
        {
            Close();
        });
    }

    public void Init()
    {
        Get<Transform>("ChooseAmountPanel").gameObject.SetActive(false);
        // A null camera suits an overlay canvas. If the conversion fails, Main keeps its previous
        // position.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, Input.mousePosition, null,
            out Vector2 locPoint))
        {
            Get<RectTransform>("Main").anchoredPosition = locPoint;
        }

        Utils.SetListener(Get<Button>("MaskPanel").onClick,delegate
        {
            Close();
        });
        SetBtnText();
        Utils.SetListener(Get<Button>("UseBtn").onClick, delegate
        {
            // The item is used first, then UpdateUI is dispatched, which reaches the handler from
            // OnDisplay and closes the panel.
            UseProperty();
	        //更新这个界面
	        Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI,
		        this);
        });

        Utils.SetListener(Get<Button>("InfoBtn").onClick, delegate  
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", 
                new DialogWindowUI.DialogWindowUIArg(
                    "Common_ItemInfo",
                    args.item.Name + '\n'+ args.item.Description.Replace("\\r\\n", "\r\n") +'\n'+
                    Localization.Instance.GetText("Common_Weight") +string.Format("{0}",args.item.Weight),
                    null,
                    "Common_Confirm",
                    () =>
                    {
                    })); 
			
	        //更新这个界面
	        Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI,
		        this);
        });
        Utils.SetListener(Get<Button>("DiscardBtn").onClick, delegate
        {
	        // IdTo of -1 marks a discard rather than a transfer to another member.
	        OpenChooseAmountPanel(args.item.GoodsCout,args.HeroId,-1);        
        });

        //按钮子物体（除构建的道具拥有者外的武将）
        List<int> membersList =
            new List<int>(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allTeams[args.TeamId].MembersIdList);
        // The owner is removed from the copied list so only transfer targets get buttons.
        // List.Remove drops only the first match.
        membersList.Remove(args.HeroId);

        BuildMultipleItem(Get<Transform>("BtnParent"), membersList, (childBtn, memberId) =>
        {
            Personal personal = GameMgr.Get<IPeopleManager>().GetPeopleByID(memberId);
            // Each child button is named by the member id it transfers to.
            childBtn.name = memberId.ToString();

            Utils.SetListener(childBtn.GetComponent<Button>().onClick, delegate
            {
                OpenChooseAmountPanel(args.item.GoodsCout, args.HeroId, memberId);
            });

            childBtn.transform.Find("BtnText").GetComponent<Text>().text = personal.Name;
        });


    }

    void SetBtnText()
    {
        if (args.item is Equip)
        {
            Get<Text>("UseBtnText").text = Localization.Instance.GetText("Common_Equip");
        }
        else
        {
            Get<Text>("UseBtnText").text =  Localization.Instance.GetText("Key_Use");
        }
    }


    /// <summary>
    /// 使用道具
    /// </summary>
    void UseProperty()
    {
        //拿item 所属角色id去使用道具
        GameMgr.Get<IDungeonCityManager>().TryMemberUseItem(args.item.ID,args.HeroId);

    }


    /// <summary>
    /// 关闭对话框
    /// </summary>
    void Close()
    {

        _totalCount = 0;
        slider.value = 0;
        Get<Transform>("ChooseAmountPanel").gameObject.SetActive(false);
        MonoSingleton<UIManager>.Instance.Close(this);
    }



    /// <summary>
    /// 打开数量选择面板，用于丢弃或转移物品
    /// </summary>
    private void OpenChooseAmountPanel(int TotalCount,int IdFrom,int IdTo)
    {
        Get<Button>("Plus").onClick.RemoveAllListeners();
        Get<Button>("Plus").onClick.AddListener(() => { ChangeCount(1); });
        Get<Button>("PlusMuch").onClick.RemoveAllListeners();
        Get<Button>("PlusMuch").onClick.AddListener(() => { ChangeCount(10); });
        Get<Button>("Minus").onClick.RemoveAllListeners();
        Get<Button>("Minus").onClick.AddListener(() => { ChangeCount(-1); });
        Get<Button>("MinusMuch").onClick.RemoveAllListeners();
        Get<Button>("MinusMuch").onClick.AddListener(() => { ChangeCount(-10); });

        // Cancel closes the whole popup, not just the chooser.
        Get<Transform>("ChooseAmountPanel").Find("Panel/Cancle").GetComponent<Button>().onClick.RemoveAllListeners();
        Get<Transform>("ChooseAmountPanel").Find("Panel/Cancle").GetComponent<Button>().onClick.AddListener((() =>
        {
            Get<Transform>("ChooseAmountPanel").gameObject.SetActive(false);
            Close();
        }));

        // The count is set and the slider reset to zero before use, so the chosen amount starts at
        // 0.
        _totalCount = TotalCount;
        Get<Transform>("ChooseAmountPanel").gameObject.SetActive(true);
        slider.value = 0;
        Get<Transform>("ChooseAmountPanel").Find("Panel/Confirm").GetComponent<Button>().onClick.RemoveAllListeners();
        Get<Transform>("ChooseAmountPanel").Find("Panel/Confirm").GetComponent<Button>().onClick.AddListener((() =>
        {
	        //丢弃物品
	        if (IdTo == -1)
	        {
		        // The amount is rounded from the slider the same way the title shows it. Discard
		        // returns right after dispatching, and the UpdateUI handler does the closing.
		        GameMgr.Get<IItemManager>().DiscardPersonalGoods(args.item.ID,Mathf.RoundToInt(slider.value * _totalCount),args.HeroId)
			        ;
		        Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI,
			        this);
		        return;

	        }
	        //转移物品
	        GameMgr.Get<IDungeonCityManager>()
		        .ExchangePersonalProperty(args.item, Mathf.RoundToInt(slider.value * _totalCount), IdFrom, IdTo);
	        
	        // After a transfer, an item whose count has reached zero is dropped from args.
	        if (args.item.GoodsCout <= 0)
	        {
		        args.item = null;
	        }
			
	        //更新这个界面
	        Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI,
		        this);
	        
	        Get<Transform>("ChooseAmountPanel").gameObject.SetActive(false);
	        Close();

        }));


    }
    /// <summary>
    /// 修改物品槽真实数量
    /// </summary>
    protected void ChangeCount(int value)
    {
        if (_totalCount == 0)
        {
            return;
        }

        // The current amount is recovered from the slider, stepped, then clamped to 0…_totalCount.
        // Example: total 25 and slider 0.4 give 10. A +10 step gives 20 and a slider of 0.8. A
        // second +10 would give 30, which clamps to 25.
        int newCount = Mathf.RoundToInt(slider.value * _totalCount);

        if ((newCount + value) > _totalCount)
        {
            newCount = _totalCount;
        }
        else if ((newCount + value) < 0)
        {
            newCount = 0;
        }
        else
        {
            newCount += value;
        }

        // The float cast is required, because integer division would snap the slider to 0 or 1.
        slider.value = (float)newCount / _totalCount;

    }
}
