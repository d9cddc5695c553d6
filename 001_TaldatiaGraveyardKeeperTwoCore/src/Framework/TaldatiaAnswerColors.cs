using System;
using System.Collections.Generic;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Gives the answers of a plug-in's talk the plug-in's colour: the options shown while its
    /// answers are up are painted, and keep the colour when the game changes it.
    /// </summary>
    internal static class TaldatiaAnswerColors
    {
        private static readonly Dictionary<UIMultiAnswerOption, Color> _painted = new Dictionary<UIMultiAnswerOption, Color>();
        private static Color? _showing;

        /// <summary>The options shown until the result is disposed are a plug-in's, in this colour.</summary>
        internal static IDisposable Showing(Color color)
        {
            _showing = color;
            return new TaldatiaUndo(() => _showing = null);
        }

        /// <summary>An option was shown: one of a plug-in's answers takes its colour, any other is the game's again.</summary>
        internal static void Paint(UIMultiAnswerOption option)
        {
            if (_showing is not { } color)
            {
                _painted.Remove(option);
                return;
            }

            _painted[option] = color;
            option.ChangeColor(color);
        }

        /// <summary>The colour the option takes when the game changes it.</summary>
        internal static Color Recolor(UIMultiAnswerOption option, Color color) =>
            _painted.TryGetValue(option, out Color ours) ? ours : color;
    }
}
