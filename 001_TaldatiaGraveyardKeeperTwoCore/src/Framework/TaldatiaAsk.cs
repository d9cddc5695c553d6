/*
 * Collects the answers a player can pick and then wires them into a conversation. Each Answer call
 * records the answer's line key, optional follow-up lines on a nested script, wants built from
 * needs and cost, and optional rewards, and returns the same object so calls can be chained. AddTo
 * then looks up the NPC's reputation once. It builds every answer with that reputation and adds
 * one branch per answer, matched by the answer's line key. Each branch pays the answer's rewards,
 * if any, and replays its follow-up lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LazyBearTechnology;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// The choices a script offers the player. Each choice can say what
    /// follows after it, what it needs or costs, and what it rewards.
    /// </summary>
    public sealed class TaldatiaAsk
    {
        private readonly TaldatiaScript _script;
        private readonly List<Choice> _choices = new();

        internal TaldatiaAsk(TaldatiaScript script) { _script = script; }

        internal bool IsEmpty => _choices.Count == 0;

        public TaldatiaAsk Answer(
            string text,
            Action<TaldatiaLines> then = null,
            Action<TaldatiaNeeds> needs = null,
            Action<TaldatiaCost> cost = null,
            Action<TaldatiaRewards> reward = null,
            string key = null)
        {
            // Without a key the text gets an ordinary line; with one it is filed under that name.
            TaldatiaLineKey line = key == null ? _script.Line(text) : _script.NamedLine(key, text);
            TaldatiaLines done = null;
            if (then != null)
            {
                // The follow-up is written now into its own nested script and only replayed later,
                // inside the branch that AddTo adds for this answer.
                done = new TaldatiaLines(_script.Nested());
                then(done);
            }
            TaldatiaWants wants = TaldatiaWants.From(needs, cost);
            TaldatiaRewards rewards = null;
            if (reward != null)
            {
                rewards = new TaldatiaRewards();
                reward(rewards);
            }
            _choices.Add(new Choice(line, done, wants, rewards));
            return this;
        }

        internal void AddTo(TaldatiaConversation conversation)
        {
            // The reputation comes from the id of the NPC's definition and is shared by every
            // answer's build and by its reward payment.
            string reputation = TaldatiaNpcs.ReputationOf(
                ((ObjectLinkedToDefinition<WGODef>)conversation.Npc).id);
            conversation.Ask(_choices.Select(choice => choice.Build(reputation)).ToArray());
            foreach (Choice choice in _choices)
                conversation.If(choice.Key.Value, branch =>
                {
                    if (choice.Rewards != null)
                    {
                        TaldatiaRewards rewards = choice.Rewards;
                        // Rewards are paid only when the branch runs, that is, when the player
                        // actually picks this answer, not when the answers are shown.
                        branch.Do(() => rewards.PayReputation(reputation));
                    }
                    // Answers without a then have no follow-up, so their branch only pays rewards.
                    choice.Then?.Script.Replay(branch);
                });
        }

        private sealed class Choice
        {
            public Choice(TaldatiaLineKey key, TaldatiaLines then, TaldatiaWants wants, TaldatiaRewards rewards)
            {
                Key = key;
                Then = then;
                Wants = wants;
                Rewards = rewards;
            }

            public TaldatiaLineKey Key { get; }
            public TaldatiaLines Then { get; }
            public TaldatiaWants Wants { get; }
            public TaldatiaRewards Rewards { get; }

            /// <summary>
            /// Wants are applied before rewards, each only if present, on a fresh answer keyed by
            /// this choice's line.
            /// </summary>
            public TaldatiaAnswer Build(string reputation)
            {
                var answer = new TaldatiaAnswer(Key.Value);
                Wants?.ApplyTo(answer, reputation);
                Rewards?.ApplyTo(answer, reputation);
                return answer;
            }
        }
    }
}
