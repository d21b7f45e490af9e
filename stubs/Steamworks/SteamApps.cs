// Stand-in for Steamworks.NET's ISteamApps: DLC ownership. No DLC is owned unless a test puts one in InstalledDlc.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamApps
    {
        /// <summary>The DLC owned and installed on this machine: none.</summary>
        public static readonly List<AppId_t> InstalledDlc = new List<AppId_t>();

        public static int GetDLCCount()
        {
            return InstalledDlc.Count;
        }

        public static bool BGetDLCDataByIndex(int iDLC, out AppId_t pAppID, out bool pbAvailable, out string pchName, int cchNameBufferSize)
        {
            bool found = iDLC >= 0 && iDLC < InstalledDlc.Count;
            pAppID = found ? InstalledDlc[iDLC] : new AppId_t(0);
            pbAvailable = found;
            pchName = found ? "DLC " + pAppID : "";
            return found;
        }

        public static bool BIsDlcInstalled(AppId_t appID)
        {
            return InstalledDlc.Contains(appID);
        }
    }
}
