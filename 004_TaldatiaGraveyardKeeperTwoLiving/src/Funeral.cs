using System;
using System.Collections.Generic;
using System.Linq;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.LivingTown
{
    /// <summary>
    /// A funeral: when a body appears in a grave that had none, the visitors of the day go to
    /// the church, up to three of them speak at the choir one after another, and then they
    /// all walk out to the grave, stand in a line before it and look at it in turn.
    /// </summary>
    internal sealed class Funeral
    {
        /// <summary>
        /// Fraction of a day; Check does not start a funeral once the day is this far on, so
        /// visitors still have time to come.
        /// </summary>
        internal const float LastArrival = 0.375f;
        internal const int MinimumMourners = 5;

        // Two in the morning.
        private const float _checkedAt = 2f / 24f;
        /// <summary>
        /// Noon as a fraction of a day; BeginsAt turns it into game minutes from the start of the
        /// game, e.g. day 3 gives (3 + 0.5) * 1440 = 5040.
        /// </summary>
        private const float _beginsAt = 0.5f;
        /// <summary>
        /// 0.625 of a day is 15:00; past it, speakers still waiting are dropped and everyone leaves
        /// for the grave.
        /// </summary>
        private const float _leavesBy = 0.625f;
        private const string _altar = "base_god_church_player";
        private const string _choir = "crossroad_chor_player_01";
        private const string _aisle = "base_ceremony_nun_church_02";
        private const string _parishionerTag = "parishioner_point";
        private const int _firstSpeechMinutes = 60;
        private const int _laterSpeechMinutes = 30;
        private const int _viewMinutes = 5;
        private const float _lineGap = 0.8f;
        /// <summary>
        /// Two seats closer than this on the ground count as the same seat, since seats are tracked
        /// by position, not by point.
        /// </summary>
        private const float _seatTaken = 0.1f;

        /// <summary>
        /// Indexed by arrival order: the first three arrivals take these posts and become the
        /// speakers. Must be as long as _returnPosts.
        /// </summary>
        private static readonly string[] _startPosts = { "base_god_church_player", "church_parishioner_1", "church_parishioner_2" };
        /// <summary>
        /// After speaking, the speaker at the same index stands here; FreePost keeps both lists
        /// from being handed out to others.
        /// </summary>
        private static readonly string[] _returnPosts = { "church_parishioner_3", "church_parishioner_1", "church_parishioner_2" };

        private readonly Plugin _plugin;
        private readonly GraveyardVisitors _visitors;
        private readonly TaldatiaSaveData<FuneralData> _data;
        private WgoData _grave;
        private Mourner _speaker;
        private Vector3 _stand;
        private int _spoken;
        private bool _leaving;
        private readonly List<Mourner> _mourners = new List<Mourner>();
        private readonly List<Mourner> _toSpeak = new List<Mourner>();
        private readonly List<Mourner> _line = new List<Mourner>();
        private readonly HashSet<string> _usedPosts = new HashSet<string>();
        private readonly List<Vector3> _usedSeats = new List<Vector3>();
        private readonly System.Random _random = new System.Random();
        private HashSet<string> _graves = new HashSet<string>();

        public Func<bool> MoreComing { get; set; } = () => false;

        public Funeral(Plugin plugin, GraveyardVisitors visitors)
        {
            _plugin = plugin;
            _visitors = visitors;
            _data = plugin.Saves.Register<FuneralData>();
            // The path finder asks Crowd for points to walk round, so visitors not at the funeral
            // keep clear of the line at the grave.
            visitors.Paths.Avoid = Crowd;
        }

        /// <summary>Whether there is a funeral going on now.</summary>
        public bool IsOn => _grave != null;

        /// <summary>
        /// How many can be in the church at once: one at each pew seat, and one at each of
        /// the speakers' posts.
        /// </summary>
        public static int Capacity => ChurchStop.Seats().Count() + _startPosts.Length;

        private static double BeginsAt => (TaldatiaClock.Day + (double)_beginsAt) * 24d * 60d;

        private static bool Overdue => TaldatiaClock.Minutes >= (TaldatiaClock.Day + (double)_leavesBy) * 24d * 60d;

        // At noon, or earlier once everyone who is coming is in the church.
        private bool CeremonyDue => TaldatiaClock.Minutes >= BeginsAt
            || (_mourners.Count > 0 && !MoreComing() && _mourners.All(mourner => mourner.InChurch));

        private GraveyardPaths Paths => _visitors.Paths;

        public void Check()
        {
            FuneralData data = _data.Current;
            // Runs at most once a game day, and not before two in the morning, so a grave filled
            // late at night waits for the next day's check.
            if (data.CheckedDay == TaldatiaClock.Day || TaldatiaClock.TimeOfDay < _checkedAt
                || !_plugin.Settings.IsEnabled(PluginConfig.Funerals))
            {
                return;
            }

            // Set before any early return, so a day that ends with no funeral is not checked
            // again.
            data.CheckedDay = TaldatiaClock.Day;
            Clear();

            // Ids can repeat among the graves; only the first of each id is kept.
            Dictionary<string, WgoData> graves = TaldatiaWorld.GravesWithBodies()
                .GroupBy(grave => grave.UniqueId.Id)
                .ToDictionary(group => group.Key, group => group.First());
            // On the first check ever, every filled grave is taken as known, so graves filled
            // before the add-on was on never get a funeral.
            if (!data.Seeded)
            {
                data.Seeded = true;
                data.KnownGraves = new HashSet<string>(graves.Keys);
                GraveyardVisitors.Log($"funeral, {graves.Count} grave(s) already filled in, so none of them gets one.");
                return;
            }
            // A grave that is emptied drops out of both sets, so it gets a funeral again when
            // it is filled anew.
            data.KnownGraves.IntersectWith(graves.Keys);
            data.TriedGraves.IntersectWith(graves.Keys);

            List<KeyValuePair<string, WgoData>> found = graves
                .Where(pair => !data.KnownGraves.Contains(pair.Key))
                .ToList();
            if (found.Count == 0)
            {
                GraveyardVisitors.Log("funeral, no new grave was filled in, so none today.");
                return;
            }
            if (TaldatiaClock.Weekday == TaldatiaWeekday.Wrath)
            {
                GraveyardVisitors.Log("funeral, a new grave was filled in but it is the sermon day, so tomorrow.");
                return;
            }
            if (TaldatiaClock.TimeOfDay >= LastArrival)
            {
                GraveyardVisitors.Log("funeral, a new grave was found too late for anyone to come today, so tomorrow.");
                return;
            }

            // Only the first new grave is walked to, but every new grave found today shares this
            // one funeral and is marked known with it.
            _grave = found[0].Value;
            _graves = new HashSet<string>(found.Select(pair => pair.Key));
            GraveyardVisitors.Log($"funeral, a new grave at {GraveyardVisitors.Flat(_grave.Position)} gets one today.");

            // On the second try the graves are taken as known at once, so there is no third.
            if (_graves.All(data.TriedGraves.Contains))
            {
                GraveyardVisitors.Log("funeral, it is the second try for this grave, so there is no third.");
                Held();
                return;
            }
            data.TriedGraves.UnionWith(_graves);
        }

        /// <summary>
        /// Takes a visitor into the church. The first ones to come are the speakers and stand
        /// at the speakers' posts; the rest get a free pew seat, or else a free parishioner
        /// point, and wait there facing the altar.
        /// </summary>
        public TaldatiaNpcSteps Welcome(TaldatiaNpc npc, Func<TaldatiaNpc, TaldatiaNpcSteps> wayOut)
        {
            if (!(ChurchStop.Landing(ChurchStop.OutsideLanding) is Vector3 front)
                || !(ChurchStop.Landing(ChurchStop.InsideLanding) is Vector3 back))
            {
                GraveyardVisitors.Log($"funeral, the church door can't be found, so {npc.Id} goes home.");
                return wayOut(npc);
            }

            Mourner mourner = new Mourner(npc);
            // Arrival order decides the role: places 0 to 2 speak, later ones sit.
            int place = _mourners.Count;
            _mourners.Add(mourner);
            if (place < _startPosts.Length)
            {
                mourner.StartPost = _startPosts[place];
                mourner.ReturnPost = _returnPosts[place];
                mourner.Speaker = true;
                _toSpeak.Add(mourner);
            }
            else
            {
                GDPointData seat = FreeSeat();
                if (seat != null)
                {
                    mourner.Seat = seat;
                    _usedSeats.Add(seat.Position);
                }
                else
                {
                    mourner.StartPost = FreePost();
                }
            }
            string standing = mourner.Seat != null ? "stands at a pew seat point"
                : mourner.StartPost == null ? "has nowhere to stand" : $"stands at {mourner.StartPost}";
            GraveyardVisitors.Log($"funeral, {npc.Id} goes to the church and {standing}{(place < _startPosts.Length ? $", speaker {place + 1}" : "")}.");

            // Walks to the church's outer door, then jumps to the inner one; the church is only
            // reached by teleport.
            TaldatiaNpcSteps steps = Paths.Walk(npc, new TaldatiaNpcSteps(), front).Teleport(back);
            if (mourner.Seat is GDPointData seatAt)
            {
                steps.WalkNavmesh(seatAt.Position.x, seatAt.Position.z).Face(seatAt.Direction);
            }
            else if (mourner.StartPost != null
                && TaldatiaWorld.Point(mourner.StartPost) is GDPointData point)
            {
                steps.WalkNavmesh(point.Id).Face(Direction.North);
            }
            // InChurch is set only once the mourner is in place; CeremonyDue and TryFinish both
            // wait on it.
            return steps.RunCode(_ => mourner.InChurch = true).Decide(_ => Act(mourner, wayOut));
        }

        /// <summary>Forgets someone who was let go before the service ended.</summary>
        public void Forget(TaldatiaNpc npc)
        {
            Mourner gone = _mourners.FirstOrDefault(mourner => mourner.Npc == npc);
            if (gone == null)
            {
                return;
            }
            _mourners.Remove(gone);
            _toSpeak.Remove(gone);
            _line.Remove(gone);
            if (_speaker == gone)
            {
                _speaker = null;
            }
            // Dropping the last one still out may be all that stood in the way of the funeral
            // ending.
            TryFinish();
        }

        public void Clear()
        {
            _grave = null;
            _graves = new HashSet<string>();
            _mourners.Clear();
            _toSpeak.Clear();
            _line.Clear();
            _usedPosts.Clear();
            _usedSeats.Clear();
            _speaker = null;
            _spoken = 0;
            _leaving = false;
        }

        /// <summary>
        /// Where those standing in the line before the grave are, for everyone else to walk
        /// round; the ones in the line themselves are let through.
        /// </summary>
        private IReadOnlyList<Vector2> Crowd(TaldatiaNpc walker)
        {
            // Those in the line get nothing to avoid, or they would route round each other and
            // their own spot.
            if (_grave != null && !_line.Any(mourner => mourner.Npc == walker))
            {
                List<Vector2> around = new List<Vector2>();
                around.AddRange(_line
                    .Where(mourner => mourner.Place >= 0)
                    .Select(mourner => new Vector2(mourner.Npc.Position.x, mourner.Npc.Position.z)));
                return around;
            }
            return Array.Empty<Vector2>();
        }

        // A pew seat nobody has taken yet, picked at random.
        private GDPointData FreeSeat()
        {
            List<GDPointData> seats = ChurchStop.Seats().Where(seat =>
                !_usedSeats.Any(taken => TaldatiaWorld.FlatDistance(taken, seat.Position) < _seatTaken)).ToList();
            return seats.Count == 0 ? null : seats[_random.Next(seats.Count)];
        }

        private string FreePost()
        {
            // Speakers' posts are never given out as spare places, even if no speaker came.
            HashSet<string> reserved = new HashSet<string>(_startPosts.Concat(_returnPosts));
            List<GDPointData> posts = TaldatiaWorld.PointsWithTag(_parishionerTag)
                .Where(point => point.Enabled && !reserved.Contains(point.Id) && !_usedPosts.Contains(point.Id))
                .ToList();
            if (posts.Count == 0)
            {
                return null;
            }
            string id = posts[_random.Next(posts.Count)].Id;
            _usedPosts.Add(id);
            return id;
        }

        /// <summary>
        /// Waits until it is this mourner's turn to speak, or until the speaking is over and
        /// everyone leaves for the grave.
        /// </summary>
        private TaldatiaNpcSteps Act(Mourner mourner, Func<TaldatiaNpc, TaldatiaNpcSteps> wayOut)
        {
            if (_grave == null)
            {
                return wayOut(mourner.Npc);
            }
            // Only one mourner speaks at a time; the rest loop back here each game minute until
            // something changes.
            if (!_leaving && _speaker == null)
            {
                // Late with speakers still waiting: they are dropped, so the ones who have not
                // come up yet never hold back the leaving.
                if (_toSpeak.Count > 0 && Overdue)
                {
                    GraveyardVisitors.Log($"funeral, {_toSpeak.Count} speaker(s) never spoke and it is late, so everyone leaves without them.");
                    _toSpeak.Clear();
                    BeginLeaving();
                }
                else if (_toSpeak.Count == 0 && CeremonyDue)
                {
                    BeginLeaving();
                }
                else if (_toSpeak.Count > 0 && _toSpeak[0] == mourner && (_spoken > 0 || CeremonyDue))
                {
                    return Speak(mourner, wayOut);
                }
            }
            if (_leaving)
            {
                return Leave(mourner, wayOut);
            }
            return new TaldatiaNpcSteps().WaitGameMinutes(1f).Decide(_ => Act(mourner, wayOut));
        }

        /// <summary>Marks the graves of this funeral as known, so they do not get another one.</summary>
        private void Held()
        {
            _data.Current.KnownGraves.UnionWith(_graves);
        }

        /// <summary>Up to the choir to speak, then back by the altar to a post in the nave.</summary>
        private TaldatiaNpcSteps Speak(Mourner mourner, Func<TaldatiaNpc, TaldatiaNpcSteps> wayOut)
        {
            // Once anyone speaks the graves count as held, so a funeral cut short afterwards is
            // not tried again.
            Held();
            _speaker = mourner;
            // The first speech is 60 game minutes, each after it 30.
            int minutes = _spoken == 0 ? _firstSpeechMinutes : _laterSpeechMinutes;
            GraveyardVisitors.Log($"funeral, {mourner.Npc.Id} speaks at the choir for {minutes} minutes.");
            TaldatiaNpcSteps steps = new TaldatiaNpcSteps();
            // Whoever did not start at the altar goes to it first.
            if (mourner.StartPost != _altar && TaldatiaWorld.Point(_altar) is GDPointData altar)
            {
                steps.WalkStraight(altar.Position.x, altar.Position.z);
            }
            steps.Walk(_choir).Face(Direction.South).WaitGameMinutes(minutes).Walk(_altar);
            if (mourner.ReturnPost != null
                && TaldatiaWorld.Point(mourner.ReturnPost) is GDPointData back)
            {
                steps.WalkStraight(back.Position.x, back.Position.z).Face(Direction.North);
            }
            return steps.RunCode(_ => Spoke(mourner)).Decide(_ => Act(mourner, wayOut));
        }

        private void Spoke(Mourner mourner)
        {
            _toSpeak.Remove(mourner);
            if (_speaker == mourner)
            {
                _speaker = null;
            }
            _spoken++;
        }

        // The speaking is over: everyone in the church lines up for the grave in the order
        // they came, and a spot to stand at before the grave is chosen.
        private void BeginLeaving()
        {
            Held();
            _leaving = true;
            // Line order is arrival order, so the speakers are ahead of the rest.
            _line.AddRange(_mourners.Where(mourner => mourner.InChurch));
            if (_grave is WgoData grave && !_visitors.GraveStop.TryFindStandSpot(grave, Paths, out _stand))
            {
                GraveyardVisitors.Log("funeral, no ground to stand on by the grave, so they stand just below it.");
                // Fallback: one unit on the negative z side of the grave.
                _stand = grave.Position + Vector3.back;
            }
            GraveyardVisitors.Log($"funeral, the speaking is over and {_line.Count} leave the church for the grave.");
        }

        private TaldatiaNpcSteps Leave(Mourner mourner, Func<TaldatiaNpc, TaldatiaNpcSteps> wayOut)
        {
            // Someone who came into the church after BeginLeaving joins the end of the line here.
            if (!_line.Contains(mourner))
            {
                _line.Add(mourner);
            }
            if (!(ChurchStop.Landing(ChurchStop.OutsideLanding) is Vector3 front)
                || !(ChurchStop.Landing(ChurchStop.InsideLanding) is Vector3 back))
            {
                return wayOut(mourner.Npc);
            }

            if (!mourner.Speaker)
            {
                // The others wait until every speaker has reached the aisle.
                if (_mourners.Any(other => other.Speaker && !other.Reached))
                {
                    return new TaldatiaNpcSteps().WaitGameMinutes(1f).Decide(_ => Leave(mourner, wayOut));
                }
            }
            TaldatiaNpcSteps steps = new TaldatiaNpcSteps();
            // A minute later for each one of the same kind ahead in the line.
            int ahead = mourner.Speaker
                ? _line.IndexOf(mourner)
                : _line.Take(_line.IndexOf(mourner)).Count(other => !other.Speaker);
            if (ahead > 0)
            {
                steps.WaitGameMinutes(ahead);
            }
            if (mourner.Speaker)
            {
                steps.WalkNavmesh(_aisle).RunCode(_ => mourner.Reached = true);
            }
            return steps.WalkNavmesh(back.x, back.z).Teleport(front).Decide(_ => GoToPlace(mourner, wayOut));
        }

        // Out of the church to this mourner's place in the line.
        private TaldatiaNpcSteps GoToPlace(Mourner mourner, Func<TaldatiaNpc, TaldatiaNpcSteps> wayOut)
        {
            int place = _line.IndexOf(mourner);
            if (_grave == null || place < 0)
            {
                return wayOut(mourner.Npc);
            }
            return Paths.Walk(mourner.Npc, new TaldatiaNpcSteps(), SpotAt(place))
                .RunCode(_ => mourner.Place = place)
                .Decide(_ => Turn(mourner, wayOut));
        }

        /// <summary>
        /// Moves up the line as the ones ahead are done; at its head, looks at the grave for
        /// a while and then goes.
        /// </summary>
        private TaldatiaNpcSteps Turn(Mourner mourner, Func<TaldatiaNpc, TaldatiaNpcSteps> wayOut)
        {
            int place = _line.IndexOf(mourner);
            if (!(_grave is WgoData grave) || place < 0)
            {
                return wayOut(mourner.Npc);
            }

            TaldatiaNpcSteps steps = new TaldatiaNpcSteps();
            if (place > 0)
            {
                // Walks up only when a place has opened ahead; Place is the spot reached last.
                if (place < mourner.Place)
                {
                    Paths.Walk(mourner.Npc, steps, SpotAt(place)).RunCode(_ => mourner.Place = place);
                }
                return steps.WaitGameMinutes(1f).Decide(_ => Turn(mourner, wayOut));
            }
            if (mourner.Place != 0)
            {
                Paths.Walk(mourner.Npc, steps, SpotAt(0));
            }
            GraveyardVisitors.Log($"funeral, {mourner.Npc.Id} looks at the grave.");
            // Viewed runs after the wait, so whoever is next moves to the head only once this one
            // is done looking.
            return steps.RunCode(_ => mourner.Place = 0).Face(grave.Position)
                .WaitGameMinutes(_viewMinutes).RunCode(_ => Viewed(mourner)).Decide(wayOut);
        }

        private void Viewed(Mourner mourner)
        {
            _line.Remove(mourner);
            TryFinish();
        }

        /// <summary>
        /// Head of the line: the spot to stand at by the grave. Each one behind a gap further
        /// from the grave towards the church door.
        /// </summary>
        private Vector3 SpotAt(int place)
        {
            // Place 0 is the chosen stand spot; the rest trail off from the grave towards the
            // church door.
            if (place == 0 || _grave is not WgoData grave)
            {
                return _stand;
            }
            Vector3 front = ChurchStop.Landing(ChurchStop.OutsideLanding) is Vector3 door ? door : _stand;
            // E.g. place 3 is 3 * 0.8 = 2.4 units from the grave along the way to the door.
            return Paths.PointAlong(grave.Position, front, place * _lineGap);
        }

        private void TryFinish()
        {
            // Ends only when all are out of the line and nobody is still on the way into the
            // church.
            if (_grave == null || !_leaving || _line.Count > 0
                || _mourners.Any(mourner => !mourner.InChurch))
            {
                return;
            }
            GraveyardVisitors.Log("funeral, everyone has looked at the grave, so it is over.");
            Clear();
        }

        private sealed class Mourner
        {
            public Mourner(TaldatiaNpc npc)
            {
                Npc = npc;
            }

            /// <summary>
            /// -1 means not yet at the line.
            /// </summary>
            public int Place { get; set; } = -1;

            public TaldatiaNpc Npc { get; }

            public string StartPost { get; set; }

            public GDPointData Seat { get; set; }

            public string ReturnPost { get; set; }

            public bool InChurch { get; set; }

            public bool Speaker { get; set; }

            public bool Reached { get; set; }
        }
    }
}
