// Stands in for SQL Server's T-SQL dialect: turns the T-SQL text that LINQ to SQL (and the code's
// own ExecuteCommand strings) write into PostgreSQL, token by token. String literals are never
// changed. The few SQL Server functions PostgreSQL lacks live in compat.sql.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerOnPostgres
{
    public static class TSqlRewriter
    {
        private enum Kind { Space, Comment, Word, Ident, Str, Num, Param, Sym }

        private sealed class Tok
        {
            public Kind K;
            public string T;
            public Tok(Kind k, string t) { K = k; T = t; }
        }

        private static readonly Regex TypeName = new Regex(@"^\s*(\w+)\s*(?:\(\s*([^)]*?)\s*\))?\s*$");
        private static readonly Regex BlankLine = new Regex(@"\n[ \t\r]*\n");

        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            var t = Tokenize(sql);
            SplitBatch(t);
            Functions(t);
            Top(t);
            OrderBy(t);
            var sb = new StringBuilder(sql.Length + 32);
            foreach (var x in t) sb.Append(x.T);
            return sb.ToString();
        }

        private static List<Tok> Tokenize(string s)
        {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                int st = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < n && char.IsWhiteSpace(s[i])) i++;
                    r.Add(new Tok(Kind.Space, s.Substring(st, i - st)));
                }
                else if (c == '-' && i + 1 < n && s[i + 1] == '-')
                {
                    while (i < n && s[i] != '\n') i++;
                    r.Add(new Tok(Kind.Comment, s.Substring(st, i - st)));
                }
                else if (c == '/' && i + 1 < n && s[i + 1] == '*')
                {
                    i = s.IndexOf("*/", i + 2, System.StringComparison.Ordinal);
                    i = i < 0 ? n : i + 2;
                    r.Add(new Tok(Kind.Comment, s.Substring(st, i - st)));
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
                {
                    // N'...' is a Unicode literal in T-SQL; PostgreSQL text is Unicode already.
                    if (c != '\'') st = ++i;
                    i++;
                    while (i < n)
                    {
                        if (s[i] != '\'') { i++; continue; }
                        if (i + 1 < n && s[i + 1] == '\'') { i += 2; continue; }
                        i++;
                        break;
                    }
                    r.Add(new Tok(Kind.Str, s.Substring(st, i - st)));
                }
                else if (c == '[' || c == '"')
                {
                    char end = c == '[' ? ']' : '"';
                    var name = new StringBuilder();
                    i++;
                    while (i < n)
                    {
                        if (s[i] == end)
                        {
                            if (i + 1 < n && s[i + 1] == end) { name.Append(end); i += 2; continue; }
                            i++;
                            break;
                        }
                        name.Append(s[i++]);
                    }
                    // Bracketed and double-quoted names are folded to lower case and
                    // double-quoted, so [OrderItems] becomes "orderitems". SQL Server matches
                    // names regardless of case, but a PostgreSQL table created with a quoted
                    // mixed-case name would not be found.
                    r.Add(new Tok(Kind.Ident, "\"" + name.ToString().ToLowerInvariant().Replace("\"", "\"\"") + "\""));
                }
                else if (c == '@')
                {
                    i++;
                    // @@ system variables are kept exactly as written, and no later step rewrites
                    // them, unlike SCOPE_IDENTITY.
                    if (i < n && s[i] == '@') i++;
                    while (i < n && IsWordChar(s[i])) i++;
                    r.Add(new Tok(Kind.Param, s.Substring(st, i - st)));
                }
                else if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (i < n && IsWordChar(s[i])) i++;
                    r.Add(new Tok(Kind.Word, s.Substring(st, i - st)));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i + 1 < n && (s[i] == 'e' || s[i] == 'E')
                        && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '+' || s[i + 1] == '-') && i + 2 < n && char.IsDigit(s[i + 2]))))
                    {
                        i += 2;
                        while (i < n && char.IsDigit(s[i])) i++;
                    }
                    r.Add(new Tok(Kind.Num, s.Substring(st, i - st)));
                }
                else
                {
                    string two = i + 1 < n ? s.Substring(i, 2) : null;
                    if (two == "<>" || two == "!=" || two == "<=" || two == ">=") i += 2;
                    else i++;
                    r.Add(new Tok(Kind.Sym, s.Substring(st, i - st)));
                }
            }
            return r;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#';
        }

        private static bool IsWord(Tok x, string w)
        {
            return x.K == Kind.Word && string.Equals(x.T, w, System.StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsSym(Tok x, string s)
        {
            return x.K == Kind.Sym && x.T == s;
        }

        private static bool IsGap(Tok x)
        {
            return x.K == Kind.Space || x.K == Kind.Comment;
        }

        private static int Next(List<Tok> t, int i)
        {
            for (i++; i < t.Count; i++) if (!IsGap(t[i])) return i;
            return -1;
        }

        private static int Prev(List<Tok> t, int i)
        {
            for (i--; i >= 0; i--) if (!IsGap(t[i])) return i;
            return -1;
        }

        // Index of the ")" that closes the "(" at open (or the last token when unbalanced).
        private static int Close(List<Tok> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (IsSym(t[i], "(")) depth++;
                else if (IsSym(t[i], ")") && --depth == 0) return i;
            }
            return t.Count - 1;
        }

        // A blank line between two statements of one batch ends the first one.
        private static void SplitBatch(List<Tok> t)
        {
            int depth = 0;
            for (int i = 0; i < t.Count; i++)
            {
                var x = t[i];
                if (IsSym(x, "(")) depth++;
                else if (IsSym(x, ")")) depth--;
                else if (x.K == Kind.Space && depth == 0 && BlankLine.IsMatch(x.T))
                {
                    int p = Prev(t, i), nx = Next(t, i);
                    // Only a blank line at the top level, before one of these keywords, ends a
                    // statement. Statements on consecutive lines stay joined, though SQL Server
                    // needs no separator between them.
                    if (p >= 0 && nx >= 0 && !IsSym(t[p], ";") && t[nx].K == Kind.Word)
                    {
                        switch (t[nx].T.ToUpperInvariant())
                        {
                            case "SELECT": case "INSERT": case "UPDATE": case "DELETE": case "DECLARE": case "SET": case "WITH":
                                t.Insert(i, new Tok(Kind.Sym, ";"));
                                i++;
                                break;
                        }
                    }
                }
            }
        }

        private static void Functions(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                var x = t[i];
                if (x.K != Kind.Word) continue;
                string u = x.T.ToUpperInvariant();
                int nx = Next(t, i);
                if (nx >= 0 && IsSym(t[nx], "("))
                {
                    switch (u)
                    {
                        case "CONVERT":
                            ConvertToCast(t, i, nx);
                            break;
                        case "COUNT":
                            // SQL Server's COUNT is an int, PostgreSQL's a bigint.
                            int close = Close(t, nx);
                            t.InsertRange(close + 1, Tokenize(" AS integer)"));
                            t.InsertRange(i, Tokenize("CAST("));
                            i += 2;
                            break;
                        // COUNT_BIG is renamed only after the COUNT case has been checked for this
                        // token, so it is not wrapped in the integer cast and stays bigint, as
                        // COUNT_BIG is in SQL Server.
                        case "COUNT_BIG": x.T = "COUNT"; break;
                        case "DATEDIFF":
                        case "DATEADD":
                        case "DATEPART":
                            int unit = Next(t, nx);
                            if (unit >= 0 && t[unit].K == Kind.Word)
                                t[unit] = new Tok(Kind.Str, "'" + t[unit].T.ToLowerInvariant() + "'");
                            break;
                        // lastval returns the last value taken from any sequence in the session,
                        // so a trigger that inserts into another table changes it. SCOPE_IDENTITY
                        // only sees identity values of the current scope.
                        case "SCOPE_IDENTITY": x.T = "lastval"; break;
                    }
                    continue;
                }
                switch (u)
                {
                    case "LIKE":
                        // SQL Server's default collation compares case-insensitively.
                        x.T = "ILIKE";
                        break;
                    case "CROSS":
                        if (nx >= 0 && IsWord(t[nx], "APPLY")) t[nx].T = IsJoinTree(t, nx) ? "JOIN" : "JOIN LATERAL";
                        break;
                    case "OUTER":
                        if (nx >= 0 && IsWord(t[nx], "APPLY"))
                        {
                            x.T = "LEFT";
                            t[nx].T = IsJoinTree(t, nx) ? "JOIN" : "JOIN LATERAL";
                            int end = SourceEnd(t, nx);
                            t.InsertRange(end + 1, Tokenize(" ON TRUE"));
                        }
                        break;
                }
            }
        }

        // CONVERT(Type, expr [, style]) -> CAST(expr AS pgtype); the style is dropped.
        private static void ConvertToCast(List<Tok> t, int i, int open)
        {
            int close = Close(t, open);
            var args = new List<int> { open };
            int depth = 0;
            for (int j = open + 1; j < close; j++)
            {
                if (IsSym(t[j], "(")) depth++;
                else if (IsSym(t[j], ")")) depth--;
                else if (depth == 0 && IsSym(t[j], ",")) args.Add(j);
            }
            if (args.Count < 2) return;
            args.Add(close);
            var type = new StringBuilder();
            for (int j = open + 1; j < args[1]; j++) type.Append(t[j].T);
            int from = args[1] + 1, to = args[2];
            while (from < to && IsGap(t[from])) from++;
            while (to > from && IsGap(t[to - 1])) to--;
            var repl = Tokenize("CAST(");
            repl.AddRange(t.GetRange(from, to - from));
            repl.AddRange(Tokenize(" AS " + PgType(type.ToString()) + ")"));
            // A style argument such as a date format code is lost, so a date converted to text
            // comes out in PostgreSQL's default format, not the one the style asked for.
            t.RemoveRange(i, close - i + 1);
            t.InsertRange(i, repl);
        }

        private static string PgType(string tsql)
        {
            var m = TypeName.Match(tsql);
            if (!m.Success) return tsql;
            string size = m.Groups[2].Success ? m.Groups[2].Value : "";
            // A missing length counts as MAX, so CONVERT(nvarchar, x) gives unbounded text, while
            // SQL Server cuts such a conversion to 30 characters.
            bool max = size.Equals("MAX", System.StringComparison.OrdinalIgnoreCase) || size == "";
            switch (m.Groups[1].Value.ToUpperInvariant())
            {
                case "INT": return "integer";
                case "BIGINT": return "bigint";
                // BIT becomes smallint with no 0-or-1 limit: SQL Server turns any nonzero value
                // into 1 when converting to bit, while smallint keeps the value, so 5 stays 5.
                case "SMALLINT": case "TINYINT": case "BIT": return "smallint";
                case "DECIMAL": case "NUMERIC": return size == "" ? "numeric" : "numeric(" + size + ")";
                case "MONEY": return "numeric(19,4)";
                case "SMALLMONEY": return "numeric(10,4)";
                case "FLOAT": return "double precision";
                case "REAL": return "real";
                case "NVARCHAR": case "VARCHAR": return max ? "text" : "varchar(" + size + ")";
                // A char without a length becomes char(1), while in CAST and CONVERT SQL Server
                // uses a length of 30.
                case "NCHAR": case "CHAR": return size == "" ? "char(1)" : "char(" + size + ")";
                case "NTEXT": case "TEXT": case "XML": case "SQL_VARIANT": return "text";
                case "DATETIME": case "DATETIME2": case "SMALLDATETIME": return "timestamp";
                case "DATE": return "date";
                case "TIME": return "time";
                case "DATETIMEOFFSET": return "timestamptz";
                case "UNIQUEIDENTIFIER": return "uuid";
                case "BINARY": case "VARBINARY": case "IMAGE": case "TIMESTAMP": case "ROWVERSION": return "bytea";
            }
            return tsql;
        }

        // APPLY ((...) AS [t1] OUTER APPLY (...) AS [t2]) applies a bracketed join, which PostgreSQL
        // takes without LATERAL (the inner LATERAL items still see the tables on the left).
        private static bool IsJoinTree(List<Tok> t, int apply)
        {
            int open = Next(t, apply);
            if (open < 0 || !IsSym(t[open], "(")) return false;
            int first = Next(t, open);
            return first >= 0 && !IsWord(t[first], "SELECT") && !IsWord(t[first], "WITH");
        }

        // Last token of the source after APPLY: "(subquery)" or a function call, plus its alias.
        private static int SourceEnd(List<Tok> t, int apply)
        {
            int e = Next(t, apply);
            if (e < 0) return t.Count - 1;
            if (IsSym(t[e], "(")) e = Close(t, e);
            else
            {
                int nx = Next(t, e);
                while (nx >= 0 && IsSym(t[nx], ".")) { e = Next(t, nx); nx = Next(t, e); }
                if (nx >= 0 && IsSym(t[nx], "(")) e = Close(t, nx);
            }
            int a = Next(t, e);
            if (a >= 0 && IsWord(t[a], "AS")) a = Next(t, a);
            if (a >= 0 && (t[a].K == Kind.Ident || (t[a].K == Kind.Word && !IsClauseWord(t[a])))) e = a;
            return e;
        }

        private static bool IsClauseWord(Tok x)
        {
            switch (x.T.ToUpperInvariant())
            {
                case "WHERE": case "CROSS": case "OUTER": case "LEFT": case "RIGHT": case "INNER": case "JOIN": case "ON":
                case "GROUP": case "ORDER": case "HAVING": case "UNION": case "EXCEPT": case "INTERSECT": case "FULL":
                    return true;
            }
            return false;
        }

        private static bool IsSetOperator(Tok x)
        {
            return IsWord(x, "UNION") || IsWord(x, "EXCEPT") || IsWord(x, "INTERSECT");
        }

        // Where the SELECT that starts at i ends: the ")" closing its scope, a ";", a set
        // operator on its level, or the end of the text.
        private static int ScopeEnd(List<Tok> t, int i)
        {
            int depth = 0;
            for (int j = i + 1; j < t.Count; j++)
            {
                var x = t[j];
                if (IsSym(x, "(")) depth++;
                else if (IsSym(x, ")")) { if (depth == 0) return j; depth--; }
                else if (depth == 0 && (IsSym(x, ";") || IsSetOperator(x))) return j;
            }
            return t.Count;
        }

        // SELECT [DISTINCT] TOP (n) ... -> SELECT [DISTINCT] ... LIMIT (n) at the end of that select.
        private static void Top(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!IsWord(t[i], "SELECT")) continue;
                int k = Next(t, i);
                if (k >= 0 && (IsWord(t[k], "DISTINCT") || IsWord(t[k], "ALL"))) k = Next(t, k);
                if (k < 0 || !IsWord(t[k], "TOP")) continue;
                int a = Next(t, k);
                if (a < 0) continue;
                int last = IsSym(t[a], "(") ? Close(t, a) : a;
                var limit = Tokenize(" LIMIT ");
                limit.AddRange(t.GetRange(a, last - a + 1));

                int end = ScopeEnd(t, last);
                int ins = end;
                while (ins - 1 > last && IsGap(t[ins - 1])) ins--;
                bool wrap = (end < t.Count && IsSetOperator(t[end]));
                int before = Prev(t, i);
                if (before >= 0 && (IsSetOperator(t[before]) || (IsWord(t[before], "ALL") && Prev(t, before) >= 0 && IsSetOperator(t[Prev(t, before)]))))
                    wrap = true;
                if (wrap) limit.Add(new Tok(Kind.Sym, ")"));
                t.InsertRange(ins, limit);

                int removeEnd = last + 1;
                if (removeEnd < t.Count && t[removeEnd].K == Kind.Space) removeEnd++;
                t.RemoveRange(k, removeEnd - k);
                if (wrap) t.Insert(i, new Tok(Kind.Sym, "("));
            }
        }

        // SQL Server sorts NULLs first in ascending order, PostgreSQL last: say it explicitly.
        private static void OrderBy(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!IsWord(t[i], "ORDER")) continue;
                int by = Next(t, i);
                if (by < 0 || !IsWord(t[by], "BY")) continue;
                int depth = 0, lastSig = -1;
                for (int j = by + 1; j <= t.Count; j++)
                {
                    bool itemEnd = j == t.Count;
                    bool scopeEnd = itemEnd;
                    if (!itemEnd)
                    {
                        var x = t[j];
                        if (IsSym(x, "(")) depth++;
                        else if (IsSym(x, ")")) { if (depth == 0) itemEnd = scopeEnd = true; else depth--; }
                        else if (depth == 0)
                        {
                            if (IsSym(x, ",")) itemEnd = true;
                            else if (IsSym(x, ";") || IsSetOperator(x) || IsWord(x, "LIMIT") || IsWord(x, "OFFSET")
                                     || IsWord(x, "FETCH") || IsWord(x, "FOR") || IsWord(x, "OPTION"))
                                itemEnd = scopeEnd = true;
                        }
                    }
                    if (itemEnd)
                    {
                        if (lastSig >= 0 && !(IsWord(t[lastSig], "FIRST") || IsWord(t[lastSig], "LAST")))
                        {
                            var nulls = Tokenize(IsWord(t[lastSig], "DESC") ? " NULLS LAST" : " NULLS FIRST");
                            t.InsertRange(lastSig + 1, nulls);
                            j += nulls.Count;
                        }
                        lastSig = -1;
                        if (scopeEnd) { i = j; break; }
                    }
                    else if (!IsGap(t[j])) lastSig = j;
                }
            }
        }
    }
}
