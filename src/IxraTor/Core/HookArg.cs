/*
 * Derives from System.EventArgs, so it can be passed as the args of
 * MessageChannel.DispatchMessage. willReturn is the only field that handlers can change.
 */
using System;

namespace IxraTor.Core
{
    /// <summary>
    /// 钩子消息参数：钩子类型与参数；处理者设置willReturn为true时，发出者放弃原行为
    /// </summary>
    public class HookArg : EventArgs
    {
        public readonly HookType hookType;

        public readonly object[] args;

        public bool willReturn;

        public HookArg(HookType hookType, params object[] args)
        {
            this.hookType = hookType;
            this.args = args;
        }
    }
}
