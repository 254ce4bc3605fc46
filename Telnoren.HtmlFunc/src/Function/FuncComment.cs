using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Exceptions;

namespace Telnoren.HtmlFunc.Function
{
    /// <summary>
    /// One marker comment read into its kind, its form and its parameters:
    /// open &lt;!--#Kind key="value"--&gt;, close &lt;!--/#Kind--&gt;, single &lt;!--#Kind key="value" /--&gt;.
    /// Kind and key names are case-insensitive.
    /// </summary>
    public class FuncComment
    {
        private static readonly Regex MarkerRegex = new Regex(@"^<!--\s*(?<close>/)?#(?<kind>[A-Za-z]\w*)(?<parameters>.*?)(?<single>/)?\s*-->$", RegexOptions.Singleline);
        private static readonly Regex ParameterRegex = new Regex(@"\G\s*(?<key>[\w\-]+)\s*=\s*(""(?<value>[^""]*)""|'(?<value>[^']*)')");

        /// <summary>
        /// The page settings, the only kinds written as single markers.
        /// </summary>
        public static readonly FuncType[] SingleTypes = { FuncType.Title, FuncType.Layout, FuncType.Parent, FuncType.HomePage, FuncType.ShowMenu, FuncType.MenuIndex };

        public FuncType Type { get; private set; }
        public bool IsClose { get; private set; }
        public bool IsSingle { get; private set; }
        public IList<KeyValuePair<string, string>> Parameters { get; private set; }
        public HtmlCommentNode Node { get; private set; }

        /// <summary>
        /// Returns null for a comment that is no marker, including one with an unknown kind.
        /// </summary>
        public static FuncComment Read(string fileName, HtmlCommentNode node)
        {
            var match = MarkerRegex.Match(node.Comment);
            FuncType type;
            if (!match.Success || !Enum.TryParse(match.Groups["kind"].Value, true, out type))
                return null;
            var marker = new FuncComment()
            {
                Type = type,
                IsClose = match.Groups["close"].Success,
                IsSingle = match.Groups["single"].Success,
                Parameters = new List<KeyValuePair<string, string>>(),
                Node = node
            };
            var text = match.Groups["parameters"].Value;
            var position = 0;
            for (var p = ParameterRegex.Match(text); p.Success; p = p.NextMatch())
            {
                marker.Parameters.Add(new KeyValuePair<string, string>(p.Groups["key"].Value, p.Groups["value"].Value));
                position = p.Index + p.Length;
            }
            if (text.Substring(position).Trim().Length > 0 || (marker.IsClose && (marker.IsSingle || marker.Parameters.Count > 0)))
                throw new FuncCommentNodeException(fileName, node);
            // A page setting has no region, and every other kind has one.
            if (SingleTypes.Contains(type) != marker.IsSingle)
                throw new FuncCommentNodeException(fileName, node);
            return marker;
        }

        public string TryGetParameter(string key)
        {
            return Parameters.Where(o => string.Equals(o.Key, key, StringComparison.OrdinalIgnoreCase)).Select(o => o.Value).FirstOrDefault();
        }
    }
}
