/*
 * Event condition that compares one team statistic against a fixed number. Parameter 1 selects the
 * statistic by an index from 0 to 8, parameter 2 is the number, and parameter 0 is a flag that
 * chooses the direction. Run fetches the selected value from the team manager and compares it.
 * GetDescription uses the same index to pick a localization key while playing, or a fixed label
 * otherwise. Its two switches follow the same index order as Run's, so a change to one mapping
 * must be made in all three.
 */
using System.Collections.Generic;
using System.Text;

namespace EventLogicSystem
{
    public class TeamStatusThan : BaseFunc
    {
        public override string GetItemName()
        {
            return "判断/团队数值";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>
            {
                new ParamDefinition("小于", typeof(bool), 0),//0
                new ParamDefinition("类型", typeof(int), 1),//1
                new ParamDefinition("数值", typeof(int), 1),//2
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // An index outside 0..8 matches no case and leaves now at 0, so the comparison is made
            // against zero.
            int now = 0;
            switch ((int)list[1].Value)
            {
                case 0:
                    // Each case calls a different getter on the same team manager. This
                    // index-to-statistic order is the one both description branches mirror.
                    now = GameMgr.Get<ITeamManager>().GetTeamBattle();
                    break;
                case 1:
                    now = GameMgr.Get<ITeamManager>().GetTeamAttention();
                    break;
                case 2:
                    now = GameMgr.Get<ITeamManager>().GetTeamEloquence();
                    break;
                case 3:
                    now = GameMgr.Get<ITeamManager>().GetTeamCraft();
                    break;
                case 4:
                    now = GameMgr.Get<ITeamManager>().GetTeamIntelligence();
                    break;
                case 5:
                    now = GameMgr.Get<ITeamManager>().GetTeamMorality();
                    break;
                case 6:
                    now = GameMgr.Get<ITeamManager>().GetTeamCook();
                    break;
                case 7:
                    now = GameMgr.Get<ITeamManager>().GetTeamHunt();
                    break;
                case 8:
                    now = GameMgr.Get<ITeamManager>().GetTeamFising();
                    break;
            }

            // With the flag false, the condition passes when the team value is above the number.
            // With it true, it passes when the team value is below the number. For example, a
            // number of 50 and a team value of 50 fail either way, since both comparisons are
            // strict.
            if (!(bool)list[0].Value)
            {
                return (int)list[2].Value < now;
            }
            return (int)list[2].Value > now;
        }


        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            // While playing, the text is built from localization keys. Otherwise it is built from
            // fixed labels, and both branches map the same indices.
            if (UnityEngine.Application.isPlaying)
            {
                string target = "";
                int type = (int)list[1].Value;
                switch (type)
                {
                    case 0:
                        target = "Key_Power";
                        break;
                    case 1:
                        target = "Key_Attention";
                        break;
                    case 2:
                        target = "Key_Eloquence";
                        break;
                    case 3:
                        target = "Key_Handcraft";
                        break;
                    case 4:
                        target = "Key_Intelligence";
                        break;
                    case 5:
                        target = "Key_Morality";
                        break;
                    case 6:
                        target = "Key_Cooking";
                        break;
                    case 7:
                        target = "Key_Hunt";
                        break;
                    case 8:
                        target = "Key_Fishing";
                        break;
                }

                // The selected key is translated first, then passed with the number into a format
                // key chosen by the direction flag.
                target = Localization.Instance.GetText(target);
                return Localization.Instance.Format((bool)list[0].Value ? "EventFunc_TeamStatusLessThan" : "EventFunc_TeamStatusMoreThan",
                    target, ((int)list[2].Value).ToString());
            }
            else
            {
                var str = new StringBuilder();
                str.Append("团队");
                string target = "";
                int type = (int)list[1].Value;
                switch (type)
                {
                    case 0:
                        target = "战斗力";
                        break;
                    case 1:
                        target = "注意力";
                        break;
                    case 2:
                        target = "口才";
                        break;
                    case 3:
                        target = "手工";
                        break;
                    case 4:
                        target = "智力";
                        break;
                    case 5:
                        target = "道德";
                        break;
                    case 6:
                        target = "烹饪";
                        break;
                    case 7:
                        target = "打猎";
                        break;
                    case 8:
                        target = "垂钓";
                        break;
                }

                str.Append(target);
                // A true flag reads as "less than" here, matching the true branch of Run.
                str.Append((bool)list[0].Value ? "小于" : "大于");
                str.Append((int)list[2].Value);
                
                return str.ToString();
            } 
        }
    }
}
