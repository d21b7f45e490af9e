namespace Game.Enum
{
    /// <summary>
    /// 人物特殊状态（SpecialEffect.status中的编号）
    /// </summary>
    public static class Status
    {
        /// <summary>
        /// 主角：吃到生食不影响心情
        /// </summary>
        public const int Protagonist = 9;

        /// <summary>
        /// 食魂者：吃人肉不影响心情
        /// </summary>
        public const int Cannibal = 10;

        /// <summary>
        /// 食肉者：渴望人肉，别的食物无味
        /// </summary>
        public const int Crave = 11;

        /// <summary>
        /// 机械人：喝油，不吃不喝，用齿轮修理
        /// </summary>
        public const int Machine = 12;
    }
}
