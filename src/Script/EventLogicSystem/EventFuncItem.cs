/*
 * Holds one function entry of an event template and resolves it lazily. TryResolve creates the
 * BaseFunc named by Func through BaseFunc.TryCreate on first use, builds its ParamInfo list from
 * Params with MakeParams, and caches both until Release clears them. Check, Execute and
 * GetDescription all go through TryResolve. When the function is missing they return false or the
 * raw Func name instead of throwing, and each such call logs the error again.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace EventLogicSystem
{
    /// <summary>
    /// 事件模板中的一条功能：功能类名、按参数定义顺序保存的参数值、是否取反
    /// </summary>
    public class EventFuncItem
    {
        /// <summary>
        /// BaseFunc子类的类名
        /// </summary>
        public string Func;

        /// <summary>
        /// 参数值，顺序与功能的参数定义一致，缺少的取默认值
        /// </summary>
        public List<object> Params = new List<object>();

        /// <summary>
        /// 作为条件时结果取反
        /// </summary>
        public bool Not;

        /// <summary>
        /// These runtime objects are kept out of JSON, so a saved template holds only Func, Params
        /// and Not.
        /// </summary>
        [JsonIgnore] private BaseFunc _func;
        [JsonIgnore] private List<ParamInfo> _paramInfos;

        /// <summary>
        /// 取得功能实例和参数表（第一次使用时创建并缓存）
        /// </summary>
        public bool TryResolve(out BaseFunc func, out List<ParamInfo> paramInfos)
        {
            // After a failed creation _func stays null, so the next call retries TryCreate.
            if (_func == null)
            {
                if (!BaseFunc.TryCreate(Func, out _func))
                {
                    Debug.LogError("[Event] 找不到事件功能 " + Func);
                    func = null;
                    paramInfos = null;
                    return false;
                }
                _paramInfos = _func.MakeParams(Params);
            }
            func = _func;
            paramInfos = _paramInfos;
            return true;
        }

        /// <summary>
        /// 作为条件运行：结果按Not取反；找不到功能为假
        /// </summary>
        public bool Check(EventContext context)
        {
            if (!TryResolve(out BaseFunc func, out List<ParamInfo> paramInfos))
            {
                return false;
            }
            // Comparing with Not flips the result only when Not is true: Run returning true with
            // Not true gives false.
            return func.Run(context, paramInfos) != Not;
        }

        /// <summary>
        /// 作为行为运行
        /// </summary>
        public bool Execute(EventContext context)
        {
            if (!TryResolve(out BaseFunc func, out List<ParamInfo> paramInfos))
            {
                return false;
            }
            return func.Run(context, paramInfos);
        }

        /// <summary>
        /// 描述（条件取反时加“非”）
        /// </summary>
        public string GetDescription(EventContext context)
        {
            if (!TryResolve(out BaseFunc func, out List<ParamInfo> paramInfos))
            {
                return Func;
            }
            string description = func.GetDescription(context, paramInfos);
            return Not ? "非 " + description : description;
        }

        /// <summary>
        /// 释放缓存的功能实例和参数表
        /// </summary>
        public void Release()
        {
            _func = null;
            _paramInfos = null;
        }
    }
}
