using System;
using System.Collections.Generic;
using System.Linq;
using LazyBearTechnology;
using Taldatia.GraveyardKeeperTwo.Core;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// One repeatable quest. Holds the shared texts, rolls runs, and resets the steps.
    /// Owns the story mechanics that every repeatable quest needs.
    /// </summary>
    internal sealed class TaldatiaQuestCycle
    {
        private readonly TaldatiaQuestBuilder _quest;
        private readonly List<string> _keys;
        private readonly List<TaldatiaQuestRuntime> _steps = new List<TaldatiaQuestRuntime>();
        private TaldatiaQuestRun _run;

        internal TaldatiaQuestCycle(TaldatiaQuestBuilder quest)
        {
            _quest = quest;
            // Only quests with a Setup get their text keys collected; without one the keys stay
            // empty, so Register fills no texts and RewriteTexts rewrites nothing.
            _keys = quest.SetupOf == null
                ? new List<String>()
                : quest.Steps.SelectMany(step => step.Texts.Keys).Distinct().ToList();
        }

        internal string Id => _quest.Id;
        internal bool HasSetup => _quest.SetupOf != null;
        /// <summary>
        /// False while no steps are set, so a cycle before Use never counts as finished.
        /// </summary>
        internal bool IsFinished => _steps.Count > 0 && _steps[_steps.Count - 1].Status == QuestStatus.Completed;

        /// <summary>The run picked for this save, or null while none is rolled.</summary>
        internal TaldatiaQuestRun Run
        {
            get
            {
                // The run data lives in the save, so each read checks it again; the wrapper is
                // rebuilt only when the stored data object changes, and dropped when the data is
                // gone.
                TaldatiaQuestRunData data = TaldatiaQuests.RunOf(Id);
                if (data == null) { _run = null; return null; }
                if (_run?.Data != data) { _run = new TaldatiaQuestRun(data); }
                return _run;
            }
        }

        /// <summary>The steps of this quest, in order.</summary>
        internal void Use(IEnumerable<TaldatiaQuestRuntime> steps) => _steps.AddRange(steps);

        /// <summary>Registers the texts and the runs of this quest.</summary>
        internal IDisposable Register()
        {
            // With no keys nothing is hooked into the locale, and the undo does nothing.
            IDisposable fill = _keys.Count == 0 ? TaldatiaUndo.None : TaldatiaLocale.Fill(_keys, Fill);
            IDisposable tracked = TaldatiaQuests.Track(this);
            // When registering during a game, the save is already loaded, so the start-of-game
            // restore is done here right away.
            if (TaldatiaGame.IsInGame)
            {
                TaldatiaSafe.Run(OnGameStarted, "TaldatiaQuests|Setting up the run of quest '" + Id + "' for the save");
            }
            // Undoes in reverse order: tracking ends before the text fill is removed.
            return new TaldatiaUndo(() => { tracked.Dispose(); fill.Dispose(); });
        }

        /// <summary>Picks and rolls a run, when there is none and the first step is free.</summary>
        internal bool Roll()
        {
            Func<TaldatiaQuestRun, Boolean> setup = _quest.SetupOf;
            if (setup == null) { throw new InvalidOperationException("Quest " + Id + " has no Setup, so there is nothing to roll."); }
            if (!TaldatiaGame.IsInGame) { return false; }
            if (Run != null) { Log("did not roll, since a run is still going."); return false; }
            // Assumes Use gave at least one step; with none, indexing the first step throws.
            if (!_steps[0].IsFree())
            {
                Log("did not roll, since it is " + _steps[0].Status + " or its OfferAfter and OfferWhen don't allow it yet.");
                return false;
            }

            var data = new TaldatiaQuestRunData { Day = TaldatiaClock.Day };
            bool made = false;
            // A Setup that throws is logged by TaldatiaSafe and counts as no roll, and nothing is
            // stored for the save.
            if (!TaldatiaSafe.Run(() => made = setup(new TaldatiaQuestRun(data)), "TaldatiaQuests|Setup of quest '" + Id + "'"))
            {
                return false;
            }
            if (!made) { Log("did not roll, since its Setup found nothing to use."); return false; }

            // Only warns, and only for characters some step text actually shows as a placeholder.
            foreach (var pair in data.Npcs.Where(pair => IsShown(pair.Key) && !LLBase.HasL(pair.Value)))
            {
                TaldatiaCorePlugin.Logger.LogWarning("TaldatiaQuests|Quest '" + Id + "' shows {" + pair.Key + "}, but " + pair.Value + " has no name in the game, so the text shows the id.");
            }

            // The run is saved before Changed, so the texts rewritten there already read the new
            // run.
            TaldatiaQuests.SetRun(Id, data);
            Log("rolled a run with " + Describe(data) + ".");
            Changed();
            // The first step starts only after the texts and steps are written for the new run.
            _steps[0].StartRolled();
            return true;
        }

        /// <summary>Ends a run the player has not finished, before it starts over.</summary>
        internal bool Cancel(string reason)
        {
            if (!TaldatiaGame.IsInGame || _steps[_steps.Count - 1].Status == QuestStatus.Completed) { return false; }
            // Nothing to cancel when there is neither a run nor an active step.
            if (Run == null && !_steps.Exists(step => step.Status == QuestStatus.InProgress)) { return false; }
            Log("was canceled (" + reason + ").");
            Action<TaldatiaQuestRun> canceled = _quest.WhenCanceled;
            if (canceled != null)
            {
                // The callback gets the run as it was before it is cleared below; it is null if
                // the run data is already gone.
                TaldatiaQuestRun run = Run;
                TaldatiaSafe.Run(() => canceled(run), "TaldatiaQuests|OnCancel of quest '" + Id + "'");
            }
            // The run, the step resets and the rewrite happen in one batch, so no step is seen in
            // a half-reset state.
            using (TaldatiaQuestRuntime.Batch())
            {
                TaldatiaQuests.SetRun(Id, null);
                ResetSteps();
                Changed();
            }
            return true;
        }

        /// <summary>Starts the quest over, when its last step ended.</summary>
        internal void StepDone(TaldatiaQuestRuntime step)
        {
            // Only the last step ends the quest, and only repeating quests start over.
            if (!ReferenceEquals(step, _steps[_steps.Count - 1]) || !_quest.Repeats) { return; }
            Log("is done and starts over.");
            using (TaldatiaQuestRuntime.Batch())
            {
                TaldatiaQuests.SetRun(Id, null);
                ResetSteps();
                Changed();
            }
        }

        /// <summary>Finishes the setup once the player is in the game.</summary>
        internal void OnGameStarted()
        {
            if (Restore()) { Changed(); }
        }

        /// <summary>
        /// Brings the steps back in line with their run data. False, when the run is gone and
        /// the player is having the quest, so the run was canceled.
        /// </summary>
        internal bool Restore()
        {
            // A repeating quest saved after its last step ended is reset here, so the next roll
            // can start it again.
            if (_quest.Repeats && _steps[_steps.Count - 1].Status == QuestStatus.Completed)
            {
                TaldatiaQuests.SetRun(Id, null);
                ResetSteps();
            }
            // An active step with no run data means the save lost the chosen setup; the texts
            // could not be filled, so the run is canceled.
            if (HasSetup && Run == null && _steps.Exists(step => step.Status == QuestStatus.InProgress))
            {
                Cancel("its run data is missing from the Taldatia save file");
                return false;
            }
            return true;
        }

        /// <summary>Renews the player-facing names, because they come from the locale.</summary>
        internal void RewriteTexts() => TaldatiaLocale.Rewrite(_keys);

        /// <summary>Ends a run that has been going for too long.</summary>
        internal void OnNewDay()
        {
            if (_quest.ExpireDays <= 0) { return; }
            TaldatiaQuestRun run = Run;
            // Counts whole days since the roll: rolled on day 10 with ExpireDays 3, it is canceled
            // on day 13.
            if (run != null && TaldatiaClock.Day - run.Day >= _quest.ExpireDays)
            {
                Cancel("ran out after " + _quest.ExpireDays + " days");
            }
        }

        private void ResetSteps()
        {
            using (TaldatiaQuestRuntime.Batch())
            {
                // Resets from the last step back to the first.
                for (int i = _steps.Count - 1; i >= 0; i--) { _steps[i].Reset(); }
            }
        }

        private void Changed()
        {
            RewriteTexts();
            bool written = false;
            foreach (TaldatiaQuestRuntime step in _steps) { written |= step.Write(); }
            // Caches are refreshed only once, and only if some step wrote something.
            if (written) { TaldatiaQuestRuntime.RefreshCaches(null); }
            foreach (TaldatiaQuestRuntime step in _steps) { step.ActivateIfStarted(); }
            TaldatiaDialog.Refresh();
        }

        private bool IsShown(string name) => _quest.Steps.Exists(
            step => step.Texts.Values.Any(text => text.Contains("{" + name + "}")));

        private string Fill(string text)
        {
            TaldatiaQuestRun run = Run;
            // Unknown placeholders keep their braces as they were, and without a run the text is
            // left unchanged.
            return run == null ? text : TaldatiaQuestBuilder.Placeholder.Replace(
                text, match => run.Shown(match.Groups[1].Value) ?? match.Value);
        }

        private static string Describe(TaldatiaQuestRunData data) => string.Join(", ", data.Npcs
            .Select(pair => pair.Key + " " + pair.Value)
            .Concat(data.Items.Select(pair => pair.Key + " " + pair.Value))
            .Concat(data.Numbers.Select(pair => pair.Key + " " + pair.Value))
            .Concat(data.Texts.Select(pair => pair.Key + " " + pair.Value)));

        private void Log(string message) => TaldatiaCorePlugin.Logger.LogInfo(
            "TaldatiaQuests|Quest '" + Id + "' " + message);
    }
}
