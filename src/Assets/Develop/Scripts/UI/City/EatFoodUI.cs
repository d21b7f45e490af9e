using System.Collections.Generic;
using IxraTor.Core;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Utilities;
using App.Common;

/// <summary>
/// 给成员挑选食物进食的界面（人物界面的“吃饭”）
/// </summary>
public class EatFoodUI : UIBase
{
    private int hero;

    void Awake()
    {
        Singleton<MessageManager>.Instance.Get<GlobleEvent>(true).RegisterHandler(GlobleEvent.EatFood, (o, arg) => UpdateUI());
    }

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        hero = (int)args;
        Get<Button>("Close").onClick.SetListener(() => UIManager.Instance.Close(this));
        UpdateUI();
    }

    void UpdateUI()
    {
        if (hero >= MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople.Count)
        {
            return;
        }
        GameMgr.Get<IItemManager>().RefreshPackages();
        var people = MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[hero];
        Get<Text>("Title").text = Singleton<Localization>.Instance.GetText("Key_Eat");
        Get<Text>("PeopleName").text = people.Name;
        Get<Image>("PeopleImage").sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + people.ImageId);
        // 熟食与带“Food”标签的物品
        var foods = new List<Items>();
        foreach (var item in MonoSingleton<Data>.Instance.Get<ItemData>().foods)
        {
            if (item.GoodsCout > 0)
                foods.Add(item);
        }
        foreach (var item in MonoSingleton<Data>.Instance.Get<ItemData>().items)
        {
            if (item.tags.Contains("Food") && item.GoodsCout > 0)
                foods.Add(item);
        }

        BuildMultipleItem(Get<Transform>("Food"), foods, (child, item) =>
        {
            child.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + item.ID.ToString());
            float hungryReduce, moodReduce;
            if (item is Food food)
            {
                child.transform.Find("Text").GetComponent<Text>().text = food.FullName;
                hungryReduce = food.HungryReduce;
                moodReduce = food.MoodReduce;
            }
            else
            {
                child.transform.Find("Text").GetComponent<Text>().text = item.Name;
                item.Characteristic.TryGetValue("HungryReduce", out hungryReduce);
                item.Characteristic.TryGetValue("MoodReduce", out moodReduce);
            }
            string color = moodReduce < 0 ? "<color=#E70000>" : "";
            child.transform.Find("Info").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("EatFoodUIScript_EatingAffect",
                Mathf.RoundToInt(hungryReduce * people.GetHungryRate()).ToString(), color, moodReduce.ToString(), color == "" ? "" : "</color>");
            child.transform.Find("Count").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("Common_Remain", item.GoodsCout.ToString());
            child.transform.Find("Button").GetComponent<Button>().onClick.SetListener(() =>
            {
                GameMgr.Get<IPeopleEvent>().PeopleEat(hero, item);
            });
        });
    }
}
