// Stand-in for DevExpress WPF 15.2 (the criteria language of FilterString, UnboundExpression and FormatCondition.Expression): not served by any registry here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// A parsed criteria text: [field] references, numbers, 'text', null, true/false; Or, And, Not;
    /// = == != &lt;&gt; &lt; &gt; &lt;= &gt;= Like, Is [Not] Null; + - * /; the functions Iif, IsNull, IsNullOrEmpty.
    /// </summary>
    abstract class CriteriaExpression
    {
        public abstract object Evaluate(Func<string, object> field);

        public static bool IsTrue(object value)
        {
            if (value is bool b)
                return b;
            if (value == null || value is DBNull)
                return false;
            return ValueComparer.IsNumber(value) && Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
        }

        static bool IsEmpty(object value)
        {
            return value == null || value is DBNull;
        }

        static readonly System.Collections.Concurrent.ConcurrentDictionary<string, CriteriaExpression> Parsed =
            new System.Collections.Concurrent.ConcurrentDictionary<string, CriteriaExpression>();

        /// <summary>The parsed criteria of a text (each text is parsed once).</summary>
        public static CriteriaExpression Parse(string text)
        {
            return Parsed.GetOrAdd(text ?? string.Empty, ParseText);
        }

        static CriteriaExpression ParseText(string text)
        {
            var parser = new Parser(text);
            var result = parser.ParseOr();
            parser.ExpectEnd();
            return result;
        }

        sealed class Constant : CriteriaExpression
        {
            readonly object _value;
            public Constant(object value) { _value = value; }
            public override object Evaluate(Func<string, object> field) { return _value; }
        }

        sealed class Field : CriteriaExpression
        {
            readonly string _name;
            public Field(string name) { _name = name; }
            public override object Evaluate(Func<string, object> field) { return field(_name); }
        }

        sealed class Unary : CriteriaExpression
        {
            readonly string _op;
            readonly CriteriaExpression _operand;
            public Unary(string op, CriteriaExpression operand) { _op = op; _operand = operand; }

            public override object Evaluate(Func<string, object> field)
            {
                object v = _operand.Evaluate(field);
                switch (_op)
                {
                    case "not": return !IsTrue(v);
                    case "isnull": return IsEmpty(v);
                    case "isnotnull": return !IsEmpty(v);
                    default: return IsEmpty(v) ? null : (object)(-Convert.ToDecimal(v, CultureInfo.InvariantCulture));
                }
            }
        }

        sealed class Binary : CriteriaExpression
        {
            readonly string _op;
            readonly CriteriaExpression _left, _right;
            public Binary(string op, CriteriaExpression left, CriteriaExpression right) { _op = op; _left = left; _right = right; }

            public override object Evaluate(Func<string, object> field)
            {
                if (_op == "and")
                    return IsTrue(_left.Evaluate(field)) && IsTrue(_right.Evaluate(field));
                if (_op == "or")
                    return IsTrue(_left.Evaluate(field)) || IsTrue(_right.Evaluate(field));
                object a = _left.Evaluate(field), b = _right.Evaluate(field);
                switch (_op)
                {
                    case "=":
                        return IsEmpty(a) || IsEmpty(b) ? IsEmpty(a) && IsEmpty(b) : ValueComparer.Instance.Compare(a, b) == 0;
                    case "<>":
                        return IsEmpty(a) || IsEmpty(b) ? IsEmpty(a) != IsEmpty(b) : ValueComparer.Instance.Compare(a, b) != 0;
                    case "<": return !IsEmpty(a) && !IsEmpty(b) && ValueComparer.Instance.Compare(a, b) < 0;
                    case ">": return !IsEmpty(a) && !IsEmpty(b) && ValueComparer.Instance.Compare(a, b) > 0;
                    case "<=": return !IsEmpty(a) && !IsEmpty(b) && ValueComparer.Instance.Compare(a, b) <= 0;
                    case ">=": return !IsEmpty(a) && !IsEmpty(b) && ValueComparer.Instance.Compare(a, b) >= 0;
                    case "like":
                        if (IsEmpty(a) || IsEmpty(b))
                            return false;
                        string pattern = "^" + Regex.Escape(Convert.ToString(b, CultureInfo.InvariantCulture)).Replace("%", ".*").Replace("_", ".") + "$";
                        return Regex.IsMatch(Convert.ToString(a, CultureInfo.CurrentCulture), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                }
                if (IsEmpty(a) || IsEmpty(b))
                    return null;
                if (_op == "+" && (a is string || b is string))
                    return Convert.ToString(a, CultureInfo.CurrentCulture) + Convert.ToString(b, CultureInfo.CurrentCulture);
                decimal x = Convert.ToDecimal(a, CultureInfo.InvariantCulture), y = Convert.ToDecimal(b, CultureInfo.InvariantCulture);
                switch (_op)
                {
                    case "+": return x + y;
                    case "-": return x - y;
                    case "*": return x * y;
                    default: return y == 0 ? null : (object)(x / y);
                }
            }
        }

        sealed class Function : CriteriaExpression
        {
            readonly string _name;
            readonly List<CriteriaExpression> _args;
            public Function(string name, List<CriteriaExpression> args) { _name = name; _args = args; }

            public override object Evaluate(Func<string, object> field)
            {
                switch (_name)
                {
                    case "iif":
                        // Iif(c1, v1, c2, v2, ..., else)
                        int i = 0;
                        for (; i + 1 < _args.Count; i += 2)
                            if (IsTrue(_args[i].Evaluate(field)))
                                return _args[i + 1].Evaluate(field);
                        return i < _args.Count ? _args[i].Evaluate(field) : null;
                    case "isnull":
                        object v = _args[0].Evaluate(field);
                        if (_args.Count == 1)
                            return IsEmpty(v);
                        return IsEmpty(v) ? _args[1].Evaluate(field) : v;
                    case "isnullorempty":
                        object s = _args[0].Evaluate(field);
                        return IsEmpty(s) || Convert.ToString(s, CultureInfo.InvariantCulture).Length == 0;
                    // Only Iif, IsNull and IsNullOrEmpty are evaluated here; any other function
                    // name still parses, and only throws this FormatException when it is
                    // evaluated. The DevExpress criteria language has many more functions, such as
                    // Contains, StartsWith and Len.
                    default:
                        throw new FormatException("Unknown function " + _name);
                }
            }
        }

        sealed class Parser
        {
            readonly string _text;
            int _pos;

            public Parser(string text) { _text = text ?? string.Empty; }

            void SkipSpace()
            {
                while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
                    _pos++;
            }

            bool TryWord(string word)
            {
                SkipSpace();
                if (string.Compare(_text, _pos, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0)
                    return false;
                int end = _pos + word.Length;
                if (end < _text.Length && (char.IsLetterOrDigit(_text[end]) || _text[end] == '_'))
                    return false;
                _pos = end;
                return true;
            }

            bool TrySymbol(string symbol)
            {
                SkipSpace();
                if (string.Compare(_text, _pos, symbol, 0, symbol.Length, StringComparison.Ordinal) != 0)
                    return false;
                _pos += symbol.Length;
                return true;
            }

            public void ExpectEnd()
            {
                SkipSpace();
                if (_pos < _text.Length)
                    throw new FormatException("Unexpected text at " + _pos + " in " + _text);
            }

            public CriteriaExpression ParseOr()
            {
                var left = ParseAnd();
                while (TryWord("or") || TrySymbol("||"))
                    left = new Binary("or", left, ParseAnd());
                return left;
            }

            CriteriaExpression ParseAnd()
            {
                var left = ParseNot();
                while (TryWord("and") || TrySymbol("&&"))
                    left = new Binary("and", left, ParseNot());
                return left;
            }

            CriteriaExpression ParseNot()
            {
                if (TryWord("not"))
                    return new Unary("not", ParseNot());
                return ParseComparison();
            }

            CriteriaExpression ParseComparison()
            {
                var left = ParseAdditive();
                if (TryWord("is"))
                {
                    bool not = TryWord("not");
                    if (!TryWord("null"))
                        throw new FormatException("Expected Null in " + _text);
                    return new Unary(not ? "isnotnull" : "isnull", left);
                }
                if (TryWord("like"))
                    return new Binary("like", left, ParseAdditive());
                string[] ops = { "==", "!=", "<>", "<=", ">=", "=", "<", ">" };
                foreach (var op in ops)
                    if (TrySymbol(op))
                    {
                        string name = op == "==" ? "=" : op == "!=" ? "<>" : op;
                        return new Binary(name, left, ParseAdditive());
                    }
                // DevExpress also accepts In (...) and Between (...) after an operand, but here
                // they are not parsed. The leftover text then fails with a FormatException, either
                // from ExpectEnd or from a missing ')'.
                return left;
            }

            CriteriaExpression ParseAdditive()
            {
                var left = ParseMultiplicative();
                while (true)
                {
                    if (TrySymbol("+")) left = new Binary("+", left, ParseMultiplicative());
                    else if (TrySymbol("-")) left = new Binary("-", left, ParseMultiplicative());
                    else return left;
                }
            }

            CriteriaExpression ParseMultiplicative()
            {
                var left = ParseUnary();
                while (true)
                {
                    if (TrySymbol("*")) left = new Binary("*", left, ParseUnary());
                    else if (TrySymbol("/")) left = new Binary("/", left, ParseUnary());
                    else return left;
                }
            }

            CriteriaExpression ParseUnary()
            {
                if (TrySymbol("-"))
                    return new Unary("neg", ParseUnary());
                return ParsePrimary();
            }

            CriteriaExpression ParsePrimary()
            {
                SkipSpace();
                if (_pos >= _text.Length)
                    throw new FormatException("Unexpected end of " + _text);
                char c = _text[_pos];
                if (c == '(')
                {
                    _pos++;
                    var inner = ParseOr();
                    if (!TrySymbol(")"))
                        throw new FormatException("Expected ) in " + _text);
                    return inner;
                }
                if (c == '[')
                {
                    int end = _text.IndexOf(']', _pos);
                    if (end < 0)
                        throw new FormatException("Expected ] in " + _text);
                    string name = _text.Substring(_pos + 1, end - _pos - 1);
                    _pos = end + 1;
                    return new Field(name);
                }
                if (c == '\'')
                {
                    var sb = new StringBuilder();
                    _pos++;
                    while (_pos < _text.Length)
                    {
                        if (_text[_pos] == '\'')
                        {
                            if (_pos + 1 < _text.Length && _text[_pos + 1] == '\'')
                            {
                                sb.Append('\'');
                                _pos += 2;
                                continue;
                            }
                            _pos++;
                            return new Constant(sb.ToString());
                        }
                        sb.Append(_text[_pos++]);
                    }
                    throw new FormatException("Unclosed text in " + _text);
                }
                if (char.IsDigit(c) || c == '.')
                {
                    int start = _pos;
                    while (_pos < _text.Length && (char.IsDigit(_text[_pos]) || _text[_pos] == '.'))
                        _pos++;
                    return new Constant(decimal.Parse(_text.Substring(start, _pos - start), CultureInfo.InvariantCulture));
                }
                if (TryWord("null") || TrySymbol("?"))
                    return new Constant(null);
                if (TryWord("true"))
                    return new Constant(true);
                if (TryWord("false"))
                    return new Constant(false);
                if (char.IsLetter(c))
                {
                    int start = _pos;
                    while (_pos < _text.Length && (char.IsLetterOrDigit(_text[_pos]) || _text[_pos] == '_'))
                        _pos++;
                    string name = _text.Substring(start, _pos - start).ToLowerInvariant();
                    if (!TrySymbol("("))
                        throw new FormatException("Expected ( after " + name + " in " + _text);
                    var args = new List<CriteriaExpression>();
                    if (!TrySymbol(")"))
                    {
                        do
                            args.Add(ParseOr());
                        while (TrySymbol(","));
                        if (!TrySymbol(")"))
                            throw new FormatException("Expected ) in " + _text);
                    }
                    return new Function(name, args);
                }
                // A #...# date literal, which DevExpress criteria text accepts, ends up here and
                // throws.
                throw new FormatException("Unexpected '" + c + "' in " + _text);
            }
        }
    }
}
