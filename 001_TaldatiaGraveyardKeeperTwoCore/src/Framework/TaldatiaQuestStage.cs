/*
 * Gives a quest stage a chained setup surface. Each public method passes one setting straight on
 * to the wrapped TaldatiaQuestBuilder and returns the same stage, so calls can be strung together.
 * The only thing kept here is the builder reference.
 */
using System;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>A quest stage, set up step by step. Calls chain.</summary>
public sealed class TaldatiaQuestStage
{
    internal TaldatiaQuestStage(TaldatiaQuestBuilder step)
    {
        Step = step;
    }

    /// <summary>
    /// This builder receives every setting, and the stage holds no other state.
    /// </summary>
    internal TaldatiaQuestBuilder Step { get; }

    // Say it

    public TaldatiaQuestStage Name(string name) => With(() => Step.SetName(name));

    public TaldatiaQuestStage Icon(string iconId) => With(() => Step.Icon(iconId));

    /// <summary>
    /// Overloads that take a TaldatiaQuestRun function pass it to the builder as is, in place of a
    /// fixed value.
    /// </summary>
    public TaldatiaQuestStage Icon(Func<TaldatiaQuestRun, string> iconId) => With(() => Step.Icon(iconId));

    public TaldatiaQuestStage Phase(int phase) => With(() => Step.Phase(phase));

    public TaldatiaQuestStage DoneDescription(string text) => With(() => Step.DoneDescription(text));

    // What it wants

    public TaldatiaQuestStage TalksWith(string npcId) => With(() => Step.TalksWith(npcId));

    public TaldatiaQuestStage TalksWith(Func<TaldatiaQuestRun, string> npcId) => With(() => Step.TalksWith(npcId));

    public TaldatiaQuestStage Needs(Action<TaldatiaNeeds> needs) => With(() => Step.Needs(needs));

    /// <summary>
    /// This form also hands the run to the needs callback, alongside the needs object.
    /// </summary>
    public TaldatiaQuestStage Needs(Action<TaldatiaNeeds, TaldatiaQuestRun> needs) => With(() => Step.Needs(needs));

    public TaldatiaQuestStage Cost(Action<TaldatiaCost> cost) => With(() => Step.Cost(cost));

    public TaldatiaQuestStage Cost(Action<TaldatiaCost, TaldatiaQuestRun> cost) => With(() => Step.Cost(cost));

    public TaldatiaQuestStage Talk(Action<TaldatiaQuestTalk> talk) => With(() => Step.Talk(talk));

    // What turning it in is worth

    public TaldatiaQuestStage Reward(Action<TaldatiaRewards> rewards) => With(() => Step.Reward(rewards));

    public TaldatiaQuestStage Reward(Action<TaldatiaRewards, TaldatiaQuestRun> rewards) => With(() => Step.Reward(rewards));

    // When it counts

    public TaldatiaQuestStage ReadyByCode() => With(() => Step.ReadyByCode());

    /// <summary>
    /// The condition delegate is handed over without being called here.
    /// </summary>
    public TaldatiaQuestStage ReadyWhen(Func<bool> condition) => With(() => Step.ReadyWhen(condition));

    public TaldatiaQuestStage ReadyOn(TaldatiaQuestEvent gameEvent) => With(() => Step.ReadyOn(gameEvent));

    // What it does

    public TaldatiaQuestStage DoneLines(Action<TaldatiaLines> lines) => With(() => Step.DoneLines(lines));

    public TaldatiaQuestStage OnDone(Action action) => With(() => Step.OnDone(action));

    public TaldatiaQuestStage OnStart(Action action) => With(() => Step.OnStart(action));

    public TaldatiaQuestStage OnEnd(Action action) => With(() => Step.OnEnd(action));

    /// <summary>
    /// The expression forms take a string, which the stage passes on unparsed.
    /// </summary>
    public TaldatiaQuestStage OnStartExpression(string expression) => With(() => Step.OnStartExpression(expression));

    public TaldatiaQuestStage OnDoneExpression(string expression) => With(() => Step.OnDoneExpression(expression));

    /// <summary>
    /// Runs the change at once, so an exception from the builder surfaces at the call that caused
    /// it, and then returns this for chaining.
    /// </summary>
    private TaldatiaQuestStage With(Action change)
    {
        change();
        return this;
    }
}
