using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>Describes a quest in <c>Quests.Add</c>.</summary>
public sealed class TaldatiaQuestBuilder
{
    /// <summary>
    /// The quest's name is kept in Texts under the quest's own id as its key.
    /// </summary>
    internal TaldatiaQuestBuilder(string id, string npcId, string name) : this(id, npcId, new Dictionary<string, string>())
    {
        Texts[id] = name;
    }

    private bool _descriptionInFile;
    private string _done;
    internal string IconId { get; set; } = "";

    internal List<string> Parents { get; } = new();

    internal TaldatiaWants NeedsOf { get; } = new();
    internal TaldatiaWants CostOf { get; } = new();

    internal TaldatiaRewards RewardsOf { get; } = new();

    internal string TalkNpc { get; private set; } = "";
    internal List<TaldatiaExpression> StartExpressions { get; } = new();
    internal List<TaldatiaExpression> DoneExpressions { get; } = new();

    // The parts the quest is split into, in order, for `AddStage`.
    private readonly List<(string Name, string Description, Action<TaldatiaQuestStage> Stage)> _stages = new();
    internal List<TaldatiaQuestBuilder> Steps { get; } = new();
    internal List<string> StageNames { get; } = new();

    // What `Needs`, `Cost` and `Reward` were given, in the order they were called, to be run
    // again for a run.
    private readonly List<Action<TaldatiaNeeds, TaldatiaQuestRun>> _needs = new();
    private readonly List<Action<TaldatiaCost, TaldatiaQuestRun>> _costs = new();
    private readonly List<Action<TaldatiaRewards, TaldatiaQuestRun>> _rewards = new();

    private string _description = "";

    /// <summary>
    /// The texts dictionary is taken as given, not copied, so a builder made with this constructor
    /// shares the dictionary passed in and writes its keys into it.
    /// </summary>
    private TaldatiaQuestBuilder(string id, string npcId, Dictionary<string, string> texts)
    {
        if (string.IsNullOrEmpty(id)) {
            throw new ArgumentException("A quest needs an id.");
        }

        Id = id;
        GiverId = npcId ?? "";
        Texts = texts;
    }

    internal string Id { get; }
    internal string GiverId { get; private set; }
    internal Func<TaldatiaQuestRun, string> GiverOf { get; private set; }
    internal Func<TaldatiaQuestRun, string> TalkNpcOf { get; private set; }
    internal Func<TaldatiaQuestRun, string> IconOf { get; private set; }
    internal Func<TaldatiaQuestRun, bool> SetupOf { get; private set; }
    internal bool Repeats { get; private set; }
    internal Func<bool> OfferMarkerWhen { get; private set; }
    internal Func<bool> HandInMarkerWhen { get; private set; }
    internal int ExpireDays { get; private set; }
    internal Action<TaldatiaQuestRun> WhenCanceled { get; private set; }
    internal bool HasRunNeeds { get; private set; }
    internal bool HasRunCost { get; private set; }
    internal bool HasRunRewards { get; private set; }
    internal Dictionary<string, string> Texts { get; }
    /// <summary>
    /// A placeholder starts with a lowercase letter, followed by lowercase letters, digits or
    /// underscores, for example {item_count}. Group 1 holds the name without the braces.
    /// </summary>
    internal static readonly Regex Placeholder = new(@"\{([a-z][a-z0-9_]*)\}");

    internal int RingPhase { get; private set; }

    internal string Continued { get; set; }
    internal Func<bool> OfferCondition { get; set; }
    internal TaldatiaQuestOffer OfferTalk { get; set; }
    internal TaldatiaQuestEvent StartEvent { get; set; }

    internal bool WaitsForCode { get; private set; }
    internal TaldatiaQuestEvent WaitsForEvent { get; private set; }
    internal Func<bool> ReadyCondition { get; private set; }

    internal TaldatiaQuestTalk TalkOf { get; private set; }
    internal TaldatiaLines ThenLines { get; private set; }
    internal Action WhenDone { get; private set; }
    internal Action WhenStarted { get; private set; }
    internal Action WhenEnded { get; private set; }

