/*
 * Declares enums for facing direction, overhead rules, five comparison operators, look kinds and
 * face shapes, mixing public and internal visibility.
 */
using Newtonsoft.Json;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    public enum TaldatiaFacing { Down, Left, Up, Right }

    public enum TaldatiaOverheadRule { Vanilla, Exclusive, OnlyByCode }

    public enum TaldatiaComparison { Less, LessOrEqual, Equal, GreaterOrEqual, Greater }

    internal enum TaldatiaLookKind { HoldsItem, HoldsGroup, Resource, Working, HasWorker, Crafting }

    internal enum TaldatiaFaceShape { Front, Top, Block }
}
