/*
 * Event function that removes a buff from the character chosen in the people-upgrade manager,
 * paying with books; Run passes the book cost and always returns true, and the description is
 * fixed text.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
    public class RemovePeopleBuff : BaseFunc
    {
        /// <summary>
        /// 获得条目名
        /// </summary>
        /// <returns></returns>
        public override string GetItemName()
        {
            return "次要功能/去除选中角色的Buff";
        }

        /// <summary>
        /// 获得参数定义
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            // Book cost defaults to 20 and is the only parameter, so Run reads it from index 0.
            list.Add(new ParamDefinition("消耗书本", typeof(int), 20));
            return ERROR_NONE;
        }

        /// <summary>
        /// 功能具体处理部分
        /// </summary>
        /// <param name="list"></param>
        /// <returns>是否运行结果为真</returns>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Which character is affected is not a parameter; the manager works on its own current
            // selection.
            GameMgr.Get<IPeopleUpgradeManager>().UseBookToRemoveChosenPeopleBuff((int)list[0].Value);
            return true;
        }

        /// <summary>
        /// 获得描述
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("去除选中角色的Buff");
            return builder.ToString();
        }
    }
}