    /// <summary>
    /// True when the part is finished by code or by an event rather than by a talk.
    /// </summary>
    internal bool NeedsMark => WaitsForCode || WaitsForEvent != null;
    /// <summary>
    /// A quest that continues another and has neither an offer talk nor a start event starts as
    /// soon as the quest it continues ends.
    /// </summary>
    internal bool StartsWithContinued => Continued != null && OfferTalk == null && StartEvent == null;

    /// <summary>The item shown next to the quest's name in the journal.</summary>
    /// <param name="iconId">An item's id.</param>
    public TaldatiaQuestBuilder Icon(string iconId)
    {
        IconId = iconId;
        return this;
    }

    /// <summary>
    /// The item shown next to the quest's name, read from the run; only for a quest
    /// with a <see cref="Setup"/>.
    /// </summary>
    public TaldatiaQuestBuilder Icon(Func<TaldatiaQuestRun, string> iconId)
    {
        IconOf = iconId;
        return this;
    }

    /// <summary>
    /// Controls when the markers above the NPCs say the quest is theirs.
    /// </summary>
    /// <param name="offer">When the player can start it. Defaults to always.</param>
    /// <param name="handIn">When the player can finish it. Defaults to always.</param>
    public TaldatiaQuestBuilder Marker(Func<bool> offer = null, Func<bool> handIn = null)
    {
        // Calling Marker with no arguments sets both conditions to always. Never calling it leaves
        // both null.
        OfferMarkerWhen = offer ?? (() => true);
        HandInMarkerWhen = handIn ?? (() => true);
        return this;
    }

    /// <summary>
    /// Puts the quest in one of the game's five rings.
    /// </summary>
    /// <param name="phase">1 to 5.</param>
    public TaldatiaQuestBuilder Phase(int phase)
    {
        // For example, 0 or 6 throws here.
        if (phase is < 1 or > 5) {
            throw new ArgumentOutOfRangeException(nameof(phase),
                $"Quest {Id} has phase {phase}, but the game only has rings 1 to 5.");
        }

        RingPhase = phase;
        return this;
    }

    /// <summary>
    /// The journal text for this quest while it is open. {placeholders} are filled by
    /// <c>Setup</c>.
    /// </summary>
    public TaldatiaQuestBuilder Description(string text)
    {
        _description = text;
        _descriptionInFile = false;
        return this;
    }

    /// <summary>
    /// The journal text is <c>quest_open_{id}_d</c> from the mod's locale file, rather
    /// than set here.
    /// </summary>
    public TaldatiaQuestBuilder Description()
    {
        _descriptionInFile = true;
        return this;
    }

    /// <summary>
    /// The journal text once the quest is done, instead of repeating <c>Description</c>.
    /// Its text key is <c>quest_closed_{id}_d</c>.
    /// </summary>
    public TaldatiaQuestBuilder DoneDescription(string text)
    {
        _done = text;
        return this;
    }

    /// <summary>
    /// Offers this quest only once another one is done.
    /// </summary>
    public TaldatiaQuestBuilder OfferAfter(TaldatiaQuest quest)
    {
        // A repeatable quest never stays done, so a quest waiting on it would never be offered.
        if (quest.Repeats) {
            throw new ArgumentException($"Quest {Id} comes after {quest.Id}, which is repeatable and so never stays done.");
        }

        return OfferAfter(quest.EndId);
    }

    /// <summary>
    /// Same as <see cref="OfferAfter(TaldatiaQuest)"/>, with the id instead of the quest, for a
    /// quest the game made or that this mod didn't add.
    /// </summary>
    public TaldatiaQuestBuilder OfferAfter(string questId)
    {
        Parents.Add(questId);
        return this;
    }

    /// <summary>
    /// Makes this quest follow on from where another one ends.
    /// </summary>
    public TaldatiaQuestBuilder ContinuesFrom(TaldatiaQuest quest)
    {
        if (quest.Repeats) {
            throw new ArgumentException($"Quest {Id} continues {quest.Id}, which is repeatable. Put the next part in a stage instead.");
        }

        return ContinuesId(quest.EndId);
    }

