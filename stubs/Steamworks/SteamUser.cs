// Stand-in for Steamworks.NET's ISteamUser, ISteamUtils and ISteamFriends as the game uses them: no user is signed in,
// so the Steam ID is 0 and the overlay is off; a page asked of the overlay is recorded like Application.OpenURL.
using UnityEngine;

namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            // Always 0; Steamworks gives the signed-in user's ID.
            return new CSteamID(0);
        }
    }

    public static class SteamUtils
    {
        public static bool IsOverlayEnabled()
        {
            return SteamUser.GetSteamID().m_SteamID != 0;
        }
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
            Application.OpenURL(pchURL);
        }
    }
}
