/*
 * Debug window for forcing game events listed in the DebugEventList table. On display, it gathers
 * the distinct tags of all listed events into a dropdown, and choosing a tag rebuilds the item
 * list with only that tag's events. Clicking an item makes it the current event, whose name and
 * description show in the detail area along with a button that forces the event through the event
 * manager. The selected event stays set across filter changes.
 */
using System.Collections.Generic;
using UnityEngine;
using IxraTor.Core;
using UnityEngine.UI;
using UnityEngine.Events;
using IxraTor.Utilities;
using App.Common;
using UnityEngine.Windows;

public class EventDebugToolUI : UIBase
{
    List<string> tagList;
    string currentEventId = "";
    string curTag;
    List<string> allTestEvent;
    [ChildComponentBind("ItemContent")] private Transform _itemContent;
    [ChildValueBind("Description", "text")] private string _description;
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        CollectObject();

        allTestEvent = MonoSingleton<Data>.Instance.TableAgent.CollectKey1("DebugEventList");
        tagList = new List<string>();
        // Tags keep the order in which they first appear in the table, and duplicates are skipped.
        foreach (var evnt in allTestEvent)
        {
            if (!tagList.Contains(MonoSingleton<Data>.Instance.TableAgent.GetString("DebugEventList", evnt, nameof(DebugEventListTable.Tag))))
                tagList.Add(MonoSingleton<Data>.Instance.TableAgent.GetString("DebugEventList", evnt, nameof(DebugEventListTable.Tag)));
        }

        List<Dropdown.OptionData> tagOptions = new List<Dropdown.OptionData>();
        foreach (var tag in tagList)
        {
            tagOptions.Add(new Dropdown.OptionData(tag));
        }
        Get<Dropdown>("TagSelection").options = tagOptions;
        Get<Dropdown>("TagSelection").onValueChanged.RemoveAllListeners();
        // The option index maps back to the tag text, so the tag list order and the dropdown order
        // must stay aligned.
        Get<Dropdown>("TagSelection").onValueChanged.AddListener((i) =>
        {
            SetFilter(tagOptions[i].text);
        });
        // The table must yield at least one tag, since the first one is applied right away.
        SetFilter(tagOptions[0].text);

        Utils.SetListener(Get<Button>("CloseButton").onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Close(this);
        });
    }

    void SetFilter(string tag = "")
    {
        curTag = tag;
        List<string> tmp = new List<string>();
        foreach (var evnt in allTestEvent)
        {
            // An empty tag matches every event; the dropdown always passes a real tag.
            if (tag == "" || MonoSingleton<Data>.Instance.TableAgent.GetString("DebugEventList", evnt, nameof(DebugEventListTable.Tag)) == tag)
                tmp.Add(evnt);
        }
        BuildMultipleItem(_itemContent, tmp, (item, EventId) =>
        {
            var data = "";
            // Each item shows its id and tag on the first line and the event name on the second.
            data += $"{EventId} {MonoSingleton<Data>.Instance.TableAgent.GetString("DebugEventList", EventId, nameof(DebugEventListTable.Tag))}\n";
            data += $"{MonoSingleton<Data>.Instance.TableAgent.GetString("DebugEventList", EventId, nameof(DebugEventListTable.EventName))}";

            item.transform.Find("Name").GetComponent<Text>().text = data;
            Utils.SetListener(item.GetComponent<Button>().onClick, () => { OnClickItem(EventId); });
        });

        // Refreshes the details, so they keep showing the selected event even when the new filter
        // hides it.
        UpdateText();
    }

    void OnClickItem(string index)
    {
        currentEventId = index;
        UpdateText();
    }

    void UpdateText()
    {

        if (currentEventId != "")
        {
            Get<Text>("EventTitle").text = MonoSingleton<Data>.Instance.TableAgent.GetString("DebugEventList", currentEventId, "EventName") ?? "";
            _description = MonoSingleton<Data>.Instance.TableAgent.GetString("DebugEventList", currentEventId, "Description") ?? "";
            Get<Button>("DebugButton").gameObject.SetActive(true);
            Utils.SetListener(Get<Button>("DebugButton").onClick, () =>
            {
                // Event ids are parsed as integers when the button is pressed, so the table keys
                // must be numeric.
                int eventId = int.Parse(currentEventId);
                GameMgr.Get<IEventManager>().ForceEvent(eventId);
            });
        }
        else
        {
            Get<Button>("DebugButton").gameObject.SetActive(false);
            Get<Text>("EventTitle").text = "";
            _description = "";
        }
        // Runs after _description is set in both branches.
        CommitValue();
    }
}
