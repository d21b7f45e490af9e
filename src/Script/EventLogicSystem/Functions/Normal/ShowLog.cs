/*
 * Debug event function that opens a large dialog showing the daily record log; Run returns true as
 * soon as the window is opened, without waiting for the player to close it.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
    public class ShowLog : BaseFunc
    {
        /// <summary>
        /// 获得条目名
        /// </summary>
        /// <returns></returns>
        public override string GetItemName()
        {
            return "测试功能/打印日志";
        }

        /// <summary>
        /// 获得参数定义
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            return ERROR_NONE;
        }

        /// <summary>
        /// 功能具体处理部分
        /// </summary>
        /// <param name="list"></param>
        /// <returns>是否运行结果为真</returns>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // The log is read once when the window opens and passed as the body text; the close
            // callback is empty, so dismissing the dialog triggers nothing further.
            IxraTor.Core.UIManager.Instance.Open<DialogBigWindowUI>(args: new DialogWindowUI.DialogWindowUIArg("Common_Log",
                    GameMgr.Get<IDailyRecordManager>().GetLog(), null, "MainUIScript_SeeOver", () => { }, -1));
            return true;
        }

        /// <summary>
        /// 获得描述
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "显示日志";
        }
    }
}
