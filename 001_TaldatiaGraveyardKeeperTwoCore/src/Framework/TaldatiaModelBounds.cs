using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
	/// <summary>
	/// The box that a set of mesh bounds covers once each is put in place, kept apart from Unity's
	/// <see cref="GameObject"/> API so that it can be checked without a game running.
	/// </summary>
	internal static class TaldatiaModelBounds
	{
		/// <summary>
		/// The box used when there are no meshes at all.
		/// </summary>
		internal static readonly Bounds Fallback = new Bounds(Vector3.zero, Vector3.one);

		/// <summary>
		/// The box round all the given meshes' bounds, each moved by its own matrix first.
		/// </summary>
		/// <param name="meshes">Each mesh's own bounds, with the matrix that puts them in place.</param>
		/// <returns><see cref="Fallback"/> when there are no meshes at all.</returns>
		internal static Bounds Combine(System.Collections.Generic.IEnumerable<(Matrix4x4 Matrix, Bounds Bounds)> meshes)
		{
			// Null until the first corner is seen, so the box is not grown from the origin.
			Bounds? combined = null;

			foreach (var (matrix, bounds) in meshes)
			{
				// All eight corners of the box rather than just its two extreme points: that way a rotation
				// counts too.
				for (var corner = 0; corner < 8; corner++)
				{
					// Each of the three low bits of corner picks the low or high side on one axis,
					// so 0 to 7 cover all eight corners once.
					var sign = new Vector3((corner & 1) == 0 ? -1f : 1f, (corner & 2) == 0 ? -1f : 1f, (corner & 4) == 0 ? -1f : 1f);
					var point = matrix.MultiplyPoint3x4(bounds.center + Vector3.Scale(bounds.extents, sign));

					// Bounds is a struct, so Encapsulate changes a copy that has to be stored
					// back.
					if (combined is Bounds current)
					{
						current.Encapsulate(point);
						combined = current;
					}
					else
					{
						// The first corner starts a box of zero size, which the other corners then
						// grow.
						combined = new Bounds(point, Vector3.zero);
					}
				}
			}

			// Also covers meshes given but enumerating to nothing.
			return combined ?? Fallback;
		}
	}
}
