/*
 * Keeps a rolling in-game history of dialog and hint messages and a separate saved record of
 * engine error stack traces. Init fetches the persisted LogData, hooks Unity's log callback,
 * creates the entry queue and registers the Dialog and Hint message handlers. Each handler formats
 * a timestamped entry and pushes it onto a queue capped at MaxLogCount, and GetLog joins that
 * queue oldest first. Error and exception logs go into errorLog and are copied into LogData on
 * every append. OnDestroy unhooks the log callback and drops this module's message registrations.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using LogType = UnityEngine.LogType;

public class DailyRecordManager : LogicModuleBase, IDailyRecordManager
{
    /// <summary>
    /// Holds formatted entries with the oldest at the head; it stays null until ClearLog runs, so
    /// Init must call ClearLog before any handler can fire.
    /// </summary>
    private Queue<StringBuilder> currentLog;
    /// <summary>
    /// With the cap at 20, enqueuing a 21st entry makes Count 21, and the single Dequeue drops the
    /// oldest, leaving 20 again.
    /// </summary>
    private int MaxLogCount = 20;

    private StringBuilder errorLog;

    private LogData logData;

    public override void Init()
    {
        base.Init();

        RegisterData(out logData);
        // The saved error text is emptied on every Init, so errors from an earlier run are not
        // carried over.
        logData.log = "";
        errorLog = new StringBuilder();

        Application.logMessageReceived += LogCallback;

        // Runs before the handlers are registered, so they never see a null queue.
        ClearLog();

        Singleton<MessageManager>.Instance.Get<LogArg.LogType>(true).RegisterHandler(LogArg.LogType.Dialog,
            RecordDiaLog);
        Singleton<MessageManager>.Instance.Get<LogArg.LogType>(true).RegisterHandler(LogArg.LogType.Hint,
            RecordHint);
    }

    private void RecordDiaLog(object sender, EventArgs args)
    {
        var log = args as LogArg;
        if (log != null)
        {
            // Each entry both starts and ends with a newline, so joined entries are separated by a
            // blank line.
            var sb = new StringBuilder("\n");
            //time
            sb.Append(GameMgr.Get<IGameTimer>().GetNow().ToMomentString() + "\n");
            //title
            sb.Append(GetLocalizedDialogTitle(log.dialogMessage.Title) + "\n");
            //Content
            sb.Append(log.dialogMessage.Message + "\n");

            currentLog.Enqueue(sb);

            if (currentLog.Count > MaxLogCount)
            {
                currentLog.Dequeue();
            }
        }
    }

    /// <summary>
    /// A title with no table entry comes back empty from GetText, and the raw key is shown in its
    /// place.
    /// </summary>
    private string GetLocalizedDialogTitle(string originTitle)
    {
        var newTitle = Singleton<Localization>.Instance.GetText(originTitle);
        if (!String.IsNullOrEmpty(newTitle))
        {
            return newTitle;
        }

        return originTitle;
    }
    private void RecordEvent(object sender, EventArgs args)
    {
        var log = args as LogArg;
        if (log != null)
        {
            var sb = new StringBuilder("\n");
            //time
            sb.Append(GameMgr.Get<IGameTimer>().GetNow().ToMomentString() + "\n");
            //title
            sb.Append(log.eventMessage.EventTitle + "\n");
            //Content
            sb.Append(log.eventMessage.EventContent + "\n");

            currentLog.Enqueue(sb);

            if (currentLog.Count > MaxLogCount)
            {
                currentLog.Dequeue();
            }
        }
    }
    
    private void RecordHint(object sender, EventArgs args)
    {
        var log = args as LogArg;
        if (log != null)
        {
            // Here the time goes through its default string conversion, not ToMomentString as in
            // the dialog entry.
            var sb = new StringBuilder("\n");
            //time
            sb.Append(GameMgr.Get<IGameTimer>().GetNow() + "\n");
            //Content
            sb.Append(log.hintMessage.Content + "\n");

            currentLog.Enqueue(sb);

            if (currentLog.Count > MaxLogCount)
            {
                currentLog.Dequeue();
            }
        }
    }
    

    /// <summary>
    /// Appends entries in queue order, oldest first; an empty queue gives an empty string.
    /// </summary>
    public string GetLog()
    {
        var result = new StringBuilder();
        foreach (var log in currentLog)
        {
            result.Append(log);
        }

        return result.ToString();
    }

    /// <summary>
    /// Swaps in a new empty queue instead of emptying the old one.
    /// </summary>
    public void ClearLog()
    {
        currentLog = new Queue<StringBuilder>();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        Application.logMessageReceived -= LogCallback;
        Singleton<MessageManager>.Instance.RemoveAbout(this);
    }

    /// <summary>
    /// Only Error and Exception entries are kept, and only their stack trace is stored, not the
    /// message text in condition.
    /// </summary>
    private void LogCallback(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception)
        {
            // The length is checked before appending, so the buffer can pass 10000 by one trace;
            // after that, all further errors are dropped until Init creates a new builder.
            if (errorLog.Length > 10000) //太长的话游戏内读档记录这个会卡
            {
                return;
            }

            errorLog.Append(stackTrace + "\n");

            // The whole accumulated text is copied into the saved data on each append.
            logData.log = errorLog.ToString();
        }
    }
}

public class LogData : GameDataBase
{
    public string log;
}

/// <summary>
/// Each constructor fills just one of the three message fields and leaves the others null, so a
/// handler must read the field that matches the message type it was registered for.
/// </summary>
public class LogArg : EventArgs
{
    public enum LogType
    {
        Event,
        Dialog,
        Hint
    }

    public HintMessage hintMessage;

    public ChooseMessage eventMessage;
    public DialogWindowUI.DialogWindowUIArg dialogMessage;

    public LogArg(ChooseMessage message)
    {
        eventMessage = message;
    }

    public LogArg(DialogWindowUI.DialogWindowUIArg message)
    {
        dialogMessage = message;
    }

    public LogArg(HintMessage message)
    {
        hintMessage = message;
    }
}
