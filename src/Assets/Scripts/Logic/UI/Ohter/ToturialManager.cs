/*
 * Shows one tutorial hint at a time. Each check picks the first open window that is a ToturialHint
 * key, has not been hinted during its current opening and is not banned. It stores that window in
 * CurHintID and has the pivot show it. Init loads the data and finds or creates the pivot, both of
 * which UpdateCheckTheHint needs.
 */
using System.Collections.Generic;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// 教程提示（ModuleEnum.ToturialManager）。ToturialHint表的键是界面名：界面打开后，在教程提示框（ToturialPivot）中
/// 显示该界面的提示，每次打开只显示一次。玩家可选不再显示这条提示（BanHints）或不再显示任何提示（CanToturial）
/// </summary>
public class ToturialManager : LogicModuleBase, IToturialManager
{
    private ToturialData _data;

    /// <summary>
    /// 本次打开期间已显示过提示的界面
    /// </summary>
    private readonly HashSet<string> _shown = new HashSet<string>();

    /// <summary>
    /// 教程提示框：场景中没有时由本模块创建，游戏结束时销毁
    /// </summary>
    private ToturialPivot _pivot;
    /// <summary>
    /// True only when Init instantiated the pivot, so OnDestroy removes only a pivot this module
    /// created.
    /// </summary>
    private bool _ownPivot;

    public override void Init()
    {
        base.Init();
        RegisterData(out _data);
        _pivot = Object.FindObjectOfType<ToturialPivot>();
        if (_pivot == null)
        {
            GameObject go = Singleton<ResourceManager>.Instance.Instantiate("Prefabs/UI/ToturialPivot", null);
            go.name = "ToturialPivot";
            _pivot = go.GetComponent<ToturialPivot>();
            _ownPivot = true;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (_ownPivot && _pivot != null)
        {
            // 先隐藏：销毁前它不再每帧检查提示，下一局也不会找到它
            _pivot.gameObject.SetActive(false);
            Object.Destroy(_pivot.gameObject);
        }
    }

    public ToturialData GetHintData()
    {
        return _data;
    }

    /// <summary>
    /// 提示框每帧调用：没有提示在显示时，找一个刚打开、还没提示过、未被禁止的界面显示它的提示
    /// </summary>
    public void UpdateCheckTheHint()
    {
        UIManager uiManager = MonoSingleton<UIManager>.Instance;
        // 关闭了的界面，下次打开时再提示
        _shown.RemoveWhere(name => !uiManager.FindUI(name));
        // Nothing new is shown while hints are disabled or CurHintID is still set.
        if (!_data.CanToturial || !string.IsNullOrEmpty(_data.CurHintID))
        {
            return;
        }
        foreach (string hintId in MonoSingleton<Data>.Instance.TableAgent.CollectKey1("ToturialHint"))
        {
            if (!_shown.Contains(hintId) && uiManager.FindUI(hintId)
                && (!_data.BanHints.TryGetValue(hintId, out bool show) || show))
            {
                _shown.Add(hintId);
                _data.CurHintID = hintId;
                _pivot.Show(hintId);
                // Returns after the first match, so at most one hint starts per call.
                return;
            }
        }
    }
}
