using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// A walked path, with the along-the-ground distance to each of its corners. That distance lets
/// us slice it to either side of a blockage and put a detour back between them.
/// </summary>
internal sealed class TaldatiaRoute
{
    /// <summary>
    /// Points closer than this on the ground count as one, which keeps every segment long enough to
    /// divide by.
    /// </summary>
    private const float _samePoint = 0.001f;

    private readonly List<Vector3> _points = [];
    private readonly List<float> _along = [];

    /// <summary>
    /// Invariant: _along has one entry per point, starts at 0 and rises strictly. A point within
    /// _samePoint of the last one on the ground replaces it instead of being added. The later point
    /// wins, so its height is kept.
    /// </summary>
    internal TaldatiaRoute(IEnumerable<Vector3> points)
    {
        foreach (var point in points)
        {
            if (_points.Count > 0 && Flat(_points[^1], point) < _samePoint)
            {
                _points[^1] = point;
                continue;
            }
            _along.Add(_points.Count == 0 ? 0f : _along[^1] + Flat(_points[^1], point));
            _points.Add(point);
        }
    }

    internal IReadOnlyList<Vector3> Points => _points;
    internal float Length => _along.Count > 0 ? _along[^1] : 0f;

    internal Vector3 PointAt(float distance)
    {
        if (_points.Count == 0)
        {
            return Vector3.zero;
        }
        if (distance <= 0f)
        {
            return _points[0];
        }
        if (distance >= Length)
        {
            return _points[^1];
        }
        int segment = SegmentAt(distance);
        float span = _along[segment + 1] - _along[segment];
        return Vector3.Lerp(_points[segment], _points[segment + 1],
            span > 0f ? (distance - _along[segment]) / span : 0f);
    }

    /// <summary>The flat direction the path runs in at <paramref name="distance"/>.</summary>
    internal Vector3 HeadingAt(float distance)
    {
        if (_points.Count < 2)
        {
            return Vector3.zero;
        }
        // At a corner the heading is that of the segment leaving it. For example, corners at 0, 2
        // and 5 with distance 2 give segment 1.
        int segment = SegmentAt(Mathf.Clamp(distance, 0f, Length));
        Vector3 heading = _points[segment + 1] - _points[segment];
        heading.y = 0f;
        return heading.normalized;
    }

    /// <summary>The along-the-ground distance met walking sideways to <paramref name="position"/>,
    /// searching no further than <paramref name="window"/> on from <paramref name="from"/>.</summary>
    internal float Project(Vector3 position, float from, float window)
    {
        if (_points.Count < 2)
        {
            return 0f;
        }
        from = Mathf.Clamp(from, 0f, Length);
        float until = Mathf.Min(Length, from + window);
        float best = from;
        float bestGap = float.MaxValue;
        Vector2 flat = new(position.x, position.z);
        // Searches forward only, from `from` to `from + window`. A path that passes the same place
        // twice is therefore matched near `from`, not on a later pass. The first segment always
        // sets best, and every result lies in that range.
        for (int segment = SegmentAt(from); segment < _points.Count - 1 && _along[segment] <= until; segment++)
        {
            Vector2 start = new(_points[segment].x, _points[segment].z);
            Vector2 along = new Vector2(_points[segment + 1].x, _points[segment + 1].z) - start;
            float lengthSq = along.sqrMagnitude;
            float t = lengthSq > 0f ? Mathf.Clamp01(Vector2.Dot(flat - start, along) / lengthSq) : 0f;
            float walked = Mathf.Clamp(_along[segment] + t * (_along[segment + 1] - _along[segment]),
                from, until);
            // The gap is measured to the point at the clamped distance, so a nearest point outside
            // the window is judged where the window ends.
            Vector3 onPath = PointAt(walked);
            float gap = Vector2.Distance(flat, new Vector2(onPath.x, onPath.z));
            if (gap < bestGap)
            {
                bestGap = gap;
                best = walked;
            }
        }
        return best;
    }

    /// <summary>The walked stretch between the two distances, keeping every corner inside it and
    /// starting and ending at the exact points either side of it.</summary>
    internal List<Vector3> Slice(float from, float to)
    {
        from = Mathf.Clamp(from, 0f, Length);
        // `to` is raised to `from` when lower, so the result always has at least two points, equal
        // when the distances meet.
        to = Mathf.Clamp(to, from, Length);
        var points = new List<Vector3> { PointAt(from) };
        for (int i = 0; i < _points.Count; i++)
        {
            // Strict bounds keep a corner at either end from appearing twice beside its
            // interpolated copy.
            if (_along[i] > from && _along[i] < to)
            {
                points.Add(_points[i]);
            }
        }
        points.Add(PointAt(to));
        return points;
    }

