using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
	/// <summary>
	/// The math a set of flat pictures needs to become one thin box, kept apart from Unity so that it can be
	/// checked without a game running.
	/// </summary>
	internal static class TaldatiaFaceLayout
	{
		/// <summary>
		/// The order the two triangles of one face run through their corners in.
		/// See <seealso cref="Corners"/>.
		/// </summary>
		internal static readonly IReadOnlyList<int> Triangles = new[] { 0, 2, 1, 0, 3, 2 };

		/// <summary>
		/// Checks a request on its own, before the size of its picture is known.
		/// </summary>
		internal static void Validate(TaldatiaFaceRequest request)
		{
			// Zero is allowed on every axis, since the front, bottom, left corner of the model is
			// the origin.
			if (request.X < 0 || request.Y < 0 || request.Z < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(request), $"{request.Name} is placed from the model's front, bottom, left corner, so its position can't be negative. Got x {request.X}, y {request.Y}, z {request.Z}.");
			}

			// Only a block splits its picture by depth; a plain front or top uses the whole
			// picture, so its depth is never checked.
			if (request.Shape == TaldatiaFaceShape.Block && request.Depth < 1)
			{
				throw new ArgumentOutOfRangeException(nameof(request), $"{request.Name} needs a depth of at least 1. Got {request.Depth}.");
			}
		}

		/// <summary>
		/// The faces one request becomes. A block is the picture's lower rows as its front plus its upper
		/// depth rows laid flat as its top.
		/// </summary>
		internal static List<TaldatiaFace> Resolve(TaldatiaFaceRequest request, int imageWidth, int imageHeight)
		{
			string name = request.Name;
			int x = request.X, y = request.Y, z = request.Z;

			switch (request.Shape)
			{
				case TaldatiaFaceShape.Front:
					return new List<TaldatiaFace> { new TaldatiaFace(name, TaldatiaFaceKind.Front, x, y, z, imageWidth, imageHeight, 0) };
				case TaldatiaFaceShape.Top:
					return new List<TaldatiaFace> { new TaldatiaFace(name, TaldatiaFaceKind.Top, x, y, z, imageWidth, imageHeight, 0) };

				default:
					// For example a 16 pixel tall picture with depth 4 gives a 12 row front and a
					// 4 row top.
					var frontHeight = imageHeight - request.Depth;
					// This can only be checked here, once the picture's height is known, which is
					// why Validate leaves it out.
					if (frontHeight < 1)
					{
						throw new InvalidOperationException($"{name} is {imageHeight} pixels tall, so a depth of {request.Depth} leaves no front. The top takes the upper depth rows and the front needs at least one more.");
					}

					// The top starts where the front ends in height, at y plus frontHeight, and
					// reads its rows from frontHeight upwards, so the two halves meet along one
					// edge.
					return new List<TaldatiaFace>
					{
						new TaldatiaFace(name + " front", TaldatiaFaceKind.Front, x, y, z, imageWidth, frontHeight, 0),
						new TaldatiaFace(name + " top", TaldatiaFaceKind.Top, x, y + frontHeight, z, imageWidth, request.Depth, frontHeight),
					};
			}
		}

		/// <summary>
		/// The first two faces that lie on the same plane over the same area, if any.
		/// <para>One would cover the other, and they would flicker against each other.</para>
		/// </summary>
		internal static (TaldatiaFace, TaldatiaFace)? FindOverlap(IReadOnlyList<TaldatiaFace> faces)
		{
			for (var a = 0; a < faces.Count; a++)
			{
				// Each pair is tried once, b always after a, so a face is never compared with
				// itself.
				for (var b = a + 1; b < faces.Count; b++)
				{
					if (Overlaps(faces[a], faces[b]))
					{
						return (faces[a], faces[b]);
					}
				}
			}

			// Null means no two faces overlap, including when there are none or one.
			return null;
		}

		internal static void CheckOverlaps(IReadOnlyList<TaldatiaFace> faces)
		{
			if (FindOverlap(faces) is (var first, var second))
			{
				// A front overlaps only on the same z and a top only on the same y, so the message
				// names the axis that would separate them.
				throw new InvalidOperationException($"{first.Name} and {second.Name} lie on the same plane and overlap, so they would flicker. Move one of them or put it on a different {(first.Kind == TaldatiaFaceKind.Front ? "z" : "y")}.");
			}
		}

		/// <summary>
		/// The smallest box that holds the faces.
		/// <para>A top lies flat, so it adds depth along z but no height along y.</para>
		/// </summary>
		internal static TaldatiaFaceExtents Extents(IReadOnlyList<TaldatiaFace> faces) => new TaldatiaFaceExtents(
			faces.Min(face => face.X),
			faces.Max(face => face.X + face.Width),
			faces.Min(face => face.Z),
			faces.Max(face => face.Z + (face.Kind == TaldatiaFaceKind.Top ? face.Height : 0)),
			faces.Max(face => face.Y + (face.Kind == TaldatiaFaceKind.Front ? face.Height : 0)));

		/// <summary>
		/// The four corners of a face, in the given units.
		/// <para>Their order has to stay in step with <see cref="Triangles"/>, which runs through them as
		/// 0, 2, 1 and 0, 3, 2, i.e. along one diagonal.</para>
		/// </summary>
		internal static (int X, int Y, int Z)[] Corners(TaldatiaFace face) =>
			face.Kind == TaldatiaFaceKind.Top
				? new[] { (face.X, face.Y, face.Z), (face.X + face.Width, face.Y, face.Z), (face.X + face.Width, face.Y, face.Z + face.Height), (face.X, face.Y, face.Z + face.Height) }
				: new[] { (face.X, face.Y, face.Z), (face.X + face.Width, face.Y, face.Z), (face.X + face.Width, face.Y + face.Height, face.Z), (face.X, face.Y + face.Height, face.Z) };

		/// <summary>The way a face points.</summary>
		internal static (int X, int Y, int Z) Normal(TaldatiaFaceKind kind) => kind == TaldatiaFaceKind.Front
			? (0, 0, -1)
			: (0, 1, 0);

		/// <summary>
		/// Which rows of the picture a face shows, as fractions of the picture's height counted from its
		/// bottom row.
		/// </summary>
		internal static (float Bottom, float Top) PictureRows(TaldatiaFace face, int imageHeight) =>
			((float)face.FirstRow / imageHeight, (float)(face.FirstRow + face.Height) / imageHeight);

		/// <summary>How many pixels are neither fully clear nor fully solid.</summary>
		internal static int HalfTransparentPixels(IEnumerable<byte> alphas) =>
			alphas.Count(alpha => alpha > 0 && alpha < 255);

		/// <summary>
		/// Faces of different kinds can cross but never lie on the same plane, so they never count
		/// as overlapping.
		/// </summary>
		private static bool Overlaps(TaldatiaFace a, TaldatiaFace b)
		{
			if (a.Kind != b.Kind)
			{
				return false;
			}

			// A front's width runs along x and its height along y, a top's width along x and depth along z.
			var aligned = a.X < b.X + b.Width && b.X < a.X + a.Width;

			// The comparisons are strict, so faces that only share an edge do not overlap.
			return a.Kind == TaldatiaFaceKind.Front
				? a.Z == b.Z && aligned && a.Y < b.Y + b.Height && b.Y < a.Y + a.Height
				: a.Y == b.Y && aligned && a.Z < b.Z + b.Height && b.Z < a.Z + a.Height;
		}
	}
}
