/*
 * Shows one dungeon's exploration progress and its reward tiers, and lets the player claim the
 * tiers. OnDisplay takes a dungeon id, looks the dungeon up, fills the title, progress text,
 * slider and hint, then hands the dungeon to RefreshUI. RefreshUI builds one row per entry in
 * FinishExplorerRate, each with nested reward icons read from the DungeonRewardLevel table, and
 * calls RegisterBtn for each row's claim button. A claim grants the items and message points, sets
 * that tier's ExplorerRewardReceive flag, and calls RefreshUI again so the rows show the new
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DailyEntertainment.Script.ArchivementScript;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;
using App.Common;


public class DungeonExplorerRewardUI : UIBase
{
    void Start()
    {
        CollectObject();
    }


    public override void OnDisplay(object args)
    {
        // The argument must be a boxed int; any other type makes this unboxing cast throw
        // InvalidCastException.
        int dungeonId = (int) args;

        Dungeon dungeon;

        GameMgr.Get<DungeonCityManager>().TryGetDungeon(dungeonId,out dungeon);

        _gos["TitleText"].GetComponent<Text>().text=String.Format(Localization.Instance.GetText("DungeonExplorerRewardUIScript_Title"),dungeon.name);
        _gos["TitleText (1)"].GetComponent<Text>().text=String.Format(Localization.Instance.GetText("DungeonExplorerRewardUIScript_Progress"),dungeon.ExploreRate);
        // ExploreRate is read as a percentage, and the float cast keeps the fraction, so 45
        // becomes a slider value of 0.45.
        _gos["Slider"].GetComponent<Slider>().value=((float)dungeon.ExploreRate/100);

        Get<Button>("Close").onClick.AddListener(()=>
        {
           MonoSingleton<UIManager>.Instance.Close(this); 
        });

        _gos["Hint"].GetComponent<Text>().text= String.Format(Localization.Instance.GetText("DungeonExplorerRewardUIScript_Reward"),MonoSingleton<Data>.Instance.TableAgent.GetInt("Base","DungeonMessagePointReward","Value"));

        RefreshUI(dungeon);

    }

    public void RefreshUI(Dungeon dungeon)
    {
        //设置每个节点的图片，背景，文本
        List<bool> FinishExplorerData = dungeon.FinishExplorerRate;
        // Pairs each finished flag with its position as (tier index, finished), so the row
        // callback knows which tier and which table column it is building.
        List<(int, bool)> bools = FinishExplorerData.Select((t, i) => (i, t)).ToList();
        // Integer division gives the step between tier labels: 4 tiers give 25, labelled 25%, 50%,
        // 75%, 100%; 3 tiers give 33, labelled 33%, 66%, 99%.
        int percentStep = 100/(bools.Count);

        base.BuildMultipleItem(transform.Find("Panel/Scroll View/Viewport/Content"), bools, (gameObject, tuple) =>
        {

            // Tier indices start at 0, so the +1 makes the first row show one step, not 0%.
            gameObject.transform.Find("Image (1)/Text").GetComponent<Text>().text = $"{(tuple.Item1 + 1) * percentStep}%";

            //构建子物体
            string[] rewards =
                MonoSingleton<Data>.Instance.TableAgent.GetStrings("DungeonRewardLevel", dungeon.dungeonId.ToString(),
                    $"RewardLevel{tuple.Item1}");
            // Each reward string has the form resource_amount: the first part names a sprite under
            // Pic/property/, and the second part is shown as text.
            BuildMultipleItem(gameObject.transform.Find("Image (1)/Scroll View/Viewport/Content").transform,
                rewards, (go, reward) =>
                {
                    string resource = reward.Split('_')[0];
                    string value = reward.Split('_')[1];

                    go.transform.Find("ItemIcon").GetComponent<Image>().sprite =
                        Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + resource);
                    go.transform.Find("Amount").GetComponent<Text>().text = value;

                });

            //按钮是否可交互
            gameObject.transform.Find("Image (1)").GetComponent<Button>().interactable = tuple.Item2;
            //显示不可交互的
            gameObject.transform.Find("MaskPanel").gameObject.SetActive(dungeon.ExplorerRewardReceive[tuple.Item1]);
            //按钮文本修改已领取
            gameObject.transform.Find("Image (1)/Button/Text").GetComponent<Text>().text =
                dungeon.ExplorerRewardReceive[tuple.Item1]
                    ? Localization.Instance.GetText("DungeonExplorerRewardUIScript_Btn1")
                    : Localization.Instance.GetText("DungeonExplorerRewardUIScript_Btn2");

            // The claim button is enabled only by the tier's finished flag, while the mask and the
            // button text follow the received flag.
            gameObject.transform.Find("Image (1)/Button").GetComponent<Button>().interactable = tuple.Item2;

            //按钮注册事件
            RegisterBtn(gameObject, dungeon, tuple.Item1);

        });



    }

    /// <summary>
    /// Binds one row's claim button to grant the rewards for the given zero-based tier of this
    /// dungeon.
    /// </summary>
    void RegisterBtn(GameObject fatherObject,Dungeon dungeon,int level)
    {
        //按钮注册事件
        fatherObject.transform.Find("Image (1)/Button").GetComponent<Button>().onClick.RemoveAllListeners();
        // Old listeners are removed first, so when RefreshUI rebuilds the same row object the
        // button still holds only one handler.
        fatherObject.transform.Find("Image (1)/Button").GetComponent<Button>().onClick.AddListener(() =>
        {
            StockInfo stockInfo=new StockInfo();
            
            //查表
            
            string[] Rewards =
                MonoSingleton<Data>.Instance.TableAgent.GetStrings("DungeonRewardLevel",dungeon.dungeonId.ToString(),
                    $"RewardLevel{level}");

            foreach (var reward in Rewards)
            {
                // The item id and count are parsed from the same resource_amount strings;
                // Convert.ToInt32 throws FormatException if either part is not numeric.
                int itemId = Convert.ToInt32(reward.Split('_')[0]);
                int num = Convert.ToInt32(reward.Split('_')[1]);
                stockInfo.Add(itemId, num);
            }

            // Every claim adds the same flat message-point amount from the Base table, whatever
            // the tier.
            GameMgr.Get<ITeamManager>().GetMessagePoint().CurrentMessagePoint +=
                MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "DungeonMessagePointReward", "Value");

            MonoSingleton<ArchivementMono>.Instance.archivementGlobalData.PlayerStatus.DungeonReward++;

            StringBuilder sb=new StringBuilder();
            sb.Append(Localization.Instance.GetText("DungeonExplorerRewardUIScript_GetReward"));
            // Each collected entry is added to the inventory and appended to the message as name x
            // count followed by a comma.
            foreach (Items info in stockInfo.items)
            {

                GameMgr.Get<IItemManager>().AddGoods(info.ID, info.GoodsCout);
                sb.Append(
                    $"{info.Name}x{info.GoodsCout}, ");
            }
            sb.Append(String.Format(Localization.Instance.GetText("DungeonExplorerRewardUIScript_Reward2"),MonoSingleton<Data>.Instance.TableAgent.GetInt("Base","DungeonMessagePointReward","Value")));
             MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                    new DialogWindowUI.DialogWindowUIArg(
                        Localization.Instance.GetText("DungeonExplorerRewardUIScript_ExploreReward"),
                        sb.ToString(),
                        null,
                        "Common_Confirm",
                        () =>
                        {

                        }));

             // The tier is marked received only after the rewards are granted, and the rebuild
             // that follows redraws the mask and button text.
             dungeon.ExplorerRewardReceive[level] = true;

             RefreshUI(dungeon);


        });

    }


}
