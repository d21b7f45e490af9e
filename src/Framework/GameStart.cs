/*
 * Starts the title submodule when the scene starts, then opens the splash UI.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// 启动：场景中的启动物体，开启标题模块（读取表格、成就，打开开始界面与版本号），淡入画面
/// </summary>
public class GameStart : MonoBehaviour
{
    private void Start()
    {
        new Titlemodule().Start();
        MonoSingleton<UIManager>.Instance.Open("SplashScript", 0, "SplashScript", null);
    }
}
