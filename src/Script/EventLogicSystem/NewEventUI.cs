/*
 * Fills the event window from the EventContext passed as the display argument: title, text, and
 * one button per selection. A template with no selections gets a single confirm button carrying
 * index -1. Each button is enabled through IEventManager.CanChoose, and a disabled button shows
 * its conditions' descriptions. A click closes the window first, then calls ChooseSelection, which
 * may reopen it for the next queued event.
 */
using System.Collections.Generic;
using System.Linq;
using EventLogicSystem;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 事件窗口：显示事件名、正文和选项；选择后关闭窗口并运行选项的行为
/// </summary>
public class NewEventUI : UIBase
{
    private const string SelectionPrefab = "Prefabs/UI/EventSelection";

    private EventContext _context;

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        _context = (EventContext)args;
        ConditionEventTemplate template = _context.Template;
        Get<Text>("Title").text = template.Name;
        Get<Text>("Content").text = template.Text;

        // 没有选项时只有一个“确定”
        List<int> indexes = template.Selections.Count > 0 ? Enumerable.Range(0, template.Selections.Count).ToList() : new List<int> { -1 };
        Transform list = _gos["SelectionList"].transform;
        // Clears the buttons left from a previous event before building new ones.
        for (int i = list.childCount - 1; i >= 0; i--)
        {
            Destroy(list.GetChild(i).gameObject);
        }
        foreach (int index in indexes)
        {
            GameObject item = Singleton<ResourceManager>.Instance.Instantiate(SelectionPrefab, list);
            item.name = "Selection" + (index < 0 ? 0 : index);
            bool enable = index < 0 || GameMgr.Get<IEventManager>().CanChoose(_context, index);
            item.transform.Find("Text").GetComponent<Text>().text = SelectionText(index, enable);
            Button button = item.GetComponent<Button>();
            button.interactable = enable;
            int chosen = index;
            Utils.SetListener(button.onClick, () => Choose(chosen));
        }
    }

    private string SelectionText(int index, bool enable)
    {
        if (index < 0)
        {
            return Singleton<Localization>.Instance.GetText("Common_Confirm");
        }
        EventSelection selection = _context.Template.Selections[index];
        if (enable || selection.Conditions.Count == 0)
        {
            return selection.Name;
        }
        // 不可选时列出选项的条件
        return selection.Name + "\n(" + string.Join(", ", selection.Conditions.Select(c => c.GetDescription(_context))) + ")";
    }

    private void Choose(int index)
    {
        EventContext context = _context;
        // Close comes before ChooseSelection so that ShowNextWindow's FindUI check finds no window
        // and can open the next waiting event.
        MonoSingleton<UIManager>.Instance.Close(this);
        GameMgr.Get<IEventManager>().ChooseSelection(context, index);
    }
}
