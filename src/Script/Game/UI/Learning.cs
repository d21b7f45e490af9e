/*
 * Lets the player spend books (goods 1008) and game time for a chance at a new recipe (type 1) or
 * a skill change (type 2). OnDisplay limits the slider to the books held, and Update turns the
 * slider value into a book cost, a time cost and a success chance shown on screen. Confrim uses
 * the values Update last computed: it advances time, discards the books and rolls for the result.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using IxraTor.Core;
using IxraTor.Utilities;


public class LearningPanel : UIBase
{

    private Slider slider;

    int TimeUse;

    private int BookUse;

    private int GetMenuPercentage;

    private int type;

    public override void OnDisplay(object args)
    {
        _gos["Confrim"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Cancle"].GetComponent<Button>().onClick.RemoveAllListeners();
        CollectObject();
        _gos["Confrim"].GetComponent<Button>().onClick.AddListener(Confrim);
        _gos["Cancle"].GetComponent<Button>().onClick.AddListener(Cancle);
        slider                  =   _gos["Slider"].GetComponent<Slider>();
        // The slider allows at most 100 books or the number held. For recipe learning, it allows 0
        // once all recipes are known.
        slider.maxValue         =   Mathf.Min(100,((int)args == 1 && GameMgr.Get<ISynthesisController>().IsAllSynsMenu())?0:GameMgr.Get<IItemManager>().GetGoods(1008).GoodsCout);
        slider.minValue         =   0;
        slider.value            =   0;
        // args must be a boxed int; any other type makes the casts above and here throw.
        type                    =   (int)args;
        base.OnDisplay(args);
    }

    void Update()
    {
        
        if (type != 1 || !GameMgr.Get<ISynthesisController>().IsAllSynsMenu())
        {
            BookUse                 =   (int)slider.value;
            // Time is 30 minutes plus one minute per book.
            TimeUse                 =   (int)slider.value + 30;
            // Fewer than 10 books give 0%; otherwise the chance is (books + team intelligence) *
            // 2, capped at 100. For example, 20 books and intelligence 15 give 70%.
            GetMenuPercentage       =   BookUse < 10 ? 0 : (BookUse + GameMgr.Get<ITeamManager>().GetTeamIntelligence()) * 2;
            GetMenuPercentage       =   GetMenuPercentage > 100 ? 100 : GetMenuPercentage;
            _gos["TitleText"].GetComponent<Text>().text = (type==1?"获得新配方概率":"学习技能概率")+ GetMenuPercentage + "%";
            _gos["BookAmount"].GetComponent<Text>().text    =   "消耗时间:" + TimeUse + "min需要书本:" + BookUse;
        }
        else
        {
            _gos["TitleText"].GetComponent<Text>().text     =   "已经获得所有配方";
            _gos["BookAmount"].GetComponent<Text>().text    =   "无需再进行学习";
        }
    }

    void Confrim()
    {
        if (slider.value == 0)
            return;
        // If the time step is refused, the panel closes before any books are discarded.
        if (!GameMgr.Get<IGameTimer>().StepMinute(TimeUse, GameTimerFuncTag.OnlyNoDrive, true))
        {
            UIManager.Instance.Close("LearningPanel");
            return;
        }

        GameMgr.Get<IItemManager>().DiscardGoods(1008, BookUse);

        int random = UnityEngine.Random.Range(0, 100);

        // Random.Range(0, 100) gives 0 to 99, so a 70% chance succeeds on rolls 0 to 69, and a
        // 100% chance always succeeds.
        if(random < GetMenuPercentage)
        {
            if(type == 1)
            {
                GameMgr.Get<ISynthesisController>().GetRandomMenu();   
            }else if(type == 2)
            {
                
                // The skill index is drawn from 1 to 4, because the int overload of Random.Range
                // excludes 5.
                int ranSkill = UnityEngine.Random.Range(1,5);

                GameMgr.Get<IPeopleManager>().ChageStatus(true, ranSkill, 2);
            }


        } 
        else 
        {
            // After a failed roll, a second roll from 0 to 49 decides a consolation. For example,
            // at 20%, rolls 0–19 call ChageStatus(true, 5, 2), rolls 20–39 call it with 1, and
            // rolls 40–49 show the dialog. At 0%, the dialog always shows.
            random = UnityEngine.Random.Range(0, 50);

            if(random < GetMenuPercentage)
            {
                GameMgr.Get<IPeopleManager>().ChageStatus(true, 5, 2);
            }
            else if(random < (GetMenuPercentage *2))
            {
                GameMgr.Get<IPeopleManager>().ChageStatus(true, 5, 1);
            }
            else
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "真可惜，团队智力不足，什么都没获得，多看看书吧", null, "Common_Confirm", () => {}, -1));
            }
        }
        UIManager.Instance.Close("LearningPanel");
    }

    void Cancle()
    {
        UIManager.Instance.Close("LearningPanel");
    }
}
