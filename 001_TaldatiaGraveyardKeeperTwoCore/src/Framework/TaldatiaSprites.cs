using LazyBearTechnology;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// The plug-ins' sprites by name, also put into the game's sprite collection so the game's icon
/// lookups find them. The latest sprite under a name wins; its undo brings back the one before.
/// </summary>
internal static class TaldatiaSprites
{
    private static readonly Dictionary<string, List<Sprite>> _sprites = new Dictionary<string, List<Sprite>>();
    private static readonly Dictionary<string, Sprite> _games = new Dictionary<string, Sprite>();
    private static List<Action> _held;

    /// <summary>The game keeps one collection of sprites for every kind, so the kind changes nothing here.</summary>
    internal static IDisposable Add(string name, byte[] image, TaldatiaSpriteKind kind)
    {
        var texture = new Texture2D(2, 2, TextureFormat.RGBA32, false) { name = name };
        if (!texture.LoadImage(image)) throw new ArgumentException("The sprite " + name + " is not a png or jpg picture.");
        return Put(name, Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
    }

    /// <summary>A copy of <paramref name="source"/> tinted with <paramref name="color"/>, read through the graphics card so unreadable textures work.</summary>
    internal static IDisposable AddRecolored(string name, Sprite source, Color color)
    {
        Rect rect = source.rect;
        RenderTexture copy = RenderTexture.GetTemporary(source.texture.width, source.texture.height, 0, RenderTextureFormat.ARGB32);
        Graphics.Blit(source.texture, copy);
        RenderTexture active = RenderTexture.active;
        RenderTexture.active = copy;
        var texture = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGBA32, false) { name = name };
        texture.ReadPixels(rect, 0, 0);
        RenderTexture.active = active;
        RenderTexture.ReleaseTemporary(copy);
        texture.SetPixels32(texture.GetPixels32().Select(pixel => (Color32)((Color)pixel * color)).ToArray());
        texture.Apply();
        return Put(name, Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
    }

    internal static bool TryGet(string name, out Sprite sprite)
    {
        sprite = name != null && _sprites.TryGetValue(name, out List<Sprite> stack) ? stack[stack.Count - 1] : null;
        return sprite != null;
    }

    /// <summary>Until released, undone sprites stay (a reload adds them again).</summary>
    internal static void HoldRemovals() => _held ??= new List<Action>();

    internal static void ReleaseHeldRemovals()
    {
        List<Action> held = _held;
        _held = null;
        held?.ForEach(remove => remove());
    }

    private static IDisposable Put(string name, Sprite sprite)
    {
        sprite.name = name;
        if (!_sprites.TryGetValue(name, out List<Sprite> stack))
        {
            _sprites[name] = stack = new List<Sprite>();
            if (Collection.TryGetValue(name, out Sprite game)) _games[name] = game;
        }
        stack.Add(sprite);
        Collection[name] = sprite;
        return new TaldatiaUndo(() =>
        {
            if (_held != null) _held.Add(() => Remove(name, sprite));
            else Remove(name, sprite);
        });
    }

    private static void Remove(string name, Sprite sprite)
    {
        List<Sprite> stack = _sprites[name];
        stack.Remove(sprite);
        if (stack.Count > 0) Collection[name] = stack[stack.Count - 1];
        else
        {
            _sprites.Remove(name);
            _games.Remove(name, out Sprite game);
            if (Collection.TryGetValue(name, out Sprite shown) && shown == sprite)
            {
                if (game != null) Collection[name] = game;
                else Collection.Remove(name);
            }
        }

        Object.Destroy(sprite.texture);
        Object.Destroy(sprite);
    }

    private static Dictionary<string, Sprite> Collection => LazySingletonSO<EasySpritesCollection>.Instance.sprites;
}
