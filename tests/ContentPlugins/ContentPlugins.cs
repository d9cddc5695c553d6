using System;
using BepInEx;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.Tests;

/// <summary>A plug-in that registers content through the facades when a test tells it to.</summary>
[BepInPlugin("Taldatia.Tests.Content", "Content Test Mod", "1.0.0")]
[BepInDependency("Taldatia.GraveyardKeeperTwo.Core", "2.0.0")]
public class ContentPlugin : TaldatiaFrameworkPlugin<ContentPlugin>
{
    public static Action<ContentPlugin> Awakes;

    protected override void OnAwake() => Awakes?.Invoke(this);
}

/// <summary>A second plug-in, to hear what the first one publishes.</summary>
[BepInPlugin("Taldatia.Tests.Listener", "Listener Test Mod", "1.0.0")]
[BepInDependency("Taldatia.GraveyardKeeperTwo.Core", "2.0.0")]
public class ListenerPlugin : TaldatiaFrameworkPlugin<ListenerPlugin>
{
}
