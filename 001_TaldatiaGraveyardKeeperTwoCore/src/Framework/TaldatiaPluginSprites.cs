/*
 * Per-plugin front for sprite registration. Add passes bytes to TaldatiaSprites.Add and records
 * the handle in the owner's Subscriptions. AddEmbedded reads a resource from the owning plugin's
 * assembly and registers it under the file name without its extension. The obsolete members
 * forward to these with the default Image kind.
 */
using System;
using System.ComponentModel;
using System.IO;
namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
public sealed class TaldatiaPluginSprites
{
	private readonly TaldatiaFrameworkPlugin _owner;

	internal TaldatiaPluginSprites(TaldatiaFrameworkPlugin owner)
	{
		_owner = owner;
	}

	public IDisposable Add(string name, byte[] image, TaldatiaSpriteKind kind = TaldatiaSpriteKind.Image)
	{
		// The same handle is returned and also kept in Subscriptions.
		return _owner.Subscriptions.Add(TaldatiaSprites.Add(name, image, kind));
	}

	public IDisposable AddEmbedded(string fileName, TaldatiaSpriteKind kind = TaldatiaSpriteKind.Image)
	{
		// The extension check ignores case. Any other type is logged and gets TaldatiaUndo.None
		// rather than an exception.
		string extension = Path.GetExtension(fileName).ToLowerInvariant();
		if (extension != ".png" && extension != ".jpg" && extension != ".jpeg")
		{
			TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning("TaldatiaPluginSprites|" + fileName + " is not a png or jpg. It was not added.");
			return TaldatiaUndo.None;
		}
		// For example, "icon.PNG" is read by its full name but registered as "icon".
		return Add(Path.GetFileNameWithoutExtension(fileName), TaldatiaEmbedded.Read(_owner.GetType().Assembly, fileName), kind);
	}

	[Obsolete("Use Add with a TaldatiaSpriteKind.")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public IDisposable AddPng(string name, byte[] png)
	{
		return Add(name, png);
	}

	[Obsolete("Use AddEmbedded with a TaldatiaSpriteKind.")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public IDisposable AddEmbeddedPng(string name)
	{
		// Appends ".png", so the name "icon" reads the resource "icon.png".
		return AddEmbedded(name + ".png");
	}
}
}
