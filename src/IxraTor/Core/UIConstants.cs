/*
 * Named constants that turn screen names and layer roles into the integers UIManager uses. Most
 * layer values come from UIManager.UIFrame, where Bottom is 0, Middle 2 and Top 4, so UI sits at 0
 * and Pop at 2.
 */
namespace IxraTor.Core
{
    /// <summary>
    /// 界面名（UIManager.Open、FindUI的第一个参数）
    /// </summary>
    public static class UIType
    {
        public const string DialogWindowUI = "DialogWindowUI";
        public const string UnderAttackUI = "UnderAttackUI";
        public const string ChoosePanel = "ChoosePanel";
        public const string MissionWindow = "MissionWindow";
    }

    /// <summary>
    /// 界面层（UIManager.Open的layer参数）：普通界面与弹窗
    /// </summary>
    public static class UILayer
    {
        public const int UI = (int)UIManager.UIFrame.Bottom;
        public const int Pop = (int)UIManager.UIFrame.Middle;
    }

    /// <summary>
    /// 按编号的界面层
    /// </summary>
    public static class Layer
    {
        public const int Layer0 = 0;
    }

    /// <summary>
    /// 界面显示方式对应的层：普通界面、面板、常驻界面（主界面）
    /// </summary>
    public static class UIShowMode
    {
        public const int Normal = (int)UIManager.UIFrame.Bottom;
        /// <summary>
        /// Panel takes SHOW_INTUPLE, which is 1. Used as a layer, it falls between Bottom (0) and
        /// Middle (2) once UIManager sorts its layer objects by number.
        /// </summary>
        public const int Panel = UIManager.SHOW_INTUPLE;
        public const int Fixed = (int)UIManager.UIFrame.Middle;
    }

    /// <summary>
    /// 打开方式对应的层：只打开；盖在当前界面之上
    /// </summary>
    public static class UIOpenMode
    {
        public const int OpenOnly = (int)UIManager.UIFrame.Bottom;
        public const int HideCurrentAndPushStackFront = (int)UIManager.UIFrame.Middle;
    }

    /// <summary>
    /// 窗口层
    /// </summary>
    public enum WindowLayer
    {
        FUNCTION = (int)UIManager.UIFrame.Top
    }

    /// <summary>
    /// 界面深度
    /// </summary>
    public enum UIDepth
    {
        Bg = (int)UIManager.UIFrame.Bottom
    }
}
