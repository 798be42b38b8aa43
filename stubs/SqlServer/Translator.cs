// Stands in for SQL Server, speaking TDS in front of PostgreSQL: T-SQL to PostgreSQL translation, done on tokens.
using System.Text;
using Npgsql;

enum T { Word, QId, Str, Num, Param, SysVar, Op, Hex, Raw }

class Tok
{
    public T K; public string S;
    public Tok(T k, string s) { K = k; S = s; }
    public bool W(string w) => K == T.Word && string.Equals(S, w, StringComparison.OrdinalIgnoreCase);
    public bool O(string o) => K == T.Op && S == o;
    public override string ToString() => S;
}

// Names in the PostgreSQL database, for mapping T-SQL's case-insensitive names to the exact quoted ones.
class Catalog
{
    static readonly StringComparer CI = StringComparer.OrdinalIgnoreCase;
    public Dictionary<string, string> Tables = new(CI), Columns = new(CI), Schemas = new(CI);
    public Dictionary<string, (string schema, string name)> Funcs = new(CI);
    public HashSet<string> BoolCols = new(CI), BigintCols = new(CI), Exact = new();

    public static Catalog Load(NpgsqlConnection c)
    {
        var cat = new Catalog();
        const string sys = "n.nspname NOT IN ('pg_catalog','information_schema') AND n.nspname NOT LIKE 'pg_toast%' AND n.nspname NOT LIKE 'pg_temp%'";
        using (var cmd = new NpgsqlCommand($@"SELECT c.relname, a.attname, t.typname, n.nspname FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
            LEFT JOIN pg_attribute a ON a.attrelid = c.oid AND a.attnum > 0 AND NOT a.attisdropped LEFT JOIN pg_type t ON t.oid = a.atttypid
            WHERE c.relkind IN ('r','v','m','p','f') AND {sys} ORDER BY n.nspname = 'dbo' DESC", c))
        using (var r = cmd.ExecuteReader())
            while (r.Read())
            {
                string tab = r.GetString(0); cat.Tables.TryAdd(tab, tab); cat.Exact.Add(tab);
                cat.Schemas.TryAdd(r.GetString(3), r.GetString(3)); cat.Exact.Add(r.GetString(3));
                if (r.IsDBNull(1)) continue;
                string col = r.GetString(1), typ = r.GetString(2);
                cat.Columns.TryAdd(col, col); cat.Exact.Add(col);
                if (typ == "bool") cat.BoolCols.Add(col);
                if (typ == "int8") cat.BigintCols.Add(col);
            }
        using (var cmd = new NpgsqlCommand($"SELECT p.proname, n.nspname FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace WHERE {sys} ORDER BY n.nspname = 'dbo' DESC", c))
        using (var r = cmd.ExecuteReader())
            while (r.Read()) cat.Funcs.TryAdd(r.GetString(0), (r.GetString(1), r.GetString(0)));
        return cat;
    }
}

// One translated statement.
class Stmt
{
    public string Kind = "sql"; // sql, proc, use, backup, helpfile, noop, begin, commit, rollback
    public string Sql, Arg, PathParam, PathText;
    public List<string> Params = new();
    public List<(string col, string param)> Outputs = new();
    public byte CurCmd = TdsWriter.CMD_SELECT;
    public bool Retyped;
}

class Translator
{
    readonly Catalog cat;
    public Translator(Catalog c) { cat = c; }

    static readonly HashSet<string> Keywords = new(StringComparer.OrdinalIgnoreCase) {
        "select","from","where","and","or","not","null","is","in","like","ilike","by","group","order","having","as","on","join","inner",
        "left","right","outer","cross","full","union","all","distinct","top","case","when","then","else","end","insert","into","values",
        "update","set","delete","exec","execute","begin","commit","rollback","tran","transaction","declare","if","while","return","cast",
        "convert","between","exists","any","some","desc","asc","with","over","partition","rows","row","only","next","fetch","offset",
        "first","escape","lateral","true","false","default","returning","limit","except","intersect","apply","collate","percent","ties",
        "nulls","last","primary","key","table","use","output","out","int","integer","bigint","smallint","varchar","char","decimal",
        "numeric","boolean","double","precision","uuid","bytea","real","float","interval","coalesce","nullif","current_timestamp",
        "localtimestamp","current_date","for","to","asc","count","sum","min","max","avg","exists","unique","check","references"
    };

    // ---------- lexer ----------
    public static List<Tok> Lex(string s)
    {
        var ts = new List<Tok>(); int i = 0, n = s.Length;
        bool IdChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$' || c == '@';
        while (i < n)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
            if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
            // Double-quoted text is always a quoted name here, as in SQL Server with
            // QUOTED_IDENTIFIER ON; with it OFF, SQL Server reads such text as a string.
            if (c == '\'' || c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : c; var sb = new StringBuilder(); i++;
                while (i < n)
                {
                    if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                    sb.Append(s[i++]);
                }
                ts.Add(new Tok(c == '\'' ? T.Str : T.QId, sb.ToString()));
                continue;
            }
            if (c == '@')
            {
                int st = i; i++;
                bool sys = i < n && s[i] == '@'; if (sys) i++;
                while (i < n && IdChar(s[i])) i++;
                ts.Add(new Tok(sys ? T.SysVar : T.Param, s[st..i]));
                continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                int st = i;
                if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                {
                    i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++;
                    ts.Add(new Tok(T.Hex, s[(st + 2)..i])); continue;
                }
                while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                ts.Add(new Tok(T.Num, s[st..i])); continue;
            }
            if (char.IsLetter(c) || c == '_' || c == '#')
            {
                int st = i; while (i < n && IdChar(s[i]) && s[i] != '@') i++;
                ts.Add(new Tok(T.Word, s[st..i])); continue;
            }
            string two = i + 1 < n ? s.Substring(i, 2) : "";
            if (two is "<>" or "!=" or ">=" or "<=" or "!<" or "!>" or "||" or "::") { ts.Add(new Tok(T.Op, two)); i += 2; continue; }
            ts.Add(new Tok(T.Op, c.ToString())); i++;
        }
        return ts;
    }

    // ---------- statements ----------
    static readonly HashSet<string> Starters = new(StringComparer.OrdinalIgnoreCase) {
        "select","insert","update","delete","exec","execute","use","backup","set","declare","begin","commit","rollback","if" };

    public static List<List<Tok>> Split(string sql)
    {
        var all = Lex(sql); var parts = new List<List<Tok>>(); var cur = new List<Tok>(); int depth = 0;
        void Flush() { if (cur.Count > 0) parts.Add(cur); cur = new List<Tok>(); }
        foreach (var t in all)
        {
            if (t.O(";") && depth == 0) { Flush(); continue; }
            if (depth == 0 && cur.Count > 0 && t.K == T.Word && Starters.Contains(t.S) && StartsNew(cur, t)) Flush();
            cur.Add(t);
            if (t.O("(")) depth++; else if (t.O(")")) depth--;
        }
        Flush();
        // EF's read-back of generated values after INSERT/UPDATE (... WHERE @@ROWCOUNT > 0 AND [Id] = scope_identity()) -> RETURNING
        for (int k = 0; k + 1 < parts.Count; k++)
        {
            var a = parts[k]; var b = parts[k + 1];
            if (!(a[0].W("insert") || a[0].W("update")) || !b[0].W("select") || !b.Any(t => t.K == T.SysVar && t.S.Equals("@@rowcount", StringComparison.OrdinalIgnoreCase))) continue;
            int from = b.FindIndex(t => t.W("from"));
            if (from < 0) continue;
            var list = b.GetRange(1, from - 1).Where((t, i) => !(i + 2 < from && b[i + 2].O(".")) && !t.O(".")).ToList();
            a.Add(new Tok(T.Raw, "RETURNING")); a.AddRange(list);
            parts.RemoveAt(k + 1);
        }
        return parts;
    }

    static bool StartsNew(List<Tok> cur, Tok t)
    {
        var prev = cur[^1]; var first = cur[0];
        if (prev.W("union") || prev.W("all") || prev.W("except") || prev.W("intersect") || prev.W("on") || prev.W("for") || prev.W("begin") || prev.W("commit") || prev.W("rollback")) return false;
        if (t.W("select")) return !first.W("with") && !(first.W("insert") && !cur.Any(x => x.W("values") || x.W("default")));
        if (t.W("set")) return !first.W("update");
        if (t.W("insert") || t.W("update") || t.W("delete")) return !first.W("with");
        return true;
    }

    public Stmt Translate(List<Tok> src)
    {
        var ts = src.Select(t => new Tok(t.K, t.S)).ToList();
        var st = new Stmt(); var f = ts[0];
        if (f.W("use")) { st.Kind = "use"; st.Arg = ts[1].S; return st; }
        // Every statement that begins with SET is skipped, variable assignments included, so SET
        // NOCOUNT ON has no effect and row counts are still sent.
        if (f.W("set")) { st.Kind = "noop"; return st; }
        if (f.W("begin") && (ts.Count == 1 || ts[1].W("tran") || ts[1].W("transaction"))) { st.Kind = "begin"; return st; }
        if (f.W("commit")) { st.Kind = "commit"; return st; }
        // ROLLBACK always ends the whole transaction, even when it names a savepoint, which SQL
        // Server would roll back to instead.
        if (f.W("rollback")) { st.Kind = "rollback"; return st; }
        if (f.W("backup"))
        {
            st.Kind = "backup"; st.Arg = ts[2].S;
            int d = ts.FindIndex(t => t.W("disk"));
            var p = ts[d + 2]; if (p.K == T.Param) st.PathParam = p.S; else st.PathText = p.S;
            return st;
        }
        if (f.W("exec") || f.W("execute")) return Exec(ts, st);
        st.CurCmd = f.W("insert") ? TdsWriter.CMD_INSERT : f.W("update") ? TdsWriter.CMD_UPDATE : f.W("delete") ? TdsWriter.CMD_DELETE : TdsWriter.CMD_SELECT;
        Rewrite(ts);
        st.Sql = Render(ts, st.Params);
        return st;
    }

    // EXEC [dbo].[P] @a, @b, @c OUTPUT  ->  SELECT * FROM "dbo"."P"($1, $2); OUTPUT values come from the OUT columns
    Stmt Exec(List<Tok> ts, Stmt st)
    {
        int i = 1;
        // The @ret = part is skipped, so the variable never receives the return status that SQL
        // Server would assign.
        if (ts.Count > 2 && ts[1].K == T.Param && ts[2].O("=")) i = 3; // @ret = proc
        var name = new List<string>();
        while (i < ts.Count && (ts[i].K is T.Word or T.QId)) { name.Add(ts[i].S); i++; if (i < ts.Count && ts[i].O(".")) i++; else break; }
        string proc = name[^1];
        bool known = cat.Funcs.TryGetValue(proc, out var fn);
        if (!known && (proc.Equals("sys_helpfile", StringComparison.OrdinalIgnoreCase) || proc.Equals("sp_helpfile", StringComparison.OrdinalIgnoreCase)))
        { st.Kind = "helpfile"; return st; }
        if (!known) fn = (name.Count > 1 ? name[^2] : "dbo", proc);
        var call = new List<Tok> { new(T.Raw, "SELECT * FROM"), new(T.QId, fn.schema), new(T.Op, "."), new(T.QId, fn.name), new(T.Op, "(") };
        bool firstArg = true;
        foreach (var arg in SplitTop(ts, i, ts.Count))
        {
            if (arg.Count == 0) continue;
            string formal = null; var val = arg;
            if (arg.Count > 2 && arg[0].K == T.Param && arg[1].O("=")) { formal = arg[0].S; val = arg.GetRange(2, arg.Count - 2); }
            if (val[^1].W("output") || val[^1].W("out"))
            {
                string p = val[0].S;
                st.Outputs.Add(((formal ?? p).TrimStart('@'), p));
                continue;
            }
            if (!firstArg) call.Add(new Tok(T.Op, ","));
            call.AddRange(val); firstArg = false;
        }
        call.Add(new Tok(T.Op, ")"));
        Rewrite(call);
        st.Kind = "proc"; st.CurCmd = TdsWriter.CMD_EXEC;
        st.Sql = Render(call, st.Params);
        return st;
    }

    static List<List<Tok>> SplitTop(List<Tok> ts, int from, int to)
    {
        var res = new List<List<Tok>> { new() }; int d = 0;
        for (int i = from; i < to; i++)
        {
            var t = ts[i];
            if (t.O(",") && d == 0) { res.Add(new List<Tok>()); continue; }
            if (t.O("(")) d++; else if (t.O(")")) d--;
            res[^1].Add(t);
        }
        return res;
    }

    static int Close(List<Tok> ts, int open)
    {
        int d = 0;
        for (int i = open; i < ts.Count; i++) { if (ts[i].O("(")) d++; else if (ts[i].O(")") && --d == 0) return i; }
        return ts.Count - 1;
    }

    static Tok Raw(string s) => new(T.Raw, s);
    static bool Next(List<Tok> ts, int i, Func<Tok, bool> p) => i < ts.Count && p(ts[i]);

    // ---------- rewrite rules ----------
    void Rewrite(List<Tok> ts)
    {
        // CONVERT(type, expr[, style]) -> CAST(expr AS type)
        for (int i = 0; i < ts.Count; i++)
            if (ts[i].W("convert") && Next(ts, i + 1, t => t.O("(")))
            {
                // A third, style argument is dropped, so the date and number formatting styles
                // that SQL Server applies in CONVERT have no effect.
                int c = Close(ts, i + 1); var args = SplitTop(ts, i + 2, c);
                var repl = new List<Tok> { new(T.Word, "CAST"), new(T.Op, "(") };
                repl.AddRange(args[1]); repl.Add(new Tok(T.Word, "AS")); repl.AddRange(args[0]); repl.Add(new Tok(T.Op, ")"));
                ts.RemoveRange(i, c - i + 1); ts.InsertRange(i, repl);
            }
        // CAST(x AS <T-SQL type>) -> PostgreSQL type; cast(1 as bit) -> true
        for (int i = 0; i < ts.Count; i++)
            if (ts[i].W("cast") && Next(ts, i + 1, t => t.O("(")))
            {
                int c = Close(ts, i + 1), d = 0, asAt = -1;
                for (int j = i + 2; j < c; j++) { if (ts[j].O("(")) d++; else if (ts[j].O(")")) d--; else if (d == 0 && ts[j].W("as")) asAt = j; }
                if (asAt < 0) continue;
                if (c - i == 5 && ts[i + 2].K == T.Num && ts[asAt + 1].W("bit"))
                { var v = Raw(ts[i + 2].S == "0" ? "false" : "true"); ts.RemoveRange(i, 6); ts.Insert(i, v); continue; }
                var type = MapType(ts.GetRange(asAt + 1, c - asAt - 1));
                ts.RemoveRange(asAt + 1, c - asAt - 1); ts.Insert(asAt + 1, Raw(type));
            }
        // ILIKE does not know T-SQL's [a-c] and [^a] bracket patterns and matches them as plain
        // text; NOLOCK hints are removed, so reads see only committed rows instead of the dirty
        // reads SQL Server allows.
        for (int i = 0; i < ts.Count; i++)
        {
            // lastval(), which stands in below for SCOPE_IDENTITY() and @@IDENTITY, gives the last
            // sequence value used in the session from any scope and raises an error when none was
            // used, where SCOPE_IDENTITY() keeps to the current scope and gives NULL; @@VERSION
            // gives PostgreSQL's version text.
            var t = ts[i];
            // date-part keyword -> string
            if ((t.W("datepart") || t.W("dateadd") || t.W("datediff") || t.W("datename") || t.W("datediff_big")) && Next(ts, i + 1, x => x.O("("))
                && Next(ts, i + 2, x => x.K == T.Word) && Next(ts, i + 3, x => x.O(",")))
                ts[i + 2] = new Tok(T.Str, ts[i + 2].S.ToLowerInvariant());
            else if (t.W("isnull") && Next(ts, i + 1, x => x.O("("))) ts[i] = Raw("COALESCE");
            else if (t.W("serverproperty") && Next(ts, i + 2, x => x.K == T.Str) && Next(ts, i + 3, x => x.O(")")))
            {
                // Only these three properties have answers, fixed whatever the PostgreSQL server
                // is; every other name gives NULL, which SQL Server returns only for names it does
                // not know.
                string v = ts[i + 2].S.ToLowerInvariant() switch { "engineedition" => "3", "productversion" => "'11.0.2100.60'", "edition" => "'Standard Edition'", _ => "NULL" };
                ts.RemoveRange(i, 4); ts.Insert(i, Raw(v));
            }
            else if (t.W("scope_identity") && Next(ts, i + 2, x => x.O(")"))) { ts.RemoveRange(i, 3); ts.Insert(i, Raw("lastval()")); }
            else if (t.K == T.SysVar && t.S.Equals("@@identity", StringComparison.OrdinalIgnoreCase)) ts[i] = Raw("lastval()");
            else if (t.K == T.SysVar && t.S.Equals("@@version", StringComparison.OrdinalIgnoreCase)) ts[i] = Raw("version()");
            else if (t.W("like")) ts[i] = Raw("ILIKE"); // SQL Server's default collation compares case-insensitively
            // COUNT is int in SQL Server but bigint in PostgreSQL, whose SUM over it then gives numeric
            else if (t.W("count") && Next(ts, i + 1, x => x.O("(")))
            { int c = Close(ts, i + 1); if (!Next(ts, c + 1, x => x.W("over"))) ts.Insert(c + 1, Raw("::integer")); }
            else if (t.W("insert") && !Next(ts, i + 1, x => x.W("into"))) ts.Insert(i + 1, Raw("INTO"));
            else if (t.W("delete") && !Next(ts, i + 1, x => x.W("from"))) ts.Insert(i + 1, Raw("FROM"));
            else if (t.O("(") && Next(ts, i + 1, x => x.W("nolock")) && Next(ts, i + 2, x => x.O(")")))
            { ts.RemoveRange(i, 3); if (i > 0 && ts[i - 1].W("with")) ts.RemoveAt(i - 1); i--; }
            else if ((t.W("cross") || t.W("outer")) && Next(ts, i + 1, x => x.W("apply")))
            {
                bool outer = t.W("outer");
                ts[i] = Raw(outer ? "LEFT JOIN LATERAL" : "CROSS JOIN LATERAL"); ts.RemoveAt(i + 1);
                if (!outer) continue;
                int j = i + 1; while (j < ts.Count && !ts[j].O("(")) j++;
                j = Close(ts, j) + 1;
                if (Next(ts, j, x => x.W("as"))) j++;
                if (Next(ts, j, x => x.K == T.QId || (x.K == T.Word && !Keywords.Contains(x.S)))) j++;
                ts.Insert(j, Raw("ON true"));
            }
            else if (t.K == T.Hex) ts[i] = Raw("'\\x" + t.S + "'::bytea");
            // bit column compared with 1/0 -> boolean
            else if ((t.O("=") || t.O("<>") || t.O("!=")) && i > 0 && i + 1 < ts.Count)
            {
                if (IsBoolCol(ts[i - 1]) && ts[i + 1].K == T.Num && ts[i + 1].S is "0" or "1") ts[i + 1] = Raw(ts[i + 1].S == "1" ? "true" : "false");
                else if (IsBoolCol(ts[Next(ts, i + 2, x => x.O(".")) && i + 3 < ts.Count ? i + 3 : i + 1]) && ts[i - 1].K == T.Num && ts[i - 1].S is "0" or "1")
                    ts[i - 1] = Raw(ts[i - 1].S == "1" ? "true" : "false");
            }
        }
        Top(ts);
        Names(ts);
    }

    bool IsBoolCol(Tok t) => (t.K == T.QId || t.K == T.Word) && cat.BoolCols.Contains(t.S);

    // SELECT [DISTINCT] TOP (n) ... -> SELECT ... LIMIT n, at the end of that SELECT
    static void Top(List<Tok> ts)
    {
        for (int i = ts.Count - 1; i >= 0; i--)
        {
            if (!ts[i].W("select")) continue;
            int j = i + 1; if (Next(ts, j, x => x.W("distinct") || x.W("all"))) j++;
            if (!Next(ts, j, x => x.W("top"))) continue;
            List<Tok> expr; int end;
            if (Next(ts, j + 1, x => x.O("("))) { int c = Close(ts, j + 1); expr = ts.GetRange(j + 2, c - j - 2); end = c + 1; }
            else { expr = new List<Tok> { ts[j + 1] }; end = j + 2; }
            // TOP n PERCENT is removed with no LIMIT, so all rows come back, and WITH TIES is
            // dropped, so rows tied with the last one are not added as SQL Server adds them.
            if (Next(ts, end, x => x.W("percent"))) { expr = null; end++; }
            if (Next(ts, end, x => x.W("with")) && Next(ts, end + 1, x => x.W("ties"))) end += 2;
            ts.RemoveRange(j, end - j);
            if (expr == null) continue;
            int k = i, d = 0;
            for (; k < ts.Count; k++) { if (ts[k].O("(")) d++; else if (ts[k].O(")") && d-- == 0) break; }
            ts.Insert(k, Raw("LIMIT")); ts.InsertRange(k + 1, expr);
        }
    }

    // Bare and bracketed names -> the database's exact quoted names; aliases keep their case
    void Names(List<Tok> ts)
    {
        var aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < ts.Count; i++)
            if (ts[i].W("as") && (ts[i + 1].K == T.QId || (ts[i + 1].K == T.Word && !Keywords.Contains(ts[i + 1].S))))
            { aliases.TryAdd(ts[i + 1].S, ts[i + 1].S); ts[i + 1].K = T.QId; ts[i + 1].S = aliases[ts[i + 1].S]; }
        for (int i = 0; i < ts.Count; i++)
        {
            var t = ts[i];
            bool call = Next(ts, i + 1, x => x.O("(")), afterDot = i > 0 && ts[i - 1].O(".");
            if (t.K == T.Word && (!Keywords.Contains(t.S) || afterDot))
            {
                bool table = i > 0 && (ts[i - 1].W("into") || ts[i - 1].O(".") && i > 1 && ts[i - 2].K != T.Op); // INSERT INTO t (...)
                string m = call && !table ? (cat.Funcs.TryGetValue(t.S, out var f) ? f.name : null) : Lookup(t.S, aliases);
                if (m == null && call && table) m = cat.Funcs.TryGetValue(t.S, out var f2) ? f2.name : null;
                if (m != null) { t.K = T.QId; t.S = m; }
            }
            else if (t.K == T.QId && !cat.Exact.Contains(t.S) && !aliases.ContainsKey(t.S))
            {
                bool table = i > 0 && ts[i - 1].W("into");
                string m = call && !table ? (cat.Funcs.TryGetValue(t.S, out var f) ? f.name : null) : Lookup(t.S, aliases);
                if (m != null) t.S = m;
            }
        }
    }

