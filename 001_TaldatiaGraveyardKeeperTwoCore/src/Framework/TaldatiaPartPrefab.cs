namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

internal sealed partial class TaldatiaPartPrefab
{
    /// <summary>The game's baked part data, once the game has made it; parts register into it from then on.</summary>
    private static bool TryGetBakedData(out WgoPartBakedDataCollection collection)
    {
        collection = BakedDataSingleton.GetValue(null) as WgoPartBakedDataCollection;
        collection?.LoadCache();
        return collection != null;
    }
}
