/*
 * Acts as an event condition that passes only when every current team member's hunger and fatigue
 * each sit on the configured side of a percentage of that member's own maximum. Parameters come in
 * pairs, a greater-than flag then a percent, first for hunger and then for fatigue. Run reads the
 * team from the "Default" PeopleData entry and gets each maximum from HardCode per person.
 */
using System.Collections.Generic;
using System.Text;
using App.Common;
using IxraTor.Utilities;
using UnityEngine;

namespace EventLogicSystem
{
    public class CheckTeamProperty : BaseFunc
    {
        public override string GetItemName()
        {
            return "判断/团队饥饿及疲劳状态";
        }

        /// <summary>
        /// Run and GetDescription cast these entries by fixed indexes 0 to 3, so reordering them or
        /// changing their types breaks both.
        /// </summary>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>
            {
                new ParamDefinition("大于", typeof(bool), false),//0
                new ParamDefinition("饥饿值", typeof(int), 1),//1
                new ParamDefinition("大于", typeof(bool), false),//2
                new ParamDefinition("疲劳值", typeof(int), 1),//3
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Members are checked one by one and the first mismatch fails the check; an empty team
            // skips the loop and the result is true.
            for (int i = 0; i < Data.Instance.Get<PeopleData>("Default").NowPeople.Count; i++)
            {
                int hungry = (int)list[1].Value;
                int fatigue = (int)list[3].Value;
                bool hungryGreater = (bool)list[0].Value;
                bool fatigueGreater = (bool)list[2].Value;
                // Each side compares a strict "above threshold" test with its flag, so a false
                // flag needs the value at or below the threshold. Dividing by 100f keeps the
                // fraction: a max of 80 with percent 25 gives a threshold of 20, where integer
                // division would give 0. Hunger 30 is then above 20, which passes a true flag and
                // fails a false one.
                if ((Data.Instance.Get<PeopleData>("Default").NowPeople[i].Hungry >
                    HardCode.Get_People_Hungry_Max(Data.Instance.Get<PeopleData>("Default").NowPeople[i]) * (hungry / 100f)) != hungryGreater
                    || (Data.Instance.Get<PeopleData>("Default").NowPeople[i].Fatigue >
                    HardCode.Get_People_Fatigue_Max(Data.Instance.Get<PeopleData>("Default").NowPeople[i]) * (fatigue / 100f)) != fatigueGreater)
                {
                    return false;
                }
            }

            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {           
            var str = new StringBuilder();
            str.Append("团队");
            str.Append("   饥饿值");
            // Percentages are printed as entered, not converted into absolute values.
            str.Append((bool)list[0].Value ? "大于" : "小于");
            str.Append(((int)list[1].Value) + "%");
            str.Append("   疲劳值");
            str.Append((bool)list[2].Value ? "大于" : "小于");
            str.Append(((int)list[3].Value) + "%");
            return str.ToString();
        }

        private int[] GetRandomHero(int count)
        {
            //生成一个数组，用于检测该位置有没有出现过
            int[] isRandom = new int[4];
            //用于检验生成随机数是否合法
            if (count > Data.Instance.Get<PeopleData>("Default").NowPeople.Count)
            {
                for (int i = 0; i < Data.Instance.Get<PeopleData>("Default").NowPeople.Count; i++)
                {
                    //将这个数组全部置1；
                    isRandom[i] = 1;
                }
            }
            else
            {

                for (int i = 0; i < count; i++)
                {
                    int j = i;
                    while (i == j)
                    {
                        int tem = Random.Range(0, Data.Instance.Get<PeopleData>("Default").NowPeople.Count);
                        if (isRandom[tem] != 1)
                        {
                            isRandom[tem] = 1;
                            i++;
                        }
                    }
                }
            }

            return isRandom;
        }
    }
}
