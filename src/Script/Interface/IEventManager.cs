using System.Collections.Generic;
using EventLogicSystem;

/// <summary>
/// 事件管理：按模板ID触发事件、延时事件、事件历史
/// </summary>
public interface IEventManager
{
    ConditionEventTemplate GetTemplate(int tid);

    string GetTemplateName(int tid);

    string GetTemplateText(int tid);

    /// <summary>
    /// 条件满足时触发事件
    /// </summary>
    /// <returns>是否触发</returns>
    bool TryEvent(int tid, List<int> ps = null);

    /// <summary>
    /// 忽视条件触发事件
    /// </summary>
    /// <returns>模板存在并已触发</returns>
    bool ForceEvent(int tid, List<int> ps = null);

    /// <summary>
    /// 经过一段游戏时间后触发事件
    /// </summary>
    void DelayEvent(int tid, GameDateTime delay, bool ignoreCondition = false, List<int> ps = null);

    /// <summary>
    /// 取消该事件所有的延时触发
    /// </summary>
    void CancleDelay(int tid);

    /// <summary>
    /// 事件发生过（有该选项时为选过该选项）至少count次
    /// </summary>
    bool ContainsEventHistory(int tid, int index, int count);

    /// <summary>
    /// 只检查事件条件，不触发
    /// </summary>
    bool FastTryCondition(int tid);

    /// <summary>
    /// 在该分类中按权重随机触发一个条件满足的事件
    /// </summary>
    bool PickRandomEvent(string tag);

    /// <summary>
    /// 当前正在运行的事件的上下文
    /// </summary>
    EventContext GetEventContext();

    /// <summary>
    /// 事件窗口中的选项是否可选
    /// </summary>
    bool CanChoose(EventContext context, int index);

    /// <summary>
    /// 选择事件窗口中的选项（index为-1时只关闭窗口）
    /// </summary>
    void ChooseSelection(EventContext context, int index);

    /// <summary>
    /// 释放事件系统的缓存
    /// </summary>
    void FullGC();
}
