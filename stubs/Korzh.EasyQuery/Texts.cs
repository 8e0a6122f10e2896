// Stand-in for Korzh EasyQuery (not served): value items, the display-format parser, the panels'
// text table and edit modes used by the query-builder rows.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;

namespace Korzh.EasyQuery
{
    public enum EditModeKind { All, FixedExpressions, ValuesOnly, None }

    public class ValueItem
    {
        public ValueItem(string text) : this(text, text) { }

        public ValueItem(string value, string text)
        {
            Value = value;
            Text = text;
        }

        public string Value { get; set; }
        public string Text { get; set; }
        public ValueItemList Children { get; set; } = new ValueItemList();
        public override string ToString() { return Text; }
    }

    public class ValueItemList : List<ValueItem>
    {
    }

    /// <summary>
    /// Splits an operator's display format into tokens: {exprN} is the N-th expression (from 1),
    /// [[text]] is the operator, anything else is plain text.
    /// </summary>
    public class DisplayFormatParser
    {
        private static readonly Regex TokenRegex = new Regex(@"\{expr(\d+)\}|\[\[(.*?)\]\]|[^{\[]+|[{\[]", RegexOptions.IgnoreCase);

        public enum TokenType { None, Operator, Expression, Text }

        private Match match;
        private bool started;
        private string format;

        public TokenType Token { get; private set; }
        public string TokenText { get; private set; }
        public int ExprNum { get; private set; }

        public void Start(string displayFormat)
        {
            format = displayFormat ?? "";
            started = false;
            Token = TokenType.None;
        }

        public bool Next()
        {
            while (true)
            {
                match = started ? match.NextMatch() : TokenRegex.Match(format);
                started = true;
                if (!match.Success)
                {
                    Token = TokenType.None;
                    return false;
                }
                if (match.Groups[1].Success)
                {
                    Token = TokenType.Expression;
                    ExprNum = int.Parse(match.Groups[1].Value);
                    TokenText = match.Value;
                    return true;
                }
                if (match.Groups[2].Success)
                {
                    Token = TokenType.Operator;
                    TokenText = match.Groups[2].Value;
                    return true;
                }
                var text = match.Value.Trim();
                if (text.Length == 0) continue;
                Token = TokenType.Text;
                TokenText = text;
                return true;
            }
        }

        /// <summary>The highest expression number in the format (0 for none).</summary>
        public static int CountExpressions(string displayFormat)
        {
            int max = 0;
            var p = new DisplayFormatParser();
            p.Start(displayFormat);
            while (p.Next())
                if (p.Token == TokenType.Expression) max = Math.Max(max, p.ExprNum);
            return max;
        }
    }

    /// <summary>The texts the query panels show, by key; a key with no text is shown as itself.</summary>
    public class TextResources
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>
        {
            { "CmdNone", "None" }, { "CmdAscending", "Ascending" }, { "CmdDescending", "Descending" },
            { "CmdUnsorted", "Not sorted" }, { "CmdNotSorted", "Not sorted" }, { "CmdGroupSort", "Sorting" },
            { "CmdDeleteColumn", "Delete column" }, { "CmdMoveUp", "Move up" }, { "CmdMoveDown", "Move down" },
            { "CmdClickToAddColumn", "Click here to add a column" }, { "CmdSwitchConditionType", "Click to switch the value type" },
            { "ColTypeSimple", "Simple column" }, { "ColTypeAggrFunc", "Aggregate column" },
            { "ConditionTypeConstant", "Constant value" }, { "ConditionTypeAttribute", "Attribute" },
            { "ConditionTypeParentAttribute", "Parent attribute" },
            { "StrClickHere", "[click here]" }, { "MsgOf", "of" }, { "MsgAs", "as" },
            { "True", "True" }, { "False", "False" }, { "Today", "Today" }, { "Yesterday", "Yesterday" },
            { "Tomorrow", "Tomorrow" }, { "FirstDayOfMonth", "First day of month" }, { "FirstDayOfYear", "First day of year" },
            { "Now", "Now" }, { "HourStart", "Start of hour" }, { "Midnight", "Midnight" }, { "Noon", "Noon" }
        };

        public string Get(string key)
        {
            string text;
            return key != null && texts.TryGetValue(key, out text) ? text : key;
        }

    }

    public static class QueryPanel
    {
        public static TextResources Texts { get; } = new TextResources();
    }

    public static class QueryColumnsPanel
    {
        public enum EditModeKind { All, FixedList, FixedColumns, FixedColumnsDontMove, SortingOnly, OrderOnly, None }
    }

    public delegate void ValueRequestEventHandler(object sender, ValueRequestEventArgs e);

    /// <summary>Asks a handler up the tree for a condition value; the handler sets Value and Text.</summary>
    public class ValueRequestEventArgs : RoutedEventArgs
    {
        public ValueRequestEventArgs(Query.SimpleCondition condition, string value, string text, string data, RoutedEvent routedEvent)
            : base(routedEvent)
        {
            Condition = condition;
            Value = value;
            Text = text;
            Data = data;
        }

        public Query.SimpleCondition Condition { get; }
        public string Value { get; set; }
        public string Text { get; set; }
        public string Data { get; set; }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((ValueRequestEventHandler)genericHandler)(genericTarget, this);
        }
    }
}
