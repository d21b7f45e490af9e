/*
 * Base for game-flow steps: Start runs the OnInit hook, and OpenUI opens a named UI with a tag
 * through the UI manager.
 */
using IxraTor.Core;
using IxraTor.Utilities;

/// <summary>
/// 游戏流程子模块（标题、游戏控制），创建时初始化
/// </summary>
public class Submodule
{
    public void Start()
    {
        OnInit();
    }

    protected virtual void OnInit()
    {
    }

    /// <summary>
    /// 打开本模块的界面
    /// </summary>
    protected void OpenUI(string name, string tag)
    {
        MonoSingleton<UIManager>.Instance.Open(name, 0, tag, null);
    }
}
