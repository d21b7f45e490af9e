/*
 * Shows a recruit confirmation for one person and, on Yes, moves that person into the crew if
 * there is room and enough of goods 1006. OnDisplay receives the person's ID as args, stores it in
 * AddPeople and fills the Information label from the people manager's AllPeople list. GetPeople
 * reads that stored ID later. A failed check opens a dialog and changes nothing; success deducts
 * the cost, moves the person, closes this window and then opens a success dialog.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;
using Common = App.Common;

public class EmployeeWindow : UIBase
{
    /// <summary>
    /// ID of the person on offer; OnDisplay sets it and GetPeople reads it.
    /// </summary>
    public int AddPeople;
                             
    // Start is called before the first frame update
    void Start()
    {
        CollectObject();
    
        // Clearing first means a click runs only the handlers added below.
        _gos["Yes"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["No"].GetComponent<Button>().onClick.RemoveAllListeners();
        
        _gos["Yes"].GetComponent<Button>().onClick.AddListener(GetPeople);
        _gos["No"].GetComponent<Button>().onClick.AddListener(Close);
    }

    public override void OnDisplay(object args)
    {
        this.CollectObject();
        // args.ToString() must be a whole number, or int.Parse throws.
        AddPeople = int.Parse(args.ToString());
        // If no entry matches, the label keeps its previous text; if several match, the last one
        // wins.
        foreach (Personal item in GameMgr.Get<IPeopleManager>().Getpeople().AllPeople)
        {
            if (item.PeopleID == AddPeople)
            {
                _gos["Information"].GetComponent<Text>().text = item.Name + "  需要:50零件";
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

   private void GetPeople()
   {
       AutoData autoData = MonoSingleton<Common.Data>.Instance.Get<AutoData>("Default");
       PeopleData peopleData = MonoSingleton<Common.Data>.Instance.Get<PeopleData>("Default");
       // The cap is MaxPeople plus PeoplePlus: with 5 and 1 the cap is 6, so a crew of 6 is
       // refused.
       if ((peopleData.NowPeople.Count) >= (autoData._autoMain.MaxPeople + autoData._autoMain.PeoplePlus))
       {
           MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
               new DialogWindowUI.DialogWindowUIArg("Common_Inform", "您的乘员已满", null,
                   "Common_Confirm",
                   () => { },
                   -1));
           return;
       }
       // This runs only after the capacity test, so a refused request never costs anything.
       if (GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout <
           MonoSingleton<Common.Data>.Instance.TableAgent.GetInt("Base", "PeopleCost", "Value"))
       {
           MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
               new DialogWindowUI.DialogWindowUIArg("Common_Inform", "没钱也想招人?", null,
                   "Common_Confirm",
                   () => { },
                   -1));
           return;

       }
       GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -=
           MonoSingleton<Common.Data>.Instance.TableAgent.GetInt("Base", "PeopleCost", "Value");
       string name = "null";
       // Walks backwards so RemoveAt(i) does not shift entries not yet visited; every match moves
       // from AllPeople to NowPeople.
       for (int i = GameMgr.Get<IPeopleManager>().Getpeople().AllPeople.Count-1; i >= 0; i--)
       {
           if (GameMgr.Get<IPeopleManager>().Getpeople().AllPeople[i].PeopleID == AddPeople)
           {

               GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Add(GameMgr.Get<IPeopleManager>().Getpeople().AllPeople[i]);
               name = GameMgr.Get<IPeopleManager>().Getpeople().AllPeople[i].Name;
             GameMgr.Get<IPeopleManager>().Getpeople().AllPeople.RemoveAt(i);
             
           }
       }
        // The window closes before the success dialog opens; name keeps "null" if nothing matched.
        Close();
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
            new DialogWindowUI.DialogWindowUIArg("Common_Inform", "招募"+name+"成功", null,
                "Common_Confirm",
                () => { },
                -1));
   }

   
   void Close()
    {
        MonoSingleton<UIManager>.Instance.Close("EmployeeWindow","");

    }
    
}
