/*
 * Lists the food in cargo for one team member and feeds the chosen item to them. OnDisplay takes
 * the member's index in the current team and wires Close. UpdateUI then refreshes packages and
 * rebuilds one row per food item with a count above zero. Each row's button calls PeopleEat and,
 * if this window is still open, rebuilds the list so changed counts show and emptied items drop
 * out.
 */
using System.Linq;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 进食界面（队员界面的“吃”）：列出车上的食物与效果，点一样给这名队员吃下
/// </summary>
public class EatFoodUI : UIBase
{
    private int hero;

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        // args must be a boxed int index into PeopleData.NowPeople.
        hero = (int)args;
        Get<Button>("Close").onClick.SetListener(() => MonoSingleton<UIManager>.Instance.Close(this));
        UpdateUI();
    }

    void UpdateUI()
    {
        GameMgr.Get<IItemManager>().RefreshPackages();
        var people = MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[hero];
        Get<Text>("Title").text = Singleton<Localization>.Instance.GetText("Key_Eat");
        Get<Text>("PeopleName").text = people.Name;
        Get<Image>("PeopleImage").sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + people.ImageId);
        var foods = GameMgr.Get<IItemManager>().GetAllFood().Where(item => item.GoodsCout > 0).ToList();

        BuildMultipleItem(Get<Transform>("Food"), foods, (child, item) =>
        {
            float hungryReduce, moodReduce;
            // Food items carry these values as properties; other items read them from their
            // Characteristic entries.
            if (item is Food food)
            {
                hungryReduce = food.HungryReduce;
                moodReduce = food.MoodReduce;
            }
            else
            {
                item.Characteristic.TryGetValue("HungryReduce", out hungryReduce);
                item.Characteristic.TryGetValue("MoodReduce", out moodReduce);
            }
            // A negative mood value is wrapped in red rich-text color tags, and the closing tag is
            // added only when the opening one was.
            string color = moodReduce < 0 ? "<color=#E70000>" : "";
            child.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + item.ID.ToString());
            child.transform.Find("Text").GetComponent<Text>().text = item is Food ? ((Food)item).FullName : item.Name;
            child.transform.Find("Info").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("EatFoodUIScript_EatingAffect",
                hungryReduce.ToString(), color, moodReduce.ToString(), color == "" ? "" : "</color>");
            child.transform.Find("Count").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("Common_Remain", item.GoodsCout.ToString());
            child.transform.Find("Button").GetComponent<Button>().onClick.SetListener(() =>
            {
                GameMgr.Get<IPeopleEvent>().PeopleEat(hero, item);
                // The list is rebuilt only while this window is still open.
                if (MonoSingleton<UIManager>.Instance.FindUI("EatFoodUI"))
                {
                    UpdateUI();
                }
            });
        });
    }
}
