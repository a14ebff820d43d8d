// Stand-in for the CalcEngine formula evaluator, an outside library that NuGet does not serve.
// Written from its callers (BetBotPro/Views/BBPCalcEngineWrapper.cs and the sample formulas of
// BetBotPro/Views/ExtraScenarios2Window.cs), with only the members they use. It parses and
// evaluates for real: numbers, "text", variables, members of the DataContext such as
// Runners(i).BackPrice, registered functions, And(...), unary minus, + - * / and the comparisons
// = <> < > <= >=. A missing (null) value makes arithmetic give null; it is equal only to another
// missing value, and every < > <= >= comparison with it is false.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace CalcEngine
{
    /// <summary>
    /// A function the formulas can call. The arguments arrive unevaluated.
    /// </summary>
    public delegate object CalcEngineFunction(List<Expression> parms);

    /// <summary>
    /// Unlike the real CalcEngine, this stub has no Evaluate(string) method and no expression
    /// cache. Callers must Parse a formula and then evaluate the returned Expression.
    /// </summary>
    public class CalcEngine
    {
        private readonly Dictionary<string, FunctionDefinition> _functions = new Dictionary<string, FunctionDefinition>(StringComparer.OrdinalIgnoreCase);

        public CalcEngine()
        {
            // Only And is registered here, while the real CalcEngine registers its whole built-in
            // function library (If, Or, Not, Abs, Sum and many more) in its constructor. In this
            // stub such a call with one argument is read as an indexed DataContext member and
            // fails when evaluated. With any other number of arguments it throws a FormatException
            // naming an unknown function.
            _functions.Add("And", new FunctionDefinition(1, int.MaxValue, And));
        }

        /// <summary>
        /// Reads number text in formulas, and the list separator between function arguments.
        /// </summary>
        public CultureInfo CultureInfo { get; set; } = CultureInfo.InvariantCulture;

        public IDictionary<string, object> Variables { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Object whose public properties the formulas name, e.g. Runners in Runners(0).Rank.
        /// </summary>
        public object DataContext { get; set; }

        /// <summary>
        /// Registers a function that takes exactly parmCount arguments.
        /// </summary>
        public void RegisterFunction(string functionName, int parmCount, CalcEngineFunction fn)
        {
            _functions[functionName] = new FunctionDefinition(parmCount, parmCount, fn);
        }

        /// <summary>
        /// Parses a formula. A syntax error throws a FormatException naming the position.
        /// </summary>
        public Expression Parse(string expression)
        {
            return new Parser(this, expression ?? "").ParseFormula();
        }

        private static object And(List<Expression> parms)
        {
            bool result = true;
            foreach (Expression p in parms)
            {
                result &= Expression.ToBool(p.Evaluate());
            }
            return result;
        }

        private class FunctionDefinition
        {
            public FunctionDefinition(int minParms, int maxParms, CalcEngineFunction fn)
            {
                MinParms = minParms;
                MaxParms = maxParms;
                Function = fn;
            }

            public int MinParms { get; }
            public int MaxParms { get; }
            public CalcEngineFunction Function { get; }
        }

        /// <summary>
        /// Recursive descent over the formula text. Lowest precedence first: comparison, then
        /// + and -, then * and /, then unary signs, then values with their .Member parts.
        /// </summary>
        private class Parser
        {
            private readonly CalcEngine _engine;
            private readonly string _text;
            private readonly CultureInfo _culture;
            private readonly string _decimalSeparator;
            private readonly char _listSeparator;
            private int _pos;

            public Parser(CalcEngine engine, string text)
            {
                _engine = engine;
                _text = text;
                _culture = engine.CultureInfo ?? CultureInfo.InvariantCulture;
                _decimalSeparator = _culture.NumberFormat.NumberDecimalSeparator;
                _listSeparator = _culture.TextInfo.ListSeparator.Length == 1 ? _culture.TextInfo.ListSeparator[0] : ',';
            }

            public Expression ParseFormula()
            {
                Expression result = ParseComparison();
                SkipSpaces();
                if (_pos < _text.Length)
                {
                    throw Error("Unexpected '" + _text[_pos] + "'");
                }
                return result;
            }

            private Expression ParseComparison()
            {
                Expression left = ParseAdditive();
                string op = ReadOperator("<>", "<=", ">=", "=", "<", ">");
                if (op == null)
                {
                    return left;
                }
                Expression right = ParseAdditive();
                return Make(() => Expression.Compare(op, left.Evaluate(), right.Evaluate(), _culture));
            }

            /// <summary>
            /// The only arithmetic operators here are + - * and /. The real CalcEngine also parses
            /// &amp; to join text and ^ for powers. Here either one is left unread, and
            /// ParseFormula then throws a FormatException at that character.
            /// </summary>
            private Expression ParseAdditive()
            {
                return ParseArithmetic(ParseMultiplicative, "+", "-");
            }

            private Expression ParseMultiplicative()
            {
                return ParseArithmetic(ParseUnary, "*", "/");
            }

            private Expression ParseArithmetic(Func<Expression> parseOperand, params string[] operators)
            {
                Expression result = parseOperand();
                string op;
                while ((op = ReadOperator(operators)) != null)
                {
                    result = Arithmetic(op, result, parseOperand());
                }
                return result;
            }

            private Expression ParseUnary()
            {
                string op = ReadOperator("-", "+");
                if (op == null)
                {
                    return ParsePostfix();
                }
                Expression operand = ParseUnary();
                if (op == "+")
                {
                    return operand;
                }
                return Make(() =>
                {
                    object v = operand.Evaluate();
                    return v == null ? (object)null : -Convert.ToDouble(v, _culture);
                });
            }

            private Expression ParsePostfix()
            {
                Expression result = ParsePrimary();
                while (ReadOperator(".") != null)
                {
                    Expression target = result;
                    string name = ReadIdentifier() ?? throw Error("Member name expected");
                    result = Make(() => GetMember(target.Evaluate(), name));
                }
                return result;
            }

            private Expression ParsePrimary()
            {
                SkipSpaces();
                if (_pos >= _text.Length)
                {
                    throw Error("Value expected");
                }
                char c = _text[_pos];
                if (char.IsDigit(c))
                {
                    return ParseNumber();
                }
                if (c == '"')
                {
                    return ParseString();
                }
                if (c == '(')
                {
                    _pos++;
                    Expression inner = ParseComparison();
                    Expect(')');
                    return inner;
                }
                string name = ReadIdentifier() ?? throw Error("Unexpected '" + c + "'");
                SkipSpaces();
                if (_pos < _text.Length && _text[_pos] == '(')
                {
                    _pos++;
                    return ParseCall(name, ParseArguments());
                }
                return Make(() => GetIdentifier(name));
            }

            private Expression ParseCall(string name, List<Expression> args)
            {
                if (_engine._functions.TryGetValue(name, out FunctionDefinition fn))
                {
                    if (args.Count < fn.MinParms || args.Count > fn.MaxParms)
                    {
                        throw Error("Wrong number of arguments for " + name + ": " + args.Count);
                    }
                    return Make(() => fn.Function(args));
                }
                // Not a function: an indexed member of the DataContext, e.g. Runners(2).
                if (args.Count != 1)
                {
                    throw Error("Unknown function " + name);
                }
                return Make(() =>
                {
                    object member = GetMember(_engine.DataContext, name);
                    IList list = member as IList ?? throw new InvalidOperationException(name + " is not a list");
                    return list[(int)Convert.ToDouble(args[0].Evaluate(), _culture)];
                });
            }

            private List<Expression> ParseArguments()
            {
                List<Expression> args = new List<Expression>();
                SkipSpaces();
                if (_pos < _text.Length && _text[_pos] == ')')
                {
                    _pos++;
                    return args;
                }
                while (true)
                {
                    args.Add(ParseComparison());
                    SkipSpaces();
                    if (_pos < _text.Length && _text[_pos] == _listSeparator)
                    {
                        _pos++;
                        continue;
                    }
                    Expect(')');
                    return args;
                }
            }

            private Expression ParseNumber()
            {
                int start = _pos;
                while (_pos < _text.Length && char.IsDigit(_text[_pos]))
                {
                    _pos++;
                }
                if (_text.IndexOf(_decimalSeparator, _pos, StringComparison.Ordinal) == _pos)
                {
                    _pos += _decimalSeparator.Length;
                    while (_pos < _text.Length && char.IsDigit(_text[_pos]))
                    {
                        _pos++;
                    }
                }
                object value = double.Parse(_text.Substring(start, _pos - start), NumberStyles.AllowDecimalPoint, _culture);
                return Make(() => value);
            }

            /// <summary>
            /// Text between double quotes; a doubled quote stands for one quote.
            /// </summary>
            private Expression ParseString()
            {
                int start = _pos;
                _pos++;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                while (true)
                {
                    if (_pos >= _text.Length)
                    {
                        _pos = start;
                        throw Error("Unterminated text");
                    }
                    char c = _text[_pos++];
                    if (c == '"')
                    {
                        if (_pos < _text.Length && _text[_pos] == '"')
                        {
                            _pos++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    sb.Append(c);
                }
                object value = sb.ToString();
                return Make(() => value);
            }

            private object GetIdentifier(string name)
            {
                if (_engine.Variables.TryGetValue(name, out object value))
                {
                    return value;
                }
                if (_engine.DataContext != null && FindProperty(_engine.DataContext, name) != null)
                {
                    return GetMember(_engine.DataContext, name);
                }
                throw new InvalidOperationException("Unknown name " + name);
            }

            private static object GetMember(object target, string name)
            {
                if (target == null)
                {
                    throw new InvalidOperationException("Cannot read " + name + " of an empty value");
                }
                PropertyInfo property = FindProperty(target, name) ?? throw new InvalidOperationException(target.GetType().Name + " has no member " + name);
                return property.GetValue(target, null);
            }

            private static PropertyInfo FindProperty(object target, string name)
            {
                return target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(p => p.GetIndexParameters().Length == 0 && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            }

            private Expression Arithmetic(string op, Expression left, Expression right)
            {
                return Make(() =>
                {
                    object a = left.Evaluate();
                    object b = right.Evaluate();
                    if (a == null || b == null)
                    {
                        return null;
                    }
                    double x = Convert.ToDouble(a, _culture);
                    double y = Convert.ToDouble(b, _culture);
                    switch (op)
                    {
                        case "+": return x + y;
                        case "-": return x - y;
                        case "*": return x * y;
                        default: return x / y;
                    }
                });
            }

            private Expression Make(Func<object> evaluate)
            {
                return new Expression(evaluate, _culture);
            }

            private string ReadOperator(params string[] operators)
            {
                SkipSpaces();
                foreach (string op in operators)
                {
                    if (string.CompareOrdinal(_text, _pos, op, 0, op.Length) == 0)
                    {
                        _pos += op.Length;
                        return op;
                    }
                }
                return null;
            }

            private string ReadIdentifier()
            {
                SkipSpaces();
                int start = _pos;
                if (_pos < _text.Length && (char.IsLetter(_text[_pos]) || _text[_pos] == '_'))
                {
                    while (_pos < _text.Length && (char.IsLetterOrDigit(_text[_pos]) || _text[_pos] == '_'))
                    {
                        _pos++;
                    }
                }
                return _pos > start ? _text.Substring(start, _pos - start) : null;
            }

            private void Expect(char c)
            {
                SkipSpaces();
                if (_pos >= _text.Length || _text[_pos] != c)
                {
                    throw Error("'" + c + "' expected");
                }
                _pos++;
            }

            private void SkipSpaces()
            {
                while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
                {
                    _pos++;
                }
            }

            private FormatException Error(string message)
            {
                return new FormatException(message + " at position " + (_pos + 1) + " of the formula");
            }
        }
    }

    /// <summary>
    /// A parsed part of a formula. Evaluate works it out anew on each call, so it sees the
    /// current variables and DataContext.
    /// </summary>
    public class Expression
    {
        private readonly Func<object> _evaluate;
        private readonly CultureInfo _culture;

        internal Expression(Func<object> evaluate, CultureInfo culture)
        {
            _evaluate = evaluate;
            _culture = culture;
        }

        public object Evaluate()
        {
            return _evaluate();
        }

        public static explicit operator string(Expression x)
        {
            return Convert.ToString(x.Evaluate(), x._culture);
        }

        public static explicit operator double(Expression x)
        {
            return Convert.ToDouble(x.Evaluate(), x._culture);
        }

        internal static bool ToBool(object value)
        {
            if (value == null)
            {
                return false;
            }
            if (value is string s)
            {
                return bool.Parse(s);
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
        }

        /// <summary>
        /// Numbers, true/false and text that reads as a number compare by value; other text
        /// compares ignoring case.
        /// </summary>
        internal static bool Compare(string op, object a, object b, CultureInfo culture)
        {
            if (a == null || b == null)
            {
                bool bothMissing = a == null && b == null;
                return op == "=" ? bothMissing : op == "<>" && !bothMissing;
            }
            int order = TryNumber(a, culture, out double x) && TryNumber(b, culture, out double y)
                ? x.CompareTo(y)
                : string.Compare(Convert.ToString(a, culture), Convert.ToString(b, culture), culture, CompareOptions.IgnoreCase);
            switch (op)
            {
                case "=": return order == 0;
                case "<>": return order != 0;
                case "<": return order < 0;
                case ">": return order > 0;
                case "<=": return order <= 0;
                default: return order >= 0;
            }
        }

        private static bool TryNumber(object value, CultureInfo culture, out double number)
        {
            TypeCode code = Convert.GetTypeCode(value);
            if (code == TypeCode.Boolean || (code >= TypeCode.SByte && code <= TypeCode.Decimal))
            {
                number = Convert.ToDouble(value, culture);
                return true;
            }
            return double.TryParse(value as string, NumberStyles.Float, culture, out number);
        }
    }
}
