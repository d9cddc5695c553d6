using System.Collections.Generic;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Whether a Taldatia character's bodies block the player, or let the player
/// pass through them.
/// <br />
/// 
/// A character set not to collide has every solid body under their view made
/// to exclude the layers the player stands on; the bodies are put back when
/// they collide again, are forgotten, or are gone.
/// </summary>
internal static class TaldatiaNpcCollision
{
    /// <summary>
    /// Checks at most twice a second of unscaled time, so a paused game still keeps bodies right.
    /// </summary>
    private const float _checkSeconds = 0.5f;

    private static readonly Dictionary<TaldatiaNpc, List<Collider>> _passing =
        new Dictionary<TaldatiaNpc, List<Collider>>();

    private static readonly List<TaldatiaNpc> _gone = new List<TaldatiaNpc>();

    private static readonly List<Collider> _colliders = new List<Collider>();

    private static float _nextCheck;

    /// <summary>
    /// <c>collides</c>: whether they block the player, which is the default.
    /// </summary>
    internal static void Set(TaldatiaNpc npc, bool collides)
    {
        if (collides)
        {
            if (_passing.Remove(npc, out List<Collider> marked))
            {
                Restore(marked);
            }
        }
        else
        {
            _passing.TryAdd(npc, new List<Collider>());
            // Zero makes the next Tick check at once instead of waiting up to half a second.
            _nextCheck = 0f;
        }
    }

    internal static void Forget(TaldatiaNpc npc)
    {
        if (_passing.Remove(npc, out List<Collider> marked))
        {
            Restore(marked);
        }
    }

    /// <summary>
    /// Puts every marked body back.
    /// </summary>
    internal static void Reset()
    {
        foreach (List<Collider> marked in _passing.Values)
        {
            Restore(marked);
        }

        _passing.Clear();
    }

    /// <summary>
    /// Keeps the bodies of whoever is passing excluded from the player's layers, twice a second rather than
    /// every frame: bodies no longer under the character's view are put back, and bodies added to it since
    /// are marked too.
    /// </summary>
    internal static void Tick()
    {
        if (_passing.Count == 0 || Time.unscaledTime < _nextCheck)
        {
            return;
        }

        _nextCheck = Time.unscaledTime + _checkSeconds;
        int playerLayers = PlayerLayers();
        // With no player there are no layers to exclude, so marks are left as they are until the
        // player exists.
        if (playerLayers == 0)
        {
            return;
        }

        foreach (KeyValuePair<TaldatiaNpc, List<Collider>> pair in _passing)
        {
            TaldatiaNpc npc = pair.Key;
            List<Collider> marked = pair.Value;
            if (npc.IsGone)
            {
                // Collected and forgotten after the loop, because forgetting changes the
                // dictionary being walked.
                _gone.Add(npc);
                continue;
            }

            Wgo view = TaldatiaWorld.ViewOf(npc.Data);

            // Backwards so removing at i does not skip the next body.
            for (int i = marked.Count - 1; i >= 0; i--)
            {
                Collider collider = marked[i];
                // A body destroyed, moved to another object, or left without a view is returned to
                // excluding nothing.
                if (collider == null || view == null || !collider.transform.IsChildOf(view.transform))
                {
                    if (collider != null)
                    {
                        collider.excludeLayers = LayerMask.GetMask();
                    }

                    marked.RemoveAt(i);
                }
            }

            if (view == null)
            {
                continue;
            }

            view.GetComponentsInChildren<Collider>(true, _colliders);
            foreach (Collider collider in _colliders)
            {
                if (collider.isTrigger)
                {
                    continue;
                }

                // Only assigned when different, so an unchanged body is not written every check.
                if (collider.excludeLayers.value != playerLayers)
                {
                    collider.excludeLayers = playerLayers;
                }

                if (!marked.Contains(collider))
                {
                    marked.Add(collider);
                }
            }
        }

        _colliders.Clear();
        foreach (TaldatiaNpc npc in _gone)
        {
            Forget(npc);
        }

        _gone.Clear();
    }

    private static void Restore(List<Collider> marked)
    {
        foreach (Collider collider in marked)
        {
            if (collider != null)
            {
                // Restores to no excluded layers, not to whatever the body excluded before it was
                // marked.
                collider.excludeLayers = LayerMask.GetMask();
            }
        }

        marked.Clear();
    }

    /// <summary>
    /// The layers the player's own solid bodies are on; 0 when there is no player.
    /// </summary>
    private static int PlayerLayers()
    {
        PlayerController controller = MainGame.PlayerController;
        if (controller == null)
        {
            return 0;
        }

        PlayerPhysicalBody body = controller.PhysicalBody;
        if (body == null)
        {
            return 0;
        }

        int layers = 0;
        body.GetComponentsInChildren<Collider>(true, _colliders);
        foreach (Collider collider in _colliders)
        {
            if (!collider.isTrigger)
            {
                // Example: bodies on layers 3 and 8 give 1<<3 | 1<<8 = 264.
                layers |= 1 << collider.gameObject.layer;
            }
        }

        _colliders.Clear();
        return layers;
    }
}
