/*
 * Lets a plugin add and read localized text. Each addition is registered with the locale and
 * stored in the owning plugin's subscriptions, so it is undone along with them. Lookups read the
 * game's current language directly.
 */
using System;                      // IDisposable
using System.Collections.Generic;  // IReadOnlyDictionary
using LazyBearTechnology;          // LLBase

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    public sealed class TaldatiaPluginText
    {
        private readonly TaldatiaFrameworkPlugin _owner;

        internal TaldatiaPluginText(TaldatiaFrameworkPlugin owner)
        {
            _owner = owner;
        }

        public IDisposable Add(string key, string text)
        {
            return _owner.Subscriptions.Add(TaldatiaLocale.Add(key, text));
        }

        public IDisposable Add(IReadOnlyDictionary<string, string> texts)
        {
            return _owner.Subscriptions.Add(TaldatiaLocale.Add(texts));
        }

        public string Get(string key)
        {
            return LLBase.L(key);
        }

        public TaldatiaBinding<string> Key(string key)
        {
            // The lambda looks the key up when it is called, not when the binding is made, so a
            // language change after this point is reflected.
            return new TaldatiaBinding<string>(() => LLBase.L(key));
        }

        public bool Has(string key)
        {
            return LLBase.HasL(key);
        }

        internal void AddLanguageFilesIfPresent()
        {
            // The folder is only read when it holds language files, so a plugin without them adds
            // no locale entries.
            if (TaldatiaLanguageFiles.Exists(_owner.Folder))
            {
                _owner.Subscriptions.Add(TaldatiaLocale.AddFromFiles(TaldatiaLanguageFiles.Read(_owner.Folder, _owner.PluginLogger)));
            }
        }
    }
}
