/*
 * Pairs a condition predicate with an action: Confirm tests the condition once and hands back a
 * delegate that runs the action then success, or else the fail delegate, which is null when none
 * is given.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 请求器
/// </summary>
public class Request
{
    private Func<bool> condition;// 请求的条件
    private Action action; // 满足条件后应该执行的操作

    // 构造函数指定请求的条件和操作
    public Request(Func<bool> condition, Action action)
    {
        this.condition = condition;
        this.action = action;
    }

    /// <summary>
    /// 检查条件是否满足
    /// </summary>
    /// <returns></returns>
    public bool CheckCondition()
    {
        return this.condition();
    }
    /// <summary>
    /// 成型是执行action,否则返回fail动作
    /// </summary>
    public Action Confirm(Action success = null, Action fail = null)
    {
        // The condition is checked now, when Confirm is called, not when the returned delegate is
        // later invoked.
        if (CheckCondition())
        {
            // 请求被批准
            return () =>
            {
                // 请求被批准,执行操作
                action();
                // Runs only after action returns, so an exception from action skips success.
                success?.Invoke();
            };
        }
        else
        {
            // 请求被拒绝
            return fail;
        }
    }

}
