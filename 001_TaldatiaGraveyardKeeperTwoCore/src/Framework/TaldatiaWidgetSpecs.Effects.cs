/*
 * Declares a two-value face kind, front or top, and nothing else.
 */
using Newtonsoft.Json;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal enum TaldatiaFaceKind { Front, Top }
}
