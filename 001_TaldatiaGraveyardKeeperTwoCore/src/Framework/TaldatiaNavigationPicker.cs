using System.Collections.Generic;
using System.Linq;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal static class TaldatiaNavigationPicker
    {
        // Tolerance for edges that touch or barely overlap.
        private const float _touch = 2f;

        // Chooses a move's destination from rectangles alone, returning its index or -1.
        // Vertical candidates are grouped into the nearest line ahead, preferring those that
        // overlap horizontally; sideways ones must overlap vertically and the nearest wins.
        internal static int Pick(Rect from, IReadOnlyList<Rect> boxes, GUIDirection direction)
        {
            return direction switch
            {
                GUIDirection.Up => Vertical(from, boxes, below: false),
                GUIDirection.Down => Vertical(from, boxes, below: true),
                GUIDirection.Left => Sideways(from, boxes, right: false),
                GUIDirection.Right => Sideways(from, boxes, right: true),
                _ => -1,
            };
        }

        private static int Vertical(Rect from, IReadOnlyList<Rect> boxes, bool below)
        {
            var ahead = new List<int>();
            for (var i = 0; i < boxes.Count; i++)
            {
                // The tolerance lets boxes that touch or overlap the focused edge by up to two
                // units still count as ahead.
                if (below ? boxes[i].yMax <= from.yMin + _touch : boxes[i].yMin >= from.yMax - _touch)
                {
                    ahead.Add(i);
                }
            }
            if (ahead.Count == 0)
            {
                return -1;
            }
            // The nearest box by vertical gap sets the line; a tie keeps the first in list order.
            var nearest = boxes[ahead.OrderBy(i => Gap(from, boxes[i], below)).First()];
            return ahead
                .Where(i => SameLine(nearest, boxes[i], below))
                .OrderBy(i => Overlap(from, boxes[i]) > _touch ? 0 : 1)
                .ThenBy(i => Overlap(from, boxes[i]) > _touch ? boxes[i].xMin : UnityEngine.Mathf.Abs(boxes[i].center.x - from.center.x))
                .ThenBy(i => Gap(from, boxes[i], below))
                .First();
        }

        // A box is on the nearest box's line if it reaches past the nearest one's facing
        // edge, or reaches that edge within the tolerance without overlapping it sideways.
        private static bool SameLine(Rect nearest, Rect box, bool below)
        {
            var strictLanding = below ? box.yMax > nearest.yMin + _touch : box.yMin < nearest.yMax - _touch;
            var flushLanding = below ? box.yMax >= nearest.yMin - _touch : box.yMin <= nearest.yMax + _touch;
            // A box overlapping the nearest by more than the tolerance must truly reach past its
            // edge to count as the same line.
            return strictLanding || (flushLanding && Overlap(nearest, box) <= _touch);
        }

        /// <summary>
        /// Negative when the two boxes do not overlap horizontally.
        /// </summary>
        private static float Overlap(Rect from, Rect box) => Mathf.Min(box.xMax, from.xMax) - Mathf.Max(box.xMin, from.xMin);

        private static float Gap(Rect from, Rect box, bool below)
        {
            // Positive when the box lies fully in the move's direction.
            return below ? from.yMin - box.yMax : box.yMin - from.yMax;
        }

        private static int Sideways(Rect from, IReadOnlyList<Rect> boxes, bool right)
        {
            var best = -1;
            var bestDistance = float.MaxValue;
            for (var i = 0; i < boxes.Count; i++)
            {
                var box = boxes[i];
                var overlaps = Mathf.Min(box.yMax, from.yMax) - Mathf.Max(box.yMin, from.yMin) > _touch;
                var distance = right ? box.xMin - from.xMax : from.xMin - box.xMax;
                // A strict comparison keeps the earliest of equally near boxes; boxes up to two
                // units behind the edge still count.
                if (!overlaps || distance < -_touch || distance >= bestDistance)
                {
                    continue;
                }
                best = i;
                bestDistance = distance;
            }
            return best;
        }
    }
}
