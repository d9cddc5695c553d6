namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// What an author writes to put a tech in the tree, inside
/// <see cref="TaldatiaPluginTechs.Add"/>.
/// </summary>
public sealed class TaldatiaTechBuilder
{
	internal TaldatiaTechBuilder(string id, string name)
	{
		Id = id;
		Name = name;
	}

	/// <summary>Puts the tech in the given tab.</summary>
	public TaldatiaTechBuilder Tab(TechTreeTab tab)
	{
		TabId = tab;
		return this;
	}

	/// <summary>Places the tech at the column and row of its position in the tree.</summary>
	public TaldatiaTechBuilder At(float column, float row)
	{
		// HasCell marks the tech as placed, so At(0, 0) still counts; without At, X and Y stay 0
		// and HasCell false.
		X = column;
		Y = row;
		HasCell = true;
		return this;
	}

	/// <summary>Names the techs the tech continues from, by id.</summary>
	/// <returns>This builder.</returns>
	public TaldatiaTechBuilder After(string techId, params string[] more)
	{
		// Parents add up across calls and aren't deduplicated.
		ParentIds.Add(techId);
		ParentIds.AddRange(more);

		return this;
	}

	/// <summary>Names the rows the tech shows in.</summary>
	public TaldatiaTechBuilder Shows(string id, params string[] more)
	{
		(RowIds ??= []).Add(id);
		// RowIds stays null until Shows is called.
		RowIds.AddRange(more);

		return this;
	}

	/// <summary>Sets the tech's red, green and blue cost.</summary>
	public TaldatiaTechBuilder Cost(int red = 0, int green = 0, int blue = 0)
	{
		// All three are replaced, so colours left out fall back to zero: Cost(red: 3) then
		// Cost(green: 2) leaves red 0, green 2.
		Red = red;
		Green = green;
		Blue = blue;

		return this;
	}

	internal string Id { get; }
	internal string Name { get; }
	internal List<string> ParentIds { get; } = [];
	internal TechTreeTab TabId { get; private set; }
	internal bool HasCell { get; private set; }
	internal float X { get; private set; }
	internal float Y { get; private set; }
	internal int Red { get; private set; }
	internal int Green { get; private set; }
	internal int Blue { get; private set; }
	internal List<string>? RowIds { get; private set; }
}
