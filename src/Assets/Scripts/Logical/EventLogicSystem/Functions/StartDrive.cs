/*
 * Event function with no parameters that starts driving and time through the map system. When the
 * command state is CampState, it first opens the SplashScript UI.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using System.Collections.Generic;

namespace EventLogicSystem
{
    /// <summary>
    /// 开车
    /// </summary>
    public class StartDrive : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            List<ParamDefinition> ps = new List<ParamDefinition>();
            //传入参数类型 类型必须为基础类型

            list = ps;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // The state is read before BeginDriveAndTime is called. Any other state skips the UI
            // and only starts driving.
            if (GameMgr.Get<IStateSceneManager>().GetCommandState() == "CampState")
            {
                //如果是扎营结束就打开第一个预加载的场景，否则不打开预加载场景
                MonoSingleton<UIManager>.Instance.Open("SplashScript", 0, "SplashScript", null);
            }
            GameMgr.Get<IMapSystem>().BeginDriveAndTime();
            return true;
        }

        public override string GetItemName()
        {
            return "次要功能/开车";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            //获取描述，会将返回结果打到EventDesLabel
            return "开车";
        }
    }
}
