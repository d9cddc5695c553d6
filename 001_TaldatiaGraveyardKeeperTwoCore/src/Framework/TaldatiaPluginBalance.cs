/*
 * Registers balance definitions, copies, items and edits through TaldatiaBalance and hands each
 * returned handle to the owning plugin's Subscriptions, whose Add result is what the caller gets
 * back.
 */
using LazyBearTechnology;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>Plugin-owned balance registration helpers.</summary>
public sealed class TaldatiaPluginBalance
{
    /// <summary>
    /// Plugin whose Subscriptions collection receives every handle created here.
    /// </summary>
    private readonly TaldatiaFrameworkPlugin _owner;

    internal TaldatiaPluginBalance(TaldatiaFrameworkPlugin owner) => _owner = owner;

    public IDisposable Add(BalanceBaseObject definition) =>
        _owner.Subscriptions.Add(TaldatiaBalance.Add(definition));

    public IDisposable Add(BalanceBaseObject definition, Action<GameBalance> prepare) =>
        _owner.Subscriptions.Add(TaldatiaBalance.Add(definition, prepare));

    /// <summary>
    /// The edit callback is optional and forwarded unchanged to TaldatiaBalance.AddCopy.
    /// </summary>
    public IDisposable AddCopy<T>(string templateId, string id, Action<T>? edit = null)
        where T : BalanceBaseObject, new() =>
        _owner.Subscriptions.Add(TaldatiaBalance.AddCopy(templateId, id, edit));

    public IDisposable AddItem(string templateItemId, string id, string name, string description, string iconId = "", Action<ItemDef>? edit = null) =>
        _owner.Subscriptions.Add(TaldatiaBalance.AddItem(templateItemId, id, name, description, iconId, edit));

    /// <summary>
    /// Unlike the other methods, Edit also passes the owner's PluginLogger along with the apply and
    /// revert callbacks.
    /// </summary>
    public IDisposable Edit<T>(string id, Action<T> apply, Action<T> revert)
        where T : BalanceBaseObject =>
        _owner.Subscriptions.Add(TaldatiaBalance.Edit(id, apply, revert, _owner.PluginLogger));
}
