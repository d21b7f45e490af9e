namespace IxraTor.Core
{
    /// <summary>
    /// 界面深度，转成int作为UIManager.Open的层参数
    /// </summary>
    public enum UIDepth
    {
        /// <summary>
        /// 底层
        /// </summary>
        Bg = UIManager.UIFrame.Bottom
    }
}
