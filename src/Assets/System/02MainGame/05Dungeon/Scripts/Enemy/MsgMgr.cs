using IxraTor.Core;

/// <summary>
/// 消息管理的简写：MsgMgr.Get&lt;T&gt;() 即 MessageManager.Instance.Get&lt;T&gt;()
/// </summary>
public static class MsgMgr
{
    public static MessageChannel<T> Get<T>()
    {
        return MessageManager.Instance.Get<T>();
    }
}
