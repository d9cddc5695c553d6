using System;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// The lines someone says, written in the order they say them. Each call
    /// adds one step to the script.
    /// </summary>
    public abstract class TaldatiaTalk<TSelf> where TSelf : TaldatiaTalk<TSelf>
    {
        /// <summary>
        /// Set by MarkAnswered. From then on, every Step throws, so the answers are always the last
        /// step of this script.
        /// </summary>
        private bool _answered;
        /// <summary>
        /// Holds the line added by the latest step. Every Step overwrites it, and steps that add no
        /// new line set it to null, so Named only works right after Say, PlayerSay or SayAs.
        /// </summary>
        private TaldatiaLineKey _lastLine;

        private protected TaldatiaTalk(TaldatiaScript script) { Script = script; }

        internal TaldatiaScript Script { get; }

        /// <summary>
        /// The key of the PlayerSay line that opens the script, if the script
        /// begins with one.
        /// </summary>
        internal TaldatiaLineKey Opening { get; private set; }

        /// <summary>
        /// Something the person being talked to says. The line can have
        /// {0}, {1}, … written into it, filled from the values after it.
        /// </summary>
        public TSelf Say(string text, params object[] values)
        {
            // The line is registered while the script is written, not when it plays. The step only
            // captures the key, and the values are handed on at play time.
            TaldatiaLineKey key = Script.Line(text);
            return Step(c => c.Say(key.Value, values), line: key);
        }

        /// <summary>
        /// Something said using a line already filed under the given name.
        /// </summary>
        public TSelf Line(string name, params object[] values)
        {
            TaldatiaLineKey key = Script.FileLine(name);
            // No line is passed to Step here, so Named right after Line throws.
            return Step(c => c.Say(key.Value, values));
        }

        /// <summary>
        /// Something said by the NPC with the given id.
        /// </summary>
        public TSelf SayAs(string npcId, string text)
        {
            TaldatiaLineKey key = Script.Line(text);
            return Step(c => c.SayAs(npcId, key.Value), line: key);
        }

        /// <summary>
        /// Something the player says. When it is the script's first step it
        /// becomes the script's opening.
        /// </summary>
        public TSelf PlayerSay(string text, params object[] values)
        {
            TaldatiaLineKey key = Script.Line(text);
            // This is checked before Step adds the step. Checked afterwards, the count would
            // already be 1 and no opening would ever be set.
            if (Script.Steps.Count == 0) Opening = key;
            return Step(c => c.PlayerSay(key.Value, values), line: key);
        }

        /// <summary>
        /// Gives the line just added a name of its own.
        /// </summary>
        public TSelf Named(string name)
        {
            if (_lastLine == null)
                throw new InvalidOperationException(
                    "Named names the Say, PlayerSay or SayAs line right before it.");
            Script.Rename(_lastLine, name);
            // Cleared so a second Named in a row throws instead of renaming the same line again.
            _lastLine = null;
            return (TSelf)this;
        }

        /// <summary>
        /// Runs the given code when the script reaches this point.
        /// </summary>
        public TSelf RunCode(Action action)
        {
            return Step(c => c.Do(action));
        }

        /// <summary>
        /// Runs the expression on the person being talked to when the script
        /// reaches this point.
        /// </summary>
        public TSelf RunExpression(string expression)
        {
            // The expression is built once, when the script is written, and reused every time the
            // step plays.
            var run = new TaldatiaExpression(expression);
            return Step(c => c.Do(() => run.RunOn(c.Npc)));
        }

        /// <summary>
        /// Plays <paramref name="then"/> if the expression is true for the
        /// person being talked to, and <paramref name="otherwise"/> if not.
        /// </summary>
        public TSelf When(
            string expression,
            Action<TaldatiaLines> then,
            Action<TaldatiaLines> otherwise = null)
        {
            var condition = new TaldatiaExpression(expression);
            // Both branches are written out now, each into a nested script of its own, and are
            // only replayed into the conversation when the step plays.
            var yes = new TaldatiaLines(Script.Nested());
            then(yes);
            TaldatiaLines no = null;
            if (otherwise != null)
            {
                no = new TaldatiaLines(Script.Nested());
                otherwise(no);
            }
            return Step(c => c.When(
                () => condition.IsTrueFor(c.Npc),
                t => yes.Script.Replay(t),
                no == null ? null : o => no.Script.Replay(o)));
        }

        /// <summary>
        /// Gives an item to the player.
        /// </summary>
        public TSelf Give(string itemId, int count = 1)
        {
            return Step(c => c.Give(itemId, count));
        }

        /// <summary>
        /// Takes an item from the player.
        /// </summary>
        public TSelf Take(string itemId, int count = 1)
        {
            return Step(c => c.Take(itemId, count));
        }

        /// <summary>
        /// Waits the given number of real seconds before the script goes on.
        /// </summary>
        public TSelf WaitRealSeconds(float seconds)
        {
            return Step(c => c.Wait(seconds));
        }

        /// <summary>
        /// Switches the conversation into a cinematic at this point.
        /// </summary>
        public TSelf Cinematic()
        {
            return Step(c => c.Cinematic());
        }

        /// <summary>
        /// Plays <paramref name="then"/> if the condition is true, and
        /// <paramref name="otherwise"/> if not.
        /// </summary>
        public TSelf When(
            Func<bool> condition,
            Action<TaldatiaLines> then,
            Action<TaldatiaLines> otherwise = null)
        {
            // The condition is called when the step plays, not while the script is written.
            var yes = new TaldatiaLines(Script.Nested());
            then(yes);
            TaldatiaLines no = null;
            if (otherwise != null)
            {
                no = new TaldatiaLines(Script.Nested());
                otherwise(no);
            }
            return Step(c => c.When(
                condition,
                t => yes.Script.Replay(t),
                no == null ? null : o => no.Script.Replay(o)));
        }

        /// <summary>
        /// The player chooses from the answers written down here.
        /// </summary>
        public TSelf Ask(Action<TaldatiaAsk> answers)
        {
            var ask = new TaldatiaAsk(Script);
            answers(ask);
            // An Ask with no answers fails while the script is written rather than when it plays.
            if (ask.IsEmpty)
                throw new ArgumentException(
                    "Ask needs at least one answer.", nameof(answers));
            return Step(ask.AddTo);
        }

        private protected void MarkAnswered() { _answered = true; }

        /// <summary>
        /// The lines something branches off into, on a script of its own.
        /// </summary>
        private protected TaldatiaLines Lines(string prefix, Action<TaldatiaLines> script)
        {
            // A null script is allowed and gives empty lines on a child script.
            var lines = new TaldatiaLines(Script.Child(prefix));
            script?.Invoke(lines);
            return lines;
        }

        private TSelf Step(Action<TaldatiaConversation> step, TaldatiaLineKey line = null)
        {
            if (_answered)
                throw new InvalidOperationException(
                    "Lines go before the answers. Put what follows an answer in that answer's then.");
            Script.Steps.Add(step);
            _lastLine = line;
            return (TSelf)this;
        }
    }

    /// <summary>
    /// The lines a Talk declared, built up in the order they are written.
    /// </summary>
    public sealed class TaldatiaLines : TaldatiaTalk<TaldatiaLines>
    {
        internal TaldatiaLines(TaldatiaScript script) : base(script) { }
    }
}
