// Stand-in for Steamworks.NET's ISteamUGC (the Steam Workshop): the workshop holds only the items created in this run.
// An item's content is a real folder, <Application.persistentDataPath>/Mods/<item id>, filled when an update is
// submitted; the items made here count as subscribed and installed.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Steamworks
{
    public struct CreateItemResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }

    public struct SubmitItemUpdateResult_t
    {
        public EResult m_eResult;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct SteamUGCQueryCompleted_t
    {
        public UGCQueryHandle_t m_handle;
        public EResult m_eResult;
        public uint m_unNumResultsReturned;
    }

    public struct SteamUGCDetails_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public EResult m_eResult;
        public string m_rgchTitle;
        public string m_rgchDescription;
        public ulong m_ulSteamIDOwner;
    }

    public static class SteamUGC
    {
        private class WorkshopItem
        {
            public PublishedFileId_t Id;
            public AppId_t App;
            public ulong Owner;
            public string Title = "";
            public string Description = "";
            public bool Installed;
            public uint TimeUpdated;
        }

        private class ItemUpdate
        {
            public WorkshopItem Item;
            public string Title;
            public string Description;
            public string ContentFolder;
            public string PreviewFile;
        }

        private static ulong _nextItem = 3000000000;
        private static ulong _nextHandle = 1;

        private static readonly List<WorkshopItem> Items = new List<WorkshopItem>();
        private static readonly Dictionary<ulong, ItemUpdate> Updates = new Dictionary<ulong, ItemUpdate>();
        private static readonly Dictionary<ulong, PublishedFileId_t[]> Queries = new Dictionary<ulong, PublishedFileId_t[]>();

        /// <summary>The folder an item's content is installed in.</summary>
        private static string ItemFolder(PublishedFileId_t id)
        {
            return Path.Combine(Application.persistentDataPath, "Mods", id.ToString());
        }

        private static WorkshopItem Find(PublishedFileId_t id)
        {
            return Items.Find(item => item.Id.Equals(id));
        }

        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
        {
            var item = new WorkshopItem
            {
                Id = new PublishedFileId_t(_nextItem++),
                App = nConsumerAppId,
                Owner = SteamUser.GetSteamID().m_SteamID
            };
            Items.Add(item);
            return SteamAPI.Finish(new CreateItemResult_t { m_eResult = EResult.k_EResultOK, m_nPublishedFileId = item.Id });
        }

        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
        {
            var handle = new UGCUpdateHandle_t(_nextHandle++);
            Updates[handle.m_UGCUpdateHandle] = new ItemUpdate { Item = Find(nPublishedFileID) };
            return handle;
        }

        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle)
        {
            // No length is checked here, whereas Steam's SetItemTitle returns false for a title
            // longer than its published title maximum.
            return Change(handle, update => update.Title = pchTitle);
        }

        public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription)
        {
            return Change(handle, update => update.Description = pchDescription);
        }

        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder)
        {
            return Change(handle, update => update.ContentFolder = pszContentFolder);
        }

        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile)
        {
            return Change(handle, update => update.PreviewFile = pszPreviewFile);
        }

        private static bool Change(UGCUpdateHandle_t handle, Action<ItemUpdate> change)
        {
            if (!Updates.TryGetValue(handle.m_UGCUpdateHandle, out ItemUpdate update) || update.Item == null)
            {
                return false;
            }
            change(update);
            return true;
        }

        /// <summary>Copies the content folder (and the preview) into the item's folder and takes the new title and description.</summary>
        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
        {
            // pchChangeNote is ignored here, whereas Steam keeps it as the update's change note.
            var result = new SubmitItemUpdateResult_t { m_eResult = EResult.k_EResultFileNotFound };
            if (Updates.TryGetValue(handle.m_UGCUpdateHandle, out ItemUpdate update) && update.Item != null)
            {
                Updates.Remove(handle.m_UGCUpdateHandle);
                WorkshopItem item = update.Item;
                result.m_nPublishedFileId = item.Id;
                if (update.ContentFolder == null || Directory.Exists(update.ContentFolder))
                {
                    if (update.ContentFolder != null)
                    {
                        string folder = ItemFolder(item.Id);
                        if (Directory.Exists(folder))
                        {
                            Directory.Delete(folder, true);
                        }
                        CopyFolder(update.ContentFolder, folder);
                        item.Installed = true;
                    }
                    // The preview is copied into the item's content folder, and only once content
                    // has been installed. So it counts toward GetItemInstallInfo's size and shows
                    // among the item's files, whereas Steam keeps the preview apart from the
                    // content.
                    if (update.PreviewFile != null && File.Exists(update.PreviewFile) && item.Installed)
                    {
                        File.Copy(update.PreviewFile, Path.Combine(ItemFolder(item.Id), Path.GetFileName(update.PreviewFile)), true);
                    }
                    item.Title = update.Title ?? item.Title;
                    item.Description = update.Description ?? item.Description;
                    item.TimeUpdated = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    result.m_eResult = EResult.k_EResultOK;
                }
            }
            return SteamAPI.Finish(result);
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }

        public static uint GetNumSubscribedItems()
        {
            // Every item created this run counts, whatever app it was made for and even before any
            // content is submitted. Steam counts only the items the user subscribes to for the
            // running app.
            return (uint)Items.Count;
        }

        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
        {
            uint count = Math.Min(cMaxEntries, Math.Min((uint)pvecPublishedFileID.Length, (uint)Items.Count));
            for (int i = 0; i < count; i++)
            {
                pvecPublishedFileID[i] = Items[i].Id;
            }
            return count;
        }

        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            WorkshopItem item = Find(nPublishedFileID);
            punSizeOnDisk = 0;
            pchFolder = null;
            punTimeStamp = 0;
            if (item == null || !item.Installed || !Directory.Exists(ItemFolder(item.Id)))
            {
                return false;
            }
            // cchFolderSize is ignored and the whole path is returned, whereas Steam cuts the
            // folder path to fit a buffer of that size.
            pchFolder = ItemFolder(item.Id);
            foreach (string file in Directory.GetFiles(pchFolder, "*", SearchOption.AllDirectories))
            {
                punSizeOnDisk += (ulong)new FileInfo(file).Length;
            }
            punTimeStamp = item.TimeUpdated;
            return true;
        }

        public static UGCQueryHandle_t CreateQueryUGCDetailsRequest(PublishedFileId_t[] pvecPublishedFileID, uint unNumPublishedFileIDs)
        {
            var handle = new UGCQueryHandle_t(_nextHandle++);
            var ids = new PublishedFileId_t[Math.Min(unNumPublishedFileIDs, (uint)pvecPublishedFileID.Length)];
            Array.Copy(pvecPublishedFileID, ids, ids.Length);
            Queries[handle.m_UGCQueryHandle] = ids;
            return handle;
        }

        public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle)
        {
            var result = new SteamUGCQueryCompleted_t { m_handle = handle, m_eResult = EResult.k_EResultFail };
            if (Queries.TryGetValue(handle.m_UGCQueryHandle, out PublishedFileId_t[] ids))
            {
                result.m_eResult = EResult.k_EResultOK;
                result.m_unNumResultsReturned = (uint)ids.Length;
            }
            return SteamAPI.Finish(result);
        }

        public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
        {
            pDetails = new SteamUGCDetails_t { m_eResult = EResult.k_EResultFileNotFound };
            if (!Queries.TryGetValue(handle.m_UGCQueryHandle, out PublishedFileId_t[] ids) || index >= ids.Length)
            {
                return false;
            }
            pDetails.m_nPublishedFileId = ids[index];
            WorkshopItem item = Find(ids[index]);
            if (item != null)
            {
                pDetails.m_eResult = EResult.k_EResultOK;
                pDetails.m_rgchTitle = item.Title;
                pDetails.m_rgchDescription = item.Description;
                pDetails.m_ulSteamIDOwner = item.Owner;
            }
            return true;
        }

        public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle)
        {
            return Queries.Remove(handle.m_UGCQueryHandle);
        }
    }
}
