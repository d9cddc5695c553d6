/*
 * Wraps formula text as game expressions that are compiled on first use, or at construction when a
 * static switch is on, and adds a counting function to the game's shared expression context.
 * Compiling builds the expression, calls a setup method by reflection and reads its parsed result,
 * turning any failure into an ArgumentException that quotes the text. All evaluation methods share
 * one cached compiled instance.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Expressive.Expressions;
using HarmonyLib;
using LazyBearTechnology;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// One Taldatia expression. Compilation is lazy unless <see cref="CompileNow"/> is set,
/// so a broken formula only throws when it is first used.
/// </summary>
internal sealed class TaldatiaExpression
{
    private LazyExpression _game;

    internal TaldatiaExpression(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            throw new ArgumentException("An expression can't be empty.");
        }

        Text = text;
        // CompileNow is read only here, so changing it later doesn't compile instances that
        // already exist.
        if (CompileNow)
        {
            _game = Compile(text);
        }
    }

    internal static bool CompileNow { get; set; }

    internal string Text { get; }

    /// <summary>
    /// If Compile throws, the field stays null and the next access tries again.
    /// </summary>
    internal LazyExpression Game => _game ?? (_game = Compile(Text));

    internal void Run() => Game.Evaluate();

    internal bool IsTrue() => Game.EvaluateBool();

    internal void RunOn(WgoData target) => Game.Evaluate(target);

    internal bool IsTrueFor(WgoData target) => Game.EvaluateBool(target);

    internal static LazyExpression PureText(string value)
    {
        LazyExpression result = new LazyExpression();
        // The value is stored as a plain string without being parsed, so it is never checked as a
        // formula.
        result.FromString(value, PureValueType.String);
        return result;
    }

    /// <summary>
    /// Invariant culture keeps the sign and digits plain: -12 becomes "-12" whatever the current
    /// locale.
    /// </summary>
    internal static LazyExpression Number(int value) =>
        Formula(value.ToString(CultureInfo.InvariantCulture));

    internal static LazyExpression Formula(string text) =>
        LazyExpressionBase.ParseExpression<LazyExpression>(text) ??
        throw new ArgumentException("An expression can't be empty.");

    private static LazyExpression Compile(string text)
    {
        LazyExpression result = LazyExpressionBase.ParseExpression<LazyExpression>(text) ??
            throw new ArgumentException("An expression can't be empty.");
        try
        {
            GameParser.Parse(result);
        }
        catch (Exception e)
        {
            // Invoke wraps an error thrown inside the called method in TargetInvocationException,
            // so the inner message is used when there is one.
            string message = (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message;
            throw new ArgumentException($"The expression \"{text}\" doesn't work. {message}");
        }

        return result;
    }

    private static class GameParser
    {
        private static readonly MethodInfo _init = AccessTools.Method(typeof(LazyExpressionBase), "CheckExpressionInit");
        private static readonly AccessTools.FieldRef<LazyExpressionBase, Expressive.Expression> _parsed = AccessTools.FieldRefAccess<LazyExpressionBase, Expressive.Expression>("expression");

        internal static void Parse(LazyExpression expression)
        {
            _init.Invoke(expression, null);
            // The value is discarded, because the getter is read only for its own work; a null
            // parsed field skips the read.
            _ = _parsed(expression)?.ReferencedVariables;
        }
    }
}

internal static class TaldatiaExpressionFunctions
{
    internal static void Register()
    {
        // The property is read through reflection, with null as the instance, as for a static
        // property.
        object context = AccessTools.Property(typeof(LazyExpression), "SharedContext").GetValue(null);
        ((Expressive.Context)context).RegisterFunction("TaldatiaCount", Count, true);
        TaldatiaCraftEvents.Register((Expressive.Context)context);
    }

    private static object Count(Expressive.Expressions.IExpression[] parameters,
        System.Collections.Generic.IDictionary<string, object> values)
    {
        // Outside a game, no world data is read and the count is 0.
        if (!TaldatiaGame.IsInGame)
        {
            return 0;
        }

        int count = 0;
        // Counts from all names add up: "a" with 3 live objects and "b" with 2 give 5, while null
        // entries and temp objects are left out.
        foreach (Expressive.Expressions.IExpression parameter in parameters)
        {
            // The name itself may be an expression, such as "caldera" + "_pc".
            count += MainGame.WorldData
                .GetWgoDataList(parameter.EvaluateAsString(values))
                .Count(data => data != null && !data.isTempObject);
        }
        return count;
    }
}
