/*
 * Implements the platform interface on Steamworks: DLC checks, workshop folder listing, uploads,
 * detail queries and opening pages. Async Steam calls are bound to CallResult objects made once in
 * the constructor, and their handlers fire only while PlatformAPIManager pumps RunCallbacks.
 * Creating an item chains CreateItem, OnCreateItem, SubmitItem and OnSubmitItemUpdate, while
 * updating an existing item starts at SubmitItem. Both paths end in FinishUpload, which clears the
 * mod being uploaded and sends ModMsg.UploadFinish. Query results come back as a
 * ModMsg.ReceiveModDetails message.
 */
using System.Collections.Generic;
using System.IO;
using IxraTor.Core;
using IxraTor.Utilities;
using Steamworks;
using UnityEngine;

/// <summary>
/// Steam平台：DLC、创意工坊与Steam浮层网页
/// </summary>
public class SteamPlatformAPI : IPlatformAPI
{
    private static readonly AppId_t AppId = new AppId_t(1831250);

    private const string ItemPageUrl = "https://steamcommunity.com/sharedfiles/filedetails/?id=";
    private const string AgreementUrl = "https://steamcommunity.com/sharedfiles/workshoplegalagreement";

    /// <summary>
    /// Created once and reused for every call of their kind.
    /// </summary>
    private readonly CallResult<CreateItemResult_t> _createItemResult;
    private readonly CallResult<SubmitItemUpdateResult_t> _submitItemUpdateResult;
    private readonly CallResult<SteamUGCQueryCompleted_t> _queryCompleted;

    /// <summary>
    /// 正在上传的Mod
    /// </summary>
    private ModInfo _uploadingMod;

    public SteamPlatformAPI()
    {
        _createItemResult = CallResult<CreateItemResult_t>.Create(OnCreateItem);
        _submitItemUpdateResult = CallResult<SubmitItemUpdateResult_t>.Create(OnSubmitItemUpdate);
        _queryCompleted = CallResult<SteamUGCQueryCompleted_t>.Create(OnQueryCompleted);
    }

    #region DLC

