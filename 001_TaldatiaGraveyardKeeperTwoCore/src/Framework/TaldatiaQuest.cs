using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// A quest the mod made. Read it to see where it has got to. The builder that makes one is
/// <see cref="TaldatiaQuestBuilder"/>, for <c>Quests.Add</c>.
/// </summary>
/// <remarks>Reading it goes to the save each time, so don't keep the answer.</remarks>
public sealed class TaldatiaQuest
{
    /// <summary>
    /// One runtime per part, in order. The first part's id is the quest's id and the last part's id
    /// is EndId, so the list must never be empty.
    /// </summary>
    private readonly IReadOnlyList<TaldatiaQuestRuntime> _steps;
    private readonly IReadOnlyList<string> _stageNames;
    /// <summary>
    /// When false, every public member answers null or false and changes nothing.
    /// </summary>
    private readonly bool _added;
    private readonly TaldatiaQuestCycle _cycle;

    internal TaldatiaQuest(
        IReadOnlyList<TaldatiaQuestRuntime> steps,
        IReadOnlyList<string> stageNames,
        bool added = true,
        TaldatiaQuestCycle cycle = null,
        bool repeats = false)
    {
        _steps = steps;
        _stageNames = stageNames;
        _added = added;
        _cycle = cycle;
        Repeats = repeats;
    }

    /// <summary>True when the quest is repeatable.</summary>
    internal bool Repeats { get; }

    /// <summary>The run this quest is on right now. Null when it isn't on one, or has no <c>Setup</c>.</summary>
    public TaldatiaQuestRun CurrentRun => _added ? _cycle?.Run : null;

    /// <summary>
    /// Ends the run on this quest and rolls a new one.
    /// </summary>
    /// <returns>False when the quest wasn't added by this mod.</returns>
    /// <exception cref="InvalidOperationException">The quest has no <c>Setup</c> to roll.</exception>
    public bool NewRun()
    {
        // The Setup check comes before the _added check, so a quest without a Setup throws here
        // even when it wasn't added by this mod.
        if (_cycle is not { HasSetup: true }) {
            throw new InvalidOperationException($"Quest {Id} has no Setup, so there is nothing to roll.");
        }

        return _added && _cycle.Roll();
    }

    /// <summary>
    /// Ends the run on this quest and leaves it on no run.
    /// </summary>
    /// <returns>
    /// True when there was a run to cancel, false otherwise, including when the quest wasn't
    /// added by this mod.
    /// </returns>
    public bool Cancel()
    {
        return _added && _cycle != null && _cycle.Cancel("by the mod's code");
    }

    /// <summary>The quest's id.</summary>
    public string Id => _steps[0].Id;

    /// <summary>Where the quest stands, or null if it wasn't added by this mod.</summary>
    public QuestStatus? Status
    {
        get {
            if (!_added) {
                return null;
            }

            // Builds the status of every part, then lets Read turn them into one answer for the
            // whole quest.
            var steps = new List<QuestStatus?>();
            steps.AddRange(_steps.Select(step => step.Status));
            return Read(steps).Item1;
        }
    }

    /// <summary>
    /// The part of the quest the player is on, by the name given to <c>AddStage</c>, or null
    /// for a quest without parts.
    /// </summary>
    public string Stage
    {
        get {
            if (!_added || _stageNames.Count == 0) {
                return null;
            }

            var steps = new List<QuestStatus?>();
            steps.AddRange(_steps.Select(step => step.Status));
            var part = Read(steps).Item2;
            // Read gives -1 when the quest is done or no part has started yet, and Stage is then
            // null.
            return part < 0 ? null : _stageNames[part];
        }
    }

    /// <summary>The id of the part the quest ends on, which is what comes after it is done.</summary>
    internal string EndId
    {
        get
        {
            var steps = _steps;
            // Later quests hook onto the last part's id, so they wait for the whole quest rather
            // than its first part.
            return steps[steps.Count - 1].Id;
        }
    }

    // The part the player is on, which is the one in progress.
    private TaldatiaQuestRuntime Current
    {
        get
        {
            if (!_added) {
                return null;
            }

            // Only the first part in progress counts. Parts before it are done and parts after it
            // haven't started.
            foreach (var step in _steps) {
                if (step.Status == QuestStatus.InProgress) {
                    return step;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Where the quest stands, and which part that is. The quest is done when its last part
    /// is; otherwise it is on the first part in progress, or the part after the last one done.
    /// </summary>
    internal static (QuestStatus? Status, int Part) Read(IReadOnlyList<QuestStatus?> steps)
    {
        // A finished last part wins over everything else. For example, [Completed, Completed,
        // Completed] gives (Completed, -1).
        if (steps[steps.Count - 1] == QuestStatus.Completed) {
            return (QuestStatus.Completed, -1);
        }

        // For example, [Completed, InProgress, null] gives (InProgress, 1).
        for (var index = 0; index < steps.Count; index++) {
            if (steps[index] == QuestStatus.InProgress) {
                return (QuestStatus.InProgress, index);
            }
        }

        // This starts one before the end, because a completed last part was already handled above.
        // For example, [Completed, null, null] gives (InProgress, 1), the part after the last one
        // done.
        for (var index = steps.Count - 2; index >= 0; index--) {
            if (steps[index] == QuestStatus.Completed) {
                return (QuestStatus.InProgress, index + 1);
            }
        }

        // Nothing is started or done, so the first part's own status stands for the quest, with no
        // part.
        return (steps[0], -1);
    }

    /// <summary>
    /// Starts the quest if it hasn't been.
    /// </summary>
    /// <returns>
    /// True when this started it, false when it was already started, or wasn't added by this mod.
    /// </returns>
    public bool Start()
    {
        // Only the first part is started here. The later parts follow on because each one
        // continues the part before it.
        return _added && _steps[0].Start("code");
    }

    /// <summary>
    /// Takes the whole quest back to before it was started, resetting every part from the
    /// last to the first.
    /// </summary>
    /// <returns>True when any part changed, false otherwise or when the quest wasn't added by this mod.</returns>
    public bool Reset()
    {
        if (!_added) {
            return false;
        }

        var changed = false;
        // The loop goes from the last part to the first. It uses |= rather than ||, so every part
        // is reset even after one has reported a change.
        for (var index = _steps.Count - 1; index >= 0; index--) {
            changed |= _steps[index].Reset();
        }

        return changed;
    }

    /// <summary>Marks the part currently in progress as ready.</summary>
    /// <returns>
    /// True when this marked the part, false when no part is in progress, or the quest
    /// wasn't added by this mod.
    /// </returns>
    public bool MarkReady() => Current?.Ready() == true;

    /// <inheritdoc cref="MarkReady()"/>
    /// <param name="stage">
    /// The part to mark, by the name given to <c>AddStage</c>; nothing happens when the quest
    /// is on another part.
    /// </param>
    public bool MarkReady(string stage)
    {
        // When the quest wasn't added, Current is null, so this returns false without reading
        // Stage.
        var current = Current;
        // The name must match exactly. A quest without stages has a null Stage, so it only matches
        // a null name.
        return current != null && Stage == stage && current.Ready();
    }

    /// <summary>
    /// Finishes the part currently in progress.
    /// </summary>
    /// <returns>
    /// True when this finished the part, false when no part is in progress, or the quest
    /// wasn't added by this mod.
    /// </returns>
    public bool Complete() => Current?.Complete() == true;
}
