/*
 * Builds a quest offer conversation from a script named after the quest id and attaches at most
 * one Accept and one Decline answer to it. Each answer's key is the quest id plus "_accept" or
 * "_decline". Its text is either given inline and registered under that key, or taken from the
 * script's file. The stored keys, wants and follow-up lines are read back through the internal
 * properties.
 */
using System;
using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>A quest offer conversation, answered with Accept or Decline.</summary>
public sealed class TaldatiaQuestOffer : TaldatiaTalk<TaldatiaQuestOffer>
{
    private readonly string _questId;

    internal TaldatiaQuestOffer(string questId, Dictionary<string, string> texts)
        : base(new TaldatiaScript(questId + "_offer", texts))
    {
        _questId = questId;
    }

    internal string? AcceptKey { get; private set; }
    internal TaldatiaWants AcceptWants { get; private set; }
    internal TaldatiaLines? AcceptThen { get; private set; }
    internal string? DeclineKey { get; private set; }
    internal TaldatiaLines? DeclineThen { get; private set; }

    public TaldatiaQuestOffer Accept(
        string text,
        Action<TaldatiaLines>? then = null,
        Action<TaldatiaNeeds>? needs = null,
        Action<TaldatiaCost>? cost = null)
    {
        // This overload registers the given inline text with the script under the derived key.
        return SetAccept(key => Script.Named(key, text), then, needs, cost);
    }

    public TaldatiaQuestOffer Accept(
        Action<TaldatiaLines>? then,
        Action<TaldatiaNeeds>? needs = null,
        Action<TaldatiaCost>? cost = null)
    {
        // With no inline text, the key is resolved through the script's file names instead.
        return SetAccept(Script.FileNamed, then, needs, cost);
    }

    public TaldatiaQuestOffer Decline(string text, Action<TaldatiaLines>? then = null)
    {
        return SetDecline(key => Script.Named(key, text), then);
    }

    public TaldatiaQuestOffer Decline(Action<TaldatiaLines>? then = null)
    {
        return SetDecline(Script.FileNamed, then);
    }

    private TaldatiaQuestOffer SetAccept(
        Func<string, string> named,
        Action<TaldatiaLines>? then,
        Action<TaldatiaNeeds>? needs,
        Action<TaldatiaCost>? cost)
    {
        // The duplicate check runs before MarkAnswered, so a rejected second Accept leaves the
        // first answer's state as it was.
        if (AcceptKey is not null)
        {
            throw new InvalidOperationException($"Quest {_questId} has two Accept answers.");
        }

        MarkAnswered();
        var key = _questId + "_accept";
        AcceptKey = named(key);
        // Needs and cost are folded into one wants value, and either callback may be null.
        AcceptWants = TaldatiaWants.From(needs, cost);
        AcceptThen = Lines(key, then);
        return this;
    }

    private TaldatiaQuestOffer SetDecline(Func<string, string> named, Action<TaldatiaLines>? then)
    {
        if (DeclineKey is not null)
        {
            throw new InvalidOperationException($"Quest {_questId} has two Decline answers.");
        }

        MarkAnswered();
        var key = _questId + "_decline";
        DeclineKey = named(key);
        DeclineThen = Lines(key, then);
        return this;
    }
}
