/*
 * Event arguments that carry a single content string, set through the constructor.
 */
using System;

public class HintMessage : EventArgs
{
    public string Content;
    public HintMessage(string Content)
    {
        this.Content = Content;
    }
}
