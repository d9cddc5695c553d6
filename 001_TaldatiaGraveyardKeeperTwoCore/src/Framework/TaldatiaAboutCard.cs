using System;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A mod's own introduction on the About page, and the opening of its links.
    /// Steam Workshop links open in the Steam overlay when it is available.
    /// </summary>
    internal static class TaldatiaAboutCard
    {
        internal static string DescriptionFor(TaldatiaModsMod mod, TaldatiaModInfo info, bool hasLinks)
        {
            // A mod's own description wins and can be translated under its About key.
            if (!string.IsNullOrWhiteSpace(info?.Description))
                return TaldatiaModsText.Translated(TaldatiaModsText.AboutKey(mod.Guid), info.Description);

            // Links alone are enough, so no filler text is shown.
            if (hasLinks)
                return null;

            return mod.IsTaldatia
                ? "This mod uses Taldatia Core and has not given any extra information about itself."
                : "This mod is not managed by Taldatia Core, so there is no extra information about it.";
        }

        internal static void OpenUrl(string label, string url)
        {
            // The overlay is used only for Steam Workshop links while Steam is running with the
            // overlay on; everything else opens in the system browser.
            if (SteamManager.Initialized && SteamUtils.IsOverlayEnabled() && label == TaldatiaModLinks.SteamWorkshop)
                SteamFriends.ActivateGameOverlayToWebPage(url);
            else
                Application.OpenURL(url);
        }
    }
}
