using UnityEngine;

/// <summary>
/// 启动：场景中的启动物体，开启标题模块（读取表格、成就，打开开始界面）
/// </summary>
public class GameStart : MonoBehaviour
{
    private void Start()
    {
        new Titlemodule().Start();
    }
}
