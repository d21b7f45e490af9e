/*
 * Debug event function that settles wages for everyone in one of two places, chosen by a bool
 * parameter. True pays each person in NowPeople, and false walks every self-built city and pays
 * each of its people. Each payment goes through the people-event manager, and Run always returns
 * true.
 */
using System.Collections.Generic;
namespace EventLogicSystem
{
    public class CheckPay : BaseFunc
    {
        /// <summary>
        /// 获得条目名
        /// </summary>
        /// <returns></returns>
        public override string GetItemName()
        {
            return "测试/结算所有人工资（Debug）";
        }

        /// <summary>
        /// 获得参数定义
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            list.Add(new ParamDefinition("车上(true)/自建城(false)", typeof(bool), true));
            return ERROR_NONE;
        }

        /// <summary>
        /// 功能具体处理部分
        /// </summary>
        /// <param name="list"></param>
        /// <returns>是否运行结果为真</returns>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // The same flag is passed on to PayPeople, so each payment is told whether it is for
            // the vehicle or for a city.
            bool onVan = (bool)list[0].Value;
            if (onVan)
            {
                foreach (var tmpPeople in App.Common.Data.Instance.Get<PeopleData>(DataName.Default).NowPeople)
                {
                    GameMgr.Get<IPeopleEvent>().PayPeople(tmpPeople, onVan);
                }
            }
            else
            {
                foreach (var tmpCity in App.Common.Data.Instance.Get<CurrentSelfCityData>(DataName.Default).SelfCities.Values)
                {
                    // Cities come from the values of the SelfCities dictionary, so payments follow
                    // the dictionary's enumeration order.
                    foreach (var tmpPeople in tmpCity.GetCityPeople(""))
                    {
                        GameMgr.Get<IPeopleEvent>().PayPeople(tmpPeople, onVan);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 获得描述
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "结算所有人工资";
        }
    }
}