    public bool HasDLC()
    {
        // Returns true at the first DLC that is both available and installed; 128 is the name
        // buffer length.
        for (int i = 0; i < SteamApps.GetDLCCount(); i++)
        {
            if (SteamApps.BGetDLCDataByIndex(i, out AppId_t dlc, out bool available, out string name, 128) && available && SteamApps.BIsDlcInstalled(dlc))
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region 创意工坊

    public List<string> CheckAllUGCItemPath()
    {
        var paths = new List<string>();
        // The array is sized to the subscription count, only the count actually filled is walked,
        // and items without install info are skipped.
        var ids = new PublishedFileId_t[SteamUGC.GetNumSubscribedItems()];
        uint count = SteamUGC.GetSubscribedItems(ids, (uint)ids.Length);
        for (int i = 0; i < count; i++)
        {
            if (SteamUGC.GetItemInstallInfo(ids[i], out ulong size, out string folder, 1024, out uint timeStamp))
            {
                paths.Add(folder);
            }
        }
        return paths;
    }

    public void CreateUGCItem(ModInfo mod)
    {
        // Kept in a field because OnCreateItem, run later from a Steam callback, needs the same
        // mod.
        _uploadingMod = mod;
        DispatchModMsg(ModMsg.StartUpload, null);
        _createItemResult.Set(SteamUGC.CreateItem(AppId, EWorkshopFileType.k_EWorkshopFileTypeCommunity));
    }

    public void UpdateUGCItem(ModInfo mod)
    {
        _uploadingMod = mod;
        DispatchModMsg(ModMsg.StartUpload, null);
        SubmitItem(mod);
    }

    /// <summary>
    /// 新物品建好后记下它的ID（写入Mod文件夹的id文件），再上传内容
    /// </summary>
    private void OnCreateItem(CreateItemResult_t result, bool ioFailure)
    {
        // The agreement page opens whenever Steam flags it, even when creation succeeded.
        if (result.m_bUserNeedsToAcceptWorkshopLegalAgreement)
        {
            OpenUGCAgreementPage();
        }
        if (ioFailure || result.m_eResult != EResult.k_EResultOK)
        {
            FinishUpload(false, "create item: " + result.m_eResult);
            return;
        }
        // The new ID goes onto the mod, its detail and the id file in the mod folder, and
        // SubmitItem then reads it from mod.FileId.
        string id = result.m_nPublishedFileId.ToString();
        _uploadingMod.FileId = id;
        _uploadingMod.Detail.FileId = id;
        File.WriteAllText(Path.Combine(_uploadingMod.Path, ModInfo.IdFile), id);
        SubmitItem(_uploadingMod);
    }

    private void SubmitItem(ModInfo mod)
    {
        // A FileId that isn't an unsigned integer ends the upload as failed without contacting
        // Steam.
        if (!ulong.TryParse(mod.FileId, out ulong id))
        {
            FinishUpload(false, "bad item id " + mod.FileId);
            return;
        }
        UGCUpdateHandle_t handle = SteamUGC.StartItemUpdate(AppId, new PublishedFileId_t(id));
        SteamUGC.SetItemTitle(handle, mod.Detail.Name);
        SteamUGC.SetItemDescription(handle, mod.Detail.Description);
        // Relative mod paths are expanded to absolute paths before being handed to Steam.
        SteamUGC.SetItemContent(handle, Path.GetFullPath(mod.Path));
        string preview = Path.Combine(mod.Path, ModInfo.Icon);
        // The preview is optional and set only when the icon file exists.
        if (File.Exists(preview))
        {
            SteamUGC.SetItemPreview(handle, Path.GetFullPath(preview));
        }
        _submitItemUpdateResult.Set(SteamUGC.SubmitItemUpdate(handle, ""));
    }

    private void OnSubmitItemUpdate(SubmitItemUpdateResult_t result, bool ioFailure)
    {
        if (result.m_bUserNeedsToAcceptWorkshopLegalAgreement)
        {
            OpenUGCAgreementPage();
        }
        // Success needs both no IO failure and an OK result; the result code appears only in the
        // failure log.
        FinishUpload(!ioFailure && result.m_eResult == EResult.k_EResultOK, "submit item: " + result.m_eResult);
    }

    private void FinishUpload(bool success, string error)
    {
        if (!success)
        {
            Debug.LogWarning("[SteamPlatformAPI] Upload failed, " + error);
        }
        // Upload state is cleared on both success and failure before the finish message goes out.
        _uploadingMod = null;
        DispatchModMsg(ModMsg.UploadFinish, new ModUploadResArg { Success = success });
    }

    public void QueryAllItemDetail(List<string> ids)
    {
        var fileIds = new List<PublishedFileId_t>();
        foreach (string id in ids)
        {
            // IDs that aren't unsigned integers are dropped; if none remain, no query is sent and
            // no ReceiveModDetails message follows.
            if (ulong.TryParse(id, out ulong value))
            {
                fileIds.Add(new PublishedFileId_t(value));
            }
        }
        if (fileIds.Count == 0)
        {
            return;
        }
        UGCQueryHandle_t handle = SteamUGC.CreateQueryUGCDetailsRequest(fileIds.ToArray(), (uint)fileIds.Count);
        _queryCompleted.Set(SteamUGC.SendQueryUGCRequest(handle));
    }

    private void OnQueryCompleted(SteamUGCQueryCompleted_t result, bool ioFailure)
    {
        var details = new List<ModDetail>();
        // On failure the message still goes out, carrying an empty list.
        if (!ioFailure && result.m_eResult == EResult.k_EResultOK)
        {
            ulong user = SteamUser.GetSteamID().m_SteamID;
            for (uint i = 0; i < result.m_unNumResultsReturned; i++)
            {
                // Items whose own result isn't OK are skipped; IsOwner compares the item's owner
                // with the signed-in user.
                if (SteamUGC.GetQueryUGCResult(result.m_handle, i, out SteamUGCDetails_t item) && item.m_eResult == EResult.k_EResultOK)
                {
                    details.Add(new ModDetail
                    {
                        FileId = item.m_nPublishedFileId.ToString(),
                        Name = item.m_rgchTitle,
                        Description = item.m_rgchDescription,
                        IsOwner = item.m_ulSteamIDOwner == user
                    });
                }
            }
        }
        // The query handle is released on both the success and failure paths.
        SteamUGC.ReleaseQueryUGCRequest(result.m_handle);
        DispatchModMsg(ModMsg.ReceiveModDetails, new ModDetailsArg { List = details });
    }

    private void DispatchModMsg(ModMsg msg, System.EventArgs args)
    {
        Singleton<MessageManager>.Instance.Get<ModMsg>(true).DispatchMessage(msg, this, args, true);
    }

    #endregion

    #region 网页

    public void OpenUGCItemPage(ModInfo mod)
    {
        OpenUrl(ItemPageUrl + mod.FileId);
    }

    /// <summary>
    /// 有Steam浮层时在浮层里打开，否则用系统浏览器
    /// </summary>
    public void OpenUrl(string url)
    {
        if (SteamUtils.IsOverlayEnabled())
        {
            SteamFriends.ActivateGameOverlayToWebPage(url);
        }
        else
        {
            Application.OpenURL(url);
        }
    }

    public void OpenUGCAgreementPage()
    {
        OpenUrl(AgreementUrl);
    }

    #endregion
}
