namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// The zombie skins a worker may be built as, with null anywhere and duplicates
/// removed.
/// </summary>
/// <remarks>
/// Bodies and heads are kept as numbers, and the two palettes as texture
/// names, in the order the author gave them.
/// </remarks>
public sealed class TaldatiaZombieSkins
{
	internal TaldatiaZombieSkins(List<int>? bodies, List<int>? heads,
		List<Texture2D>? bodyColors, List<Texture2D>? headColors)
	{
		// Bodies and heads drop repeats, keeping the first of each; the palettes only drop null
		// textures and keep repeated names.
		Bodies = (bodies ?? []).Distinct().ToList();
		Heads = (heads ?? []).Distinct().ToList();
		BodyColors = (bodyColors ?? [])
			.Where(texture => texture != null)
			.Select(texture => texture.name)
			.ToList();
		HeadColors = (headColors ?? [])
			.Where(texture => texture != null)
			.Select(texture => texture.name)
			.ToList();
	}

	public IReadOnlyList<int> Bodies { get; }
	public IReadOnlyList<int> Heads { get; }
	public IReadOnlyList<string> BodyColors { get; }
	public IReadOnlyList<string> HeadColors { get; }
}