    // By id, for the stages `Finish` chains together.
    internal TaldatiaQuestBuilder ContinuesId(string questId)
    {
        // A part can continue only one quest. Finish also calls this for each stage after the
        // first.
        if (Continued != null) {
            throw new InvalidOperationException($"Quest {Id} continues two quests.");
        }

        Continued = questId;
        // The quest this one continues is kept first among the parents.
        Parents.Insert(0, questId);
        return this;
    }

    /// <summary>Offers the quest only while this holds.</summary>
    public TaldatiaQuestBuilder OfferWhen(Func<bool> condition)
    {
        OfferCondition = condition;
        return this;
    }

    /// <summary>Same as <see cref="OfferWhen(Func{bool})"/>, with the condition written as an expression.</summary>
    public TaldatiaQuestBuilder OfferWhenExpression(string expression)
    {
        var parsed = new TaldatiaExpression(expression);
        return OfferWhen(parsed.IsTrue);
    }

    /// <summary>The talk in which the NPC offers the quest.</summary>
    public TaldatiaQuestBuilder Offer(Action<TaldatiaQuestOffer> talk)
    {
        if (OfferTalk != null) {
            throw new InvalidOperationException($"Quest {Id} has two Offer conversations.");
        }

        // The offer talk writes its keys into this quest's shared Texts.
        OfferTalk = new TaldatiaQuestOffer(Id, Texts);
        talk(OfferTalk);
        return this;
    }

    /// <summary>Starts the quest once this happens in the game.</summary>
    public TaldatiaQuestBuilder StartsOn(TaldatiaQuestEvent gameEvent)
    {
        StartEvent = gameEvent;
        return this;
    }

    /// <summary>The NPC the player talks to for this part. Defaults to the giver.</summary>
    public TaldatiaQuestBuilder TalksWith(string npcId)
    {
        TalkNpc = npcId;
        return this;
    }

    /// <summary>
    /// The NPC the player talks to for this part, read from the run; only for a quest with a
    /// <see cref="Setup"/>.
    /// </summary>
    public TaldatiaQuestBuilder TalksWith(Func<TaldatiaQuestRun, string> npcId)
    {
        TalkNpcOf = npcId;
        return this;
    }

    /// <summary>
    /// The NPC who gives the quest, read from the run; only for a quest with a
    /// <see cref="Setup"/>.
    /// </summary>
    public TaldatiaQuestBuilder Giver(Func<TaldatiaQuestRun, string> npcId)
    {
        GiverOf = npcId;
        return this;
    }

    /// <summary>
    /// The NPC who gives the quest.
    /// </summary>
    public TaldatiaQuestBuilder Giver(string npcId)
    {
        GiverId = npcId;
        return this;
    }

    /// <summary>
    /// Makes the quest repeatable. It then never stays done, so no quest can come after it
    /// or continue from it.
    /// </summary>
    public TaldatiaQuestBuilder Repeatable()
    {
        Repeats = true;
        return this;
    }

    /// <summary>
    /// Fills a run of the quest.
    /// </summary>
    /// <param name="setup">
    /// Given the run, which <c>Needs</c>, <c>Cost</c>, <c>Reward</c> and the {placeholders}
    /// in the texts are then worked out from.
    /// </param>
    public TaldatiaQuestBuilder Setup(Func<TaldatiaQuestRun, bool> setup)
    {
        SetupOf = setup;
        return this;
    }

    /// <summary>
    /// Gives a run of the quest this many days before it expires; only for a quest with a
    /// <see cref="Setup"/>.
    /// </summary>
    /// <param name="days">At least 1.</param>
    public TaldatiaQuestBuilder ExpiresAfter(int days)
    {
        if (days < 1) {
            throw new ArgumentOutOfRangeException(nameof(days),
                $"Quest {Id} expires after {days} days, but it has to be at least 1.");
        }

        ExpireDays = days;
        return this;
    }

    /// <summary>
    /// Run with the run when it is cancelled.
    /// </summary>
    public TaldatiaQuestBuilder OnCancel(Action<TaldatiaQuestRun> action)
    {
        // Each call adds to the handlers already given rather than replacing them. The same holds
        // for OnDone, OnStart and OnEnd.
        WhenCanceled += action;
        return this;
    }

