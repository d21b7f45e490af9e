/*
 * Event function that lets the player sell a teammate. Its four parameters are passed in order to
 * the people manager: a prompt text, a charm requirement, a base price and a morality change. Run
 * always reports success.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
    public class SellPeople : BaseFunc
    {
        /// <summary>
        /// 获得条目名
        /// </summary>
        /// <returns></returns>
        public override string GetItemName()
        {
            return "次要功能/出售队友";
        }

        /// <summary>
        /// 获得参数定义
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            // Only the text parameter is a string; the other three are ints, cast back from the
            // stored values in Run.
            list.Add(new ParamDefinition("文本", typeof(string), "我们要出售哪个队友\n（警告：这是不道德的行为）"));
            list.Add(new ParamDefinition("魅力需求", typeof(int), 3));
            list.Add(new ParamDefinition("价格基础", typeof(int), 300));
            list.Add(new ParamDefinition("道德变化", typeof(int), -2));
            return ERROR_NONE;
        }

        /// <summary>
        /// 功能具体处理部分
        /// </summary>
        /// <param name="list"></param>
        /// <returns>是否运行结果为真</returns>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Indices must match the order in GetParams: 0 text, 1 charm requirement, 2 base
            // price, 3 morality change; reordering the definitions would hand the wrong values to
            // SellPeople.
            GameMgr.Get<IPeopleManager>().SellPeople(list[0].Value.ToString(), (int)list[1].Value, (int)list[2].Value, (int)list[3].Value);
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
            builder.Append("出售队友");
            return builder.ToString();
        }
    }
}
