/*
 * Event arguments that carry a title and a content string, both set through the constructor.
 */
using System;

public class ClickMessage : EventArgs
{
    public string Title;
    public string Content;
    public ClickMessage(string Title, string Content)
    {
        this.Title = Title;
        this.Content = Content;
    }
}
