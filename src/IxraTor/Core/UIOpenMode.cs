namespace IxraTor.Core
{
    /// <summary>
    /// 界面打开方式，作为UIManager.Open的层参数
    /// </summary>
    public static class UIOpenMode
    {
        /// <summary>
        /// 只打开
        /// </summary>
        public const int OpenOnly = UIManager.SHOW_NORMAL;

        /// <summary>
        /// 盖在当前界面之上打开
        /// </summary>
        public const int HideCurrentAndPushStackFront = UIManager.SHOW_INTUPLE;
    }
}
