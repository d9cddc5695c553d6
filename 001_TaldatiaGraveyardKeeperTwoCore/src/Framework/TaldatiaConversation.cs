using System;
using System.Collections.Generic;
using System.Linq;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// One talk with an NPC as it plays. A script writes its steps in; they then play one after
    /// the other: lines in speech bubbles, answers the player picks, waits and code. What a step
    /// writes while it plays (a branch) comes next, before the steps after it.
    /// </summary>
    internal sealed class TaldatiaConversation
    {
        private readonly List<Action> _steps = new List<Action>();
        private readonly List<Action> _ended = new List<Action>();
        private readonly Color _color;
        private Dictionary<string, Action<TaldatiaConversation>> _branches;
        private int _insertAt;
        private float _waitUntil = -1f;
        private bool _cinematic;
        private bool _over;
        private IDisposable _held;

        internal TaldatiaConversation(WgoData npc, Color color)
        {
            Npc = npc;
            _color = color;
        }

        /// <summary>The NPC the player talks with.</summary>
        internal WgoData Npc { get; }

        internal void Say(string key, params object[] values) => Add(() => Speak(Npc, false, key, values));

        /// <summary>A line said by another NPC; skipped when that NPC is not there.</summary>
        internal void SayAs(string npcId, string key) => Add(() =>
        {
            WgoData speaker = TaldatiaNpcs.FindData(npcId);
            if (speaker == null)
            {
                Next();
                return;
            }

            Speak(speaker, false, key, Array.Empty<object>());
        });

        internal void PlayerSay(string key, params object[] values) => Add(() => Speak(Npc, true, key, values));

        internal void Do(Action action) => Add(() =>
        {
            TaldatiaSafe.Run(action, $"TaldatiaConversation|A step of the talk with {Npc.id}");
            Next();
        });

        /// <summary>Plays <paramref name="then"/> when the condition holds as the step is reached, and <paramref name="otherwise"/> when not.</summary>
        internal void When(Func<bool> cond, Action<TaldatiaConversation> then, Action<TaldatiaConversation> otherwise = null) => Add(() =>
        {
            bool holds = false;
            TaldatiaSafe.Run(() => holds = cond(), $"TaldatiaConversation|A condition of the talk with {Npc.id}");
            (holds ? then : otherwise)?.Invoke(this);
            Next();
        });

        internal void Give(string itemId, int count) => Do(() => TaldatiaItems.GiveToPlayer(new Item(itemId, count)));

        internal void Take(string itemId, int count) => Do(() => MainGame.PlayerData.Inventory.RemoveItems(itemId, count));

        internal void Wait(float realSeconds) => Add(() => _waitUntil = Time.realtimeSinceStartup + realSeconds);

        /// <summary>The black bars come up, and go again when the talk ends.</summary>
        internal void Cinematic() => Add(() =>
        {
            if (!TaldatiaStoryScene.TryShowBars(Next))
            {
                Next();
                return;
            }

            _cinematic = true;
        });

        /// <summary>The player picks one of the answers; what follows each is given by <see cref="If"/>.</summary>
        internal TaldatiaConversation Ask(TaldatiaAnswer[] answers)
        {
            var branches = new Dictionary<string, Action<TaldatiaConversation>>();
            _branches = branches;
            Add(() => ShowAnswers(answers, branches));
            return this;
        }

        /// <summary>What follows the answer <paramref name="answerKey"/> of the latest <see cref="Ask"/>.</summary>
        internal TaldatiaConversation If(string answerKey, Action<TaldatiaConversation> branch)
        {
            _branches[answerKey] = branch;
            return this;
        }

        /// <summary>The NPC's menu: the answers the plug-ins put in it.</summary>
        internal void ThenOpenMenu() => Add(() =>
        {
            List<(TaldatiaAnswer Answer, Action<TaldatiaConversation> Picked)> menu = TaldatiaDialog.MenuOf(Npc).ToList();
            if (menu.Count > 0)
            {
                Ask(menu.Select(entry => entry.Answer).ToArray());
                menu.ForEach(entry => If(entry.Answer.Key, entry.Picked));
            }

            Next();
        });

        /// <summary>Runs once the talk is over, however it ends.</summary>
        internal void OnEnded(Action action) => _ended.Add(action);

        internal void Play()
        {
            _held = TaldatiaNpcTalk.Begin(Npc);
            Next();
        }

        /// <summary>Once a frame, while the talk plays.</summary>
        internal void Tick()
        {
            if (_waitUntil >= 0f && Time.realtimeSinceStartup >= _waitUntil)
            {
                _waitUntil = -1f;
                Next();
            }
        }

        private void Add(Action step) => _steps.Insert(_insertAt++, step);

        private void Next()
        {
            if (_over)
            {
                return;
            }

            if (_steps.Count == 0)
            {
                End();
                return;
            }

            Action step = _steps[0];
            _steps.RemoveAt(0);
            // What the step writes while it plays goes first, before the steps still waiting.
            _insertAt = 0;
            step();
        }

        private void Speak(WgoData speaker, bool isPlayer, string key, object[] values)
        {
            // A game line the speaker has a clip of is said under the clip's key, in their voice.
            key = TaldatiaGameTexts.Voiced(isPlayer ? "player" : speaker.id, key);
            string text = values.Length == 0 ? LLBase.L(key) : string.Format(LLBase.L(key), values);
            bool said = false;
            Action then = () =>
            {
                if (!said)
                {
                    said = true;
                    Next();
                }
            };
            Bubble.Talk(new PhraseData(isPlayer, speaker, text, then, then, SpeechBubbleType.Normal, UIBasicBubble.ForceCornerPosition.None, 0f, true));
        }

        private void ShowAnswers(TaldatiaAnswer[] answers, Dictionary<string, Action<TaldatiaConversation>> branches)
        {
            IDisposable painted = TaldatiaAnswerColors.Showing(_color);
            LazyUI.Get<UIMultiAnswer>().Show(
                answers.Select(answer => new UIMultiAnswerOptionData(LLBase.L(answer.Key), answer.IsMet(), answer.Shown)).ToList(),
                picked =>
                {
                    TaldatiaAnswer answer = answers[picked];
                    answer.Pay();
                    if (branches.TryGetValue(answer.Key, out Action<TaldatiaConversation> branch))
                    {
                        _insertAt = 0;
                        branch(this);
                    }

                    Next();
                });
            painted.Dispose();
        }

        private void End()
        {
            _over = true;
            if (_cinematic && TaldatiaStoryScene.BarsAreOurs)
            {
                TaldatiaStoryScene.HideBars();
            }

            _held?.Dispose();
            foreach (Action action in _ended)
            {
                TaldatiaSafe.Run(action, $"TaldatiaConversation|The end of the talk with {Npc.id}");
            }
        }
    }
}
