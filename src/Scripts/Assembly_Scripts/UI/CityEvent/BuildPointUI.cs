/*
 * Shows one road build point: the materials it needs, how much of each is already stocked, and how
 * far construction has progressed against its time. OnDisplay pauses driving and time, finds the
 * build point from a string argument, draws the panel, then wires the add-all and cancel buttons.
 * UpdateUI redraws the material rows, the progress bar and the hint, and it runs again after every
 * stock change, so the counts each row captures stay current. Materials move from the player's
 * goods into the point's stock, either all at once or one material at a time.
 */
using System.Linq;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class BuildPointUI : UIBase
{
    private MapTrigger tri;
    private TriggerRoad triggerRoad;
    private TriggerRoad.BuildPoint point;

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        GameMgr.Get<IMapSystem>().StopDriveAndTime();
        // The argument has the form "index_trigger_buildID". For example, "3_7_2" passes 3 and 7
        // to GetTrigger and picks build point 2. All three parts must parse as integers.
        string[] strings = args.ToString().Split('_');
        int index = int.Parse(strings[0]);
        int trigger = int.Parse(strings[1]);
        int buildID = int.Parse(strings[2]);

        tri = GameMgr.Get<IMapSystem>().GetTrigger(index, trigger);
        triggerRoad = tri.TriggerController as TriggerRoad;
        point = triggerRoad.buildPoints[buildID];
        UpdateUI();
        // Shows how many points remain from this one to the end of the list. With 5 points and
        // buildID 2, it shows 3.
        Get<Text>("RoadInfo").text = string.Format(Singleton<Localization>.Instance.GetText("BuildPointUIScript_RoadInfo"), triggerRoad.Name, triggerRoad.buildPoints.Count - buildID);

        Utils.SetListener(Get<Button>("AddAll").onClick, () =>
        {
            StockInfo info = new StockInfo();
            bool FullDone = true;
            foreach (Items item in point.itemNeed.items)
            {
                // FullDone is judged on the stock before this click adds anything. It stays true
                // only when every material already met its requirement.
                if (point.stock.GetItemCount(item.ID) < item.GoodsCout)
                    FullDone = false;
                int num = GameMgr.Get<IItemManager>().GetGoodsCout(item.ID);
                int hadData = point.stock.GetItemCount(item.ID);
                // Adds what the player owns, capped at what is still missing. If 10 are needed, 4
                // are stocked and 3 are owned, it adds 3; if 20 are owned, it adds 6.
                int addCount = UnityEngine.Mathf.Min(num, item.GoodsCout - hadData);
                info.Add(item.ID, addCount);
                // The same amount leaves the player's goods and enters the point's stock. The
                // amount was also recorded in info for the message.
                GameMgr.Get<IItemManager>().AddGoods(item.ID, -addCount);
                point.stock.Add(item.ID, addCount);
            }

            if (FullDone)
                UIManager.Instance.Open("DialogWindowUI", 1, "", new DialogWindowUI.DialogWindowUIArg(
                    "Common_Inform", Singleton<Localization>.Instance.GetText("BuildPointUIScript_EnoughMaterial"), null, "Common_Confirm"));
            else if (info.IsEmpty())
                UIManager.Instance.Open("DialogWindowUI", 1, "", new DialogWindowUI.DialogWindowUIArg(
                    "Common_Inform", Singleton<Localization>.Instance.GetText("BuildPointUIScript_NoMaterial1"), null, "Common_Confirm"));
            else
                UIManager.Instance.Open("DialogWindowUI", 1, "", new DialogWindowUI.DialogWindowUIArg(
                    "Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("BuildPointUIScript_AddMaterial1"), info.ToString("Objects")), null, "Common_Confirm"));

            // Redraws so the rows and the Add handlers use the new stock.
            UpdateUI();
        });
        Utils.SetListener(Get<Button>("Cancel").onClick, () =>
        {
            UIManager.Instance.Close(this);
        });
    }

    public void UpdateUI()
    {
        BuildMultipleItem<Items>(Get<RectTransform>("Materials"), point.itemNeed.items, (go, item) =>
        {
            go.transform.Find("Name").GetComponent<Text>().text = item.Name;
            int stockCount = point.stock.GetItemCount(item.ID);
            // The slider shows the stocked fraction of the requirement, so 4 of 10 gives 0.4.
            go.transform.Find("Slider").GetComponent<Slider>().value = stockCount / (float)item.GoodsCout;
            go.transform.Find("Count").GetComponent<Text>().text = $"{stockCount}/{item.GoodsCout}";
            // stockCount is captured when the row is built. UpdateUI runs after every change, so
            // the value used here matches the current stock.
            Utils.SetListener(go.transform.Find("Add").GetComponent<Button>().onClick, () =>
            {
                int num = GameMgr.Get<IItemManager>().GetGoodsCout(item.ID);
                if (num > 0)
                {
                    // num is positive at this point, so a zero minimum means the point already
                    // holds the full requirement.
                    if (UnityEngine.Mathf.Min(num, item.GoodsCout - stockCount) == 0)
                        UIManager.Instance.Open("DialogWindowUI", 1, "", new DialogWindowUI.DialogWindowUIArg(
                            "Common_Inform", Singleton<Localization>.Instance.GetText("BuildPointUIScript_EnoughMaterial"), null, "Common_Confirm"));
                    else UIManager.Instance.Open("ChooseAmountPanel", 1, "", new ChooseAmountUIArg(UnityEngine.Mathf.Min(num, item.GoodsCout - stockCount), (int value) =>
                    {
                        GameMgr.Get<IItemManager>().AddGoods(item.ID, -value);
                        point.stock.Add(item.ID, value);
                        UIManager.Instance.Open("DialogWindowUI", 1, "", new DialogWindowUI.DialogWindowUIArg(
                            "Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("BuildPointUIScript_AddMaterial2"), value, item.Name), null, "Common_Confirm"));
                        UpdateUI();
                    }));
                }
                else UIManager.Instance.Open("DialogWindowUI", 1, "", new DialogWindowUI.DialogWindowUIArg(
                    "Common_Inform", Singleton<Localization>.Instance.GetText("BuildPointUIScript_NoMaterial2"), null, "Common_Confirm")); ;
            });
        });
        // Time progress is the fraction of the build duration that has elapsed, measured in
        // minutes.
        Get<Slider>("TotalProgress").value = (float)point.currentTime.TotalMinutes / (float)point.duration.TotalMinutes;
        Get<Text>("LeftTime").text = Singleton<Localization>.Instance.GetText("Key_ItemRemain") + (point.duration - point.currentTime).ToDurationString();
        // rate becomes the lowest stocked fraction among the materials. With no materials, it
        // stays at float.MaxValue and the hint is left unchanged.
        float rate = float.MaxValue;
        foreach(Items item in point.itemNeed.items)
        {
            float r = (float)point.stock.GetItemCount(item.ID) / item.GoodsCout;
            if (r < rate) rate = r;
        }
        // The else belongs to the inner if. For example, fractions 0.5 and 0.8 give a rate of 0.5:
        // time progress of 0.3 shows the notice, and 0.6 shows the red stop message. When every
        // material is over its requirement, rate exceeds 1 and the hint is not touched.
        if (rate <= 1f)
            if ((float)point.currentTime.TotalMinutes / (float)point.duration.TotalMinutes < rate)
                Get<Text>("HintInfo").text = Singleton<Localization>.Instance.GetText("BuildPointUIScript_Notice");
            else Get<Text>("HintInfo").text = "<color=red>" + Singleton<Localization>.Instance.GetText("BuildPointUIScript_ConstructionStop") + "</color>";
    }
}
