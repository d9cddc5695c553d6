using System.Collections.Generic;
using LazyBearTechnology;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A picture: one found by name, or a sprite given directly. Nothing is drawn while it has no
    /// picture.
    /// </summary>
    public sealed class TaldatiaImage : TaldatiaComponent
    {
        private Image _image;
        private string _name;
        private Sprite _sprite;

        /// <summary>How its picture is scaled.</summary>
        public TaldatiaImageFit Fit { get; set; }

        /// <summary>The picture to start showing, by name.</summary>
        public TaldatiaImage(string spriteName = null)
        {
            _name = spriteName;
        }

        /// <summary>The sprite to start showing.</summary>
        public TaldatiaImage(Sprite sprite)
        {
            _sprite = sprite;
        }

        /// <summary>A fixed width.</summary>
        public float? Width { get; set; }

        /// <summary>A fixed height.</summary>
        public float? Height { get; set; }

        /// <summary>The share of its parent's line it stretches to fill. Without it, it keeps to its length.</summary>
        public float? Fill { get; set; }

        /// <summary>
        /// Takes the picture off, so nothing is shown.
        /// </summary>
        public void Clear() => SetSprite((string)null);

        /// <summary>Shows the picture named <paramref name="spriteName"/>, replacing a given sprite.</summary>
        public void SetSprite(string spriteName)
        {
            _name = spriteName;
            _sprite = null;
            Draw();
        }

        /// <summary>Shows the given sprite, replacing a picture shown by name.</summary>
        public void SetSprite(Sprite sprite)
        {
            _sprite = sprite;
            _name = null;
            Draw();
        }

        protected internal override RectTransform Build(Transform parent)
        {
            var box = TaldatiaUi.Box(parent, "Image");
            _image = box.gameObject.AddComponent<Image>();
            _image.raycastTarget = false;
            // Every fit except Stretch keeps the picture's proportions.
            _image.preserveAspect = Fit != TaldatiaImageFit.Stretch;
            Draw();

            // Fitting to width lets the height follow the picture, so a fixed height is ignored
            // below.
            if (Fit == TaldatiaImageFit.Width)
                box.gameObject.AddComponent<TaldatiaAspectHeight>().Source = _image;

            // The same expression passes height only when the fit is not to width.
            if (Width != null || (Fit != TaldatiaImageFit.Width ? Height : null) != null)
                TaldatiaUi.Fixed(box, Width ?? -1f, (Fit != TaldatiaImageFit.Width ? Height : null) ?? -1f);

            TaldatiaBox.Share(box, Fill, InColumn);

            return box;
        }

        private void Draw()
        {
            // Before the build only the picture is remembered; the build draws it.
            if (_image == null) return;

            var sprite = _sprite != null ? _sprite : Find(_name);

            _image.sprite = sprite;
            // Switched off with no picture, so an empty image is not drawn as a plain block.
            _image.enabled = sprite != null;
        }

        private static readonly Dictionary<string, Sprite> _gameSprites = new Dictionary<string, Sprite>();

        // The mod's own sprites come first; the game's are looked up by name and cached
        private static Sprite Find(string name)
        {
            if (name == null) return null;

            if (TaldatiaSprites.TryGet(name, out var own)) return own;

            // A cached entry whose sprite has since been destroyed compares as null and is looked
            // up again.
            if (_gameSprites.TryGetValue(name, out var cached) && cached != null) return cached;

            var collection = LazySingletonSO<EasySpritesCollection>.Instance;

            // Names the collection lacks are not cached and are checked again on each draw.
            if (!collection.HasSprite(name)) return null;

            return _gameSprites[name] = collection.GetSprite(name);
        }
    }
}
