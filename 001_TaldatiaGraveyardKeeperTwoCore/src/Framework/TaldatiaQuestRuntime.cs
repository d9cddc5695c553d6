using System;
using System.Collections.Generic;
using System.Linq;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Makes one TaldatiaQuestBuilder real. It registers the stage with the game's
    /// quests, adds its offer and hand-in lines to the NPCs, starts it, marks it
    /// ready, pays it out and runs the lines where the quest ends.
    /// </summary>
    /// <remarks>
    /// Once a game is open, a quest registered then is set up for the save at
    /// once. A quest is started by its offer, its start event, the quest it
    /// continues, or by the mod's code, and is finished by its hand-in line, its
    /// waited-for event or its ReadyWhen condition.
    /// </remarks>
    internal sealed class TaldatiaQuestRuntime
    {
        /// <summary>
        /// Open Batch() scopes. While any is open the quest caches are not
        /// rebuilt per quest; they are refreshed once, when the last one closes.
        /// </summary>
        private static int _batches;
        /// <summary>
        /// Set when a refresh is asked for while a batch is open, so closing the last scope knows
        /// one is owed.
        /// </summary>
        private static bool _refreshHeld;
        /// <summary>
        /// The balance named by a held refresh; a later request that names none keeps the earlier
        /// one instead of clearing it.
        /// </summary>
        private static GameBalance _heldBalance;

        private readonly TaldatiaQuestBuilder _quest;
        private readonly Func<Color> _bubbleColor;
        private readonly string _owner;
        /// <summary>
        /// Null for a quest with no cycle; Run is then always null and everything read from the run
        /// falls back to empty.
        /// </summary>
        private readonly TaldatiaQuestCycle _cycle;
        private readonly QuestDef _definition;

        private bool _active;
        private bool _offerMarkerBroken;
        private bool _handInMarkerBroken;
        private bool _readyBroken;

        /// <summary>Everything this quest registered, so unloading takes all of it back off.</summary>
        private readonly List<IDisposable> _parts = new List<IDisposable>();

        /// <summary>Error reports that are only shown once, per quest.</summary>
        private readonly HashSet<string> _warned = new HashSet<string>();

        internal TaldatiaQuestRuntime(
            TaldatiaQuestBuilder quest,
            Func<Color> bubbleColor,
            string owner = "",
            TaldatiaQuestCycle cycle = null)
        {
            _quest = quest;
            _bubbleColor = bubbleColor;
            _owner = owner;
            _cycle = cycle;
            // The definition is made in the constructor, before Register, so the giver, icon,
            // phase and expressions are set on it before the game ever sees it.
            _definition = TaldatiaQuests.CreateDefinition(quest.Id);

            foreach (string parent in quest.Parents)
            {
                // Each parent is linked to the definition, so the quest only opens once every
                // parent has completed; IsFree checks the same list.
                TaldatiaQuests.After(_definition, parent);
            }

            _definition.wgoNpcId = quest.GiverId;
            _definition.iconId = quest.IconId;
            _definition.phase = quest.RingPhase;
            _definition.execExpressionsStart =
                quest.StartExpressions.Select(expression => expression.Game).ToList();
            _definition.execExpressionsFinish =
                quest.DoneExpressions.Select(expression => expression.Game).ToList();
        }

        internal string Id => _quest.Id;

        /// <summary>The quest this one continues.</summary>
        internal string Continued => _quest.Continued;

        internal QuestStatus? Status => TaldatiaQuests.StatusOf(Id);

        private TaldatiaQuestRun Run => _cycle?.Run;

        /// <summary>
        /// A giver read from the run is empty while no run exists or the read throws, never null.
        /// </summary>
        private string GiverNow => _quest.GiverOf == null ? _quest.GiverId : FromRun(_quest.GiverOf, "giver");

        /// <summary>
        /// The NPC the quest is handed in to, where that is someone other than
        /// the giver.
        /// </summary>
        private string TalkNpcNow =>
            _quest.TalkNpcOf != null ? FromRun(_quest.TalkNpcOf, "talk NPC")
            : _quest.TalkNpc.Length > 0 ? _quest.TalkNpc
            : GiverNow;

        /// <summary>Who is carrying the hand-in marker now, or null while nobody is.</summary>
        internal string HandInMarkerNpc
        {
            get
            {
                // The marker condition is asked first; a missing or broken one hides the marker
                // even when the quest could be handed in.
                if (!MarkerAllows(_quest.HandInMarkerWhen, "hand in", ref _handInMarkerBroken)
                    || _quest.TalkOf == null
                    || !IsTalkReady())
                {
                    return null;
                }

                return TalkNpcNow;
            }
        }

        internal Color MarkerColor => _bubbleColor();

        /// <summary>Who is carrying the offer marker now, or null if nobody is.</summary>
        internal string OfferMarkerNpc
        {
            get
            {
                if (!MarkerAllows(_quest.OfferMarkerWhen, "offer", ref _offerMarkerBroken)
                    || _quest.OfferTalk == null
                    || !IsOfferable())
                {
                    return null;
                }

                return GiverNow;
            }
        }

        /// <summary>Reads a marker condition, and if it throws stops reading it, so one broken condition cannot repeat on every marker pass.</summary>
        private bool MarkerAllows(Func<bool> when, string which, ref bool broken)
        {
            if (when == null || broken)
            {
                return false;
            }

            bool allowed = false;
            // TaldatiaSafe.Run returns false when the action throws, and allowed then keeps false,
            // so a failing condition shows no marker.
            if (!TaldatiaSafe.Run(
                () => allowed = when(),
                $"TaldatiaQuestRuntime|Quest {_quest.Id} {which} marker condition"))
            {
                broken = true;
            }

            return allowed;
        }

        /// <summary>
        /// These are worked out anew from the current run on every read, so one quest can ask for
        /// and pay different things per run.
        /// </summary>
        private TaldatiaWants Needs => _quest.NeedsFor(Run);
        private TaldatiaWants Cost => _quest.CostFor(Run);
        private TaldatiaRewards Rewards => _quest.RewardsFor(Run);

        internal IDisposable Register()
        {
            try
            {
                // The texts first, so the quest's name has an id before the game
                // reads it.
                _parts.Add(TaldatiaLocale.Add(_quest.Texts));

                // The flag marks whether this stage continues another quest.
                _parts.Add(TaldatiaQuests.Register(
                    _definition, _owner, _quest.Continued != null, _bubbleColor));

                if (_quest.OfferTalk != null)
                {
                    // A giver from the run is passed as a function, so the talk follows whoever
                    // the giver is at the time; a fixed giver is passed once as a string.
                    _parts.Add(_quest.GiverOf == null
                        ? TaldatiaDialog.AddTalk(_quest.GiverId, Id + "_offer_talk",
                            IsOfferable, Offer, _bubbleColor)
                        : TaldatiaDialog.AddTalk(() => GiverNow, Id + "_offer_talk",
                            IsOfferable, Offer, _bubbleColor));
                }

                if (_quest.TalkOf != null)
                {
                    bool hasOtherGiver = _quest.GiverOf != null || _quest.TalkNpcOf != null;
                    // Here too, a talk NPC that can change is passed as a function, and a fixed
                    // one as the string read now.
                    _parts.Add(hasOtherGiver
                        ? TaldatiaDialog.AddTalk(() => TalkNpcNow, Id + "_talk",
                            IsTalkReady, Talk, _bubbleColor)
                        : TaldatiaDialog.AddTalk(TalkNpcNow, Id + "_talk",
                            IsTalkReady, Talk, _bubbleColor));

                    // The same line answers the NPC's own menu, so the quest
                    // can also be handed in there.
                    _parts.Add(hasOtherGiver
                        ? TaldatiaDialog.AddMenuAnswer(() => TalkNpcNow, MenuAnswer, MenuPicked)
                        : TaldatiaDialog.AddMenuAnswer(TalkNpcNow, MenuAnswer, MenuPicked));
                }

                // Tracking comes last, so the quest is only listed once all its dialogue is in
                // place.
                _parts.Add(TaldatiaQuests.Track(this));
            }
            catch
            {
                // Roll back whatever this quest has registered so far, so a failed
                // load does not leave one half-registered.
                Unregister();
                // The error is thrown on after the rollback, so the caller still sees the failure.
                throw;
            }

            // When the quest loads during a game, it is set up for the save at
            // once, and started if the quest it continues allows that.
            if (TaldatiaGame.IsInGame)
            {
                // Each step is guarded on its own, so a failure setting up the save does not stop
                // the quest being registered or the start being tried.
                TaldatiaSafe.Run(Apply, $"TaldatiaQuests|Setting up quest '{Id}' for the save");
                TaldatiaSafe.Run(StartWithContinued,
                    $"TaldatiaQuests|Starting quest '{Id}' after the one it continues");
            }

            // Unregister runs when the returned handle is disposed.
            return new TaldatiaUndo(Unregister);
        }

        private void Unregister()
        {
            // Taking a quest off also ends what it started.
            Deactivate();

            // Parts are taken off in reverse order, so the texts added first are removed last,
            // after everything that uses them.
            for (int i = _parts.Count - 1; i >= 0; i--)
            {
                _parts[i].Dispose();
            }

            _parts.Clear();
        }

        /// <summary>Writes the stage and works out once whether it should be running.</summary>
        internal void Apply()
        {
            // The caches are only rebuilt when the hand-in phrase changed, since only then are
            // they out of date.
            if (Write())
            {
                RefreshCaches();
            }

            ActivateIfStarted();
        }

        /// <param name="balance">The balance whose quest caches to refresh; the loaded one when left out. The game's balance load passes the one it just loaded, because nothing is loaded yet while it is being read.</param>
        internal static void RefreshCaches(GameBalance balance = null)
        {
            // While a batch is open the refresh is only noted, so registering n quests costs one
            // refresh instead of n.
            if (_batches > 0)
            {
                _refreshHeld = true;
                _heldBalance = balance ?? _heldBalance;
                return;
            }

            // With no balance named and none loaded, nothing is refreshed; the next load refreshes
            // the caches anyway.
            balance = balance ?? TaldatiaBalance.Loaded;
            if (balance != null)
            {
                TaldatiaBalance.RefreshQuestCaches(balance);
            }
        }

        /// <summary>Holds the quest cache refresh until the scope closes.</summary>
        internal static IDisposable Batch()
        {
            _batches++;
            return new TaldatiaUndo(() =>
            {
                // Only the closing of the outermost scope refreshes, and only if a refresh was
                // asked for in between.
                if (--_batches > 0 || !_refreshHeld)
                {
                    return;
                }

                GameBalance balance = _heldBalance;
                // The held state is cleared before refreshing, so a new batch opened by the
                // refresh starts from nothing.
                _refreshHeld = false;
                _heldBalance = null;
                RefreshCaches(balance);
            });
        }

        /// <summary>Turns the stage on if the quest has been started.</summary>
        internal void ActivateIfStarted()
        {
            if (Status == QuestStatus.InProgress)
            {
                Activate();
            }
        }

        /// <returns>True if the quest's hand-in phrase had to change, so the static caches are out of date.</returns>
        internal bool Write()
        {
            QuestFinishCheck check = _definition.finishCheck;
            string talkNpc = TalkNpcNow;
            TaldatiaWants wants = Needs;

            // A quest with a talk is finished by the player saying the line
            // named by its menu key, and by no trigger.
            string key = _quest.TalkOf == null ? "" : MenuKey;
            // Compared before being overwritten, so the result says whether the phrase moved.
            bool changed = check.phrase != key;
            // The trigger is always cleared; the quest ends through the phrase, the code or an
            // event.
            check.hasTrigger = false;
            check.phrase = key;
            // What the quest holds the player to, and its price too.
            check.phraseReqs =
                wants.ToRequirements(ReputationFor(wants, talkNpc))
                    .Concat(Cost.ToRequirements(null))
                    .ToList();

            // While the quest is running, it belongs to the NPC it is handed in
            // to; otherwise to its giver.
            _definition.wgoNpcId = Status == QuestStatus.InProgress ? talkNpc : GiverNow;
            // An icon read from the run replaces the fixed one only when it is not empty, so an
            // empty or failed read keeps the last icon.
            if (_quest.IconOf != null)
            {
                string icon = FromRun(_quest.IconOf, "icon");
                if (icon != null && icon.Length > 0)
                {
                    _definition.iconId = icon;
                }
            }

            // The reward the game shows for the quest.
            _definition.repVisualisationRes = RewardLine(talkNpc);
            return changed;
        }

        /// <summary>Runs the stage's start callback, once.</summary>
        private void Activate()
        {
            if (_active)
            {
                return;
            }

            _active = true;
            TaldatiaSafe.Run(_quest.WhenStarted, $"TaldatiaQuests|OnStart of quest '{Id}'");
        }

        /// <summary>Runs the stage's end callback, if it was started.</summary>
        internal void Deactivate()
        {
            if (!_active)
            {
                return;
            }

            _active = false;
            TaldatiaSafe.Run(_quest.WhenEnded, $"TaldatiaQuests|OnEnd of quest '{Id}'");
        }

        /// <summary>Starts the quest if it has not been started yet.</summary>
        internal bool Start(string reason)
        {
            // Only a quest not yet begun can be started, so starting twice, or starting a finished
            // quest, does nothing.
            if (Status is not (QuestStatus.NotStarted or QuestStatus.Available))
            {
                return false;
            }

            TaldatiaQuests.Start(Id);

            // The game can refuse the start, so the status is read again instead of trusting the
            // call.
            if (Status != QuestStatus.InProgress)
            {
                Log($"did not start ({reason}), the game kept it at {Status}.", warning: true);
                return false;
            }

            Log($"started ({reason}).");
            Apply();
            TaldatiaDialog.Refresh();
            return true;
        }

        /// <summary>
        /// Starts a stage that starts with the quest it continues, once it can
        /// be offered.
        /// </summary>
        internal void StartWithContinued()
        {
            // An unfinished cycle setup or an unmet parent keeps the stage waiting;
            // StartContinuedQuests brings it back later.
            if (_quest.StartsWithContinued && IsOfferable())
            {
                Start($"continues {_quest.Continued}");
            }
        }

        /// <summary>
        /// Starts a quest that has no offer, no start event and no quest it
        /// continues; any of those start it instead.
        /// </summary>
        internal void StartRolled()
        {
            if (_quest.OfferTalk == null && _quest.StartEvent == null && _quest.Continued == null)
            {
                Start("rolled");
            }
        }

        /// <summary>
        /// Takes the quest back to not started, if it has got that far. What it
        /// started is ended, and its state is written again.
        /// </summary>
        /// <returns>True if there was something to reset.</returns>
        internal bool Reset()
        {
            if (!TaldatiaQuests.ResetToAvailable(Id))
            {
                return false;
            }

            // The seen mark is cleared, so the next time the full lines play instead of the resume
            // line.
            TaldatiaDialog.ResetSeen(SeenKey);
            Log("was reset to not started.");

            // Its start callback is ended before the state is written again, so WhenEnded runs
            // before Apply works anything out.
            Deactivate();
            Apply();
            TaldatiaDialog.Refresh();
            return true;
        }

        /// <summary>
        /// Finishes the quest from the mod's code, with the same payout as the
        /// hand-in.
        /// </summary>
        /// <returns>True if it was running.</returns>
        internal bool Complete()
        {
            if (Status != QuestStatus.InProgress)
            {
                return false;
            }

            Log("completed by the mod's code.");
            return Finish(paidByAnswer: false);
        }

        /// <summary>
        /// Asks the quest's own ReadyWhen condition, and marks the quest ready
        /// when it is true. A condition that throws is never asked again.
        /// </summary>
        internal void CheckReadyWhen()
        {
            // A quest already marked is not asked again, so ReadyWhen can be polled often without
            // marking twice.
            if (_quest.ReadyCondition == null || _readyBroken
                || Status != QuestStatus.InProgress
                || TaldatiaQuests.IsMarked(Id))
            {
                return;
            }

            bool ready = false;
            if (!TaldatiaSafe.Run(
                () => ready = _quest.ReadyCondition(),
                $"TaldatiaQuestRuntime|Quest {Id} ReadyWhen"))
            {
                _readyBroken = true;
                return;
            }

            if (ready)
            {
                Ready();
            }
        }

        /// <summary>Marks the quest ready, if it is running and waits to be told so by code.</summary>
        internal bool Ready()
        {
            if (Status != QuestStatus.InProgress || TaldatiaQuests.IsMarked(Id))
            {
                return false;
            }

            // Only a quest that waits for code can be marked by code; an event or a condition
            // marks the others.
            if (!_quest.WaitsForCode)
            {
                Log("ignored MarkReady, since it does not wait for ReadyByCode.", warning: true);
                return false;
            }

            Log("is ready.");
            Marked();
            return true;
        }

        /// <summary>
        /// Gives the quest what its start event or its waited-for event asks,
        /// from the game's own global events.
        /// </summary>
        internal void OnGameEvent(GlobalEventsSystem.Event.Type type, string id)
        {
            // Before a start, only the start event counts; the waited-for event is only looked at
            // while the quest runs.
            if (Status is QuestStatus.NotStarted or QuestStatus.Available)
            {
                if (_quest.StartEvent != null && _quest.StartEvent.Matches(type, id) && IsOfferable())
                {
                    Start($"{type} {id}");
                }

                return;
            }

            if (Status == QuestStatus.InProgress)
            {
                if (_quest.WaitsForEvent != null
                    && _quest.WaitsForEvent.Matches(type, id)
                    && !TaldatiaQuests.IsMarked(Id))
                {
                    Log($"saw {_quest.WaitsForEvent}.");
                    Marked();
                }
            }
        }

        private void Marked()
        {
            TaldatiaQuests.Mark(Id);

            // With no talk in the quest, this is the last thing that was waited
            // for. A quest with a talk is finished by the player saying its line.
            if (_quest.TalkOf == null && IsReady())
            {
                Finish(paidByAnswer: false);
                return;
            }

            TaldatiaDialog.Refresh();
        }

        /// <summary>True if the quest is open to be offered: not begun, every quest that has to come first is already completed, and its offer condition, if it has one, is true.</summary>
        internal bool IsFree()
        {
            if (Status is not (QuestStatus.NotStarted or QuestStatus.Available)
                || _quest.Parents.Any(parent => TaldatiaQuests.StatusOf(parent) != QuestStatus.Completed))
            {
                return false;
            }

            // With no offer condition, a free quest can always be offered.
            return _quest.OfferCondition?.Invoke() ?? true;
        }

        /// <summary>
        /// True if the quest can be offered right now: free, and, for a quest
        /// whose cycle has a setup, once a run has been started.
        /// </summary>
        private bool IsOfferable() => (_cycle is not { HasSetup: true } || Run != null) && IsFree();

        /// <summary>True if the quest's goal has been met: not needed at all, or asked for and met.</summary>
        private bool IsReady() => !_quest.NeedsMark || TaldatiaQuests.IsMarked(Id);

        /// <summary>
        /// True if the quest's line can be said right now: started, its goal is
        /// reached, and what it needs and costs is met.
        /// </summary>
        private bool IsTalkReady()
        {
            if (Status != QuestStatus.InProgress || !IsReady())
            {
                return false;
            }

            TaldatiaWants wants = Needs;
            return wants.IsMet(ReputationFor(wants, TalkNpcNow)) && Cost.IsMet(null);
        }

        private string SeenKey => Id + "/talk";

        /// <summary>The line the player picks to hand the quest in, in the NPC's own menu.</summary>
        private string MenuKey => _quest.TalkOf.IsOnlyAccept ? _quest.TalkOf.AcceptKey : _quest.TalkOf.Opening?.Value ?? Id;

        /// <summary>The quest's answer in the NPC's own menu, offered only while the quest is running and ready.</summary>
        private TaldatiaAnswer MenuAnswer()
        {
            if (Status != QuestStatus.InProgress || !IsReady())
            {
                return null;
            }

            // The wants are put on the answer, so the game can show or lock it while they are
            // unmet.
            TaldatiaAnswer answer = _quest.TalkOf.IsOnlyAccept ? AcceptAnswer() : new TaldatiaAnswer(MenuKey);
            TaldatiaWants wants = Needs;
            wants.ApplyTo(answer, ReputationFor(wants, TalkNpcNow));
            return answer;
        }

        /// <summary>The NPC's offer, with the answers the player can give to it, and what comes next for each.</summary>
        private void Offer(TaldatiaConversation talk)
        {
            TaldatiaQuestOffer offer = _quest.OfferTalk;
            offer.Script.Replay(talk);

            // The accept answer carries what it asks for; if the quest then does
            // not start, that is given back.
            TaldatiaAnswer accept = new TaldatiaAnswer(offer.AcceptKey);
            TaldatiaWants wants = offer.AcceptWants;
            if (wants != null)
            {
                wants.ApplyTo(accept, ReputationFor(wants, GiverNow));
            }

            TaldatiaAnswer[] answers = offer.DeclineKey == null
                ? [accept]
                : [accept, new TaldatiaAnswer(offer.DeclineKey)];

            // Accept runs as the branch's condition; the accept lines only play if it returns
            // true, that is if the quest started.
            talk.Ask(answers).If(offer.AcceptKey, then => then.When(
                () => Accept(offer),
                started => offer.AcceptThen.Script.Replay(started)));

            if (offer.DeclineKey != null)
            {
                talk.If(offer.DeclineKey, then => offer.DeclineThen.Script.Replay(then));
            }
        }

        /// <summary>Starts the quest, and gives back what the accept answer just took if the game has not started it.</summary>
        private bool Accept(TaldatiaQuestOffer offer)
        {
            if (Start("accepted"))
            {
                return true;
            }

            // What the answer had already taken.
            TaldatiaWants wants = offer.AcceptWants;
            if (wants != null)
            {
                // The game may refuse the start after the answer has taken its price, so it is
                // given back.
                wants.Refund();
                Log("gave back what the accept answer took.");
            }

            return false;
        }

        /// <summary>The NPC's line, and an answer that hands the quest in.</summary>
        private void Talk(TaldatiaConversation talk)
        {
            // An NPC with a menu of its own opens that menu, where the quest is
            // one of the answers.
            if (TaldatiaDialog.HasOwnMenu(talk.Npc))
            {
                talk.ThenOpenMenu();
                return;
            }

            PlayLines(talk, skipOpening: false);
            Answer(talk);
        }

        /// <summary>The same line, said from the player's own menu.</summary>
        private void MenuPicked(TaldatiaConversation talk)
        {
            if (_quest.TalkOf!.IsOnlyAccept)
            {
                AcceptBranch(talk);
                return;
            }

            PlayLines(talk, skipOpening: true);
            Answer(talk);
        }

        /// <summary>Says the quest's lines the first time, and on later times its resume line, after the opening one if that is not skipped.</summary>
        private void PlayLines(TaldatiaConversation talk, bool skipOpening)
        {
            TaldatiaQuestTalk script = _quest.TalkOf!;
            // With an opening line, the script's first step is that line, so skipping it starts
            // the replay at 1.
            int start = script.Opening == null ? 0 : 1;

            // On later visits only the resume line is said, once the player has seen the full
            // lines.
            if (script.ResumeKey != null && TaldatiaDialog.HasSeen(SeenKey))
            {
                if (start == 1 && !skipOpening)
                {
                    talk.PlayerSay(script.Opening!.Value);
                }

                talk.Say(script.ResumeKey);
                return;
            }

            script.Script.Replay(talk, skipOpening ? start : 0);

            if (script.ResumeKey != null)
            {
                // The seen mark is a step at the end of the talk, so a talk broken off early plays
                // the full lines again.
                talk.Do(() => TaldatiaDialog.MarkSeen(SeenKey));
            }
        }

        /// <summary>Either an answer that hands the quest in, or nothing asked at all.</summary>
        private void Answer(TaldatiaConversation talk)
        {
            TaldatiaQuestTalk script = _quest.TalkOf!;
            if (script.AcceptKey == null)
            {
                talk.Do(() =>
                {
                    // A quest that is no longer running at this step, for example finished by code
                    // in between, ends nothing.
                    if (!Finish(paidByAnswer: false, inTalk: true))
                    {
                        return;
                    }

                    talk.OnEnded(RunDone);
                });
                return;
            }

            TaldatiaAnswer accept = AcceptAnswer();

            // The payout happens in the accept branch's first step, see
            // AcceptBranch.
            TaldatiaAnswer[] answers = script.DeclineKey == null
                ? [accept]
                : [accept, new TaldatiaAnswer(script.DeclineKey)];

            talk.Ask(answers).If(accept.Key, AcceptBranch);

            if (script.DeclineKey != null)
            {
                talk.If(script.DeclineKey, then => script.DeclineThen.Script.Replay(then));
            }
        }

        /// <summary>The quest's accept answer: the cost and the gift, if the quest has any of either.</summary>
        private TaldatiaAnswer AcceptAnswer()
        {
            TaldatiaAnswer answer = new TaldatiaAnswer(_quest.TalkOf!.AcceptKey);
            Cost.ApplyTo(answer, null);
            Rewards.ApplyTo(answer, TaldatiaNpcs.ReputationOf(TalkNpcNow));
            return answer;
        }

        /// <summary>
        /// Finishes the quest in the branch's first step, then plays the
        /// accept lines; the story ends with the talk.
        /// </summary>
        private void AcceptBranch(TaldatiaConversation then)
        {
            // The payout is the branch's first step, so it is done before the accept lines are
            // said.
            then.Do(() =>
            {
                if (!Finish(paidByAnswer: true))
                {
                    return;
                }

                then.OnEnded(RunDone);
            });

            _quest.TalkOf!.AcceptThen.Script.Replay(then);
        }

        /// <summary>Hands the quest in: pays out, completes it, says the quest's closing lines if it has any, and starts the next stage.</summary>
        /// <param name="paidByAnswer">True if the answer's own parts did the payout and the cost, so only the reputation is left to give out.</param>
        /// <param name="inTalk">True if the quest is finished inside a talk, whose end closes the quest's story.</param>
        private bool Finish(bool paidByAnswer, bool inTalk = false)
        {
            if (Status != QuestStatus.InProgress)
            {
                return false;
            }

            // Any reputation a payout gives goes to the relationship of the NPC
            // the quest is handed in to, read before the quest moves on.
            string reputation = TaldatiaNpcs.ReputationOf(TalkNpcNow);
            if (paidByAnswer)
            {
                // The answer has already taken the cost and given the items and money, so only the
                // reputation is left to pay here.
                Rewards.PayReputation(reputation);
            }
            else
            {
                Rewards.PayAll(reputation);
            }

            Log("completed.");
            // The quest is completed before Apply, so the state written and the NPC chosen are
            // those of a completed quest.
            TaldatiaQuests.Complete(Id);

            Deactivate();
            Apply();
            TaldatiaDialog.Refresh();

            // Finished inside a talk, that talk's end closes the story.
            if (paidByAnswer || inTalk)
            {
                StartNextStage();
                return true;
            }

            if (_quest.ThenLines == null)
            {
                // With no closing lines the story ends now; RunDone comes before the next stage so
                // the cycle takes the step first.
                RunDone();
                StartNextStage();
                return true;
            }

            if (!TaldatiaDialog.PlayLines(GiverNow, Id + "_done",
                    talk =>
                    {
                        // The end is hooked up before the lines are replayed, so the talk's end
                        // runs RunDone.
                        talk.OnEnded(RunDone);
                        _quest.ThenLines.Script.Replay(talk);
                    }))
            {
                // The closing lines could not be played, so no talk ends the
                // story; it is ended here instead.
                RunDone();
            }

            StartNextStage();
            return true;
        }

        /// <summary>
        /// Starts every quest that continues one that has just been completed.
        /// </summary>
        private static void StartNextStage() => TaldatiaQuests.StartContinuedQuests();

        /// <summary>Runs once when this stage's story has ended.</summary>
        private void RunDone()
        {
            TaldatiaSafe.Run(_quest.WhenDone, $"TaldatiaQuests|OnDone of quest '{Id}'");

            // The cycle takes the step even when the done callback throws.
            if (_cycle != null)
            {
                TaldatiaSafe.Run(() => _cycle.StepDone(this),
                    $"TaldatiaQuests|Ending the run of quest '{_cycle.Id}'");
            }
        }

        private GameRes RewardLine(string talkNpc)
        {
            GameRes reward = new GameRes();

            TaldatiaRewards rewards = Rewards;
            if (rewards.MoneyTotal > 0)
            {
                reward.Add("money", rewards.MoneyTotal);
            }

            // An empty NPC or no reputation to give means the reward shows only money.
            if (rewards.ReputationTotal == 0 || talkNpc.Length == 0)
            {
                return reward;
            }

            // A gift of reputation needs a relationship to be with. An NPC
            // without one is a mistake by the mod using this quest; it is
            // reported once, and that reward is skipped.
            string reputation = TaldatiaNpcs.ReputationOf(talkNpc);
            if (reputation != null)
            {
                reward.Add(reputation, rewards.ReputationTotal);
            }
            else if (_warned.Add("reward " + talkNpc))
            {
                Log($"gives reputation with {talkNpc}, who has none in the game, so that reward is skipped.", warning: true);
            }

            return reward;
        }

        /// <summary>The relationship a reputation need is held with, when the quest wants one and the NPC has one; null otherwise, so that need is skipped.</summary>
        private string ReputationFor(TaldatiaWants wants, string npc)
        {
            // An empty NPC name is not looked up, so a giver still unknown from its run gives no
            // warning.
            if (!wants.WantsReputation || npc.Length == 0)
            {
                return null;
            }

            string reputation = TaldatiaNpcs.ReputationOf(npc);
            if (reputation == null && _warned.Add("want " + npc))
            {
                Log($"needs reputation with {npc}, who has none in the game, so that need is skipped.", warning: true);
            }

            return reputation;
        }

        private string FromRun(Func<TaldatiaQuestRun, string> read, string what)
        {
            TaldatiaQuestRun run = Run;
            if (run == null)
            {
                // No run yet, a read that throws and a null read all come back as "", never null,
                // so callers can check Length.
                return "";
            }

            string value = "";
            if (!TaldatiaSafe.Run(() => value = read(run),
                    $"TaldatiaQuests|Reading the {what} of quest '{Id}' from its run"))
            {
                return "";
            }

            return value ?? "";
        }

        private void Log(string message, bool warning = false)
        {
            string text = $"TaldatiaQuests|Quest '{Id}' {message}";

            if (warning)
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(text);
            }
            else
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogInfo(text);
            }
        }
    }
}