    /// <summary>
    /// What the player needs to bring for the part's talk.
    /// </summary>
    public TaldatiaQuestBuilder Needs(Action<TaldatiaNeeds> needs)
    {
        // A fixed need is applied at once to NeedsOf and is also kept, so a run can replay it into
        // a fresh set next to the needs that read the run.
        needs(new TaldatiaNeeds(NeedsOf));
        _needs.Add((add, _) => needs(add));
        return this;
    }

    /// <summary>
    /// Same as <see cref="Needs(Action{TaldatiaNeeds})" />, worked out from the run that
    /// <see cref="Setup" /> filled.
    /// </summary>
    public TaldatiaQuestBuilder Needs(Action<TaldatiaNeeds, TaldatiaQuestRun> needs)
    {
        // This is only kept for later. NeedsOf is left unchanged, and HasRunNeeds makes NeedsFor
        // build a new set for each run.
        _needs.Add((add, run) => needs(add, run));
        HasRunNeeds = true;
        return this;
    }

    /// <summary>
    /// What the talk's Accept answer takes from the player.
    /// </summary>
    public TaldatiaQuestBuilder Cost(Action<TaldatiaCost> cost)
    {
        cost(new TaldatiaCost(CostOf));
        _costs.Add((add, _) => cost(add));
        return this;
    }

    /// <summary>
    /// Same as <see cref="Cost(Action{TaldatiaCost})" />, worked out from the run that
    /// <see cref="Setup" /> filled.
    /// </summary>
    public TaldatiaQuestBuilder Cost(Action<TaldatiaCost, TaldatiaQuestRun> cost)
    {
        _costs.Add((add, run) => cost(add, run));
        HasRunCost = true;
        return this;
    }

    /// <summary>
    /// The talk with the NPC that finishes this part. It needs an Accept answer.
    /// </summary>
    public TaldatiaQuestBuilder Talk(Action<TaldatiaQuestTalk> talk)
    {
        if (TalkOf != null) {
            throw new InvalidOperationException($"Quest {Id} has two Talk conversations.");
        }

        TalkOf = new TaldatiaQuestTalk(Id + "_talk", Texts);
        talk(TalkOf);
        return this;
    }

    /// <summary>What the player is given for the quest.</summary>
    public TaldatiaQuestBuilder Reward(Action<TaldatiaRewards> rewards)
    {
        rewards(RewardsOf);
        _rewards.Add((add, _) => rewards(add));
        return this;
    }

    /// <summary>
    /// Same as <see cref="Reward(Action{TaldatiaRewards})"/>, worked out from the run that
    /// <see cref="Setup" /> filled.
    /// </summary>
    public TaldatiaQuestBuilder Reward(Action<TaldatiaRewards, TaldatiaQuestRun> rewards)
    {
        _rewards.Add((add, run) => rewards(add, run));
        HasRunRewards = true;
        return this;
    }

    /// <summary>What this part needs for the run, or the fixed <c>Needs</c> when none reads the run.</summary>
    internal TaldatiaWants NeedsFor(TaldatiaQuestRun run)
    {
        // With no run to read, the fixed needs stand in, and the same object is returned each
        // time.
        if (!HasRunNeeds || run == null) {
            return NeedsOf;
        }

        // This is replayed in the order the calls were made, so fixed needs and needs read from
        // the run end up together in one set.
        var wants = new TaldatiaWants();
        foreach (var need in _needs) {
            need(new TaldatiaNeeds(wants), run);
        }

        return wants;
    }

    /// <summary>What this part's <c>Cost</c> is for the run, see <see cref="NeedsFor"/>.</summary>
    internal TaldatiaWants CostFor(TaldatiaQuestRun run)
    {
        if (!HasRunCost || run == null) {
            return CostOf;
        }

        var wants = new TaldatiaWants();
        foreach (var cost in _costs) {
            cost(new TaldatiaCost(wants), run);
        }

        return wants;
    }

