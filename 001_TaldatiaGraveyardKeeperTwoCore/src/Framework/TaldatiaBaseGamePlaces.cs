using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Where the game had put a character before Taldatia's code moved them,
/// remembered so that they can be put back – and so that a save writes the
/// game's own place rather than Taldatia's.
/// </summary>
internal static class TaldatiaBaseGamePlaces
{
    private sealed class Place
    {
        internal Place(Vector3 position, Vector2 direction, bool hidden)
        {
            Position = position;
            Direction = direction;
            Hidden = hidden;
        }

        internal Vector3 Position
        {
            get;
        }
        internal Vector2 Direction
        {
            get;
        }
        internal bool Hidden
        {
            get;
        }
    }

    private static readonly Dictionary<WgoData, Place> _places = new Dictionary<WgoData, Place>();

    /// <summary>
    /// Remembers where <paramref name="data" /> stands now, its facing and whether it is hidden, unless a place
    /// is already remembered for them.
    /// </summary>
    internal static void Remember(WgoData data)
    {
        // Only the first place counts: moving a character twice must not overwrite where the game
        // had them.
        if (!_places.ContainsKey(data))
        {
            _places[data] = new Place(data.Position, data.MovableDirection, data.IsHidden);
        }
    }

    /// <summary>
    /// Puts a character back where the game had them, stopping any walk of theirs first. Returns false when
    /// nothing was remembered for them.
    /// </summary>
    internal static bool PutBack(WgoData data)
    {
        if (!_places.TryGetValue(data, out var place))
        {
            return false;
        }

        // Forgotten before moving, so putting back the same character again returns false.
        _places.Remove(data);
        MovementComponent movement = data.MovementComponent;
        // A walk still under way would carry them off the restored place.
        if (movement is not null && movement.IsMoving)
        {
            movement.ForceStop();
        }

        data.Position = place.Position;
        data.MovableDirection = place.Direction;
        data.IsHidden = place.Hidden;
        return true;
    }

    /// <summary>
    /// The game has moved whoever <paramref name="isThem" /> matches of its own accord, so where they stood
    /// before is no longer a place to put them back to.
    /// </summary>
    internal static void GameMoved(System.Func<WgoData, bool> isThem)
    {
        // Copied first because entries are removed while going through the keys.
        foreach (var data in _places.Keys.Where(isThem).ToList())
        {
            _places.Remove(data);
        }
    }

    /// <summary>
    /// Puts every remembered character in the game's place for as long as the returned token is alive, and
    /// back where Taldatia's code had them once it is disposed. Characters the game no longer has are forgotten.
    /// </summary>
    internal static System.IDisposable PlaceAllForSave()
    {
        var putBack = new List<System.Action>();
        foreach (var pair in _places.ToList())
        {
            WgoData data = pair.Key;
            // A character that left the game, or was replaced under the same id, is dropped rather
            // than written back.
            if (!TaldatiaGame.IsInGame || MainGame.WorldData.GetWgoData(data.UniqueId) != data)
            {
                _places.Remove(data);
                continue;
            }

            // One failing character is skipped without stopping the others from being placed for
            // the save.
            TaldatiaSafe.Run(
                () =>
                {
                    Vector3 position = data.Position;
                    Vector2 direction = data.MovableDirection;
                    bool hidden = data.IsHidden;
                    MovementComponent movement = data.MovementComponent;
                    // Walks are held still while the game's place is written, and the returned
                    // action sets them going again.
                    System.Action walk = movement is not null ? TaldatiaWalkState.StandStill(movement) : null;
                    putBack.Add(
                        () =>
                        {
                            data.Position = position;
                            data.MovableDirection = direction;
                            data.IsHidden = hidden;
                            walk?.Invoke();
                        }
                    );
                    // The current place is captured above first, so disposing can undo exactly
                    // this change.
                    data.Position = pair.Value.Position;
                    data.MovableDirection = pair.Value.Direction;
                    data.IsHidden = pair.Value.Hidden;
                },
                "TaldatiaBaseGamePlaces.PlaceAllForSave|" + data.MovableObjectId
            );
        }

        // Disposing runs every put-back action, each guarded so one failure does not stop the
        // rest.
        return new TaldatiaUndo(
            () =>
            {
                foreach (System.Action action in putBack)
                {
                    TaldatiaSafe.Run(action, "TaldatiaBaseGamePlaces.PlaceAllForSave");
                }
            }
        );
    }

    internal static void Reset()
    {
        _places.Clear();
    }
}
