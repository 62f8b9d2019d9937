// Stand-in for SQL Server: splits T-SQL batches into statements and rewrites the T-SQL forms
// that the product and EF6 send into SQLite SQL.
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// Tokenizes T-SQL batch text, splits the tokens into statements by a fixed list of leading
/// keywords with IF, ELSE and BEGIN…END nesting, and rewrites a statement's tokens into SQLite SQL.
/// Nothing checks the T-SQL grammar as SQL Server does, so tokens that are not rewritten pass
/// through for SQLite to accept or reject.
/// </summary>
enum K { Word, Quoted, Str, Num, Hex, Var, Op }

class Tok
{
    public K Kind; public string Text; public string Lead = " ";
    public Tok(K kind, string text, string lead = " ") { Kind = kind; Text = text; Lead = lead; }
    public bool Is(string word) => Kind == K.Word && Text.Equals(word, StringComparison.OrdinalIgnoreCase);
    public bool IsName(string name) => (Kind == K.Word || Kind == K.Quoted) && Name.Equals(name, StringComparison.OrdinalIgnoreCase);
    public bool IsOp(string op) => Kind == K.Op && Text == op;
    public string Name => Kind == K.Quoted ? Text.Substring(1, Text.Length - 2) : Text;
    public override string ToString() => Text;
}

abstract class Stmt { }
class Simple : Stmt { public List<Tok> Toks; }
class IfStmt : Stmt { public List<Tok> Cond; public Stmt Then, Else; }
class Block : Stmt { public List<Stmt> Body = new(); }