    /// <summary>What this part's rewards are for the run, see <see cref="NeedsFor"/>.</summary>
    internal TaldatiaRewards RewardsFor(TaldatiaQuestRun run)
    {
        if (!HasRunRewards || run == null) {
            return RewardsOf;
        }

        var rewards = new TaldatiaRewards();
        foreach (var reward in _rewards) {
            // Each reward runs on its own guard, so one that throws is logged under the quest's id
            // and the rest are still given.
            TaldatiaSafe.Run(
                () => reward(rewards, run),
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger,
                $"TaldatiaQuestBuilder|Quest {Id} reward");
        }

        return rewards;
    }

    /// <summary>Whether anything of the quest reads its run.</summary>
    internal bool ReadsRun =>
        GiverOf != null || TalkNpcOf != null || IconOf != null || HasRunNeeds || HasRunCost || HasRunRewards;

    /// <summary>Leaves finishing the part to the mod's code.</summary>
    public TaldatiaQuestBuilder ReadyByCode()
    {
        WaitsForCode = true;
        return this;
    }

    /// <summary>Leaves finishing the part to code, with this condition.</summary>
    public TaldatiaQuestBuilder ReadyWhen(Func<bool> condition)
    {
        ReadyCondition = condition;
        WaitsForCode = true;
        return this;
    }

    /// <summary>
    /// Finishes the part once this happens in the game. Can't be used together with
    /// <see cref="ReadyByCode()" /> or <see cref="ReadyWhen(Func{bool})" />.
    /// </summary>
    public TaldatiaQuestBuilder ReadyOn(TaldatiaQuestEvent gameEvent)
    {
        WaitsForEvent = gameEvent;
        return this;
    }

    /// <summary>The lines said once the part is done, for a part without a <c>Talk</c>.</summary>
    public TaldatiaQuestBuilder DoneLines(Action<TaldatiaLines> lines)
    {
        if (ThenLines != null) {
            throw new InvalidOperationException($"Quest {Id} has two DoneLines.");
        }

        ThenLines = new TaldatiaLines(new TaldatiaScript(Id + "_done", Texts));
        lines(ThenLines);
        return this;
    }

    /// <summary>Run when the part is done.</summary>
    public TaldatiaQuestBuilder OnDone(Action action)
    {
        WhenDone += action;
        return this;
    }

    /// <summary>
    /// Run when the part starts.
    /// </summary>
    public TaldatiaQuestBuilder OnStart(Action action)
    {
        WhenStarted += action;
        return this;
    }

    /// <summary>
    /// Run when the part ends.
    /// </summary>
    public TaldatiaQuestBuilder OnEnd(Action action)
    {
        WhenEnded += action;
        return this;
    }

    /// <summary>
    /// Like <see cref="OnStart(Action)" />, with what to run written as an expression.
    /// </summary>
    public TaldatiaQuestBuilder OnStartExpression(string expression)
    {
        StartExpressions.Add(new TaldatiaExpression(expression));
        return this;
    }

    /// <summary>
    /// Like <see cref="OnDone(Action)" />, with what to run written as an expression.
    /// </summary>
    public TaldatiaQuestBuilder OnDoneExpression(string expression)
    {
        DoneExpressions.Add(new TaldatiaExpression(expression));
        return this;
    }

    /// <summary>
    /// Adds a named part to the quest, and runs <c>stage</c> to describe it. The parts follow
    /// each other in the order they are added.
    /// </summary>
    public TaldatiaQuestBuilder AddStage(string name, string description, Action<TaldatiaQuestStage> stage)
    {
        if (!_stageName.IsMatch(name)) {
            throw new ArgumentException($"Stage name '{name}' on quest {Id} can only hold lowercase letters, digits and underscores, since it becomes part of the stage's id.");
        }

        if (_stages.Exists(s => s.Name == name)) {
            throw new ArgumentException($"Quest {Id} has two stages named '{name}'.");
        }

        _stages.Add((name, description, stage));
        return this;
    }

    private static readonly Regex _stageName = new("^[a-z0-9_]+$");

