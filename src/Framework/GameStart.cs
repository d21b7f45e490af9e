using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// 启动：场景中的启动物体，开启标题模块（读取表格、成就，打开开始界面），淡入画面并显示版本号
/// </summary>
public class GameStart : MonoBehaviour
{
    private void Start()
    {
        new Titlemodule().Start();
        UIManager ui = MonoSingleton<UIManager>.Instance;
        Singleton<ResourceManager>.Instance.Instantiate("UI/VersionUI", ui.GetUI("Start_UI").transform).AddComponent<VersionUI>();
        ui.Open("SplashScript", 0, "SplashScript", null);
    }
}
