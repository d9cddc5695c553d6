/*
 * Turns a list of placed pictures into an inactive Unity object tree plus an undo handle that
 * destroys it again. Create rejects an empty list and wraps Assemble, so anything made before a
 * failure is destroyed. Assemble groups the pictures by key and loads one point-filtered texture
 * per group. TaldatiaFaceLayout turns each placement into faces; overlaps are checked across all
 * faces and their common extents measured. Then one mesh, material and child object is built per
 * texture. Every Unity object made goes into one shared owned list, which both the failure path
 * and the returned undo pass to Destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Builds a model out of pictures. A picture's pixels are measured from the model's middle across and
/// in depth and from the ground up: one pixel across is a fiftieth of a unit, one up a thirtieth and
/// one deep a fortieth.
/// </summary>
internal static class TaldatiaBuiltModel
{
    internal const float PixelsAcross = 50f;
    internal const float PixelsUp = 30f;
    internal const float PixelsDeep = 40f;

    internal static Vector3 ToWorld((int X, int Y, int Z) pixel, float centerX, float centerZ)
    {
        // Only across and depth are centred; height is not shifted, so pixel row 0 stays on the
        // ground. With centre (50, 20), pixel (60, 30, 40) becomes ((60-50)/50, 30/30, (40-20)/40)
        // = (0.2, 1, 0.5).
        return new((pixel.X - centerX) / PixelsAcross, pixel.Y / PixelsUp, (pixel.Z - centerZ) / PixelsDeep);
    }

    internal static (TaldatiaModel Model, IDisposable Undo) Create(string name, IReadOnlyList<TaldatiaPlacedPicture> pictures)
    {
        // Thrown before any Unity object exists, so there is nothing to clean up.
        if (pictures.Count == 0)
        {
            throw new System.InvalidOperationException($"Model {name} has no faces. Add at least one {nameof(TaldatiaModelFaces.Front)}, {nameof(TaldatiaModelFaces.Top)} or {nameof(TaldatiaModelFaces.Block)}.");
        }

        // Everything made on the way is destroyed again if building the model fails.
        var owned = new List<UnityEngine.Object>();

        try
        {
            return Assemble(name, pictures, owned);
        }
        catch
        {
            // Assemble adds to owned as it goes, so this destroys what was made up to the failure,
            // the root included.
            Destroy(owned);

            throw;
        }
    }

    static (TaldatiaModel Model, IDisposable Undo) Assemble(string name, IReadOnlyList<TaldatiaPlacedPicture> pictures, List<UnityEngine.Object> owned)
    {
        // Sprites/Default is the fallback when the game's own shader is not there.
        var shader = Shader.Find("Custom/3D Object") ?? Shader.Find("Sprites/Default");

        var root = new GameObject(name);
        // The root and its children are still inactive when returned; nothing here turns them on.
        root.SetActive(false);

        // Kept across scene loads; the undo destroys it.
        UnityEngine.Object.DontDestroyOnLoad(root);

        owned.Add(root);

        // Pictures sharing a key share one texture: only the first one's image is loaded, and the
        // rest add only their placement requests.
        var groups = pictures.GroupBy(picture => picture.Key);

        // One texture, one material, one mesh and one GameObject for each distinct picture.
        var made = new List<(Texture2D Texture, List<TaldatiaFace> Faces)>();
        var faces = new List<TaldatiaFace>();

        foreach (var group in groups)
        {
            var first = group.First();

            var texture = LoadTexture(name + "." + first.Request.Name, first);

            owned.Add(texture);

            WarnAboutHalfTransparency(name, first.Request.Name, texture);

            var grouped = new List<TaldatiaFace>();

            foreach (var placed in group)
            {
                grouped.AddRange(TaldatiaFaceLayout.Resolve(placed.Request, texture.width, texture.height));
            }

            made.Add((texture, grouped));
            faces.AddRange(grouped);
        }

        // Runs over every group before any mesh exists, so a throw here leaves only the root and
        // the textures to destroy.
        TaldatiaFaceLayout.CheckOverlaps(faces);

        // One set of extents for all faces, so every mesh is centred on the same point and the
        // pieces line up under the root.
        var extents = TaldatiaFaceLayout.Extents(faces);

        foreach (var (texture, grouped) in made)
        {
            var mesh = BuildMesh(grouped, texture, extents);
            mesh.name = texture.name;

            owned.Add(mesh);

            var material = new Material(shader) { mainTexture = texture };
            material.name = texture.name;

            owned.Add(material);

            var face = new GameObject(texture.name);
            // Passing false keeps the child at the root's origin, so the mesh's vertices already
            // sit in model space.
            face.transform.SetParent(root.transform, false);
            face.AddComponent<MeshFilter>().sharedMesh = mesh;
            face.AddComponent<MeshRenderer>().sharedMaterial = material;
        }

        // Stores the same centre that ToWorld used for these meshes.
        var model = new TaldatiaModel(root)
        {
            PixelCenter = new(extents.CenterX, extents.CenterZ)
        };

        return (model, new TaldatiaUndo(() =>
        {
            Destroy(owned);

            TaldatiaModels.ReleaseMaterialsOfUnloadedTextures();
        }));
    }

    static Texture2D LoadTexture(string textureName, TaldatiaPlacedPicture picture)
    {
        var texture = new Texture2D(2, 2, TextureFormat.RGBA32, false)
        {
            // Pixel for pixel and nothing blurred.
            filterMode = FilterMode.Point,

            // Edges are not repeated from the opposite side.
            wrapMode = TextureWrapMode.Clamp,

            // The mesh, material and object made from it take this name too.
            name = textureName
        };

        // A successful LoadImage replaces the 2x2 placeholder with the image's own size. On
        // failure the texture is destroyed here, because it is not in owned yet.
        if (!texture.LoadImage(picture.Image))
        {
            UnityEngine.Object.DestroyImmediate(texture);

            throw new System.InvalidOperationException($"{picture.Request.Name} is not an image the game can read.");
        }

        return texture;
    }

    static void WarnAboutHalfTransparency(string modelName, string faceName, Texture2D texture)
    {
        // Only the alpha channel is counted. This only warns; the model is built anyway.
        var half = TaldatiaFaceLayout.HalfTransparentPixels(texture.GetPixels32().Select(pixel => pixel.a));

        if (half > 0)
        {
            TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(string.Format(
                "{0}|{1} in model {2} has {3} half see-through pixels, which may not draw right.",
                nameof(TaldatiaBuiltModel),
                faceName,
                modelName,
                half));
        }
    }

    static Mesh BuildMesh(List<TaldatiaFace> faces, Texture2D texture, TaldatiaFaceExtents extents)
    {
        var vertices = new List<Vector3>();
        var normals = new List<Vector3>();
        var uvs = new List<Vector2>();
        var triangles = new List<int>();

        foreach (var face in faces)
        {
            // Index of this face's first vertex, added to the shared triangle indices below.
            var first = vertices.Count;
            var (nx, ny, nz) = TaldatiaFaceLayout.Normal(face.Kind);
            var normal = new Vector3(nx, ny, nz);
            // bottom and top are the face's rows as texture V coordinates. U always runs 0 to 1,
            // so each face uses the picture's full width.
            var (bottom, top) = TaldatiaFaceLayout.PictureRows(face, texture.height);

            // The corners' picture coordinates, in the order TaldatiaFaceLayout.Corners gives them.
            var cornerUvs = new[]
            {
                new Vector2(0f, bottom),
                new Vector2(1f, bottom),
                new Vector2(1f, top),
                new Vector2(0f, top)
            };

            var corners = TaldatiaFaceLayout.Corners(face);

            // cornerUvs is indexed by the same i, so it must match Corners in count and order.
            for (var i = 0; i < corners.Length; i++)
            {
                vertices.Add(ToWorld(corners[i], extents.CenterX, extents.CenterZ));
                normals.Add(normal);
                uvs.Add(cornerUvs[i]);
            }

            // With four corners per face, the third face starts at vertex 8, so corner index 2
            // becomes 10.
            triangles.AddRange(TaldatiaFaceLayout.Triangles.Select(corner => first + corner));
        }

        var mesh = new Mesh();

        mesh.SetVertices(vertices);
        mesh.SetNormals(normals);
        mesh.SetUVs(0, uvs);
        mesh.SetTriangles(triangles, 0);

        // Bounds are recomputed from the vertices just set.
        mesh.RecalculateBounds();

        return mesh;
    }

    static void Destroy(List<UnityEngine.Object> owned)
    {
        foreach (var thing in owned)
        {
            // Unity's overloaded null check skips objects that are already destroyed.
            if (thing != null)
            {
                UnityEngine.Object.DestroyImmediate(thing);
            }
        }

        // Emptied so that calling the undo a second time destroys nothing more.
        owned.Clear();
    }
}

internal readonly struct TaldatiaFaceRequest
{
    internal TaldatiaFaceRequest(TaldatiaFaceShape shape, string name, int x, int y, int z, int depth)
    {
        Shape = shape;
        Name = name;
        X = x;
        Y = y;
        Z = z;
        Depth = depth;
    }

    internal TaldatiaFaceShape Shape { get; }

    internal string Name { get; }

    internal int X { get; }

    internal int Y { get; }

    internal int Z { get; }

    internal int Depth { get; }
}

internal readonly struct TaldatiaFace
{
    internal TaldatiaFace(string name, TaldatiaFaceKind kind, int x, int y, int z, int width, int height, int firstRow)
    {
        Name = name;
        Kind = kind;
        X = x;
        Y = y;
        Z = z;
        Width = width;
        Height = height;
        FirstRow = firstRow;
    }

    internal string Name { get; }

    internal TaldatiaFaceKind Kind { get; }

    internal int X { get; }

    internal int Y { get; }

    internal int Z { get; }

    internal int Width { get; }

    internal int Height { get; }

    internal int FirstRow { get; }
}

internal readonly struct TaldatiaFaceExtents
{
    internal TaldatiaFaceExtents(int minX, int maxX, int minZ, int maxZ, int maxY)
    {
        MinX = minX;
        MaxX = maxX;
        MinZ = minZ;
        MaxZ = maxZ;
        MaxY = maxY;
    }

    internal int MinX { get; }

    internal int MaxX { get; }

    internal int MinZ { get; }

    internal int MaxZ { get; }

    internal int MaxY { get; }

    /// <summary>
    /// Where the middle stands across, in pixel units.
    /// </summary>
    internal float CenterX => (MinX + MaxX) / 2f;

    /// <summary>
    /// Where the middle stands depth-wise, in pixel units.
    /// </summary>
    internal float CenterZ => (MinZ + MaxZ) / 2f;
}