    /// <summary>
    /// This is true when anything that belongs to a single part was set on the quest itself. The
    /// quest is then its own first part, and any stages follow it.
    /// </summary>
    private bool HasStepParts =>
        _description.Length > 0 || _descriptionInFile || RingPhase != 0 || !NeedsOf.IsEmpty || !CostOf.IsEmpty ||
        !RewardsOf.IsEmpty || WaitsForCode || WaitsForEvent != null || HasRunNeeds || HasRunCost || HasRunRewards ||
        TalkNpcOf != null || TalkOf != null || TalkNpc.Length > 0 || ThenLines != null || WhenDone != null ||
        WhenStarted != null || WhenEnded != null || StartExpressions.Count > 0 || DoneExpressions.Count > 0;

    internal void Finish()
    {
        if (GiverId.Length == 0 && GiverOf == null) {
            throw new ArgumentException($"Quest {Id} needs an NPC to give it. Pass one to Quests.Add, or call Giver to read one from the run.");
        }

        Steps.Clear();
        StageNames.Clear();
        // For example, a quest with no stages is one part. A quest whose only content is its
        // stages has no part of its own, and its first stage takes the quest's id.
        var singleStep = _stages.Count == 0 || HasStepParts;
        var parts = new List<(string Name, TaldatiaQuestBuilder Builder)>();

        if (singleStep) {
            parts.Add((Id, this));
        }

        foreach (var (stageName, stageDescription, stage) in _stages) {
            // The first stage, when the quest has no part of its own, keeps the quest's id and
            // shares its Texts. Each later stage gets the id plus the stage name, for example
            // quest "q" with stage "find" gives "q_find", and it gets its own Texts holding the
            // quest's name.
            var part =
                parts.Count == 0
                    ? new TaldatiaQuestBuilder(Id, GiverId, Texts)
                    : new TaldatiaQuestBuilder(Id + "_" + stageName, GiverId, Texts[Id]);
            // The giver and the markers are copied from the quest. The icon is copied only when
            // none is set yet, and the stage's own setup runs afterwards and can still change it.
            part.GiverOf = GiverOf;
            part.IconOf ??= IconOf;
            part.OfferMarkerWhen = OfferMarkerWhen;
            part.HandInMarkerWhen = HandInMarkerWhen;
            if (parts.Count > 0) {
                // Each stage continues the part before it, which makes the parts a chain.
                part.ContinuesId(parts[parts.Count - 1].Builder.Id);
            }

            // This sets the stage's description before its setup runs, so the setup can still
            // replace it.
            part.Description(stageDescription);
            stage(new TaldatiaQuestStage(part));
            parts.Add((stageName, part));
        }

        if (!singleStep) {
            var first = parts[0].Builder;

            // The first stage is the one the player is offered, so the quest-level icon, offer and
            // start settings move onto it.
            first.IconId = first.IconId.Length > 0 ? first.IconId : IconId;
            if (Continued != null) {
                first.Continued = Continued;
            }

            // The quest's parents go in front. This keeps the continued quest first, ahead of the
            // first stage's own parents.
            first.Parents.InsertRange(0, Parents);
            first.OfferCondition = OfferCondition;
            first.OfferTalk = OfferTalk;
            first.StartEvent = StartEvent;
        }

        var ending = parts[parts.Count - 1].Builder;
        // The done text belongs to the part the quest ends on. It moves there unless that part
        // already has one, and is cleared here so it isn't used twice.
        if (!ReferenceEquals(ending, this) && _done != null) {
            ending._done ??= _done;
            _done = null;
        }

        var seen = new Dictionary<string, string>();
        foreach (var (name, part) in parts) {
            // Each part fills in its own journal texts before its keys are checked.
            part.FinishStep();
            foreach (var key in part.Texts.Keys) {
                // Parts can share one Texts dictionary, so two parts making the same key would
                // overwrite each other. For example, a stage whose name makes a key that another
                // part already makes stops here.
                if (!seen.TryAdd(key, name)) {
                    throw new ArgumentException($"Stage '{name}' of quest {Id} makes the text key '{key}', which '{seen[key]}' already makes. Give stage '{name}' another name.");
                }
            }

            Steps.Add(part);
            // Stage names line up with Steps one for one, so Stage can index them. Without stages,
            // the list stays empty.
            if (_stages.Count > 0) {
                StageNames.Add(name);
            }
        }

        if (SetupOf == null) {
            // Without a Setup there is never a run, so anything that reads a run can never be
            // filled.
            if (ExpireDays > 0) {
                throw new ArgumentException($"Quest {Id} expires, but it has no Setup, so it never has a run to expire.");
            }

            if (Steps.Exists(step => step.ReadsRun)) {
                throw new ArgumentException($"Quest {Id} reads its run, but it has no Setup to fill one.");
            }

            // A placeholder with nothing in the run to fill it is shown as its braces.
            var unfilled = Steps.SelectMany(step => step.Texts.Values).Select(text => Placeholder.Match(text))
                .FirstOrDefault(match => match.Success);
            if (unfilled != null) {
                throw new ArgumentException($"Quest {Id} shows {unfilled.Value} in its text, but it has no Setup to fill it. Add a Setup that sets '{unfilled.Groups[1].Value}'.");
            }
        }
    }

