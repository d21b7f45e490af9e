using System.Collections.Generic;

/// <summary>
/// 平台接口：DLC、创意工坊（上传、查询、已订阅物品的路径）与打开网页
/// </summary>
public interface IPlatformAPI
{
    /// <summary>
    /// 是否拥有DLC
    /// </summary>
    bool HasDLC();

    /// <summary>
    /// 已订阅并安装的创意工坊物品所在的文件夹
    /// </summary>
    List<string> CheckAllUGCItemPath();

    /// <summary>
    /// 新建创意工坊物品并上传Mod；开始与结束时发出ModMsg.StartUpload、ModMsg.UploadFinish
    /// </summary>
    void CreateUGCItem(ModInfo mod);

    /// <summary>
    /// 更新已上传的Mod；开始与结束时发出ModMsg.StartUpload、ModMsg.UploadFinish
    /// </summary>
    void UpdateUGCItem(ModInfo mod);

    /// <summary>
    /// 查询物品详情，查到后发出ModMsg.ReceiveModDetails
    /// </summary>
    void QueryAllItemDetail(List<string> ids);

    void OpenUGCItemPage(ModInfo mod);

    void OpenUrl(string url);

    /// <summary>
    /// 打开创意工坊协议页面
    /// </summary>
    void OpenUGCAgreementPage();
}
