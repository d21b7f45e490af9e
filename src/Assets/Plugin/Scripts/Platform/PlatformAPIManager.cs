/*
 * Creates the Steam platform API on first request; once it exists, this pumps Steam callbacks
 * every frame and shuts Steam down on destroy.
 */
using IxraTor.Utilities;
using Steamworks;
using UnityEngine;

/// <summary>
/// 平台管理：初始化Steam，每帧派发Steam的异步结果，提供平台接口
/// </summary>
public class PlatformAPIManager : MonoSingleton<PlatformAPIManager>
{
    private IPlatformAPI _platformAPI;

    public IPlatformAPI GetPlatformAPI()
    {
        if (_platformAPI == null)
        {
            // A failed init is only logged; the API object is still created and returned.
            if (!SteamAPI.Init())
            {
                Debug.LogError("[PlatformAPIManager] Steam is not running");
            }
            _platformAPI = new SteamPlatformAPI();
        }
        return _platformAPI;
    }

    private void Update()
    {
        if (_platformAPI != null)
        {
            SteamAPI.RunCallbacks();
        }
    }

    private void OnDestroy()
    {
        if (_platformAPI != null)
        {
            SteamAPI.Shutdown();
        }
    }
}
