namespace IxraTor.Core
{
    /// <summary>
    /// 钩子：在MessageManager的HookType频道以HookType.Hook发出HookArg，处理者可设置willReturn拦截原行为
    /// </summary>
    public enum HookType
    {
        /// <summary>
        /// 钩子消息
        /// </summary>
        Hook,

        /// <summary>
        /// 打开界面前 args: 界面名, 打开参数
        /// </summary>
        OpenUI,

        /// <summary>
        /// 打开界面后 args: 界面名, 界面, 打开参数
        /// </summary>
        PostOpenUI,

        /// <summary>
        /// 关闭界面 args: 界面名, 界面
        /// </summary>
        CloseUI,

        /// <summary>
        /// 搜索城市 args: 获得的物资
        /// </summary>
        Search,

        /// <summary>
        /// 治疗 args: 人物, 物品
        /// </summary>
        Cure,

        /// <summary>
        /// 修理人物 args: 人物, 数值
        /// </summary>
        FixPeople,

        /// <summary>
        /// 喝酒 args: 人物, 物品
        /// </summary>
        Drink,

        /// <summary>
        /// 喝水 args: 人物
        /// </summary>
        DrinkWater,

        /// <summary>
        /// 喝油 args: 人物, 数值
        /// </summary>
        DrinkOil,

        /// <summary>
        /// 吃东西 args: 人物, 物品
        /// </summary>
        Eat,

        /// <summary>
        /// 烹饪 args: 食材, 成品
        /// </summary>
        Cook
    }
}
