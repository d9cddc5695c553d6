using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Collects Front, Top and Block for a model made from pictures.
    /// It is only used inside TaldatiaPluginModels.Build.
    /// </summary>
    public sealed class TaldatiaModelFaces
    {
        private readonly Assembly _assembly;

        internal List<TaldatiaPlacedPicture> Pictures { get; } = new List<TaldatiaPlacedPicture>();

        internal TaldatiaModelFaces(Assembly assembly)
        {
            _assembly = assembly;
        }

        /// <summary>A picture the plugin stored as an embedded resource.</summary>
        public TaldatiaModelFaces Front(string imageName, int x, int y, int z)
        {
            return Add(TaldatiaFaceShape.Front, imageName, x, y, z, 0);
        }

        /// <summary>A picture the plugin reads from disk or from code.</summary>
        public TaldatiaModelFaces Front(byte[] image, int x, int y, int z, string name = null)
        {
            return Add(TaldatiaFaceShape.Front, image, name, x, y, z, 0);
        }

        /// <inheritdoc cref="Front(string, int, int, int)" />
        public TaldatiaModelFaces Top(string imageName, int x, int y, int z)
        {
            return Add(TaldatiaFaceShape.Top, imageName, x, y, z, 0);
        }

        /// <inheritdoc cref="Front(byte[], int, int, int, string)" />
        public TaldatiaModelFaces Top(byte[] image, int x, int y, int z, string name = null)
        {
            return Add(TaldatiaFaceShape.Top, image, name, x, y, z, 0);
        }

        /// <inheritdoc cref="Front(string, int, int, int)" />
        public TaldatiaModelFaces Block(string imageName, int x, int y, int z, int depth)
        {
            return Add(TaldatiaFaceShape.Block, imageName, x, y, z, depth);
        }

        /// <inheritdoc cref="Front(byte[], int, int, int, string)" />
        public TaldatiaModelFaces Block(byte[] image, int x, int y, int z, int depth, string name = null)
        {
            return Add(TaldatiaFaceShape.Block, image, name, x, y, z, depth);
        }

        private TaldatiaModelFaces Add(TaldatiaFaceShape shape, string imageName, int x, int y, int z, int depth)
        {
            // The name is given without extension; ".png" is added, so "Roof" reads "Roof.png".
            var image = TaldatiaEmbedded.Read(_assembly, imageName + ".png");

            // For an embedded picture the file name is the key.
            return Add(shape, image, imageName, imageName, x, y, z, depth);
        }

        private TaldatiaModelFaces Add(TaldatiaFaceShape shape, byte[] image, string name, int x, int y, int z, int depth)
        {
            // For a picture from bytes, the byte array itself is the key, so the same array given
            // twice counts as the same picture.
            return Add(shape, image, name, image, x, y, z, depth);
        }

        private TaldatiaModelFaces Add(TaldatiaFaceShape shape, byte[] image, string name, object key, int x, int y, int z, int depth)
        {
            if (name == null)
                name = string.Format("{0} {1}", shape, Pictures.Count + 1);

            // If two pictures share a name, the second one is renamed so both are kept.
            if (Pictures.Any(picture => picture.Request.Name == name))
                name = string.Format("{0} #{1}", name, Pictures.Count + 1);

            var request = new TaldatiaFaceRequest(shape, name, x, y, z, depth);

            // Check the picture's placement before storing it,
            // so a mistake explains which value was wrong.
            TaldatiaFaceLayout.Validate(request);
            Pictures.Add(new TaldatiaPlacedPicture(image, key, request));
            return this;
        }
    }
}
