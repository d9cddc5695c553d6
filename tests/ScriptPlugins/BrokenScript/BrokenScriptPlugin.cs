using System;
using BepInEx;

namespace Taldatia.Tests;

/// <summary>A script whose class cannot be set up, so loading it throws.</summary>
[BepInPlugin("Taldatia.Tests.BrokenScript", "Broken Script", "1.0.0")]
public class BrokenScriptPlugin : BaseUnityPlugin
{
    static BrokenScriptPlugin() => throw new InvalidOperationException("The script is broken.");
}
