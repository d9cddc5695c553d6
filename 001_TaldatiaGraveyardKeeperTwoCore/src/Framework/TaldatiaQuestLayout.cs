using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework {
  // This mod's quests, woven into the game's own quest graph.
  // Pure computation: no game types, so the whole thing is testable from a plain class library.
  // The caller translates the result into the game's QuestNode/Journal data model.
  internal static class TaldatiaQuestLayout {
    // ---- Interface ---------------------------------------------------------
    // Caller obligations: ours holds this mod's quests in order of appearance.
    // game holds ONLY real game quests, never other mods'. Ids are unique within one call.
    // Every parent id resolves within its own list - dangling ids are not validated.

    internal readonly struct Cell : IEquatable<Cell> {
      internal Cell(int x, int y) {
        X = x;
        Y = y;
      }

      internal int X { get; }
      internal int Y { get; }

      public static Cell operator +(Cell a, Cell b) => new Cell(a.X + b.X, a.Y + b.Y);

      public static bool operator ==(Cell a, Cell b) => a.Equals(b);
      public static bool operator !=(Cell a, Cell b) => !a.Equals(b);

      public bool Equals(Cell other) => X == other.X && Y == other.Y;
      public override bool Equals(object obj) => obj is Cell other && Equals(other);
      /// <summary>
      /// Same hash for equal cells, as HashSet lookups need.
      /// </summary>
      public override int GetHashCode() => X * 397 ^ Y;
      public override string ToString() => $"({X}, {Y})";
    }

    // Parents are ids: vanilla ids ("spawn_chunk") or this mod's own (namespace-prefixed).
    internal sealed class Quest {
      internal Quest(string id, IReadOnlyList<string> parents,
          Cell cell, bool hasCell = true, bool started = false, bool continues = false) {
        Id = id;
        Parents = parents;
        Cell = cell;
        HasCell = hasCell;
        Started = started;
        Continues = continues;
      }

      internal string Id { get; }
      internal IReadOnlyList<string> Parents { get; }
      // The quest's own cell in the grid.
      internal Cell Cell { get; }
      // Whether Cell holds a real position.
      internal bool HasCell { get; }
      // Takes part in the layout; quests that don't are parked above the grid.
      internal bool Started { get; }
      // A continuation of the quest before it in the same thread.
      internal bool Continues { get; }
    }

    // The result: the quest book stores exactly these.
    internal sealed class Plan {
      // Where each quest is drawn.
      internal Dictionary<string, Cell> Cells { get; } = new Dictionary<string, Cell>();
      // For each quest: the quests it now also hangs under.
      internal Dictionary<string, List<string>> ExtraParents { get; } = new Dictionary<string, List<string>>();
      // For each started quest: whether a later step of its chain covers it.
      internal Dictionary<string, bool> Hidden { get; } = new Dictionary<string, bool>();
    }

    internal static Plan Arrange(IReadOnlyList<Quest> ours, IReadOnlyList<Quest> game) {
      var layout = new Layout(ours, game);
      layout.FindChains();
      layout.FindFamilies();
      layout.PlaceFamiliesInBand();
      layout.MoveStoryBelowBand();
      layout.PlaceFamiliesUnderGameQuests();
      layout.StackChains();
      layout.LinkBranchesToChains();
      return layout.Plan;
    }

    // ---- Implementation ----------------------------------------------------

    private sealed class Layout {
      private readonly Dictionary<string, Quest> _oursById = new Dictionary<string, Quest>();
      private readonly Dictionary<string, Quest> _gameById = new Dictionary<string, Quest>();
      private readonly Dictionary<Quest, Cell> _cells = new Dictionary<Quest, Cell>();
      private readonly Dictionary<Quest, (Quest Head, int Position)> _chainOf = new Dictionary<Quest, (Quest, int)>();
      private readonly Dictionary<Quest, List<Quest>> _chains = new Dictionary<Quest, List<Quest>>();
      private readonly Dictionary<Quest, List<Quest>> _kids = new Dictionary<Quest, List<Quest>>();
      private readonly List<(Quest, Quest)> _branches = new List<(Quest, Quest)>();
      private readonly List<Quest> _roots = new List<Quest>();
      private readonly HashSet<Cell> _band = new HashSet<Cell>();
      private readonly List<Quest> _placed = new List<Quest>();
      private readonly IReadOnlyList<Quest> _ours;
      private readonly IReadOnlyList<Quest> _game;
      private readonly int _width;

      internal Plan Plan { get; } = new Plan();

      internal Layout(IReadOnlyList<Quest> ours, IReadOnlyList<Quest> game) {
        _ours = ours;
        _game = game;
        foreach (var quest in ours) _oursById[quest.Id] = quest;
        foreach (var quest in game) {
          _gameById[quest.Id] = quest;
          _cells[quest] = quest.Cell; // the quest's own cell
        }
        // The grid width is one past the rightmost game column. With game quests at x 0 to 4 it is
        // 5, and with none it is 1.
        _width = (game.Where(q => q.HasCell).Select(q => q.Cell.X).DefaultIfEmpty(0).Max()) + 1;
      }

      // A quest carried on from another starts nothing: it belongs to the chain of the
      // quest it follows, drawn at that quest's position. A chain is that following-on
      // followed from its head.
      internal void FindChains() {
        // quest → the first quest that continues it
        var carry = new Dictionary<Quest, Quest>();
        foreach (var quest in _ours.Where(q => q.Continues)) {
          var previous = ModParent(quest);
          // Keeps the first continuation in order of appearance. Later ones are not recorded.
          if (previous != null && !carry.ContainsKey(previous)) carry[previous] = quest;
        }
        foreach (var quest in _ours.Where(q => q.Started)) {
          var head = quest;
          var pos = 0;
          var visited = new HashSet<Quest>();
          // visited stops a loop of continuations from cycling forever. The head is then wherever
          // the walk stopped.
          while (visited.Add(head)) {
            var previous = StartedParent(head);
            // A step counts as part of its predecessor's chain only if it is the first quest
            // recorded as continuing it. A second continuation of the same quest starts its own
            // chain.
            if (previous == null || !carry.TryGetValue(previous, out var continuation) || continuation != head) break;
            head = previous;
            pos++;
          }
          _chainOf[quest] = (head, pos);
          if (!_chains.TryGetValue(head, out var list)) _chains[head] = list = new List<Quest>();
          list.Add(quest);
        }
      }

      // Sorts the chain heads into roots and branches, and parks quests that aren't started above the grid.
      internal void FindFamilies() {
        var nextAfield = 0;
        foreach (var quest in _ours) {
          if (!quest.Started) {
            // Quests that are not started stack upward at x 0, at y -1, -2 and so on, so they
            // never meet a grid cell at y 0 or below.
            _cells[quest] = new Cell(0, -1 - nextAfield++);
            continue;
          }
          if (_chainOf[quest].Head != quest) continue;

          var parent = StartedParent(quest);
          // A head whose started parents loop back to it has no head above it, so it roots a
          // family instead of branching.
          if (parent == null || HangsUnderItself(quest)) {
            // A quest with nothing behind it, or whose line leads back to itself, roots a family.
            _roots.Add(quest);
            continue;
          }
          // A branch hangs under the head of its parent's chain, because the whole chain is drawn
          // at that head's cell.
          var headOfParent = _chainOf[parent].Head;
          if (!_kids.TryGetValue(headOfParent, out var list)) _kids[headOfParent] = list = new List<Quest>();
          list.Add(quest);
          _branches.Add((headOfParent, quest));
        }

        foreach (var quest in _ours) {
          var anchor = GameParent(quest);
          if (anchor == null) continue;

          // Game quests sharing the anchor's cell: hang under them as well.
          AddParents(quest, _game.Where(q => q.HasCell && q != anchor &&
              q.Cell == anchor.Cell && !quest.Parents.Contains(q.Id)).Select(q => q.Id));
        }
      }

      // Places each family without a game anchor in the band above the game's story.
      internal void PlaceFamiliesInBand() {
        foreach (var root in _roots.Where(r => GameParent(r) == null)) {
          var shape = Shape(root, out var shapeWidth);
          var origin = FindSpot(shape, shapeWidth, _band, 0, 0);
          Place(shape, origin, _band);
        }
      }

      internal void MoveStoryBelowBand() {
        // The story starts one empty row below the lowest band row. With band rows 0 to 3 it
        // begins at y 5; with an empty band it stays at 0.
        var storyTop = _band.Count == 0 ? 0 : _band.Max(c => c.Y) + 2;
        // This always starts from the game quest's original cell, so it must run before anything
        // else moves game quests.
        foreach (var quest in _game) _cells[quest] = quest.Cell + new Cell(0, storyTop);
      }

      // Places each family anchored at a game quest close below that quest, topmost anchor first.
      internal void PlaceFamiliesUnderGameQuests() {
        // Families are handled from the topmost anchor down. Families placed earlier are pushed
        // down along with later room-making, which a bottom-up order would disturb.
        var underGamequests = _roots.Select(root => (root, parent: GameParent(root)))
          .Where(a => a.parent != null)
          .OrderBy(a => _cells[a.parent].Y)
          .ToList();
        foreach (var (root, gameParent) in underGamequests) {
          var anchorCell = _cells[gameParent];
          var shape = Shape(root, out var shapeWidth);
          // The shape's depth in rows. For example, a root with grandchildren gives 3.
          var depth = shape.Values.Max(c => c.Y) + 1;

          // Within two rows below the anchor.
          if (!TryNextTo(root, shape, shapeWidth, anchorCell, maxRows: 2, out var fit)) {
            // Make room: everything below the anchor moves down by the family's depth.
            foreach (var q in _game.Concat(_placed)) {
              // Only cells strictly below the anchor move, so the anchor and its row keep their
              // place. Already placed families move with the game quests, which keeps their links
              // intact.
              if (_cells[q].Y > anchorCell.Y) _cells[q] += new Cell(0, depth);
            }

            // Then the row right below the anchor.
            if (!TryNextTo(root, shape, shapeWidth, anchorCell, maxRows: 1, out fit)) {
              // Otherwise the nearest free spot further down.
              var blocked = BlockedCells();
              blocked.UnionWith(_band);
              blocked.UnionWith(_placed.Select(q => _cells[q]));
              fit = FindSpot(shape, shapeWidth, blocked, startY: anchorCell.Y + 1, preferX: anchorCell.X);
            }
          }

          // A throwaway set is passed because blocked cells are rebuilt from _placed on every
          // search.
          Place(shape, fit, new HashSet<Cell>());
          _placed.AddRange(shape.Keys);
        }
      }

      // Every step of a chain is drawn at its head's cell; in a chain of more than one,
      // all steps but the last are hidden.
      internal void StackChains() {
        foreach (var quest in _ours.Where(q => q.Started)) {
          var head = _chainOf[quest].Head;
          _cells[quest] = _cells[head];
          var chain = _chains[head];
          // Only the step with the highest Position stays visible, so each chain shows its
          // furthest step. A single-step chain is never hidden.
          Plan.Hidden[quest.Id] = chain.Count > 1 && quest != chain.OrderByDescending(s => _chainOf[s].Position).First();
        }

        // Runs after stacking, so it copies the final cells, including those of parked and game
        // quests.
        foreach (var kv in _cells) Plan.Cells[kv.Key.Id] = kv.Value;
      }

      // A branch hangs under every step of the chain it follows, bar those it already has as parents.
      internal void LinkBranchesToChains() {
        foreach (var (chainHead, branch) in _branches) {
          // Steps already in the branch's own parents are skipped. AddParents drops duplicates
          // between calls.
          AddParents(branch, _chains[chainHead].Where(step => !branch.Parents.Contains(step.Id)).Select(step => step.Id));
        }
      }

      // ---- Families ----

      private Quest ModParent(Quest quest) {
        if (quest.Parents.Count == 0 || !_oursById.TryGetValue(quest.Parents[0], out var found)) return null;
        // A quest naming itself as its first parent has no mod parent.
        return found == quest ? null : found;
      }

      private Quest StartedParent(Quest quest) {
        var parent = ModParent(quest);
        return parent != null && parent.Started ? parent : null;
      }

      private Quest GameParent(Quest quest) =>
        quest.Parents.Count > 0 && _gameById.TryGetValue(quest.Parents[0], out var fromGame)
          ? fromGame
          : null;

      // True if following the chain heads behind this quest leads back to it.
      private bool HangsUnderItself(Quest head) {
        var visited = new HashSet<Quest>();
        var quest = head;
        while (visited.Add(quest)) {
          var previous = StartedParent(quest);
          if (previous == null) return false;
          // The walk goes from head to head, since parents inside a chain all share the chain's
          // position.
          quest = _chainOf[previous].Head;
          if (quest == head) return true;
        }
        return false;
      }

      // Records extra parents for a quest, without double links.
      private void AddParents(Quest quest, IEnumerable<string> ids) {
        foreach (var id in ids) {
          if (!Plan.ExtraParents.TryGetValue(quest.Id, out var list)) Plan.ExtraParents[quest.Id] = list = new List<string>();
          if (!list.Contains(id)) list.Add(id);
        }
      }

      // Lays a family out as a tree: leaves take consecutive columns in depth-first order,
      // an inner node takes its first kid's column; the row is the depth.
      private Dictionary<Quest, Cell> Shape(Quest root, out int width) {
        var shape = new Dictionary<Quest, Cell>();
        var next = 0;

        void Add(Quest node, int depth) {
          // The placeholder is set before recursing, so a kid reachable twice, or a cycle, is laid
          // out only once.
          shape[node] = default; // marked as present before the kids, so that none come back into the same shape
          var kids = _kids.TryGetValue(node, out var list)
              ? list.Where(k => !shape.ContainsKey(k)).ToList()
              : new List<Quest>();
          if (kids.Count == 0) {
            // Leaves take consecutive columns from 0, so the final next is the shape's width.
            shape[node] = new Cell(next++, depth);
            return;
          }
          foreach (var kid in kids) Add(kid, depth + 1);
          // An inner node sits above its first kid. For example, kids at columns 2 and 3 put the
          // node in column 2, one row higher.
          shape[node] = new Cell(shape[kids[0]].X, depth);
        }

        Add(root, 0);
        width = next;
        return shape;
      }

      // Looks for an origin that puts the root within maxRows below the parent, in the column
      // nearest to it, with a free vertical line up to the parent.
      private bool TryNextTo(Quest root, Dictionary<Quest, Cell> shape, int shapeWidth, Cell parent, int maxRows, out Cell origin) {
        var blocked = BlockedCells();
        blocked.UnionWith(_band);
        blocked.UnionWith(_placed.Select(q => _cells[q]));

        // Columns are tried nearest to the parent first. On a tie the right-hand column wins,
        // whereas FindSpot prefers the left.
        var columns = Enumerable.Range(0, _width).OrderBy(x => Math.Abs(x - parent.X)).ThenByDescending(x => x).ToList();

        for (var row = 1; row <= maxRows; row++) {
          foreach (var column in columns) {
            // The origin is shifted so that the root itself lands in the chosen column, directly
            // below the parent.
            var start = new Cell(column - shape[root].X, parent.Y + row);

            // outside the grid, or a cell already taken
            if (start.X < 0 || start.X + shapeWidth > _width) continue;
            if (shape.Values.Any(cell => blocked.Contains(start + cell))) continue;

            // the parent connection: vertical, without another crossing it
            if (Enumerable.Range(parent.Y + 1, row - 1).Any(y => blocked.Contains(new Cell(column, y)))) continue;

            origin = start;
            return true;
          }
        }
        origin = default;
        return false;
      }

      // Cells taken by game quests, plus the vertical lines between each game quest and its game parents.
      private HashSet<Cell> BlockedCells() {
        var blocked = new HashSet<Cell>(_game.Select(q => _cells[q]));
        foreach (var quest in _game.Where(q => q.HasCell))
          foreach (var parentId in quest.Parents)
            if (_gameById.TryGetValue(parentId, out var parent) && parent.HasCell)
              for (var y = _cells[parent].Y + 1; y < _cells[quest].Y; y++)
                blocked.Add(new Cell(_cells[quest].X, y));
        return blocked;
      }

      // The first free spot from startY down, nearest to preferX.
      private Cell FindSpot(Dictionary<Quest, Cell> shape, int shapeWidth, HashSet<Cell> blocked, int startY, int preferX) {
        // Only origins where the whole shape fits are tried. Math.Max keeps at least column 0 when
        // the shape is wider than the grid, in which case it overhangs.
        var columns = Enumerable.Range(0, Math.Max(1, _width - shapeWidth + 1)).OrderBy(x => Math.Abs(x - preferX)).ThenBy(x => x).ToList();
        var y = startY;
        // This always ends, because the shape is finite and the rows below it eventually hold
        // nothing blocked.
        while (true) {
          foreach (var column in columns) {
            var origin = new Cell(column, y);
            if (!shape.Values.Any(cell => blocked.Contains(origin + cell))) return origin;
          }
          y++;
        }
      }

      private void Place(Dictionary<Quest, Cell> shape, Cell origin, HashSet<Cell> taken) {
        foreach (var kv in shape) {
          _cells[kv.Key] = origin + kv.Value;
          taken.Add(origin + kv.Value);
        }
      }
    }
  }
}
