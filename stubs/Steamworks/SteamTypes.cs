// Stand-in for Steamworks.NET's handle and id types (AppId_t, PublishedFileId_t, CSteamID, the call and query handles)
// and the result codes the game reads.
using System;

namespace Steamworks
{
    /// <summary>
    /// Only three of Steamworks.NET's result codes are defined here, with the same values as the
    /// real enum.
    /// </summary>
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultFileNotFound = 9
    }

    public enum EWorkshopFileType
    {
        k_EWorkshopFileTypeCommunity = 0
    }

    [Serializable]
    public struct AppId_t : IEquatable<AppId_t>
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public bool Equals(AppId_t other) => m_AppId == other.m_AppId;

        public override bool Equals(object other) => other is AppId_t id && Equals(id);

        public override int GetHashCode() => m_AppId.GetHashCode();

        public override string ToString() => m_AppId.ToString();
    }

    [Serializable]
    public struct PublishedFileId_t : IEquatable<PublishedFileId_t>
    {
        public ulong m_PublishedFileId;

        public PublishedFileId_t(ulong value)
        {
            m_PublishedFileId = value;
        }

        public bool Equals(PublishedFileId_t other) => m_PublishedFileId == other.m_PublishedFileId;

        public override bool Equals(object other) => other is PublishedFileId_t id && Equals(id);

        public override int GetHashCode() => m_PublishedFileId.GetHashCode();

        public override string ToString() => m_PublishedFileId.ToString();
    }

    /// <summary>A Steam account; 0 when nobody is signed in.</summary>
    [Serializable]
    public struct CSteamID
    {
        /// <summary>
        /// There is no ToString override here, unlike Steamworks.NET's CSteamID, which prints the
        /// id number.
        /// </summary>
        public ulong m_SteamID;

        public CSteamID(ulong value)
        {
            m_SteamID = value;
        }
    }

    [Serializable]
    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }
    }

    [Serializable]
    public struct UGCUpdateHandle_t
    {
        public ulong m_UGCUpdateHandle;

        public UGCUpdateHandle_t(ulong value)
        {
            m_UGCUpdateHandle = value;
        }
    }

    [Serializable]
    public struct UGCQueryHandle_t
    {
        public ulong m_UGCQueryHandle;

        public UGCQueryHandle_t(ulong value)
        {
            m_UGCQueryHandle = value;
        }
    }
}
