/*
 * Acts as a test action that sets an orientation code of 0, 1 or 2 on either the first team member
 * or every team member in the Default PeopleData entry. Parameter 0 chooses the target and
 * parameter 1 the code, and GetDescription and Run read both the same way.
 */
using System.Collections.Generic;
using System.Text;
using App.Common;
using IxraTor.Utilities;
using UnityEngine;

namespace EventLogicSystem
{
    public class ChangeOrientation : BaseFunc
    {
        public override string GetItemName()
        {
            return "测试功能/变更角色性取向";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>
            {
                new ParamDefinition("是否随机一个人", typeof(bool), true),//0
                new ParamDefinition("变更为：", typeof(int), 0),//1
                
            };
            return 0;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var sb = new StringBuilder();
            sb.Append("将 ");
            sb.Append((bool) list[0].Value ? "第一名角色 " : "所有角色 ");
            sb.Append("的性取向变更为：");
            // Codes 0 to 2 get labels, and any other value shows a placeholder, matching the
            // values Run refuses.
            if ((int) list[1].Value == 0)
            {
                sb.Append("异性恋");
            }
            else if ((int) list[1].Value == 1)
            {
                sb.Append("同性恋");
            }
            else if ((int) list[1].Value == 2)
            {
                sb.Append("双性恋");
            }
            else
            {
                sb.Append("？？？");
            }
            return sb.ToString();
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Codes outside 0 to 2 return false without changing anyone.
            if (((int) list[1].Value == 0) || ((int) list[1].Value == 1) || ((int) list[1].Value == 2))
            {  
                // Despite the parameter's label, a true flag targets index 0 only; nothing is
                // chosen at random.
                if ((bool)list[0].Value == true)
                {
                    if (Data.Instance.Get<PeopleData>("Default").NowPeople.Count > 0 && Data.Instance.Get<PeopleData>("Default").NowPeople[0] !=null)
                    {
                        Data.Instance.Get<PeopleData>("Default").NowPeople[0].SetOrientation((int)list[1].Value);
                        return true;
                    }
                }
                else
                {
                    // This branch only checks that the team is non-empty; an empty team falls
                    // through to false, as does a null first member in the branch above.
                    if (Data.Instance.Get<PeopleData>("Default").NowPeople.Count > 0)
                    {
                        foreach (var item in Data.Instance.Get<PeopleData>("Default").NowPeople)
                        {
                            item.SetOrientation((int)list[1].Value);
                        }
                        return true;
                    }
                }
               
            }
            return false;
        }
    }
}
