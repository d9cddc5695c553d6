/*
 * Declares a save section keyed by Id that loads from a JSON token, serializes back to one, and
 * resets.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal interface ITaldatiaSaveEntry
    {
        string Id { get; }
        void Load(JToken section);
        JToken Serialize();
        void Reset();
    }
}
