// Stand-in for the game's localisation (LLBase: the current language's table of texts by key, with
// its #(key) and @(GameKey) markup) and its expressions (LazyExpression, and the Expressive engine
// under it, which hands the evaluation on to NCalc, with the game's SetWGOPar).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace LazyBearTechnology
{
    /// <summary>The keys of other texts nested in a text as #(key).</summary>
    public class NestedLocalesMetaInfo
    {
        public List<string> nestedKeys = new List<string>();
    }

    /// <summary>The game keys named in a text as @(GameKey), which show as the key's binding.</summary>
    public class ReplacementKeysMetadata
    {
        public string key;
        public List<string> gameKeys = new List<string>();
    }

    /// <summary>The texts of one language, by key.</summary>
    public class LLBase
    {
        private static readonly Regex _nested = new Regex(@"#\(([^()]+)\)");
        private static readonly Regex _gameKey = new Regex(@"@\(([^()]+)\)");

        // The table the static lookups read: the last one built.
        private static LLBase current;

        // The texts as they come with the language, before InitHashDictionary builds the table.
        private readonly Dictionary<string, string> sourceTexts;

        private readonly Dictionary<string, string> hashDictionary = new Dictionary<string, string>();
        private readonly Dictionary<string, NestedLocalesMetaInfo> nestedLocales = new Dictionary<string, NestedLocalesMetaInfo>();
        private readonly Dictionary<string, ReplacementKeysMetadata> replacementKeys = new Dictionary<string, ReplacementKeysMetadata>();

        public LLBase(string language, IDictionary<string, string> texts)
        {
            this.language = language;
            sourceTexts = new Dictionary<string, string>(texts ?? new Dictionary<string, string>());
        }

        public readonly string language;

        /// <summary>The language of the table in use, or an empty string before one is built.</summary>
        public static string CurrentLang => current?.language ?? string.Empty;

        /// <summary>
        /// Builds the table from the language's texts, with the markup of each text read, and makes
        /// it the one the lookups use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitHashDictionary()
        {
            hashDictionary.Clear();
            nestedLocales.Clear();
            replacementKeys.Clear();
            foreach (KeyValuePair<string, string> pair in sourceTexts)
            {
                string text = pair.Value ?? string.Empty;
                nestedLocales[pair.Key] = GetNestedLocalesMetaInfo(ref text);
                replacementKeys[pair.Key] = FormReplacementMetadataFor(pair.Key, ref text);
                hashDictionary[pair.Key] = text;
            }

            current = this;
        }

        /// <summary>The text of the key, with its nested texts filled in; the key itself when there is none.</summary>
        public static string L(string key) => current?.Lookup(key, 0) ?? key;

        public static bool HasL(string key) => key != null && current != null && current.hashDictionary.ContainsKey(key);

        private string Lookup(string key, int depth)
        {
            if (key == null || !hashDictionary.TryGetValue(key, out string text))
            {
                return key;
            }

            // Nested texts are filled in a few levels deep, which also stops a text that nests itself.
            if (depth < 8 && nestedLocales.TryGetValue(key, out NestedLocalesMetaInfo nested) && nested.nestedKeys.Count > 0)
            {
                text = _nested.Replace(text, match => Lookup(match.Groups[1].Value, depth + 1));
            }

            return text;
        }

        /// <summary>Reads the #(key) markup of a text: which keys it nests.</summary>
        private NestedLocalesMetaInfo GetNestedLocalesMetaInfo(ref string text)
        {
            var info = new NestedLocalesMetaInfo();
            foreach (Match match in _nested.Matches(text ?? string.Empty))
            {
                info.nestedKeys.Add(match.Groups[1].Value);
            }

            return info;
        }

        /// <summary>Reads the @(GameKey) markup of a text: which game keys it shows.</summary>
        private ReplacementKeysMetadata FormReplacementMetadataFor(string key, ref string text)
        {
            var metadata = new ReplacementKeysMetadata { key = key };
            foreach (Match match in _gameKey.Matches(text ?? string.Empty))
            {
                metadata.gameKeys.Add(match.Groups[1].Value);
            }

            return metadata;
        }
    }
}

/// <summary>The kind of a plain value an expression can stand for.</summary>
public enum PureValueType
{
    String,
    Int,
    Float,
    Bool,
}

/// <summary>An expression of the game, parsed from its text when it is first used.</summary>
public class LazyExpressionBase
{
    // The text the expression was made from.
    private string expressionStringUnparsed;

    // The parsed expression, made on first use (and not saved with the expression).
    [NonSerialized]
    private Expressive.Expression expression;

    // A plain value stands in for an expression when the expression is made from one.
    private bool isPureValue;
    private object pureValue;

