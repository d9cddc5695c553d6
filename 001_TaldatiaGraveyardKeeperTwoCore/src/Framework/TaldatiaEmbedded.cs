using System;
using System.IO;
using System.Reflection;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>The bytes a mod's dll embeds as resources.</summary>
    internal static class TaldatiaEmbedded
    {
        /// <summary>
        /// A copy of the embedded resource, so the caller gets bytes it can hold on to.
        /// </summary>
        internal static byte[] Read(Assembly assembly, string resourceName)
        {
            // A missing name gives null rather than an exception, so it is turned into one that
            // names both the resource and the dll.
            using (Stream stream = assembly.GetManifestResourceStream(resourceName)
                           ?? throw new InvalidOperationException(resourceName +
                               " is not embedded in " + assembly.GetName().Name + "."))
            using (MemoryStream bytes = new MemoryStream())
            {
                stream.CopyTo(bytes);
                // ToArray returns a new array of exactly the bytes written, still valid after both
                // streams are disposed.
                return bytes.ToArray();
            }
        }
    }
}