static class TSql
{
    public static List<Tok> Tokenize(string s)
    {
        var list = new List<Tok>();
        var lead = new StringBuilder();
        int i = 0, n = s.Length;
        void Add(K k, string text) { list.Add(new Tok(k, text, lead.ToString())); lead.Clear(); }
        bool IsId(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#' || c == '@';
        while (i < n)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { lead.Append(c); i++; }
            else if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; lead.Append(' '); }
            else if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; lead.Append(' '); }
            else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
            {
                if (c != '\'') i++;
                int st = i++;
                while (i < n) { if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') i += 2; else break; } else i++; }
                i = Math.Min(i + 1, n);
                Add(K.Str, s.Substring(st, i - st));
            }
            else if (c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : '"';
                int st = i++;
                while (i < n) { if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) i += 2; else break; } else i++; }
                i = Math.Min(i + 1, n);
                Add(K.Quoted, s.Substring(st, i - st));
            }
            else if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
            {
                int st = i += 2;
                while (i < n && Uri.IsHexDigit(s[i])) i++;
                Add(K.Hex, "X'" + s.Substring(st, i - st) + "'");
            }
            else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                int st = i;
                while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i < n && (s[i] == 'e' || s[i] == 'E')) { i++; if (i < n && (s[i] == '+' || s[i] == '-')) i++; while (i < n && char.IsDigit(s[i])) i++; }
                Add(K.Num, s.Substring(st, i - st));
            }
            else if (c == '@')
            {
                int st = i++;
                while (i < n && IsId(s[i])) i++;
                Add(K.Var, s.Substring(st, i - st));
            }
            else if (char.IsLetter(c) || c == '_' || c == '#')
            {
                int st = i;
                while (i < n && IsId(s[i]) && s[i] != '@') i++;
                Add(K.Word, s.Substring(st, i - st));
            }
            else
            {
                string two = i + 1 < n ? s.Substring(i, 2) : "";
                if (two is "<>" or ">=" or "<=" or "!=" or "||" or "!<" or "!>") { Add(K.Op, two); i += 2; }
                else { Add(K.Op, c.ToString()); i++; }
            }
        }
        return list;
    }

    // ---- statement splitting (T-SQL needs no semicolons between statements) ----

    static readonly HashSet<string> Starts = new(StringComparer.OrdinalIgnoreCase)
    { "SELECT", "INSERT", "UPDATE", "DELETE", "IF", "CREATE", "ALTER", "DROP", "DECLARE", "EXEC", "EXECUTE",
      "BEGIN", "COMMIT", "ROLLBACK", "USE", "PRINT", "SET", "WHILE", "RETURN", "TRUNCATE", "SAVE" };

    public static List<Stmt> Parse(List<Tok> toks)
    {
        int i = 0;
        var list = new List<Stmt>();
        while (true)
        {
            while (i < toks.Count && toks[i].IsOp(";")) i++;
            if (i >= toks.Count) return list;
            list.Add(ParseStmt(toks, ref i));
        }
    }

    static Stmt ParseStmt(List<Tok> t, ref int i)
    {
        while (i < t.Count && t[i].IsOp(";")) i++;
        if (i >= t.Count) return new Block();
        if (t[i].Is("IF"))
        {
            i++;
            var cond = new List<Tok>();
            int depth = 0;
            while (i < t.Count && !(depth == 0 && t[i].Kind == K.Word && Starts.Contains(t[i].Text)))
            {
                depth += Depth(t[i]);
                cond.Add(t[i++]);
            }
            var st = new IfStmt { Cond = cond, Then = ParseStmt(t, ref i) };
            int save = i;
            while (i < t.Count && t[i].IsOp(";")) i++;
            if (i < t.Count && t[i].Is("ELSE")) { i++; st.Else = ParseStmt(t, ref i); }
            else i = save;
            return st;
        }
        if (t[i].Is("BEGIN") && !(i + 1 < t.Count && (t[i + 1].Is("TRAN") || t[i + 1].Is("TRANSACTION"))))
        {
            i++;
            var b = new Block();
            while (true)
            {
                while (i < t.Count && t[i].IsOp(";")) i++;
                if (i >= t.Count) return b;
                if (t[i].Is("END")) { i++; return b; }
                b.Body.Add(ParseStmt(t, ref i));
            }
        }
        var s = new List<Tok> { t[i++] };
        int d = Depth(s[0]);
        while (i < t.Count)
        {
            var tok = t[i];
            if (d == 0)
            {
                if (tok.IsOp(";")) { i++; break; }
                if (tok.Is("ELSE") || tok.Is("END")) break;
                if (tok.Kind == K.Word && Starts.Contains(tok.Text) && !ContinuesStatement(s, tok)) break;
            }
            d += Depth(tok);
            s.Add(tok); i++;
        }
        return new Simple { Toks = s };
    }

    // parentheses and CASE..END nest
    static int Depth(Tok t) => t.IsOp("(") || t.Is("CASE") ? 1 : t.IsOp(")") || t.Is("END") ? -1 : 0;

    static bool ContinuesStatement(List<Tok> s, Tok tok)
    {
        var first = s[0]; var prev = s[^1];
        if (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT")) return true;
        if (tok.Is("SELECT")) return (first.Is("INSERT") && !s.Any(x => x.Is("VALUES"))) || first.Is("WITH") || (first.Is("CREATE") && s.Any(x => x.Is("VIEW")));
        if (tok.Is("SET")) return first.Is("UPDATE") || first.Is("ALTER");
        if (tok.Is("UPDATE") || tok.Is("DELETE")) return prev.Is("ON");
        if (tok.Is("IF")) return prev.Is("TABLE") || prev.Is("INDEX") || prev.Is("VIEW");
        return false;
    }

    // ---- rewriting to SQLite ----

    public static string Rewrite(List<Tok> src, long rowCount)
    {
        var t = src.Select(x => new Tok(x.Kind, x.Text, x.Lead)).ToList();
        if (t.Count > 1 && t[0].Is("CREATE") && t[1].Is("TABLE")) RewriteCreateTable(t);
        for (int i = 0; i < t.Count; i++)
        {
            // Only a + beside a string literal becomes ||; a + between text columns or parameters
            // stays, and SQLite treats it as numeric addition where SQL Server concatenates.
            var x = t[i];
            bool dotNext = i + 2 < t.Count && t[i + 1].IsOp(".");
            if (dotNext && x.IsName("dbo")) { t.RemoveRange(i, 2); t[i].Lead = x.Lead; i--; continue; }
            if (dotNext && (x.IsName("sys") || x.IsName("INFORMATION_SCHEMA")))
            { t[i] = new Tok(K.Word, x.Name.ToLowerInvariant() + "_" + t[i + 2].Name.ToLowerInvariant(), x.Lead); t.RemoveRange(i + 1, 2); continue; }
            if (x.IsOp("(") && i + 2 < t.Count && t[i + 1].Is("max") && t[i + 2].IsOp(")")) { t.RemoveRange(i, 3); i--; continue; }
            if (x.Is("CLUSTERED") || x.Is("NONCLUSTERED")) { t.RemoveAt(i); i--; continue; }
            // @@ROWCOUNT becomes the literal rowCount, fixed at rewrite time rather than read when
            // the statement runs. @@IDENTITY and SCOPE_IDENTITY both become SQLite's
            // last_insert_rowid, which does not tell scopes apart and gives 0 instead of NULL
            // before any insert.
            if (x.Kind == K.Var && x.Text.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase)) t[i] = new Tok(K.Num, rowCount.ToString(), x.Lead);
            else if (x.Kind == K.Var && x.Text.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase)) t[i] = new Tok(K.Word, "last_insert_rowid()", x.Lead);
            else if (x.Is("scope_identity")) t[i] = new Tok(K.Word, "last_insert_rowid", x.Lead);
            else if (i > 0 && t[i - 1].Is("as") && (x.Is("uniqueidentifier") || x.Is("datetime") || x.Is("datetime2"))) t[i] = new Tok(K.Word, "TEXT", x.Lead); // CAST(.. AS type): keep the text
            else if (x.IsOp("+") && ((i > 0 && t[i - 1].Kind == K.Str) || (i + 1 < t.Count && t[i + 1].Kind == K.Str))) t[i] = new Tok(K.Op, "||", x.Lead);
        }
        if (t.Count > 1 && t[0].Is("INSERT") && !t[1].Is("INTO")) t.Insert(1, new Tok(K.Word, "INTO"));
        if (t.Count > 1 && t[0].Is("DELETE") && !t[1].Is("FROM")) t.Insert(1, new Tok(K.Word, "FROM"));
        RewriteTop(t);
        var sb = new StringBuilder();
        foreach (var x in t) sb.Append(x.Lead).Append(x.Text);
        return sb.ToString().Trim();
    }

    // SELECT TOP (n) ... => SELECT ... LIMIT n, placed at the end of that (sub)query
    static void RewriteTop(List<Tok> t)
    {
        for (int i = t.Count - 1; i > 0; i--)
        {
            if (!(t[i].Is("TOP") && (t[i - 1].Is("SELECT") || t[i - 1].Is("DISTINCT")))) continue;
            int end = i + 1;
            List<Tok> expr;
            if (end < t.Count && t[end].IsOp("("))
            {
                int d = 0, st = end;
                do { d += Depth(t[end]); end++; } while (end < t.Count && d > 0);
                expr = t.GetRange(st, end - st);
            }
            else expr = t.GetRange(end++, 1);
            t.RemoveRange(i, end - i);
            int depth = 0, j = i;
            for (; j < t.Count; j++)
            {
                depth += Depth(t[j]);
                if (depth < 0) break;
            }
            t.Insert(j, new Tok(K.Word, "LIMIT " + string.Concat(expr.Select(e => e.Text))));
        }
    }

    static bool IsTextType(string type) => type.Contains("char", StringComparison.OrdinalIgnoreCase) || type.Equals("text", StringComparison.OrdinalIgnoreCase)
        || type.Equals("ntext", StringComparison.OrdinalIgnoreCase) || type.Equals("sysname", StringComparison.OrdinalIgnoreCase);

    // Keeps the T-SQL type names as SQLite declared types (they give SQLite the right affinity and tell the
    // result writer which TDS type to send); IDENTITY becomes INTEGER PRIMARY KEY AUTOINCREMENT; text columns
    // compare case-insensitively like SQL Server's default collation.
    static void RewriteCreateTable(List<Tok> t)
    {
        int open = t.FindIndex(x => x.IsOp("("));
        if (open < 0) return;
        var elems = new List<List<Tok>> { new() };
        int d = 0, close = open + 1;
        for (; close < t.Count; close++)
        {
            var x = t[close];
            if (d == 0 && x.IsOp(")")) break;
            if (d == 0 && x.IsOp(",")) { elems.Add(new()); continue; }
            d += Depth(x);
            elems[^1].Add(x);
        }
        string identity = null;
        foreach (var e in elems)
        {
            if (e.Count < 2 || (e[0].Is("CONSTRAINT") || e[0].Is("PRIMARY") || e[0].Is("UNIQUE") || e[0].Is("FOREIGN") || e[0].Is("CHECK"))) continue;
            e[1] = new Tok(K.Word, e[1].Name, e[1].Lead);
            int afterType = 2;
            if (e.Count > 2 && e[2].IsOp("(")) { afterType = e.FindIndex(2, x => x.IsOp(")")) + 1; if (e[3].Is("max")) { e.RemoveRange(2, 3); afterType = 2; } }
            int id = e.FindIndex(x => x.Is("IDENTITY"));
            if (id > 0)
            {
                // The IDENTITY seed and increment are dropped: AUTOINCREMENT starts at 1 and steps
                // by 1, where SQL Server honours both.
                int n = id + 1 < e.Count && e[id + 1].IsOp("(") ? e.FindIndex(id, x => x.IsOp(")")) - id + 1 : 1;
                e.RemoveRange(id, n);
                int pk = e.FindIndex(x => x.Is("PRIMARY"));
                if (pk > 0 && pk + 1 < e.Count && e[pk + 1].Is("KEY")) e.RemoveRange(pk, 2);
                e.RemoveRange(1, afterType - 1);
                e.Insert(1, new Tok(K.Word, "INTEGER PRIMARY KEY AUTOINCREMENT"));
                identity = e[0].Name;
            }
            else if (IsTextType(e[1].Text))
            {
                int col = e.FindIndex(x => x.Is("COLLATE"));
                // Any collation naming _CS becomes BINARY and every other one becomes NOCASE,
                // losing accent and width rules. SQLite's NOCASE folds only ASCII letters, so
                // non-ASCII text still compares case-sensitively, unlike SQL Server's
                // case-insensitive collations.
                if (col > 0) e[col + 1] = new Tok(K.Word, e[col + 1].Text.Contains("_CS", StringComparison.OrdinalIgnoreCase) ? "BINARY" : "NOCASE");
                else e.Insert(afterType, new Tok(K.Word, "COLLATE NOCASE"));
            }
        }
        if (identity != null)
            elems.RemoveAll(e => e.Any(x => x.Is("PRIMARY")) && (e[0].Is("CONSTRAINT") || e[0].Is("PRIMARY"))
                                  && e.SkipWhile(x => !x.IsOp("(")).Where(x => !x.IsOp("(") && !x.IsOp(")") && !x.Is("ASC")).Select(x => x.Name).SequenceEqual(new[] { identity }));
        var body = new List<Tok>();
        foreach (var e in elems) { if (body.Count > 0) body.Add(new Tok(K.Op, ",", "")); body.AddRange(e); }
        t.RemoveRange(open + 1, close - open - 1);
        t.InsertRange(open + 1, body);
    }

    // The outermost select list's items, used to type result columns that SQLite cannot type (cast(.. as bit), scope_identity()).
    public static List<List<Tok>> SelectItems(List<Tok> t)
    {
        var items = new List<List<Tok>>();
        int i = t.FindIndex(x => x.Is("SELECT"));
        if (i < 0) return items;
        i++;
        if (i < t.Count && t[i].Is("DISTINCT")) i++;
        if (i < t.Count && t[i].Is("TOP")) { i++; if (t[i].IsOp("(")) { int d = 0; do { d += Depth(t[i]); i++; } while (i < t.Count && d > 0); } else i++; }
        items.Add(new());
        int depth = 0;
        for (; i < t.Count; i++)
        {
            var x = t[i];
            if (depth == 0 && (x.Is("FROM") || x.Is("WHERE") || x.Is("INTO") || x.Is("ORDER") || x.Is("GROUP") || x.Is("UNION"))) break;
            if (depth == 0 && x.IsOp(",")) { items.Add(new()); continue; }
            depth += Depth(x);
            items[^1].Add(x);
        }
        return items;
    }
}
