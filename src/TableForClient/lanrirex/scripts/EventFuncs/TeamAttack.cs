/*
 * Event condition that compares the team's battle value with a threshold taken from the current
 * city. The threshold is the count of the city's BaseCommand collection times 20, or 0 when there
 * is no current city. It takes no parameters. GetDescription recomputes the same threshold and
 * uses a localized format while the game is playing, and fixed text otherwise.
 */
using System.Collections.Generic;
using System.Text;

namespace EventLogicSystem
{
    public class AttackCityJudge : BaseFunc
    {
        public override string GetItemName()
        {
            return "判断/攻城战斗力";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>
            {
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            int nowBattle = GameMgr.Get<ITeamManager>().GetTeamBattle();
            int cityBattle = 0;
            if (GameMgr.Get<ICityManager>().TryGetCurrent(out var city))
            {
                // For example, 3 entries give a threshold of 60.
                cityBattle = city.BaseCommand.Count * 20;
            }

            // The comparison is strict, so a team value equal to the threshold fails.
            return nowBattle > cityBattle;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            int cityBattle;
            if (GameMgr.Get<ICityManager>().TryGetCurrent(out var city))
            {
                cityBattle = city.BaseCommand.Count * 20;
            }
            else
            {
                cityBattle = 0;
            }
            // Outside play mode the fixed text is built instead, and the Localization instance is
            // not touched.
            if (UnityEngine.Application.isPlaying)
            {
                return Localization.Instance.Format("EventFunc_AttackCityJudge", cityBattle.ToString());
            }
            var str = new StringBuilder();
            str.Append("团队战斗力大于");
            str.Append(cityBattle);
            
            return str.ToString();
        }
    }
}