    /// <summary>This path with everything between two distances taken out, and a detour put back
    /// where it was. The detour replaces that stretch rather than being glued on after it.</summary>
    internal TaldatiaRoute Splice(float from, float to, IReadOnlyList<Vector3> detour)
    {
        // The cut points are dropped from both sides, so the detour's own first and last points
        // stand in for them. The constructor then merges any that fall within _samePoint of a
        // neighbour. A from at or below 0, or a to at or past Length, keeps nothing on that side.
        var points = new List<Vector3>();
        if (from > 0f)
        {
            var before = Slice(0f, from);
            points.AddRange(before.Take(before.Count - 1));
        }
        points.AddRange(detour);
        if (to < Length)
        {
            points.AddRange(Slice(to, Length).Skip(1));
        }
        return new TaldatiaRoute(points);
    }

    /// <summary>This path with every corner only a little off the straight line between the two
    /// either side taken out, while a corner further than <paramref name="tolerance"/> off its
    /// line is kept.</summary>
    internal TaldatiaRoute Simplified(float tolerance)
    {
        // Fewer than three points have nothing to remove, and the same instance is returned.
        if (_points.Count < 3)
        {
            return this;
        }
        var keep = new bool[_points.Count];
        keep[0] = true;
        keep[^1] = true;
        // A stack rather than recursion, so path length does not bound call depth. Each range
        // keeps its farthest corner and is split there. A corner exactly at tolerance is dropped.
        var work = new Stack<(int start, int end)>();
        work.Push((0, _points.Count - 1));
        while (work.Count > 0)
        {
            var (start, end) = work.Pop();
            int worst = -1;
            var worstOffset = tolerance;
            for (int i = start + 1; i < end; i++)
            {
                float offset = Gap(_points[i], _points[start], _points[end]);
                if (offset > worstOffset)
                {
                    worstOffset = offset;
                    worst = i;
                }
            }
            if (worst >= 0)
            {
                keep[worst] = true;
                work.Push((start, worst));
                work.Push((worst, end));
            }
        }
        return new TaldatiaRoute(_points.Where((_, i) => keep[i]));
    }

    /// <summary>The stretches of one path, joining blocked distances that sit less than
    /// <paramref name="gap"/> apart, so a detour is drawn around the whole blockage rather than
    /// around each of its little pieces.</summary>
    internal static List<(float from, float to)> Stretches(IReadOnlyList<float> blocked, float gap)
    {
        // Expects blocked in rising order. For example, [1.0, 1.2, 3.0] with gap 0.5 gives (1.0,
        // 1.2) and (3.0, 3.0). A lone distance makes a stretch of zero length, and an empty list
        // gives none.
        var stretches = new List<(float from, float to)>();
        foreach (float distance in blocked)
        {
            if (stretches.Count > 0 && distance - stretches[^1].to < gap)
            {
                stretches[^1] = (stretches[^1].from, distance);
            }
            else
            {
                stretches.Add((distance, distance));
            }
        }
        return stretches;
    }

    /// <summary>
    /// Linear scan. A distance exactly on a corner gives the segment after it, one past the last
    /// corner gives the last segment, and fewer than two points give 0.
    /// </summary>
    private int SegmentAt(float distance)
    {
        for (int i = 0; i < _points.Count - 2; i++)
        {
            if (distance < _along[i + 1])
            {
                return i;
            }
        }
        return Mathf.Max(0, _points.Count - 2);
    }

    /// <summary>How far a point is off the segment between two others — the flat gap to the
    /// segment, or the height by which it misses the segment there, whichever is worse.</summary>
    private static float Gap(Vector3 point, Vector3 start, Vector3 end)
    {
        Vector2 flat = new(point.x, point.z);
        Vector2 begin = new(start.x, start.z);
        Vector2 along = new Vector2(end.x, end.z) - begin;
        float lengthSq = along.sqrMagnitude;
        float t = lengthSq > 0f ? Mathf.Clamp01(Vector2.Dot(flat - begin, along) / lengthSq) : 0f;
        float flatGap = Vector2.Distance(flat, begin + along * t);
        // Height counts too, so a corner on a step is kept even when it sits on the flat line.
        float height = Mathf.Abs(point.y - Mathf.Lerp(start.y, end.y, t));
        return Mathf.Max(flatGap, height);
    }

    /// <summary>
    /// Ignores height; every distance along the path is measured on the ground.
    /// </summary>
    private static float Flat(Vector3 a, Vector3 b)
    {
        float dx = a.x - b.x;
        float dz = a.z - b.z;
        return Mathf.Sqrt(dx * dx + dz * dz);
    }
}
