/*
 * Merges dialog windows that share a Collection by listening to UI hook messages registered in
 * Start. PostOpenUI records each opened DialogWindowUI with its argument, and CloseUI drops it. On
 * OpenUI, a dialog whose Collection matches a recorded one is appended to that window's text
 * instead, and the hook argument's willReturn is set.
 */
using System;
using System.Collections.Generic;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

public class DialogUIFolder : MonoBehaviour
{
    /// <summary>
    /// Open dialog windows paired with the argument object whose Message they show.
    /// </summary>
    List<(DialogWindowUI,DialogWindowUI.DialogWindowUIArg)> uis = new List<(DialogWindowUI, DialogWindowUI.DialogWindowUIArg)>();
    void Start()
    {
        Singleton<MessageManager>.Instance.Get<HookType>(true).RegisterHandler(HookType.Hook,OnMessage);
    }

    void OnMessage(object sender, EventArgs args)
    {
        if (args is HookArg arg)
        {
            switch (arg.hookType)
            {
                case HookType.OpenUI when arg.args[0].ToString()=="DialogWindowUI":
                {
                    var DialogArg = arg.args[1] as DialogWindowUI.DialogWindowUIArg;
                    // A negative Collection is never merged.
                    if(DialogArg==null || DialogArg.Collection<0)
                        break;
                    foreach (var val in uis)
                    {
                        // The first recorded match wins; an open "A" receiving "B" shows "A\n\nB".
                        if (val.Item2.Collection == DialogArg.Collection)
                        {
                            val.Item2.Message += "\n\n"+DialogArg.Message;
                            val.Item1.SetOnlyText();
                            // Returning here skips the break so the flag stays set only on a
                            // merge.
                            arg.willReturn = true;
                            return;
                        }
                    }
                    break;
                }
                case HookType.PostOpenUI when arg.args[0].ToString()=="DialogWindowUI":
                {
                    var win=arg.args[1] as DialogWindowUI;
                    var arg2=arg.args[2] as DialogWindowUI.DialogWindowUIArg;
                        
                    if(win==null || arg2==null)
                        break;
                    uis.Add((win,arg2));
                    break;
                }
                case HookType.CloseUI when arg.args[0].ToString()=="DialogWindowUI":
                {
                    var win=arg.args[1] as DialogWindowUI;
                    if (win != null)
                        for (int i = 0; i < uis.Count; i++)
                        {
                            if (uis[i].Item1 == win)
                            {
                                // Only the first entry for this window is removed before
                                // returning.
                                uis.RemoveAt(i);
                                return;
                            }
                        }
                    break;
                }
            }
        }
    }
}
