/*
 * Builds the conversation attached to a quest, keyed by a prefix that its script and its answer
 * keys share. It allows at most one Accept, one Decline and one Resume line. Accept can also be
 * given with no line at all, which marks the talk as accepted without setting a key. IsOnlyAccept
 * reports a talk whose whole content is an Accept line.
 */
using System;
using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>A quest's conversation, built into the quest.</summary>
public sealed class TaldatiaQuestTalk : TaldatiaTalk<TaldatiaQuestTalk>
{
    private readonly string _prefix;

    internal TaldatiaQuestTalk(string prefix, Dictionary<string, string> texts)
        : base(new TaldatiaScript(prefix, texts))
    {
        _prefix = prefix;
    }

    internal string? AcceptKey { get; private set; }
    internal TaldatiaLines? AcceptThen { get; private set; }
    internal string? DeclineKey { get; private set; }
    internal TaldatiaLines? DeclineThen { get; private set; }
    internal string? ResumeKey { get; private set; }
    /// <summary>
    /// Every Accept form sets this, the bare one included, so it serves as the duplicate guard
    /// instead of AcceptKey.
    /// </summary>
    internal bool HasAccept { get; private set; }

    /// <summary>
    /// A bare Accept() leaves AcceptKey null, so it never counts here.
    /// </summary>
    internal bool IsOnlyAccept
        => AcceptKey is not null && Script.Steps.Count == 0 && ResumeKey is null;

    public TaldatiaQuestTalk Accept(string text, Action<TaldatiaLines>? then = null)
    {
        return SetAccept(key => Script.Named(key, text), then);
    }

    /// <summary>
    /// Then is required here, which keeps this overload apart from the parameterless Accept().
    /// </summary>
    public TaldatiaQuestTalk Accept(Action<TaldatiaLines> then)
    {
        return SetAccept(Script.FileNamed, then);
    }

    /// <summary>Accept without a line of its own.</summary>
    public TaldatiaQuestTalk Accept()
    {
        MarkAccepted();
        return this;
    }

    private void MarkAccepted()
    {
        if (HasAccept)
        {
            throw new InvalidOperationException($"{_prefix} has two Accept answers.");
        }

        MarkAnswered();
        HasAccept = true;
    }

    private TaldatiaQuestTalk SetAccept(Func<string, string> named, Action<TaldatiaLines>? then)
    {
        MarkAccepted();
        var key = _prefix + "_accept";
        AcceptKey = named(key);
        AcceptThen = Lines(key, then);
        return this;
    }

    public TaldatiaQuestTalk Decline(string text, Action<TaldatiaLines>? then = null)
    {
        return SetDecline(key => Script.Named(key, text), then);
    }

    public TaldatiaQuestTalk Decline(Action<TaldatiaLines>? then = null)
    {
        return SetDecline(Script.FileNamed, then);
    }

    private TaldatiaQuestTalk SetDecline(Func<string, string> named, Action<TaldatiaLines>? then)
    {
        // Each answer guards only its own slot, so Accept and Decline can both be set.
        if (DeclineKey is not null)
        {
            throw new InvalidOperationException($"{_prefix} has two Decline answers.");
        }

        MarkAnswered();
        var key = _prefix + "_decline";
        DeclineKey = named(key);
        DeclineThen = Lines(key, then);
        return this;
    }

    /// <summary>
    /// Resume does not call MarkAnswered, and its text is always inline, under the prefix plus
    /// "_resume".
    /// </summary>
    public TaldatiaQuestTalk Resume(string text)
    {
        if (ResumeKey is not null)
        {
            throw new InvalidOperationException($"{_prefix} has two Resume lines.");
        }

        ResumeKey = Script.Named(_prefix + "_resume", text);
        return this;
    }
}
