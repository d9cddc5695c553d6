using System;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>Opens the Models part of a plugin.</summary>
    public sealed class TaldatiaPluginModels
    {
        private readonly TaldatiaFrameworkPlugin _owner;

        internal TaldatiaPluginModels(TaldatiaFrameworkPlugin owner)
        {
            _owner = owner;
        }

        /// <summary>A model built from pictures.</summary>
        public TaldatiaModel Build(string name, Action<TaldatiaModelFaces> build)
        {
            // Embedded pictures are read from the plugin's own assembly, not from Core's.
            var collector = new TaldatiaModelFaces(_owner.GetType().Assembly);
            // Every picture must be added inside build; the collector is not kept afterwards.
            build(collector);
            var (model, subscription) = TaldatiaBuiltModel.Create(name, collector.Pictures);

            // Removing the plugin also removes this model again.
            _owner.Subscriptions.Add(subscription);
            return model;
        }

        /// <summary>
        /// Registers a model as a part under partId.
        /// solid, when it is given, is the part's solid box.
        /// </summary>
        public IDisposable AddPart(string partId, TaldatiaModel model, Bounds? solid = null)
        {
            // The part is also tied to the plugin, so it goes when the plugin is removed, as well
            // as when the returned handle is disposed.
            return _owner.Subscriptions.Add(TaldatiaModels.AddPart(partId, model, solid));
        }
    }
}
