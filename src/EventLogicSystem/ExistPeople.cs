/*
 * Two event conditions check whether a person ID appears in the people data. ExistPeople searches
 * the NowPeople list and ExistAllPeople searches the AllPeople list. Both read the single int
 * parameter by position, as GetParams declares it, and return true at the first matching PeopleID.
 * Their descriptions look up the person's name in the People table.
 */
using System.Collections.Generic;
using System.Text;
using App.Common;
using IxraTor.Utilities;
using UnityEngine;

namespace EventLogicSystem
{
    public class ExistPeople :BaseFunc
    {
        public override string GetItemName()
        {
            return "判断/拥有人物";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("人物ID", typeof(int), 0)
            };
            return list.Count;
        }
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // The cast assumes parameter 0 holds a boxed int, which matches the default declared
            // in GetParams.
            var peopleId = (int)list[0].Value;
            foreach (var people in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
            {
                if (people.PeopleID == peopleId)
                {
                    return true;
                }
            }

            // An empty NowPeople list, or one with no matching ID, gives false.
            return false;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var str = new StringBuilder();
            var peopleId = (int)list[0].Value;
            // While the game is playing, a localized format string is used; in the editor, plain
            // text is built instead.
            if (Application.isPlaying)
            {
                return Singleton<Localization>.Instance.Format("EventFunc_ExistPeople",
                    context.Table.GetString("People", peopleId.ToString(), "PeopleName"));
            }
            else
            {
                str.Append("拥有人物 " + context.Table.GetString("People", peopleId.ToString(), "PeopleName") + "  ");
            }

            return str.ToString();
        }
    }

    public class ExistAllPeople : BaseFunc
    {
        public override string GetItemName()
        {
            return "判断/可刷出人物";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("人物ID", typeof(int), 0)
            };
            return list.Count;
        }
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            var peopleId = (int)list[0].Value;
            // This is the same linear scan as ExistPeople.Run, but over AllPeople rather than
            // NowPeople.
            foreach (var people in GameMgr.Get<IPeopleManager>().Getpeople().AllPeople)
            {
                if (people.PeopleID == peopleId)
                {
                    return true;
                }
            }

            return false;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var str = new StringBuilder();
            var peopleId = (int)list[0].Value;
            // There is no isPlaying branch here, so this plain-text form is also returned at
            // runtime.
            str.Append("拥有人物 " + context.Table.GetString("People", peopleId.ToString(), "PeopleName") + "  ");
            return str.ToString();
        }
    }
    
}
