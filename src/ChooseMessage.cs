/*
 * Carries an event's title and content as event arguments.
 */
using System;

/// <summary>
/// 事件选择的记录：事件标题和内容
/// </summary>
public class ChooseMessage : EventArgs
{
    public string EventTitle;
    public string EventContent;
}