    string Lookup(string n, Dictionary<string, string> aliases) =>
        aliases.TryGetValue(n, out var a) ? a : cat.Tables.TryGetValue(n, out a) ? a : cat.Columns.TryGetValue(n, out a) ? a : cat.Schemas.TryGetValue(n, out a) ? a : null;

    static string MapType(List<Tok> t)
    {
        // float(n) always becomes double precision, though SQL Server makes float(1) to float(24)
        // a real; sysname becomes unbounded varchar rather than nvarchar(128); tinyint becomes
        // smallint, which also takes the negatives and values over 255 that SQL Server rejects.
        string name = t[0].S.ToLowerInvariant();
        string args = string.Concat(t.Skip(1).Select(x => x.S));
        bool max = t.Any(x => x.W("max"));
        return name switch
        {
            "nvarchar" or "varchar" or "sysname" => max ? "text" : "varchar" + args,
            "nchar" or "char" => "char" + args,
            "ntext" or "text" or "xml" or "sql_variant" => "text",
            "datetime" or "datetime2" or "smalldatetime" => "timestamp",
            "datetimeoffset" => "timestamptz",
            "uniqueidentifier" => "uuid",
            "bit" => "boolean",
            "tinyint" => "smallint",
            "money" or "smallmoney" => "numeric(19,4)",
            "varbinary" or "binary" or "image" or "rowversion" => "bytea",
            "float" => "double precision",
            _ => name + args
        };
    }

    public static string Render(List<Tok> ts, List<string> prms)
    {
        var sb = new StringBuilder(); Tok prev = null;
        foreach (var t in ts)
        {
            string s = t.K switch
            {
                T.QId => "\"" + t.S.Replace("\"", "\"\"") + "\"",
                T.Str => "'" + t.S.Replace("'", "''") + "'",
                T.Param => "$" + ParamIndex(prms, t.S),
                _ => t.S
            };
            bool tight = prev == null || prev.O(".") || prev.O("(") || t.O(".") || t.O(",") || t.O(")");
            if (!tight) sb.Append(' ');
            sb.Append(s); prev = t;
        }
        return sb.ToString();
    }

    static int ParamIndex(List<string> prms, string name)
    {
        int i = prms.FindIndex(p => p.Equals(name, StringComparison.OrdinalIgnoreCase));
        if (i < 0) { prms.Add(name); i = prms.Count - 1; }
        return i + 1;
    }
}
