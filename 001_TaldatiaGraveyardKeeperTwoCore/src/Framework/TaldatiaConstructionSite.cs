/*
 * Builds a placeholder model for a station under construction. The footprint size becomes a dashed
 * rectangle outline, which is encoded to PNG and added as a top face. The result is wrapped by
 * TaldatiaBuiltModel.Create, with a Decorate hook that adds the vanilla sign to each site. Width
 * and Depth convert world size to pixels with a floor of MinimumSide, and Create returns the model
 * together with its disposable.
 */
using System;
using UnityEngine;
namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
internal static class TaldatiaConstructionSite
{
	internal const int MinimumSide = 12;

	internal const int Lift = 1;

	internal const int DashLength = 4;

	private static readonly Color32 _clear = new Color32(0, 0, 0, 0);

	private static readonly Color32 _yellow = new Color32(232, 178, 40, byte.MaxValue);

	private static readonly Color32 _dark = new Color32(70, 50, 30, byte.MaxValue);

	internal static int Width(Vector3 size)
	{
		// A footprint that rounds to 5 pixels still gets 12, so the dashed outline always has room
		// for a full dash.
		return Mathf.Max(MinimumSide, Mathf.RoundToInt(size.x * TaldatiaBuiltModel.PixelsAcross));
	}

	internal static int Depth(Vector3 size)
	{
		return Mathf.Max(MinimumSide, Mathf.RoundToInt(size.z * TaldatiaBuiltModel.PixelsDeep));
	}

	internal static (TaldatiaModel Model, IDisposable Dispose) Create(string stationId, Vector3 size)
	{
		int width = Width(size);
		// This is the outline's depth, passed as the image height for the PNG.
		int height = Depth(size);
		TaldatiaModelFaces faces = new TaldatiaModelFaces(typeof(TaldatiaConstructionSite).Assembly);
		faces.Top(Png(Outline(width, height), width, height), 0, Lift, 0, stationId + " outline");
		var (model, dispose) = TaldatiaBuiltModel.Create(stationId + "Site", faces.Pictures);
		model.Decorate = delegate (GameObject site)
		{
			TaldatiaVanillaSign.AddTo(site, size);
		};
		return (Model: model, Dispose: dispose);
	}

	internal static Color32[] Outline(int width, int depth)
	{
		Color32[] pixels = new Color32[width * depth];
		Array.Fill(pixels, _clear);
		for (int i = 0; i < width; i++)
		{
			// Dashes alternate every DashLength pixels: indices 0–3 are yellow, 4–7 dark, and 8–11
			// yellow.
			Color32 color = i / DashLength % 2 == 0 ? _yellow : _dark;
			pixels[i] = color;
			pixels[(depth - 1) * width + i] = color;
		}
		// The side loop runs second, so its colour overwrites the corner pixels that the top and
		// bottom loop wrote.
		for (int j = 0; j < depth; j++)
		{
			Color32 color = j / DashLength % 2 == 0 ? _yellow : _dark;
			pixels[j * width] = color;
			pixels[j * width + width - 1] = color;
		}
		return pixels;
	}

	internal static byte[] Png(Color32[] picture, int width, int height)
	{
		Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
		try
		{
			texture.SetPixels32(picture);
			texture.Apply();
			return texture.EncodeToPNG();
		}
		finally
		{
			// The texture is destroyed even if encoding throws, so only the PNG bytes outlive this
			// call.
			UnityEngine.Object.DestroyImmediate(texture);
		}
	}
}
}
