/*
 * Event function that overwrites the event context's shared integer parameter list with a
 * configured list, replacing whatever values were held there before.
 */
using System.Collections.Generic;
using System.Text;

namespace EventLogicSystem
{
    public class SetParam : BaseFunc
    {
        /// <summary>
        /// 获得参数定义
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            list.Add(new ParamDefinition("参数", typeof(List<int>), null));

            return ERROR_NONE;
        }

        /// <summary>
        /// 功能具体处理部分
        /// </summary>
        /// <param name="list"></param>
        /// <returns>是否运行结果为真</returns>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            List<int> ps = (List<int>)list[0].Value;
            // Clearing first makes this a replacement, not an append: a context holding [4, 5] set
            // with [1] ends as [1], not [4, 5, 1].
            context.Params.Clear();
            context.Params.AddRange(ps);
            return true;
        }

        public override string GetItemName()
        {
            return "次要功能/设置参数";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            List<int> ps = (List<int>)list[0].Value;
            StringBuilder builder = new StringBuilder();
            // Values are joined with no separator, so [1, 23] is shown as 设置参数 123.
            foreach (var item in ps)
            {
                builder.Append(item);
            }
            return "设置参数 " + builder.ToString();
        }
    }
}
