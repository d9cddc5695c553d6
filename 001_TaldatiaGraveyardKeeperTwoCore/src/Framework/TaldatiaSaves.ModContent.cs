using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>The mod content kept out of the game's save, carried in its section of the Taldatia save file.</summary>
internal static partial class TaldatiaSaves
{
    static partial void ContentOnNewGame() => TaldatiaModContent.OnNewGame();

    static partial void ContentOnContinue(JObject sections, SaveSlotData slot, GameSave save) =>
        TaldatiaModContent.OnContinueGame(sections, slot, save);

    static partial void ContentOnGameStarted() => TaldatiaModContent.OnGameStarted();

    static partial void StripContent(GameSave save, List<IDisposable> putBack) => putBack.Add(TaldatiaModContent.StripForSave(save));

    static partial void KeepContent(JObject sections, string stamp) => TaldatiaModContent.KeepSection(sections, stamp);
}