    private void FinishStep()
    {
        // When no one else is set to talk with for this part, the player talks with the giver.
        if (string.IsNullOrEmpty(TalkNpc)) {
            TalkNpc = GiverId;
        }

        if (OfferTalk is { AcceptKey: null }) {
            throw new ArgumentException($"The offer of quest {Id} needs an Accept answer.");
        }

        // A part finishes either by code or by an event, not both.
        if (WaitsForCode && WaitsForEvent != null) {
            throw new ArgumentException($"Quest {Id} waits for both code and an event. Pick one, or split it into two quests.");
        }

        if (TalkOf == null) {
            if (!NeedsOf.IsEmpty || HasRunNeeds) {
                throw new ArgumentException($"Quest {Id} has Needs but no Talk for them to gate.");
            }

            if (!CostOf.IsEmpty || HasRunCost) {
                throw new ArgumentException($"Quest {Id} has a Cost but no Talk with an Accept answer to take it.");
            }

            if (!NeedsMark) {
                throw new ArgumentException($"Quest {Id} can never finish. Give it a Talk, ReadyByCode or ReadyOn.");
            }
        } else {
            if (ThenLines != null) {
                throw new ArgumentException($"Quest {Id} has a Talk, so its last lines go in the Talk, not in DoneLines.");
            }

            if (!TalkOf.HasAccept) {
                throw new ArgumentException($"The talk of quest {Id} needs an Accept. Use Accept() with no text to finish the step once the lines are done.");
            }

            // An Accept with no text finishes the step once the lines end. There has to be at
            // least one line, and there is no answer to decline, resume or pay a cost with.
            if (TalkOf.AcceptKey == null) {
                if (TalkOf.Script.Steps.Count == 0) {
                    throw new ArgumentException($"The talk of quest {Id} has no lines before its Accept() with no text, so nothing would happen.");
                }

                if (TalkOf.DeclineKey != null || TalkOf.ResumeKey != null) {
                    throw new ArgumentException($"The talk of quest {Id} finishes with no answer, so it can't have Decline or Resume.");
                }

                if (!CostOf.IsEmpty || HasRunCost) {
                    throw new ArgumentException($"Quest {Id} has a Cost, so its talk needs an Accept answer the player picks.");
                }
            }
        }

        // For example, id "q" gives the keys quest_open_q_d and quest_closed_q_d.
        var open = $"quest_open_{Id}_d";
        var done = $"quest_closed_{Id}_d";
        if (_descriptionInFile) {
            Texts[open] = TaldatiaLocale.FileText(open);
            // The done text falls back in this order: the text given to DoneDescription, then the
            // locale file's closed text, then the open text.
            Texts[done] = _done ?? TaldatiaLocale.FileTextOrNull(done) ?? Texts[open];
        } else {
            Texts[open] = _description;
            // Without a done text, the journal keeps showing the open description once the quest
            // is done.
            Texts[done] = _done ?? _description;
        }
    }

    internal void SetName(string name)
    {
        Texts[Id] = name;
    }
}
