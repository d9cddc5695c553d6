/*
 * Builds three small pages, a text prompt, a yes or no question and a message, and shows each with
 * TaldatiaPageWindow over other windows. Every button closes the page first and then runs its
 * handler through TaldatiaSafe.Run with the caller's logger. The width falls back to 260 pixels,
 * and the game is paused by default only while in game. Only Message gives the page a dismiss
 * handler; the other two pass null, so closing them without a button runs no handler.
 */
using System;
using BepInEx.Logging;
using UnityEngine;
using UnityEngine.UI;
using LazyBearTechnology;

#pragma warning disable CS0414, CS0067, CS0169, CS0108, CS1591, CS0618, CS0649, CS0168, CS8625

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>The small pages a plugin uses to ask for a word, a yes or no, or to tell something.</summary>
internal static class TaldatiaPrompts
{
    /// <summary>
    /// Width used when the caller passes none.
    /// </summary>
    private static readonly TaldatiaLength _width = TaldatiaLength.Pixels(260f);

    /// <summary>Opens a prompt with a text box and OK and Cancel buttons.</summary>
    internal static IDisposable Prompt(
        string title,
        string current,
        string placeholder,
        Action<string> onSave,
        Action? onCancel,
        ManualLogSource logger,
        Action? closed = null,
        bool? wholeNumbers = null,
        int? characterLimit = null,
        TaldatiaLength? width = null,
        bool? pauseGame = null)
    {
        // The text box writes each change into the captured current while typing, so OK saves
        // exactly what is in the box and Cancel drops it.
        var page = new TaldatiaPage(
            title,
            (builder, close) =>
            {
                builder.Add(new TaldatiaTextBox(
                    () => current,
                    value => current = value,
                    wholeNumbers)
                {
                    SetsWhileTyping = true,
                    FocusWhenShown = true,
                    Placeholder = placeholder,
                    CharacterLimit = characterLimit
                });

                builder.ButtonFooter(footer =>
                {
                    // OK doesn't go through Answer because onSave takes the text; it still closes
                    // the page before the handler runs.
                    footer.AddPrimarySpecial(LLBase.L("btn_ok"), () =>
                    {
                        close();
                        TaldatiaSafe.Run(() => onSave(current), logger, nameof(TaldatiaPrompts) + "|The prompt's save handler");
                    }, gamepad: TaldatiaGamepadPlacement.Inline);
                    footer.AddSecondary(LLBase.L("btn_cancel"), () => Answer(close, onCancel, logger), gamepad: TaldatiaGamepadPlacement.Inline);
                });
            },
            null)
        {
            // A null pauseGame pauses only while in game, so a prompt opened from a menu outside
            // the game doesn't pause.
            Width = width ?? _width,
            PauseGame = pauseGame ?? TaldatiaGame.IsInGame
        };
        // overOthers puts the page above windows already open; Confirm and Message pass the same
        // flag by position.
        return TaldatiaPageWindow.Show(page, logger, closed, overOthers: true);
    }

    /// <summary>Opens a yes or no question. Closing it without answering runs neither handler.</summary>
    internal static IDisposable Confirm(
        string title, string message,
        Action onYes, Action? onNo,
        ManualLogSource logger,
        Action? closed = null,
        TaldatiaLength? width = null,
        bool? pauseGame = null)
    {
        // The null dismiss handler below is why closing without a button runs neither onYes nor
        // onNo.
        var page = new TaldatiaPage(
            title,
            (builder, close) =>
            {
                builder.Add(new TaldatiaText(message, TaldatiaTextKind.Label)
                {
                    Wrap = true,
                    Align = TaldatiaAlign.Center
                });
                builder.ButtonFooter(footer =>
                {
                    footer.AddPrimary(LLBase.L("btn_yes"), () => Answer(close, onYes, logger), gamepad: TaldatiaGamepadPlacement.Inline);
                    footer.AddSecondary(LLBase.L("btn_no"), () => Answer(close, onNo, logger), gamepad: TaldatiaGamepadPlacement.Inline);
                });
            },
            null)
        {
            Width = width ?? _width,
            PauseGame = pauseGame ?? TaldatiaGame.IsInGame
        };
        return TaldatiaPageWindow.Show(page, logger, closed, true);
    }

    /// <summary>Opens a message with an OK button. Closing it any other way runs the OK handler too.</summary>
    internal static IDisposable Message(
        string title, string message,
        Action? onOk,
        ManualLogSource logger,
        Action? closed = null,
        TaldatiaLength? width = null,
        bool? pauseGame = null)
    {
        // Handler wraps onOk as the page's dismiss handler, so closing the message any other way
        // also runs onOk.
        var page = new TaldatiaPage(
            title,
            (builder, close) =>
            {
                builder.Add(new TaldatiaText(message, TaldatiaTextKind.Label)
                {
                    Wrap = true,
                    Align = TaldatiaAlign.Center
                });
                builder.ButtonFooter(footer =>
                    footer.AddPrimary(LLBase.L("btn_ok"), () => Answer(close, onOk, logger), gamepad: TaldatiaGamepadPlacement.Inline));
            },
            Handler(onOk, logger))
        {
            Width = width ?? _width,
            PauseGame = pauseGame ?? TaldatiaGame.IsInGame
        };
        return TaldatiaPageWindow.Show(page, logger, closed, true);
    }

    // Closes the page before the handler runs, so the handler can put another page up.
    private static void Answer(Action close, Action? handler, ManualLogSource logger)
    {
        close();
        if (handler != null)
            TaldatiaSafe.Run(handler, logger, nameof(TaldatiaPrompts) + "|The answer handler");
    }

    /// <summary>
    /// A null handler gives the page no dismiss handler at all; otherwise the wrapper logs under
    /// its own tag.
    /// </summary>
    private static Action? Handler(Action? handler, ManualLogSource logger)
    {
        return handler == null
            ? null
            : () => TaldatiaSafe.Run(handler, logger, nameof(TaldatiaPrompts) + "|The dismiss handler");
    }
}
