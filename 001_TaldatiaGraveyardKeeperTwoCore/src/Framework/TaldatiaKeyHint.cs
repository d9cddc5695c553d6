/*
 * Pairs a game key with a bound label string; TaldatiaPluginUI.ShowKeyHints takes these as a
 * batch.
 */
using LazyBearTechnology;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    public readonly struct TaldatiaKeyHint
    {
        public TaldatiaKeyHint(GameKey key, TaldatiaBinding<string> label)
        {
            Key = key;
            Label = label;
        }

        public GameKey Key { get; }
        public TaldatiaBinding<string> Label { get; }
    }
}