    /// <summary>An expression of the given type made from the text, or null for an empty text.</summary>
    public static T ParseExpression<T>(string text) where T : LazyExpressionBase, new()
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        return new T { expressionStringUnparsed = text };
    }

    /// <summary>Makes this stand for a plain value of the given type, read from the text.</summary>
    public void FromString(string value, PureValueType type)
    {
        expressionStringUnparsed = value;
        expression = null;
        isPureValue = true;
        pureValue = type switch
        {
            PureValueType.Int => int.Parse(value, CultureInfo.InvariantCulture),
            PureValueType.Float => float.Parse(value, CultureInfo.InvariantCulture),
            PureValueType.Bool => bool.Parse(value),
            _ => value,
        };
    }

    protected object EvaluateOn(WgoData target)
    {
        if (isPureValue)
        {
            return pureValue;
        }

        CheckExpressionInit();
        var variables = new Dictionary<string, object> { ["wgo"] = target };
        return expression.Evaluate(variables);
    }

    /// <summary>Parses the text the first time the expression is needed.</summary>
    private void CheckExpressionInit()
    {
        if (expression == null && !isPureValue)
        {
            expression = new Expressive.Expression(expressionStringUnparsed, LazyExpression.SharedContext);
        }
    }
}

/// <summary>An expression of the game: a formula that is run or checked, on its own or for a world object.</summary>
public class LazyExpression : LazyExpressionBase
{
    /// <summary>The functions every expression of the game can call.</summary>
    internal static Expressive.Context SharedContext { get; } = new Expressive.Context();

    /// <summary>The game's own function SetWGOPar(name, value): sets a parameter of the world object "wgo".</summary>
    static LazyExpression() => SharedContext.RegisterFunction("SetWGOPar", (parameters, values) =>
    {
        ((WgoData)values["wgo"]).SetGameRes(parameters[0].EvaluateAsString(values),
            float.Parse(parameters[1].EvaluateAsString(values), CultureInfo.InvariantCulture));
        return null;
    }, false);

    public object Evaluate() => EvaluateOn(null);

    /// <summary>Evaluates with the world object as the variable "wgo".</summary>
    public object Evaluate(WgoData target) => EvaluateOn(target);

    public bool EvaluateBool() => ToBool(EvaluateOn(null));

    public bool EvaluateBool(WgoData target) => ToBool(EvaluateOn(target));

    private static bool ToBool(object value) => value switch
    {
        null => false,
        bool flag => flag,
        string text => bool.TryParse(text, out bool parsed) ? parsed : text.Length > 0,
        _ => Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0d,
    };
}

namespace Expressive
{
    using Expressive.Expressions;

    /// <summary>The functions expressions can call, by name.</summary>
    public class Context
    {
        private readonly Dictionary<string, Func<IExpression[], IDictionary<string, object>, object>> functions =
            new Dictionary<string, Func<IExpression[], IDictionary<string, object>, object>>();

        /// <summary>Adds a function; a name already taken is replaced only when <paramref name="overwrite"/> is set.</summary>
        public void RegisterFunction(string functionName, Func<IExpression[], IDictionary<string, object>, object> function, bool overwrite)
        {
            if (functions.ContainsKey(functionName) && !overwrite)
            {
                throw new InvalidOperationException("A function named " + functionName + " is already registered.");
            }

            functions[functionName] = function;
        }

        internal IEnumerable<KeyValuePair<string, Func<IExpression[], IDictionary<string, object>, object>>> Functions => functions;
    }

    /// <summary>A parsed expression, evaluated by NCalc.</summary>
    public class Expression
    {
        private readonly string text;
        private readonly Context context;

        /// <summary>Parses the text; a text that is not an expression throws.</summary>
        public Expression(string expression, Context context)
        {
            text = expression;
            this.context = context ?? new Context();
            var parsed = new NCalc.Expression(text);
            if (parsed.HasErrors())
            {
                throw new FormatException("\"" + text + "\" is not an expression: " + parsed.Error?.Message);
            }
        }

        /// <summary>The names of the variables the expression reads.</summary>
        public ICollection<string> ReferencedVariables => new NCalc.Expression(text).GetParameterNames();

        public object Evaluate(IDictionary<string, object> variables)
        {
            IDictionary<string, object> values = variables ?? new Dictionary<string, object>();
            var calculation = new NCalc.Expression(text, NCalc.ExpressionOptions.AllowNullParameter);
            foreach (KeyValuePair<string, object> variable in values)
            {
                calculation.Parameters[variable.Key] = variable.Value;
            }

            foreach (KeyValuePair<string, Func<IExpression[], IDictionary<string, object>, object>> function in context.Functions)
            {
                Func<IExpression[], IDictionary<string, object>, object> call = function.Value;
                calculation.Functions[function.Key] = data =>
                    call(Enumerable.Range(0, data.Count).Select(index => (IExpression)new Argument(data, index)).ToArray(), values);
            }

            return calculation.Evaluate();
        }

        /// <summary>One argument of a function call, evaluated when the function asks for it.</summary>
        private sealed class Argument : IExpression
        {
            private readonly NCalc.Handlers.FunctionData data;
            private readonly int index;

            public Argument(NCalc.Handlers.FunctionData data, int index)
            {
                this.data = data;
                this.index = index;
            }

            public string EvaluateAsString(IDictionary<string, object> variables) =>
                Convert.ToString(data.Evaluate(index), CultureInfo.InvariantCulture);
        }
    }
}

namespace Expressive.Expressions
{
    /// <summary>A part of an expression, such as an argument of a function call.</summary>
    public interface IExpression
    {
        string EvaluateAsString(IDictionary<string, object> variables);
    }
}
